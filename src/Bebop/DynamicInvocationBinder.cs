/*
 * Declares a delegate that builds a DynamicInvocation from a Continuity and a
 * DynamicInvocationFunction.
 */
namespace Selvedex.Bebop
{
    public delegate DynamicInvocation DynamicInvocationBinder(Continuity continuity, DynamicInvocationFunction invoke);
}
