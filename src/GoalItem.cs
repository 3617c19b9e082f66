using System;
using DG.Tweening;
using Interface;
using UnityEngine;

/// <summary>
/// A goal item that an object with the target tag picks up by touch, through its IGoalKeeper, which
/// decides whether to take it. Once delivered, the item follows an anchor and runs its callback
/// once.
/// </summary>
public class GoalItem : MonoBehaviour
{
    public string targetTag = "Player";
    public GameObject onPickEffect;

    private GameObject _toFollow;
    private Action    _onCollected;
    private bool      _collected;

    private void Awake() => _collected = false;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag(targetTag))
        {
            return;
        }


        if (_collected)
        {
            return;
        }

        // The colliding object must carry an IGoalKeeper.
        if (other.GetComponent<IGoalKeeper>().TryPickGoalItem(this))
        {
            Game.SoundManager.PlaySfxAudio("pick_up");
            Instantiate(onPickEffect, transform.position, Quaternion.identity);
        }
    }

    public void SetCallback(Action onCollected)
    {
        // Calls after collection are ignored, so a late callback can never run.
        if (_collected)
        {
            return;
        }

        _onCollected = onCollected;
    }

    public void SetFollow(GameObject target)
    {
        _toFollow = target;
        transform.SetParent(target.transform);
        // DOTween moves the item to its new parent's origin over one second.
        transform.DOLocalMove(Vector3.zero, 1f);
    }

    public void SetCollected()
    {
        _onCollected?.Invoke();
        // Clearing the callback makes collection report only once.
        _onCollected = null;
        _collected = true;
    }
}
