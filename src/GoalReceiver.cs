/*
 * Accepts goals brought by an object with the target tag. Each goal is parked on the next anchor
 * in goalFollow and then marked collected, which fires its callback.
 */
using System.Collections.Generic;
using Interface;
using UnityEngine;

public class GoalReceiver : MonoBehaviour
{
    public string targetTag = "Player";
    public List<Transform> goalFollow;

    private int _index;

    private void Awake() => _index = 0;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag(targetTag))
        {
            return;
        }

        var goalItem = other.GetComponent<IGoalKeeper>().TryReturnGoalItem();
        if (goalItem != null)
        {
            var nextGoalFollow = GetNextGoalFollow();
            goalItem.SetFollow(nextGoalFollow.gameObject);
            goalItem.SetCollected();
            Game.SoundManager.PlaySfxAudio("collect_goal");
        }
    }

    private Transform GetNextGoalFollow()
    {
        // Cycles through the anchors: with three of them, _index 2 returns the third anchor and
        // wraps back to 0. An empty list throws here.
        var goalFollow = this.goalFollow[_index++];
        _index %= this.goalFollow.Count;
        return goalFollow;
    }
}
