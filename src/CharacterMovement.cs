/*
 * Moves a character through a CharacterController. Update applies gravity, detects grounded
 * changes and regenerates dash charge, while FixedUpdate measures velocity from position change.
 * Dash and knockback run as coroutines whose flags block MovementAllowed. Each also interrupts
 * every IInterruptible on the object, which other components use to stop attacks and switch
 * animations.
 */
using System;
using System.Collections;
using Interface;
using Sirenix.Utilities;
using UnityEngine;

public class CharacterMovement : MonoBehaviour, IInterruptible, IHittable
{
    /// <summary>
    /// At zero, landing blocks nothing, since IsLandRecoverOver holds once the value is at or below
    /// zero.
    /// </summary>
    private const float LandRecoverDuration = 0f;
    private const float RotateSpeed = 10f;
    private const float KnockbackDuration = 0.3f;
    private const float DashMaxCharge = 3f;
    private const float DashChargeSpeed = 1f;

    public float moveSpeed = 5f;
    public float dashDuration = 0.5f;
    public float dashDistance = 0.5f;
    public float knockbackRecover;
    public CharacterController characterController;
    public CharacterCombat combat;
    public AudioSource walkAudio;

    private float _footstepTimeGap = 0.3f;

    private Vector3 _lastFramePosition;
    private bool _lastGrounded;
    private float _landedRecoverRemain;
    private bool _isDashing;
    private bool _isKnockingBack;
    private IInterruptible[] _interruptCacheList;
    private float _dashCurrentCharge;
    private AudioClip _walkClip;

    private float _lastPlayAudioTime;

    public bool Invincible { get; set; }
    public Vector3 CurrentVelocity { get; private set; }
    public Vector3 LastVelocity { get; private set; }
    public int CurrentDashCharge => Mathf.FloorToInt(_dashCurrentCharge);
    public bool MovementAllowed => IsGrounded && IsLandRecoverOver && !IsDashing && !IsKnockingBack;
    public bool IsGrounded => characterController.isGrounded;
    public bool IsDashing => _isDashing;
    public bool IsKnockingBack => _isKnockingBack;
    public bool HasDashCharge => _dashCurrentCharge >= 1;
    public bool IsLandRecoverOver => _landedRecoverRemain <= 0;
    GameObject IHittable.gameObject => gameObject;

    public event Action<bool> OnGroundedEvent;
    public event Action<bool> OnDashEvent;
    public event Action<bool> OnKnockBackEvent;

    private void Awake()
    {
        if (walkAudio != null)
            _walkClip = walkAudio.clip;

        Invincible = false;
        _interruptCacheList = GetComponents<IInterruptible>();
        _dashCurrentCharge = DashMaxCharge;
    }

    private void Start()
    {
        // Announces the initial grounded state so listeners such as CharacterCombat place the
        // weapon before any change occurs.
        OnGroundedEvent?.Invoke(IsGrounded);
    }

    private void Update()
    {
        ApplyGravity();
        ReduceCooldown();
    }

    private void FixedUpdate()
    {
        CalculateMovement();
    }

    public void Move(Vector2 direction)
    {
        if (direction == Vector2.zero)
            return;

        if (!MovementAllowed)
            return;

        if (combat.IsInAttackRecover) return;

        var inputDirection = new Vector3(direction.x, 0, direction.y);
        var desireRotation = Quaternion.LookRotation(inputDirection);
        // Walking starts only once the character nearly faces the input: 1 minus the absolute
        // quaternion dot must be under 0.1, so a sharp turn rotates in place first.
        if (transform.rotation.Approximately(desireRotation, 0.1f))
        {
            characterController.SimpleMove(inputDirection * moveSpeed);

            // At most one footstep clip plays every 0.3 s.
            var isPlayAudioCooldownOver = Time.time - _lastPlayAudioTime > _footstepTimeGap;
            if (walkAudio != null && isPlayAudioCooldownOver)
            {
                _lastPlayAudioTime = Time.time;
                walkAudio.PlayOneShot(_walkClip);
            }
        }

        // Turns a fixed fraction each frame, e.g. 10 × 0.016 ≈ 16% of the remaining angle at 60
        // fps.
        transform.rotation = Quaternion.Slerp(transform.rotation, desireRotation, RotateSpeed * Time.deltaTime);
    }

    public void Interrupt(int level, string reason)
    {
    }

    public void Dash(Vector2 direction)
    {
        if (!MovementAllowed) return;
        if (!HasDashCharge) return;

        StartCoroutine(DashRoutine(direction));
    }

