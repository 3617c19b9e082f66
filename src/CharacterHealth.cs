/*
 * Tracks a character's health, applies damage and healing, and runs the death sequence. TakeDamage
 * lowers CurrentHealth and raises either a damage or a death event. On death every IInterruptible
 * on the object is interrupted with reason dead, optional particle and drop prefabs spawn, a sound
 * plays and the object is hidden, destroyed or kept per destroyMode. Creation and destruction are
 * announced on the event bus.
 */
using System;
using Interface;
using Sirenix.Utilities;
using UnityEngine;

public class CharacterHealth : MonoBehaviour, IInterruptible, IDamageable, IHealthHUD
{
    public enum DestroyMode
    {
        Hide,
        Destroy,
        Keep,
    }

    public int health = 100;
    public float healthBarY;
    public DestroyMode destroyMode = DestroyMode.Destroy;
    public GameObject onDeathParticle;
    public GameObject onDeathDrop;
    public float onDeathDropChance;

    private IInterruptible[] _interruptCacheList;

    public bool Invincible { get; set; }
    public int CurrentHealth { get; private set; }
    public int MaxHealth => health;
    public float HealthBarY => healthBarY;
    public bool IsDead { get; private set; }
    GameObject IHealthHUD.gameObject => gameObject;

    public event Action<int> OnHealthChanged;
    public event Action OnDeathEvent;
    public event Action OnTakeDamageEvent;

    private void Awake()
    {
        CurrentHealth = health;
        Invincible = false;
        IsDead = false;
        // Includes this component and siblings such as CharacterCombat, which switches its weapon
        // off on the dead interrupt.
        _interruptCacheList = GetComponents<IInterruptible>();
        Game.EventBus.Publish(GameEventType.HEALTH_ADDED, this);
    }

    private void OnDestroy()
    {
        Game.EventBus.Publish(GameEventType.HEALTH_REMOVED, this);
    }

    public void Interrupt(int level, string reason)
    {
    }

    /// <summary>
    /// Ignored once dead, so a kept character dies only once.
    /// </summary>
    public void TakeDamage(int value)
    {
        if (Invincible || IsDead)
            return;

        CurrentHealth -= value;
        OnHealthChanged?.Invoke(value);
        if (CurrentHealth <= 0)
        {
            // The death event fires before SetDead, so its listeners still see IsDead false and an
            // active object.
            OnDeathEvent?.Invoke();
            SetDead();
        }
        else
        {
            OnTakeDamageEvent?.Invoke();
        }
    }

    public bool RestoreHealth(int value)
    {
        var isFullHealth = CurrentHealth >= MaxHealth;
        if (isFullHealth)
            return false;

        // The reported value is the requested amount, e.g. 90 of 100 healed by 30 ends at 100 and
        // reports 30.
        CurrentHealth += value;
        CurrentHealth = Math.Min(CurrentHealth, MaxHealth);
        OnHealthChanged?.Invoke(value);
        return true;
    }

    private void SetDead()
    {
        IsDead = true;
        _interruptCacheList.ForEach(interruptible => interruptible.Interrupt(3, "dead"));

        if (onDeathParticle != null)
            Instantiate(onDeathParticle, transform.position, Quaternion.identity);

        // With chance 0.25, a roll between 0 and 1 drops the prefab about a quarter of the time.
        if (onDeathDrop != null && UnityEngine.Random.Range(0f, 1f) <= onDeathDropChance)
            Instantiate(onDeathDrop, transform.position, Quaternion.identity);

        Game.SoundManager.PlaySfxAudio("death", "wav");

        switch (destroyMode)
        {
            case DestroyMode.Hide:
                gameObject.SetActive(false);
                break;
            case DestroyMode.Destroy:
                // Keep leaves the object active; Destroy hides it at once and removes it one
                // second later.
                gameObject.SetActive(false);
                Destroy(gameObject, 1f);
                break;
        }
    }
}
