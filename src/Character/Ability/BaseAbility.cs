/*
 * Holds the shared casting rules for ability assets. An owner binds a caster and target layers
 * through Setup, calls TryCastAbility to spend charge and start the cooldown, then calls Activate
 * for the effect, and must call Update every frame so the cooldown runs down.
 */
using Interface;
using UnityEngine;

namespace Character.Ability
{
    public class BaseAbility : ScriptableObject
    {
        public float recoverDuration = 2f;
        
        private float _lastAbilityAttackTime;
        private float _abilityAttackRecoverRemain;

        protected GameObject source;
        protected LayerMask attackLayer;

        public float RecoverRemain => _abilityAttackRecoverRemain;

        public int ChargeRequired => 1;

        public virtual void Setup(GameObject source, LayerMask attackLayer)
        {
            this.source = source;
            this.attackLayer = attackLayer;
        }

        public virtual void Dispose()
        {
            source = null;
        }

        /// <summary>
        /// Returns the charge left after the attempt, and returns the input unchanged on failure:
        /// no caster, cooldown still running, or too little charge. Example: charge 3 with
        /// recoverDuration 2 succeeds, returns 2 and starts a 2-second cooldown.
        /// </summary>
        public virtual int TryCastAbility(int charge, out bool success)
        {
            if (source == null)
            {
                success = false;
                return charge;
            }
            
            if (_abilityAttackRecoverRemain > 0)
            {
                success = false;
                return charge;
            }

            if (charge < ChargeRequired)
            {
                success = false;
                return charge;
            }

            success = true;

            charge -= ChargeRequired;
            _abilityAttackRecoverRemain = recoverDuration;

            return charge;
        }

        public virtual void Activate()
        {
            
        }

        public virtual void Update()
        {
            // Nothing clamps the remainder, so it goes below zero; casting only tests for a value
            // above zero, so any negative value means ready.
            _abilityAttackRecoverRemain -= Time.deltaTime;
        }
        
        public virtual void OnDrawGizmosSelected(Transform transform)
        {
        }
    }
}
