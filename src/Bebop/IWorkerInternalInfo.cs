/*
 * Exposes a worker's data, dynamic variables and current cycle, iteration, loop and switch values.
 */
namespace Selvedex.Bebop
{
    public interface IWorkerInternalInfo
    {
        object Data { get; }
        dynamic Vars { get; }

		int GetCurrentCycleCount();

        int GetCurrentIterateIndex();
        int GetOuterIterateIndex(int n);

		int GetCurrentForIndex();

		object GetCurrentSwitchValue();
	}
}
