/*
 * Exposes a timeout length as a fixed value and as a source function.
 */
namespace Selvedex.Bebop
{
	internal interface ITimeoutCommand
	{
		float Length { get; }
		ProgramFloatFunction LengthSource { get; }
	}
}
