/*
 * Declares a case test against a switch value, with or without continuity.
 */
namespace Selvedex.Bebop
{
    internal interface ICaseCommand
    {
        bool IsStatic { get; }
        bool Test(object switchValue);
        bool Test(Continuity continuity, object switchValue);
    }
}
