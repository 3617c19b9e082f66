/*
 * Lets an object with the target tag pick up this item by touching it, which grants either health
 * or ability charge. A pickup counts only if the grant succeeds. Then a one-shot callback runs, a
 * sound and an effect play, and the item is hidden and destroyed one second later.
 */
using System;
using UnityEngine;

public class EntityPickable : MonoBehaviour
{
    public enum PickableType
    {
        None,
        AbilityCharge,
        Health
    }

    public PickableType type;
    public int          amount;
    public GameObject   onPickEffect;
    public GameObject   effectPlayPoint;
    public string       targetTag = "Player";

    private Action _onPickCallback;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag(targetTag))
        {
            return;
        }

        var success = false;
        // The None type, or a target without the needed component, leaves success false, so the
        // item stays.
        switch (type)
        {
            case PickableType.AbilityCharge:
                success = OnPickAbilityCharge(other.gameObject, amount);
                break;
            case PickableType.Health:
                success = OnPickHealth(other.gameObject, amount);
                break;
        }

        if (success)
        {
            // The callback is cleared after it runs, so it fires at most once.
            _onPickCallback?.Invoke();
            _onPickCallback = null;

            Game.SoundManager.PlaySfxAudio("pick_up");
            Instantiate(onPickEffect, effectPlayPoint.transform.position, Quaternion.identity);

            // Hiding the item first stops further trigger hits during the one-second delay before
            // destruction.
            gameObject.SetActive(false);
            Destroy(gameObject, 1f);
        }
    }

    public void SetCallback(Action onPickCallback)
    {
        _onPickCallback = onPickCallback;
    }

    private bool OnPickHealth(GameObject target, int amt)
    {
        var health = target.GetComponent<IDamageable>();
        if (health == null)
        {
            return false;
        }

        // RestoreHealth returns false at full health, so a player at full health leaves the item
        // in place.
        return health.RestoreHealth(amt);
    }

    private bool OnPickAbilityCharge(GameObject target, int amt)
    {
        var characterCombat = target.GetComponent<CharacterCombat>();
        if (characterCombat == null)
        {
            return false;
        }

        return characterCombat.AddAbilityCharge(amt);
    }
}
