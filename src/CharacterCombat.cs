/*
 * Runs a character's heavy attack and charged ability. HeavyAttack and AbilityAttack check
 * movement state and recovery, then raise events that CharacterAnimation turns into animations.
 * Frame events from those animations, relayed by AnimationEventReceiver, switch the weapon hitbox
 * on and off or activate the ability. Grounded and dash events from CharacterMovement move the
 * weapon between hand and pack points.
 */
using System;
using Character.Ability;
using Interface;
using UnityEngine;
using Weapon;

public class CharacterCombat : MonoBehaviour, IInterruptible
{
    private const int MaxAbilityCharge = 3;

    public float heavyAttackCooldown = 1f;
    public float heavyAttackRecoverDuration = 2f;
    public int heavyAttackDamage = 20;
    public int heavyAttackKnockBack = 5;

    public LayerMask attackLayer;
    public BaseAbility ability;
    public CharacterMovement movement;
    public MeleeWeapon weapon;
    public AnimationEventReceiver receiver;
    public Transform holdWeaponPoint;
    public Transform packWeaponPoint;

    private float _lastHeavyAttackTime;
    private float _attackRecoverRemain;
    private int _currentAbilityCharge;

    public Transform CurrentLockTarget { get; set; }
    public int CurrentAbilityCharge => _currentAbilityCharge;
    public bool IsInAttackRecover => _attackRecoverRemain > 0 || ability.RecoverRemain > 0;

    public event Action OnHeavyAttackEvent;
    public event Action OnAbilityAttackEvent;

    private void Awake()
    {
        receiver.OnFrameEvent += OnFrameEvent;
        movement.OnGroundedEvent += OnGroundedEvent;
        movement.OnDashEvent += OnDashEvent;

        // Cloning the assigned ability gives this character its own copy, so its recovery state is
        // not shared with others using the same source object.
        ability = Instantiate(ability);
        ability.Setup(gameObject, attackLayer);
        weapon.Setup(gameObject, attackLayer, heavyAttackDamage, heavyAttackKnockBack);
        _currentAbilityCharge = 0;
    }

    private void OnDestroy()
    {
        receiver.OnFrameEvent -= OnFrameEvent;
        movement.OnGroundedEvent -= OnGroundedEvent;
        movement.OnDashEvent -= OnDashEvent;
        weapon.Dispose();
        ability.Dispose();
    }

    private void Update()
    {
        // Left to go negative; any value at or below zero means no recovery is pending.
        _attackRecoverRemain -= Time.deltaTime;
        ability.Update();
    }

    public void Interrupt(int level, string reason)
    {
        // Switches the hitbox off on these interrupts rather than waiting for the animation's
        // WEAPON_OFF event.
        if (reason is "knockback" or "dash" or "dead")
            weapon.Activate(false);
    }

    public bool AddAbilityCharge(int amount)
    {
        // Refuses only when already full; otherwise the amount is added and clamped, e.g. 2 plus 5
        // gives 3 and returns true.
        var isFull = _currentAbilityCharge >= MaxAbilityCharge;
        if (isFull)
            return false;

        _currentAbilityCharge += amount;
        _currentAbilityCharge = Math.Min(_currentAbilityCharge, MaxAbilityCharge);
        return true;
    }

    public void HeavyAttack()
    {
        if (!movement.MovementAllowed)
            return;

        if (IsInAttackRecover)
            return;

        // Both recover time and cooldown gate the attack; with defaults 2 and 1, an attack at 0 s
        // blocks the next until about 2 s.
        var currentTime = Time.time;
        if (currentTime - _lastHeavyAttackTime < heavyAttackCooldown)
            return;

        _lastHeavyAttackTime = currentTime;
        _attackRecoverRemain = heavyAttackRecoverDuration;
        OnHeavyAttackEvent?.Invoke();
    }

    public void AbilityAttack()
    {
        if (!movement.MovementAllowed)
            return;

        if (IsInAttackRecover)
            return;

        // TryCastAbility returns the charge left after the attempt and reports success; the event,
        // and so the animation, fires only on success.
        _currentAbilityCharge = ability.TryCastAbility(_currentAbilityCharge, out var isSuccess);
        if (isSuccess)
            OnAbilityAttackEvent?.Invoke();
    }

    private void OnGroundedEvent(bool grounded) => PackWeapon(!grounded);

    private void OnDashEvent(bool isDashing) => PackWeapon(isDashing);

    private void PackWeapon(bool pack)
    {
        // Packing applies while airborne or dashing; resetting the local transform seats the
        // weapon exactly at the chosen point.
        var weaponPoint = pack ? packWeaponPoint : holdWeaponPoint;
        weapon.transform.SetParent(weaponPoint);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
    }

    private void OnFrameEvent(string message)
    {
        if (message == "WEAPON_ON")
        {
            weapon.Activate(true);
        }
        else if (message == "WEAPON_OFF")
        {
            weapon.Activate(false);
        }
        else if (message == "ABILITY")
        {
            ability.Activate();
        }
    }

    private void OnDrawGizmosSelected()
    {
        ability?.OnDrawGizmosSelected(transform);
    }
}
