/*
 * Gives other code a character's body point as a Transform.
 */
using UnityEngine;

namespace Interface
{
    public interface ICharacterView
    {
        Transform BodyPoint { get; }
    }
}
