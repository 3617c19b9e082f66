/*
 * Something that can be hit and pushed along a direction by an integer distance.
 */
using UnityEngine;

namespace Interface
{
    public interface IHittable
    {
        GameObject gameObject { get; }

        void Knockback(Vector3 direction, int distance);
    }
}
