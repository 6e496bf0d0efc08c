/*
 * Exposes a coroutine's return value, yield count and completion flag for reading.
 */
namespace Selvedex.Bebop
{
    public interface ICoroutineState
    {
        //Predicates:
        object ReturnValue { get; }
        int YieldCount { get; }
        bool IsComplete { get; }
    }
}
