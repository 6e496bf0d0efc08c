/*
 * Describes a procedure call chosen at run time: procedure name, optional worker name and
 * normalized arguments. A null or empty worker name marks a local call.
 */
using Selvedex.Bebop.Execution;
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop
{
    public sealed class DynamicInvocation
    {
        public readonly string ProcedureName;
        public readonly string WorkerName;

        public bool IsLocalCall => string.IsNullOrEmpty(WorkerName);
        public bool IsExternalCall => !string.IsNullOrEmpty(WorkerName);

        public readonly ITuple Arguments = EmptyArguments.Instance;

        internal DynamicInvocation(string procedure, object arguments, string worker)
        {
            ProcedureName = procedure;
            WorkerName = worker;
            // Null becomes the empty tuple and an ITuple is kept as is; any other value is
            // wrapped, so passing 5 yields a one-element tuple.
            Arguments = arguments == null ?

                EmptyArguments.Instance :
                arguments is ITuple ?
                arguments as ITuple :
                new System.Tuple<object>(arguments);
        }
    }
}
