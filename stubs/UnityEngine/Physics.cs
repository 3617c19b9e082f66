// Stand-in for UnityEngine's physics and navigation: sphere colliders, a flat ground at y = 0, straight-line agents.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual float Radius => 0.5f;

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal bool Touches(Vector3 centre, float radius) => Vector3.Distance(transform.position, centre) <= Radius + radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override float Radius => radius;
    }

    public class CharacterController : Collider
    {
        private float _fallSpeed;

        public float radius { get; set; } = 0.5f;
        public bool isGrounded => transform.position.y <= 0.001f;

        internal override float Radius => radius;

        /// <summary>
        /// Unity's Move sweeps the capsule against colliders and returns CollisionFlags. This stub
        /// ignores all colliders, returns nothing and only clamps the result to the ground plane at
        /// y = 0.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var target = transform.position + motion;
            if (target.y < 0) target.y = 0;
            transform.position = target;
        }

        public bool SimpleMove(Vector3 speed)
        {
            _fallSpeed = isGrounded ? 0 : _fallSpeed - 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, _fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public static class Physics
    {
        private static List<(Collider trigger, Collider other)> _touching = new List<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Touches(position, radius)).ToArray();

        private static List<Collider> Colliders() => Engine.objects.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.Live).ToList();

        /// <summary>
        /// After a fixed step: a trigger that starts to touch a solid collider of another object
        /// sends OnTriggerEnter to both objects.
        /// </summary>
        internal static void Step()
        {
            var colliders = Colliders();
            var touching = (from trigger in colliders.Where(c => c.isTrigger)
                from other in colliders.Where(c => !c.isTrigger && c.gameObject != trigger.gameObject)
                where trigger.Touches(other.transform.position, other.Radius)
                select (trigger, other)).ToList();
            var before = _touching;
            _touching = touching;
            foreach (var (trigger, other) in touching.Except(before))
            {
                if (!trigger.Live || !other.Live) continue;
                trigger.gameObject.SendMessage("OnTriggerEnter", other);
                other.gameObject.SendMessage("OnTriggerEnter", trigger);
            }
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3? _destination;

        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public float stoppingDistance { get; set; }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        private void Update()
        {
            if (isStopped || _destination == null) return;
            var offset = _destination.Value - transform.position;
            offset.y = 0;
            var distance = offset.magnitude;
            if (distance <= stoppingDistance || distance < 0.001f) return;
            transform.rotation = Quaternion.LookRotation(offset);
            transform.position += offset.normalized * Mathf.Min(speed * Time.deltaTime, distance - stoppingDistance);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Unity returns false when no navmesh point lies within maxDistance. This stub ignores
        /// maxDistance and areaMask and always succeeds, projecting the point straight down onto y
        /// = 0.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return true;
        }
    }
}
