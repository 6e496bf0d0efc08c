/*
 * Records one external call: its procedure name, argument tuple, return value and status. The call
 * counts as done once its status is Returned, Invalid or either cancelled state, so None,
 * Requested and Activated count as pending. Cancelling through the interface marks the caller as
 * the one that cancelled.
 */
using System.Runtime.CompilerServices;
using Worker = Selvedex.Bebop.Worker;

namespace Selvedex.Bebop.Execution
{
    internal sealed class ExternalCallRequest : IExternalCallAwaitable
    {
        internal string Name;
        internal ITuple Arguments;

        internal object ReturnValue;
        internal ExternalCallStatus Status;

        internal void DeclareCallerCancelation()
            => this.Status = ExternalCallStatus.CancelledByCaller;

        internal void DeclareCalleeCancelation()
            => this.Status = ExternalCallStatus.CancelledByCallee;

        internal bool IsDone
            => this.Status == ExternalCallStatus.Returned
               || this.Status == ExternalCallStatus.Invalid
               || this.Status == ExternalCallStatus.CancelledByCaller
               || this.Status == ExternalCallStatus.CancelledByCallee;

        object IExternalCallAwaitable.ReturnValue => this.ReturnValue;
        /// <summary>
        /// A null return value yields default(T); any other value is cast directly and throws
        /// InvalidCastException when its type does not match T.
        /// </summary>
        T IExternalCallAwaitable.ReturnValueAs<T>() => this.ReturnValue == null ? default : (T) this.ReturnValue;
        bool IExternalCallAwaitable.IsDone => this.IsDone;
        ExternalCallStatus IExternalCallAwaitable.Status => this.Status;
        void IExternalCallAwaitable.DeclareCancelled()
            => this.DeclareCallerCancelation();
    }
}
