/*
 * Makes an entity explode either on death or on a non-lethal hit, as explodeTrigger selects, by
 * subscribing to the linked health's events. Each explosion spawns an effect and plays a sound. It
 * then damages and knocks back every collider on targetLayer within explosionRange.
 */
using Interface;
using UnityEngine;

public class EntityExplosion : MonoBehaviour
{
    public enum ExplodeTriggerType
    {
        None,
        Death,
        Hit
    }

    public ExplodeTriggerType explodeTrigger;
    public LayerMask targetLayer;
    public int explosionDamage;
    public int explosionRange;
    public int knockbackDistance;
    public EntityHealth health;
    public GameObject explosionEffect;

    /// <summary>
    /// The trigger is read only here, so changing explodeTrigger afterwards has no effect.
    /// </summary>
    private void Awake() => SetupTrigger();

    private void OnDestroy() => RemoveTrigger();

    private void SetupTrigger()
    {
        switch (explodeTrigger)
        {
            case ExplodeTriggerType.Death:
                health.OnDeathEvent += Explode;
                break;
            case ExplodeTriggerType.Hit:
                health.OnTakeDamage += Explode;
                break;
        }
    }

    private void RemoveTrigger()
    {
        // Both handlers are removed whatever the type; removing a handler that was never added
        // does nothing.
        health.OnDeathEvent -= Explode;
        health.OnTakeDamage -= Explode;
    }

    private void Explode()
    {
        Instantiate(explosionEffect, transform.position, Quaternion.identity);
        Game.SoundManager.PlaySfxAudio("explosion");

        var hits = Physics.OverlapSphere(transform.position, explosionRange, targetLayer);
        foreach (var hit in hits)
        {
            // Each collider is treated separately, so an object with several colliders in range is
            // hit once per collider.
            ApplyExplosion(hit.gameObject);
        }
    }

    private void ApplyExplosion(GameObject target)
    {
        if (explosionDamage > 0)
        {
            target.GetComponent<IDamageable>()?.TakeDamage(explosionDamage);
        }

        if (knockbackDistance > 0)
        {
            var hittable = target.GetComponent<IHittable>();
            // The push direction is flattened onto the ground plane. A target exactly at the
            // centre gets a zero direction, because Unity's normalized returns zero for very short
            // vectors.
            var dir = target.transform.position - transform.position;
            dir.y = 0;
            dir = dir.normalized;
            hittable?.Knockback(dir, knockbackDistance);
        }
    }

    private void OnDrawGizmosSelected() => Gizmos.DrawWireSphere(transform.position, explosionRange);
}
