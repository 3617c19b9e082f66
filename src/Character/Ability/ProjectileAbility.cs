/*
 * Projectile ability: a cast turns the caster toward the lock target, and Activate fires a
 * projectile from the weapon point at that target's body point. A DOTween move carries the
 * projectile there, and on arrival it explodes and damages and knocks back everything on the
 * attack layers within blastRange. Each live projectile is kept in a list so that Dispose can stop
 * and destroy any still in flight.
 */
using System.Collections.Generic;
using DG.Tweening;
using Interface;
using UnityEngine;

namespace Character.Ability
{
    [CreateAssetMenu(menuName = "Ability/Projectile")]
    public class ProjectileAbility : BaseAbility
    {
        public GameObject projectilePrefab;
        public GameObject explosionPrefab;
        public float blastRange = 5f;
        public int blastDamage;
        public int blastKnockback;
        public int flySpeed = 15;
        
        private CharacterCombat _combat;
        /// <summary>
        /// Projectiles still in flight; entries are removed when they explode or on Dispose.
        /// </summary>
        private readonly List<GameObject> _spawnedProjectiles = new List<GameObject>();

        public override void Setup(GameObject source, LayerMask attackLayer)
        {
            base.Setup(source, attackLayer);
            _combat = source.GetComponent<CharacterCombat>();
        }

        public override int TryCastAbility(int charge, out bool success)
        {
            // Charge, success and cooldown follow the base rules.
            charge = base.TryCastAbility(charge, out success);
            
            // Looks towards the lock target.
            if (_combat.CurrentLockTarget != null)
            {
                var lookDir = _combat.CurrentLockTarget.position - source.transform.position;
                source.transform.rotation = Quaternion.LookRotation(lookDir);
            }
            return charge;
        }

        public override void Activate()
        {
            // With no lock target or no character view on it, nothing is fired.
            if (_combat.CurrentLockTarget == null)
            {
                return;
            }

            var chara = _combat.CurrentLockTarget.GetComponent<ICharacterView>();
            if (chara == null)
            {
                return;
            }

            var projectile = Object.Instantiate(projectilePrefab, _combat.holdWeaponPoint.position, Quaternion.identity);
            _spawnedProjectiles.Add(projectile);

            var bodyPos = chara.BodyPoint.position;
            var lookDir = bodyPos - projectile.transform.position;
            // Turns the caster toward the aim line, which runs from the projectile's spawn point
            // to the target's body point.
            source.transform.rotation = Quaternion.LookRotation(lookDir);
            var distance = lookDir.magnitude;
            // The 0.1 floor keeps the flight time above zero when the target is at the spawn
            // point.
            distance = Mathf.Max(0.1f, distance);
            // Example: 30 units at flySpeed 15 gives a 2-second flight.
            var time = distance / flySpeed;
            // The end point is fixed at launch, so the projectile does not follow a moving target.
            // The linear ease keeps its speed constant.
            // Each projectile explodes on its own arrival, so several can be in flight.
            projectile.transform.DOMove(bodyPos, time)
                .SetEase(Ease.Linear)
                .onComplete += () => OnFlyCompleted(projectile);
            Game.SoundManager.PlaySfxAudio("projectile", "wav");
        }

        private void OnFlyCompleted(GameObject projectile)
        {
            // A destroyed Unity object compares equal to null, so a projectile destroyed before
            // arrival causes no explosion.
            if (projectile == null)
            {
                return;
            }

            Object.Instantiate(explosionPrefab, projectile.transform.position, Quaternion.identity);
            Game.SoundManager.PlaySfxAudio("explosion", "wav");
            var targets = Physics.OverlapSphere(projectile.transform.position, blastRange, attackLayer);
            foreach (var target in targets)
            {
                ApplyExplosion(target.gameObject);
            }
            // Removal comes after the blast because the overlap test reads the projectile's
            // position.
            RemoveProjectile(projectile);
        }

        private void ApplyExplosion(GameObject target)
        {
            if (blastDamage > 0f)
            {
                target.GetComponent<IDamageable>()?.TakeDamage(blastDamage);
            }

            if (blastKnockback > 0f)
            {
                var hittable = target.GetComponent<IHittable>();
                // Knockback points away from the caster, not from the blast centre.
                var direction = target.transform.position - source.transform.position;
                direction.y = 0;
                direction = direction.normalized;
                hittable?.Knockback(direction, blastKnockback);
            }
        }

        private void RemoveProjectile(GameObject projectile)
        {
            _spawnedProjectiles.Remove(projectile);
            if (projectile != null)
            {
                // Killing the tween first stops its completion callback from running on a
                // destroyed object.
                projectile.transform.DOKill();
                Object.Destroy(projectile);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Iterates over a copy because RemoveProjectile removes entries from the list.
            foreach (var projectile in _spawnedProjectiles.ToArray())
            {
                RemoveProjectile(projectile);
            }
        }
    }
}
