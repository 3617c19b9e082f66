/*
 * Lets a CharacterController be knocked back. It moves along a horizontal push direction for a
 * fixed 0.3 seconds, and new knockbacks are refused while one runs.
 */
using System.Collections;
using Interface;
using UnityEngine;

namespace Entity
{
    public class EntityMovement : MonoBehaviour, IHittable
    {
        private const float KnockbackDuration = 0.3f;
        public bool allowKnockback;
        public CharacterController controller;
        private bool _isKnockingBack;
        GameObject IHittable.gameObject => gameObject;

        public void Knockback(Vector3 direction, int distance)
        {
            if (!allowKnockback)
            {
                return;
            }
            
            if (_isKnockingBack)
            {
                return;
            }

            // Unity cannot start a coroutine on an inactive object.
            if (!gameObject.activeSelf)
            {
                return;
            }
            StartCoroutine(KnockBackRoutine(direction, distance));
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            // The stopped knockback never reaches its end, so a later one is allowed again.
            _isKnockingBack = false;
        }

        private IEnumerator KnockBackRoutine(Vector3 direction, int distance)
        {
            _isKnockingBack = true;

            var timeRemain = KnockbackDuration;
            // Speed is set so that the distance is covered in the duration. Example: distance 3
            // gives 10 units per second, about 3 units over 0.3 seconds. The last frame can go a
            // little past, because Time.deltaTime is not clamped.
            var knockbackSpeed = distance / KnockbackDuration;
            while (timeRemain > 0f)
            {
                var moveDir = direction.normalized * knockbackSpeed * Time.deltaTime;
                controller.Move(moveDir);
                timeRemain -= Time.deltaTime;
                yield return null;   
            }

            _isKnockingBack = false;
        }
    }
}
