using DG.Tweening;
using Interface;
using UnityEngine;

namespace Character.Ability
{
    /// <summary>
    /// Launches a projectile at the locked target's body point at flySpeed. On arrival it explodes,
    /// hitting everything on attackLayer within blastRange.
    /// </summary>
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
        private GameObject _spawnedProjectile;

        public override void Setup(GameObject source, LayerMask attackLayer)
        {
            base.Setup(source, attackLayer);
            _combat = source.GetComponent<CharacterCombat>();
        }

        public override int TryCastAbility(int charge, out bool success)
        {
            // The base result is not returned, so callers get back the charge they passed in.
            // Success and cooldown still follow the base rules.
            base.TryCastAbility(charge, out success);
            
            // Look towards lockin target
            if (_combat.CurrentLockTarget != null)
            {
                var lookDir = _combat.CurrentLockTarget.position - source.transform.position;
                source.transform.rotation = Quaternion.LookRotation(lookDir);
            }
            return charge;
        }

        public override void Activate()
        {
            // Nothing is fired without a lock target that has an ICharacterView.
            if (_combat.CurrentLockTarget == null)
            {
                return;
            }

            var chara = _combat.CurrentLockTarget.GetComponent<ICharacterView>();
            if (chara == null)
            {
                return;
            }

            _spawnedProjectile = Object.Instantiate(projectilePrefab, _combat.holdWeaponPoint.position, Quaternion.identity);

            var bodyPos = chara.BodyPoint.position;
            var lookDir = bodyPos - _spawnedProjectile.transform.position;
            source.transform.rotation = Quaternion.LookRotation(lookDir);
            var distance = lookDir.magnitude;
            // The floor of 0.1 keeps the duration above zero. For example, 30 units at speed 15
            // takes 2 s.
            distance = Mathf.Max(0.1f, distance);
            var time = distance / flySpeed;
            // The end point is fixed at launch, so the projectile does not follow a moving target.
            // The linear ease keeps its speed constant.
            _spawnedProjectile.transform.DOMove(bodyPos, time)
                .SetEase(Ease.Linear)
                .onComplete += OnFlyCompleted;
            Game.SoundManager.PlaySfxAudio("projectile", "wav");
        }

        private void OnFlyCompleted()
        {
            // Null when the projectile was already removed before the tween finished.
            if (_spawnedProjectile == null)
            {
                return;
            }

            Object.Instantiate(explosionPrefab, _spawnedProjectile.transform.position, Quaternion.identity);
            Game.SoundManager.PlaySfxAudio("explosion", "wav");
            var targets = Physics.OverlapSphere(_spawnedProjectile.transform.position, blastRange, attackLayer);
            foreach (var target in targets)
            {
                ApplyExplosion(target.gameObject);
            }
            RemoveProjectile();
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
                // Knockback points away from the caster, not away from the blast centre.
                var direction = target.transform.position - source.transform.position;
                direction.y = 0;
                direction = direction.normalized;
                hittable?.Knockback(direction, blastKnockback);
            }
        }

        private void RemoveProjectile()
        {
            if (_spawnedProjectile != null)
            {
                // Kills the tween first so it no longer drives the transform that is about to be
                // destroyed.
                _spawnedProjectile.transform.DOKill();
                Object.Destroy(_spawnedProjectile);
                _spawnedProjectile = null;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            RemoveProjectile();
        }
    }
}
