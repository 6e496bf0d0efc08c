/*
 * ITimekeeper exposes only elapsed time. ITimeout adds a length in seconds, stepping by a float
 * frame time, a reset, and queries for remaining time.
 */
namespace Selvedex.Core
{
    public interface ITimekeeper
    {
        double Elapsed { get; }
    }

    public interface ITimeout : ITimekeeper
    {
        double Length { get; }      // seconds
        void Elapse(float elapsed);
        void Reset();
        bool IsElapsed { get; }
        double Remaining { get; }

        bool CheckForElapse(float elapsed);
        bool CheckForElapse(float elapsed, out double totalElapsed);
    }
}
