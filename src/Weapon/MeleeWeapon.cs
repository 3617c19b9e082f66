/*
 * Melee hitbox driven by a trigger collider. The wielder calls Setup with the caster, layers,
 * damage and knockback, then turns the hitbox on and off with Activate around each swing. While
 * active, each new collider on the hit layers is damaged, knocked back and given hit feedback,
 * once per swing and up to maxAttackTarget objects.
 */
using System.Collections.Generic;
using Cinemachine;
using Interface;
using UnityEngine;

namespace Weapon
{
    public class MeleeWeapon : MonoBehaviour, IInterruptible
    {
        public int maxAttackTarget;
        public GameObject onHitParticle;
        public CapsuleCollider hitBox;
        public CinemachineImpulseSource impulse;
        
        private LayerMask _hitLayer;
        /// <summary>
        /// Objects already hit during the current activation.
        /// </summary>
        private readonly List<GameObject> _attackedList = new List<GameObject>();

        private bool _activated;
        private int _damage;
        private int _knockback;
        private GameObject _source;

        public bool Activated => _activated;

        private void Awake()
        {
            // Starts with the hitbox disabled until a swing turns it on.
            Activate(false);
        }


        public void Setup(GameObject source, LayerMask layers, int damage, int knockback)
        {
            _source = source;
            _hitLayer = layers;
            _damage = damage;
            _knockback = knockback;
        }

        public void Dispose()
        {
            _source = null;
            _attackedList.Clear();
        }

        public void Interrupt(int level, string reason)
        {
            
        }
        
        public void Activate(bool activated)
        {
            _activated = activated;
            
            hitBox.enabled = activated;

            // Clearing on every toggle lets each target be hit again in the next swing.
            _attackedList.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!_activated)
            {
                return;
            }
            
            // Do not do repeat attack
            if (_attackedList.Contains(other.gameObject))
            {
                return;
            }

            if (!CommonUtil.ContainsLayer(_hitLayer, other.gameObject.layer))
            {
                return;
            }

            // check overflow
            if (_attackedList.Count >= maxAttackTarget)
            {
                return;
            }

            if (_damage > 0f)
            {
                var otherDamage = other.GetComponent<IDamageable>();
                if (otherDamage != null)
                {
                    ApplyDamage(otherDamage);
                }
            }

            if (_knockback > 0f)
            {
                var hittable = other.GetComponent<IHittable>();
                if (hittable != null)
                {
                    Knockback(hittable);
                }
            }
            
            // Sound, shake and particle play for every accepted hit, even one with no damage or
            // knockback component, and that object still counts toward the limit.
            Game.SoundManager.PlaySfxAudio("sword_hit", "wav");
            
            impulse.GenerateImpulse();
            
            Instantiate(onHitParticle, other.gameObject.transform.position, Quaternion.identity);

            _attackedList.Add(other.gameObject);
        }

        private void ApplyDamage(IDamageable target)
        {
            target.TakeDamage(_damage);
        }

        private void Knockback(IHittable target)
        {
            // Needs the source from Setup. The push is horizontal, away from the wielder.
            var direction = target.gameObject.transform.position - _source.transform.position;
            direction.y = 0;
            target.Knockback(direction.normalized, _knockback);
        }
    }
}
