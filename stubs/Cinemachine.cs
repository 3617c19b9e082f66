// Stand-in for Cinemachine: an impulse source that counts the camera shakes it raises.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>
        /// Stand-in only: how many impulses were raised, so a shake can be seen.
        /// </summary>
        public static int generated;

        public void GenerateImpulse() => generated++;
    }
}