    private void CalculateMovement()
    {
        var currentPosition = transform.position;
        var directionVector = currentPosition - _lastFramePosition;
        // Velocity is displacement over the fixed step, e.g. 0.1 units in 0.02 s gives 5 units per
        // second; LastVelocity keeps the last nonzero value.
        CurrentVelocity = directionVector / Time.fixedDeltaTime;
        _lastFramePosition = currentPosition;
        if (CurrentVelocity != Vector3.zero)
            LastVelocity = CurrentVelocity;
    }

    private void ApplyGravity()
    {
        // apply force when not grounded
        if (!IsGrounded)
            characterController.SimpleMove(Vector3.zero);

        // Fires only on a change and restarts landing recovery, on takeoff as well as landing.
        if (_lastGrounded != IsGrounded)
        {
            OnGroundedEvent?.Invoke(IsGrounded);
            _landedRecoverRemain = LandRecoverDuration;
        }

        _lastGrounded = IsGrounded;
    }

    private void ReduceCooldown()
    {
        if (_landedRecoverRemain >= 0)
            _landedRecoverRemain -= Time.deltaTime;

        // Charge refills at one per second up to three, but not during a dash; going from empty to
        // one usable dash takes one second.
        if (!_isDashing)
        {
            _dashCurrentCharge += DashChargeSpeed * Time.deltaTime;
            _dashCurrentCharge = Math.Min(_dashCurrentCharge, DashMaxCharge);
        }
    }

    private IEnumerator DashRoutine(Vector2 direction)
    {
        _isDashing = true;
        OnDashEvent?.Invoke(_isDashing);

        // One charge is spent, and the dash interrupt makes CharacterCombat drop its hitbox and
        // CharacterAnimation fire the dash trigger.
        _dashCurrentCharge--;
        _interruptCacheList.ForEach(interruptible => interruptible.Interrupt(3, "dash"));

        // Direction falls back from input to current velocity to facing.
        var dashDirection = direction == Vector2.zero
            ? CurrentVelocity.normalized
            : new Vector3(direction.x, 0, direction.y);
        if (dashDirection == Vector3.zero)
            dashDirection = transform.forward;
        dashDirection = dashDirection.normalized;
        transform.rotation = Quaternion.LookRotation(dashDirection);

        Game.SoundManager.PlaySfxAudio("dash", "wav");

        var timeRemain = dashDuration;
        // With defaults of 0.5 distance over 0.5 s, speed is 1 unit per second; the loop runs
        // until time is used up, so the last frame may go slightly over.
        var dashSpeed = dashDistance / dashDuration;
        while (timeRemain > 0)
        {
            var movement = dashDirection * dashSpeed * Time.deltaTime;
            characterController.Move(movement);
            timeRemain -= Time.deltaTime;
            yield return null;
        }

        _isDashing = false;
        OnDashEvent?.Invoke(_isDashing);
    }

    public bool AddDashCharge(float charge)
    {
        var isFull = _dashCurrentCharge >= DashMaxCharge;
        if (isFull)
            return false;

        _dashCurrentCharge += charge;
        _dashCurrentCharge = Math.Min(_dashCurrentCharge, DashMaxCharge);
        return true;
    }

    public void Knockback(Vector3 direction, int distance)
    {
        if (Invincible)
            return;

        // cannot knockback twice
        if (IsKnockingBack)
            return;

        // Coroutines cannot start on an inactive object, as after a Hide or Destroy death.
        if (!gameObject.activeSelf)
            return;

        StartCoroutine(KnockBackRoutine(direction, distance));
    }

    private IEnumerator KnockBackRoutine(Vector3 direction, int distance)
    {
        _isKnockingBack = true;
        OnKnockBackEvent?.Invoke(_isKnockingBack);

        _interruptCacheList.ForEach(interruptible => interruptible.Interrupt(3, "knockback"));

        transform.rotation = Quaternion.LookRotation(-direction);

        var timeRemain = KnockbackDuration;
        // The distance is covered in 0.3 s, e.g. 5 units at about 16.7 units per second;
        // MovementAllowed stays false through this and any knockbackRecover wait.
        var knockbackSpeed = distance / KnockbackDuration;
        while (timeRemain > 0)
        {
            var movement = direction.normalized * knockbackSpeed * Time.deltaTime;
            characterController.Move(movement);
            timeRemain -= Time.deltaTime;
            yield return null;
        }

        if (knockbackRecover > 0)
            yield return new WaitForSeconds(knockbackRecover);

        _isKnockingBack = false;
        OnKnockBackEvent?.Invoke(_isKnockingBack);
    }
}
