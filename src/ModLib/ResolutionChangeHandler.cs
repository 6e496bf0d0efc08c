/*
 * An event-style handler that receives a sender and resolution change arguments.
 */
namespace Selvedex.ModLib
{
    public delegate void ResolutionChangeHandler(
        object sender, ResolutionChangeArgs args);
}
