/*
 * Drives a character's Animator from its movement, combat and health components. Awake subscribes
 * to their attack, dash, damage and death events, each of which fires a matching trigger, and
 * OnDestroy removes those subscriptions again. Each LateUpdate copies walking and grounded state
 * into bool parameters. Dash and knockback interrupts add their own triggers.
 */
using Interface;
using UnityEngine;

public class CharacterAnimation : MonoBehaviour, IInterruptible, ICharacterView
{
    /// <summary>
    /// Parameter names are hashed once so each Set call skips a string lookup.
    /// </summary>
    private static readonly int IsWalking = Animator.StringToHash("is_walking");
    private static readonly int Grounded = Animator.StringToHash("grounded");
    private static readonly int AbilityAttack = Animator.StringToHash("ability_attack");
    private static readonly int HeavyAttack = Animator.StringToHash("heavy_attack");
    private static readonly int Dash = Animator.StringToHash("dash");
    private static readonly int TakeDamage = Animator.StringToHash("take_damage");
    private static readonly int Dead = Animator.StringToHash("dead");
    private static readonly int Reset = Animator.StringToHash("reset");

    public Transform bodyPoint;
    public CharacterMovement movement;
    public CharacterCombat combat;
    public CharacterHealth health;
    public Animator animator;

    public Transform BodyPoint => bodyPoint;

    private void Awake()
    {
        combat.OnAbilityAttackEvent += OnAbilityAttackEvent;
        combat.OnHeavyAttackEvent += OnHeavyAttackEvent;
        movement.OnDashEvent += OnDashEvent;
        health.OnTakeDamageEvent += OnTakeDamageEvent;
        health.OnDeathEvent += OnDeathEvent;
    }

    private void OnDestroy()
    {
        combat.OnAbilityAttackEvent -= OnAbilityAttackEvent;
        combat.OnHeavyAttackEvent -= OnHeavyAttackEvent;
        movement.OnDashEvent -= OnDashEvent;
        health.OnTakeDamageEvent -= OnTakeDamageEvent;
        health.OnDeathEvent -= OnDeathEvent;
    }

    public void Interrupt(int level, string reason)
    {
        // Dash and knockback interrupts come from CharacterMovement; any other reason, such as
        // dead, is left to OnDeathEvent.
        if (reason == "dash")
        {
            animator.SetTrigger(Dash);
            return;
        }

        if (reason == "knockback")
        {
            animator.SetTrigger(Reset);
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so grounded state changed this frame is read; speeds
        // at or below 0.01 count as standing still.
        animator.SetBool(IsWalking, movement.CurrentVelocity.magnitude > 0.01f);
        animator.SetBool(Grounded, movement.IsGrounded);
    }

    private void OnAbilityAttackEvent() => animator.SetTrigger(AbilityAttack);

    private void OnHeavyAttackEvent() => animator.SetTrigger(HeavyAttack);

    private void OnDashEvent(bool isDashing)
    {
        if (isDashing) animator.SetTrigger(Dash);
    }

    private void OnDeathEvent() => animator.SetTrigger(Dead);

    private void OnTakeDamageEvent() => animator.SetTrigger(TakeDamage);
}
