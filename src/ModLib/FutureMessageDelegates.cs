/*
 * Callbacks that configure, filter or handle a future message.
 */
namespace Selvedex.ModLib
{
    public delegate void FutureMessageExpressor(FutureMessageExpression message);
    public delegate bool FutureMessageFilter(FutureMessage message);
    public delegate void FutureMessageIO(FutureMessage message);
}
