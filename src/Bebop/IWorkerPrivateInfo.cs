/*
 * Read-only view of a worker's data, variables, cycle count and current loop, iteration and switch
 * positions.
 */
namespace Selvedex.Bebop
{
	internal interface IWorkerPrivateInfo
	{
		object Data { get; }
		object Vars { get; }
		int GetCurrentCycleCount();
		int GetCurrentIterateIndex();
		int GetOuterIterateIndex(int n);
		int GetCurrentForIndex();
		object GetCurrentSwitchValue();
	}
}
