/*
 * Carries goal items: picking reports success, returning hands back an item.
 */
namespace Interface
{
    public interface IGoalKeeper
    {
        bool TryPickGoalItem(GoalItem target);

        GoalItem TryReturnGoalItem();
    }
}
