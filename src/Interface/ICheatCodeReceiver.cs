/*
 * Lets a component take a cheat code given as a string.
 */
namespace Interface
{
    public interface ICheatCodeReceiver
    {
        void HandleCheatCode(string code);
    }
}
