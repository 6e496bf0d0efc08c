namespace Selvedex.Bebop
{
    /// <summary>
    /// Declares a delegate that returns a DynamicInvocation for a procedure name, optional dynamic
    /// arguments and an optional worker string.
    /// </summary>
    public delegate DynamicInvocation DynamicInvocationFunction(string procedure, dynamic arguments = null, string worker = null);
}
