/*
 * Lets outside code poll an external call's status and result, or cancel it.
 */
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop
{
    public interface IExternalCallAwaitable
    {
        object ReturnValue { get; }
        T ReturnValueAs<T>();

        bool IsDone { get; }
        ExternalCallStatus Status { get; }
        void DeclareCancelled();
    }
}
