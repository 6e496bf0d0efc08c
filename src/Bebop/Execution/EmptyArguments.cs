/*
 * Provides one shared zero-length tuple whose indexer returns null for any index.
 */
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop.Execution
{
    internal sealed class EmptyArguments : ITuple
    {
        internal static readonly ITuple Instance = new EmptyArguments();

        public object this[int index] => null;
        public int Length => 0;
    }
}
