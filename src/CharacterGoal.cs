/*
 * Lets a character carry at most one GoalItem, which is set to follow goalFollowPoint.
 */
using Interface;
using UnityEngine;

public class CharacterGoal : MonoBehaviour, IGoalKeeper
{
    public GameObject goalFollowPoint;

    public GoalItem CurrentGoalItem { get; private set; }

    public bool TryPickGoalItem(GoalItem target)
    {
        if (CurrentGoalItem != null)
            return false;

        CurrentGoalItem = target;
        CurrentGoalItem.SetFollow(goalFollowPoint);
        return true;
    }

    /// <summary>
    /// Hands back the held item, or null, and frees the slot.
    /// </summary>
    public GoalItem TryReturnGoalItem()
    {
        var target = CurrentGoalItem;
        CurrentGoalItem = null;
        return target;
    }
}
