/*
 * Declares two interfaces for call sites: one exposes a coroutine target, the other a return
 * target.
 */
namespace Selvedex.Bebop
{
    internal interface ICallCoroutineSite
	{
		ProgramCoroutineAction CoroutineTarget { get; }
	}

	internal interface ICallReturnSite
	{
		ProgramObjectAction ReturnTarget { get; }
	}
}
