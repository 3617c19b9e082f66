/*
 * Tracks an entity's hit points and announces the entity on the event bus, registering in Start
 * and unregistering in OnDestroy, so that a health bar can follow it. Damage either raises the
 * death event and removes the object, or raises the hit event.
 */
using System;
using Interface;
using UnityEngine;

public class EntityHealth : MonoBehaviour, IDamageable, IHealthHUD
{
    public int health = 10;
    public float healthBarY;

    GameObject IHealthHUD.gameObject => gameObject;

    /// <summary>
    /// Listeners receive the amount that changed, not the new health value.
    /// </summary>
    public event Action<int> OnHealthChanged;
    public event Action OnDeathEvent;
    public event Action OnTakeDamage;

    public int CurrentHealth { get; private set; }

    public int MaxHealth => health;
    public float HealthBarY => healthBarY;

    private void Start()
    {
        CurrentHealth = health;
        Game.EventBus.Publish(GameEventType.HEALTH_ADDED, this);
    }

    private void OnDestroy()
    {
        Game.EventBus.Publish(GameEventType.HEALTH_REMOVED, this);
    }

    public void TakeDamage(int value)
    {
        CurrentHealth -= value;
        OnHealthChanged?.Invoke(value);

        // The death event fires before the object is deactivated, so listeners can still read its
        // position.
        if (CurrentHealth <= 0)
        {
            OnDeathEvent?.Invoke();
            SetDead();
        }
        else
        {
            OnTakeDamage?.Invoke();
        }
    }

    public bool RestoreHealth(int value)
    {
        if (CurrentHealth >= MaxHealth)
        {
            return false;
        }

        CurrentHealth += value;
        // For example, with max 10 and current 8, restoring 5 gives 13, which is clamped to 10,
        // while the event still reports 5.
        CurrentHealth = Math.Min(CurrentHealth, MaxHealth);
        OnHealthChanged?.Invoke(value);
        return true;
    }

    private void SetDead()
    {
        gameObject.SetActive(false);
        Destroy(gameObject, 1f);
    }
}
