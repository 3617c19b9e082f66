/*
 * Declares the game's InControl input actions and gives each one default keyboard and controller
 * bindings when the set is constructed.
 */
using InControl;

namespace Platform.Input
{
    public class CustomPlayerAction : PlayerActionSet
    {
        public PlayerAction Left { get; private set; }
        public PlayerAction Right { get; private set; }
        public PlayerAction Up { get; private set; }
        public PlayerAction Down { get; private set; }

        public PlayerAction HeavyAttack { get; private set; }
        public PlayerAction AbilityAttack { get; private set; }
        public PlayerAction Dash { get; private set; }

        /// <summary>
        /// Combined movement axis built from the four directional actions.
        /// </summary>
        public PlayerTwoAxisAction Move { get; private set; }
        public PlayerAction Pause { get; private set; }

        public CustomPlayerAction()
        {
            // The strings are InControl action names, which identify the actions within the set.
            Left = CreatePlayerAction("Move Left");
            Right = CreatePlayerAction("Move Right");
            Up = CreatePlayerAction("Move Up");
            Down = CreatePlayerAction("Move Down");

            HeavyAttack = CreatePlayerAction("HeavyAttack");
            AbilityAttack = CreatePlayerAction("AbilityAttack");
            Dash = CreatePlayerAction("Dash");

            // InControl takes the negative then the positive action for each axis, so Left and
            // Right make X and Down and Up make Y.
            Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
            Pause = CreatePlayerAction("Pause");

            SetUp();
        }

        private void SetUp()
        {
            //Left = A + Left Stick + DPad
            Left.AddDefaultBinding(Key.A);
            Left.AddDefaultBinding(InputControlType.LeftStickLeft);
            Left.AddDefaultBinding(InputControlType.DPadLeft);

            //Right = D + Left Stick + DPad
            Right.AddDefaultBinding(Key.D);
            Right.AddDefaultBinding(InputControlType.LeftStickRight);
            Right.AddDefaultBinding(InputControlType.DPadRight);

            //Up = W + Left Stick + DPad
            Up.AddDefaultBinding(Key.W);
            Up.AddDefaultBinding(InputControlType.LeftStickUp);
            Up.AddDefaultBinding(InputControlType.DPadUp);

            //Down = S + Left Stick + DPad
            Down.AddDefaultBinding(Key.S);
            Down.AddDefaultBinding(InputControlType.LeftStickDown);
            Down.AddDefaultBinding(InputControlType.DPadDown);

            // Dash = L + Action1.
            Dash.AddDefaultBinding(Key.L);
            Dash.AddDefaultBinding(InputControlType.Action1);

            //Attack = J + Action3
            HeavyAttack.AddDefaultBinding(Key.J);
            HeavyAttack.AddDefaultBinding(InputControlType.Action3);

            //Ability = K + Action2
            AbilityAttack.AddDefaultBinding(Key.K);
            AbilityAttack.AddDefaultBinding(InputControlType.Action2);

            // Pause = Escape + controller Pause.
            Pause.AddDefaultBinding(Key.Escape);
            Pause.AddDefaultBinding(InputControlType.Pause);
        }
    }
}
