/*
 * Routes player input to the character's movement and combat each frame unless a cutscene plays,
 * the game is paused or the character is dead. It ends the level as lost when the character dies,
 * and applies the supply and superman cheat codes.
 */
using Cutscene;
using Interface;
using Platform.Input;
using UnityEngine;

public class PlayerController : MonoBehaviour, ICheatCodeReceiver
{
    public CharacterMovement movement;
    public CharacterHealth health;
    public CharacterCombat combat;

    private CutsceneManager _cutsceneManagerCache;
    private TimeManager _timeManagerCache;

    private void Awake()
    {
        _cutsceneManagerCache = Game.CutsceneManager;
        _timeManagerCache = Game.TimeManager;
        health.OnDeathEvent += OnDeathEvent;
    }

    private void OnDestroy()
    {
        health.OnDeathEvent -= OnDeathEvent;
    }

    private void Start()
    {
        // Announced on the event bus in Start, after every Awake has run.
        Game.EventBus.Publish(GameEventType.PLAYER_ADDED, this);
    }

    /// <summary>
    /// Input is read every frame, since presses last one frame.
    /// </summary>
    private void Update()
    {
        if (CheckIfCanControl())
        {
            HandleInputEvent(Game.PlayerAction);
        }
    }

    private void HandleInputEvent(CustomPlayerAction action)
    {
        // Move runs each frame; dash, ability and heavy attack are exclusive, with the ability
        // first.
        movement.Move(action.Move.Value);

        if (action.AbilityAttack.WasPressed)
            combat.AbilityAttack();
        else if (action.HeavyAttack.WasPressed)
            combat.HeavyAttack();
        else if (action.Dash.WasPressed)
            movement.Dash(action.Move.Value);
    }

    public void HandleCheatCode(string code)
    {
        if (code == "supply")
        {
            // Oversized amounts fill each resource, since each Add or Restore method clamps to its
            // maximum; each does nothing when already full.
            health.RestoreHealth(999);
            combat.AddAbilityCharge(999);
            movement.AddDashCharge(999);
        }
        else if (code == "superman")
        {
            // Both flags flip, toggling immunity to damage and to knockback.
            health.Invincible = !health.Invincible;
            movement.Invincible = !movement.Invincible;
        }
    }

    private bool CheckIfCanControl()
    {
        // Cutscene, death and pause all block every input, including movement.
        if (_cutsceneManagerCache.IsPlayingCutscene)
            return false;

        if (health.IsDead)
            return false;

        if (_timeManagerCache.InPaused)
            return false;

        return true;
    }

    private void OnDeathEvent()
    {
        Game.LevelManager.EndLevel(false);
    }
}
