// Stand-in for InControl: player actions bound to keys and gamepad controls, read from the engine's Input.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None,
        A,
        D,
        J,
        K,
        L,
        S,
        W,
        Escape
    }

    public enum InputControlType
    {
        None,
        LeftStickLeft,
        LeftStickRight,
        LeftStickUp,
        LeftStickDown,
        DPadLeft,
        DPadRight,
        DPadUp,
        DPadDown,
        Action1,
        Action2,
        Action3,
        Pause
    }

    public abstract class PlayerActionSet
    {
        /// <summary>
        /// The name is ignored and the action is not kept by the set, unlike InControl.
        /// </summary>
        public PlayerAction CreatePlayerAction(string name) => new PlayerAction();

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction) =>
            new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
    }

    public class PlayerAction
    {
        private readonly List<string> _bindings = new List<string>();

        public bool IsPressed => Pressed(false);
        public bool WasPressed => Pressed(false) && !Pressed(true);
        /// <summary>
        /// Only 0 or 1 here; InControl gives analog values for sticks.
        /// </summary>
        public float Value => IsPressed ? 1f : 0f;

        public void AddDefaultBinding(Key key) => _bindings.Add(key.ToString().ToLowerInvariant());

        public void AddDefaultBinding(InputControlType control) => _bindings.Add(control.ToString());

        internal bool Pressed(bool frameBefore) => _bindings.Exists(name => Input.IsHeld(name, frameBefore));
    }

    public class PlayerTwoAxisAction
    {
        private readonly PlayerAction _left;
        private readonly PlayerAction _right;
        private readonly PlayerAction _down;
        private readonly PlayerAction _up;

        internal PlayerTwoAxisAction(PlayerAction left, PlayerAction right, PlayerAction down, PlayerAction up)
        {
            _left = left;
            _right = right;
            _down = down;
            _up = up;
        }

        public Vector2 Value => new Vector2(Axis(_right, _left), Axis(_up, _down));

        private static float Axis(PlayerAction positive, PlayerAction negative) =>
            (positive.IsPressed ? 1 : 0) - (negative.IsPressed ? 1 : 0);
    }
}
