/*
 * Extends a call frame with the external call request it serves and a stored return value.
 */
using System.Runtime.CompilerServices;
using Selvedex.Core;

namespace Selvedex.Bebop.Execution
{
    internal sealed class ExternalCallFrame : CallFrame
    {
        internal ExternalCallRequest Request;
        internal object RestoreReturnValue;
    }
}
