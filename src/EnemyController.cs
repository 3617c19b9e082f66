/*
 * Drives an AI character on a NavMeshAgent toward a tagged target, thinking every 0.1 s. Each tick
 * refills ability charge and measures the distance to the target. It then either stops the agent
 * while the character can't act, schedules a delayed attack through CharacterCombat when within
 * stopping distance, chases within search range, or wanders to random NavMesh points. Attacks pass
 * the same CharacterCombat and CharacterMovement checks the player's do.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour
{
    private const float EnemyTickDuration = 0.1f;

    public enum EnemyAttackType
    {
        Normal,
        Ability
    }

    public EnemyAttackType attackType;
    public float attackDelay = 0.5f;
    public float searchTargetRange = 5f;
    public float wanderRadius;
    public float wanderTimer;

    public string targetTag = "Player";

    private float _wanderingTimer;
    private NavMeshAgent _agent;
    private CharacterMovement _movement;
    private Transform _target;
    private CharacterCombat _combat;
    private float _tickCooldown;

    private LevelManager _levelManagerCache;

    private bool _isInAttackDelay;
    private bool _isTargetInRange;
    private bool _isTargetInAttackRange;

    private void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
        _movement = GetComponent<CharacterMovement>();
        _combat = GetComponent<CharacterCombat>();

        // An object with targetTag must exist when this wakes; the target is found once and
        // cached.
        _target = GameObject.FindGameObjectWithTag(targetTag).transform;
        _tickCooldown = 0;
        _levelManagerCache = Game.LevelManager;
        // Starting full makes the first roaming tick pick a destination at once.
        _wanderingTimer = wanderTimer;
    }

    private void Start()
    {
        _agent.speed = _movement.moveSpeed;
        _combat.CurrentLockTarget = _target;
    }

    private void Update()
    {
        if (_tickCooldown <= 0)
        {
            Tick();
            // Adding rather than setting keeps the average rate when a frame overshoots, e.g.
            // -0.03 becomes 0.07.
            _tickCooldown += EnemyTickDuration;
        }

        _tickCooldown -= Time.deltaTime;
    }

    private void ToggleAgent(bool isOn)
    {
        _agent.isStopped = !isOn;
    }

    private void Tick()
    {
        // Ability enemies gain one charge per tick, about ten per second, capped at three.
        RefillAbilityCharge();

        var targetPosition = _target.transform.position;
        var currentPosition = transform.position;
        var distance = Vector3.Distance(targetPosition, currentPosition);
        _isTargetInRange = distance <= searchTargetRange;
        // Attack range is the agent's stopping distance, where it stops approaching.
        _isTargetInAttackRange = distance <= _agent.stoppingDistance;

        // A blocked enemy stops; one in reach attacks without changing the agent; otherwise it
        // chases inside search range or roams.
        if (!CheckIfCanControl())
        {
            ToggleAgent(false);
        }
        else if (_isTargetInAttackRange)
        {
            StartCoroutine(DelayAttack());
        }
        else if (_isTargetInRange)
        {
            ToggleAgent(true);
            _agent.SetDestination(_target.position);
        }
        else
        {
            ToggleAgent(true);
            TickRoam();
        }
    }

    private void RefillAbilityCharge()
    {
        if (attackType == EnemyAttackType.Ability)
            _combat.AddAbilityCharge(1);
    }

    private bool CheckIfCanControl()
    {
        if (!_movement.MovementAllowed)
            return false;

        if (_combat.IsInAttackRecover)
            return false;

        if (!_levelManagerCache.GameStarted)
            return false;

        // Also blocks ticks during a pending attack, so only one DelayAttack runs at a time.
        if (_isInAttackDelay)
            return false;

        return true;
    }

    private IEnumerator DelayAttack()
    {
        _isInAttackDelay = true;

        if (attackDelay > 0)
            yield return new WaitForSeconds(attackDelay);

        // Ticks keep updating the range flag during the wait, so a target that leaves cancels the
        // attack.
        if (!_isTargetInAttackRange)
        {
            _isInAttackDelay = false;
            yield break;
        }

        switch (attackType)
        {
            case EnemyAttackType.Ability:
                _combat.AbilityAttack();
                break;
            case EnemyAttackType.Normal:
                _combat.HeavyAttack();
                break;
        }

        _isInAttackDelay = false;
    }

    private void TickRoam()
    {
        // Counts ticks: each adds one, so wanderTimer is a number of ticks, e.g. 30 is 3 s.
        _wanderingTimer++;
        if (_wanderingTimer >= wanderTimer)
        {
            var newPos = RandomNavSphere(transform.position, wanderRadius, NavMesh.AllAreas);
            _agent.SetDestination(newPos);
            _wanderingTimer = 0f;
        }
    }

    private Vector3 RandomNavSphere(Vector3 origin, float dist, int areaMask)
    {
        var randDirection = Random.insideUnitSphere * dist;
        randDirection += origin;
        // If sampling fails, navHit.position holds no valid point, so the enemy stays where it is.
        if (!NavMesh.SamplePosition(randDirection, out var navHit, dist, areaMask))
            return origin;

        return navHit.position;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, searchTargetRange);
    }
}
