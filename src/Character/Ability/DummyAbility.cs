/*
 * Asset-menu ability that adds nothing to the base charge and cooldown rules.
 */
using UnityEngine;

namespace Character.Ability
{
    [CreateAssetMenu(menuName = "Ability/Dummy")]
    public class DummyAbility : BaseAbility
    {
        
    }
}
