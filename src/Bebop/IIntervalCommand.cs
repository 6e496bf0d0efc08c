/*
 * Exposes an interval as a fixed value and as a source function.
 */
namespace Selvedex.Bebop
{
	internal interface IIntervalCommand
	{
		float Interval { get; }
		ProgramFloatFunction IntervalSource { get; }
	}
}
