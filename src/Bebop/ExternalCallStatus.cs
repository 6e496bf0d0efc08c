/*
 * Lists external call states; ExternalCallRequest treats the last four as done.
 */
namespace Selvedex.Bebop
{
    public enum ExternalCallStatus
    {
        None,
        Requested,
        Activated, //Rejected or waiting
        Returned,
        Invalid,
        CancelledByCaller,
        CancelledByCallee,
    }
}
