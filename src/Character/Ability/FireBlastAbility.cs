/*
 * Fire Blast ability: on Activate it spawns an effect and plays a sound at the caster, collects
 * colliders on the attack layers within blastRange, and hits only those in front of the caster.
 */
using Interface;
using UnityEngine;

namespace Character.Ability
{
    [CreateAssetMenu(menuName = "Ability/Fire Blast")]
    public class FireBlastAbility : BaseAbility
    {
        public GameObject fireEffect;
        public float blastRange;
        public int blastDamage;
        public int blastKnockback;

        private CharacterMovement _movement;

        public Vector3 AimDirection => source.transform.forward;

        public override void Setup(GameObject source, LayerMask attackLayer)
        {
            base.Setup(source, attackLayer);
            _movement = source.GetComponent<CharacterMovement>();
        }

        public override void Activate()
        {
            var effect = Object.Instantiate(fireEffect, source.transform.position, Quaternion.identity);
            Game.SoundManager.PlaySfxAudio("explosion", "wav");
            // Turns the effect so its local right axis points along the caster's facing.
            effect.transform.right = source.transform.forward;
            var targets = Physics.OverlapSphere(source.transform.position, blastRange, attackLayer);
            foreach (var target in targets)
            {
                ApplyExplosion(target.gameObject);
            }
        }

        private void ApplyExplosion(GameObject target)
        {
            // Only targets within 90 degrees of the facing are hit, which is the front half of the
            // sphere. A target straight behind is at 180 degrees and is skipped; one directly to
            // the side is at exactly 90 and is hit.
            if (!IsTargetWithinAngle(target.transform, 90))
            {
                return;
            }
            
            if (blastDamage > 0f)
            {
                target.GetComponent<IDamageable>()?.TakeDamage(blastDamage);
            }

            if (blastKnockback > 0f)
            {
                // Knockback pushes the target horizontally, straight away from the caster.
                var hittable = target.GetComponent<IHittable>();
                var direction = target.transform.position - source.transform.position;
                direction.y = 0;
                direction = direction.normalized;
                hittable?.Knockback(direction, blastKnockback);
            }
        }

        /// <summary>
        /// Heights are dropped from both positions, so only the horizontal bearing counts against
        /// the facing.
        /// </summary>
        private bool IsTargetWithinAngle(Transform target, float angle)
        {
            var targetPos = target.position;
            targetPos.y = 0;
            var currentPos = source.transform.position;
            currentPos.y = 0;
            return Vector3.Angle(AimDirection, targetPos - currentPos) <= angle;
        }
        
        public override void OnDrawGizmosSelected(Transform transform)
        {
            Gizmos.DrawWireSphere(transform.position, blastRange);
        }
    }
}
