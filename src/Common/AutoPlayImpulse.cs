/*
 * Generates one Cinemachine impulse when the object starts, after waiting delay seconds if delay
 * is positive.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

namespace Common
{
    [RequireComponent(typeof(CinemachineImpulseSource))]
    public class AutoPlayImpulse : MonoBehaviour
    {
        public float delay = 0f;

        private CinemachineImpulseSource source;

        private void Awake()
        {
            source = GetComponent<CinemachineImpulseSource>();
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so the wait does not block.
        /// </summary>
        private IEnumerator Start()
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            source.GenerateImpulse();
        }
    }
}
