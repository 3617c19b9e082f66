/*
 * Health a bar can show: current and maximum health, HealthBarY, and a change event with an int.
 */
using System;
using UnityEngine;

namespace Interface
{
    public interface IHealthHUD
    {
        event Action<int> OnHealthChanged;

        int CurrentHealth { get; }
        int MaxHealth { get; }
        float HealthBarY { get; }
        GameObject gameObject { get; }
    }
}
