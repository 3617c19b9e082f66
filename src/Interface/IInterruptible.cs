/*
 * Something whose action can be interrupted, with a level and a reason.
 */
namespace Interface
{
    public interface IInterruptible
    {
        void Interrupt(int level, string reason);
    }
}
