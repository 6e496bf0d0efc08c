/*
 * Holds the per-call state of a frame: its argument tuple, a dynamic variable bag, and timers,
 * tickets, iterators and cycle counters kept per step by step index. External calls are recorded
 * per step as well, with a separate count and map for asynchronous ones. Reset() returns the frame
 * to its initial empty state so it can be reused, while Reset(int) rewinds only the objects
 * attached to one step and keeps them in their maps. A frame counts as external exactly when it is
 * an ExternalCallFrame.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Selvedex.Core;

namespace Selvedex.Bebop.Execution
{
    /// <summary>Internal jump frame involving a callframe site, such as a call or external call with ar- (the second "r" here intended) procedure return-value(s).</summary>
    internal class CallFrame : JumpFrame
    {
        internal ITuple Arguments = EmptyArguments.Instance;
        /// <summary>
        /// Vars must stay an ExpandoObject, because Reset clears it through its key-value
        /// collection interface; for another type the cast there yields null and Reset throws.
        /// </summary>
        internal object Vars = new ExpandoObject();
        /// <summary>
        /// Each per-step map is keyed by the index of the step that owns the stored object.
        /// </summary>
        internal Dictionary<int, Ticket> Tickets = new Dictionary<int, Ticket>();
        internal Dictionary<int, ITimeout> Timeouts = new Dictionary<int, ITimeout>();
        internal Dictionary<int, Iterator> Iterators = new Dictionary<int, Iterator>();
        internal Dictionary<int, ITimeout> Intervals = new Dictionary<int, ITimeout>();
        internal Dictionary<int, CycleCounter> CycleCounters = new Dictionary<int, CycleCounter>();

        internal int AsyncExternalCallCount;
        internal Dictionary<int, ExternalCallRequest> ExternalCallsMade = new Dictionary<int, ExternalCallRequest>();
        internal Dictionary<int, ExternalCallRequest> AsyncExternalCallsMade = new Dictionary<int, ExternalCallRequest>();

        /// <summary>
        /// Set by the CoroutineState constructor and set back to null by CoroutineState.Complete or
        /// by Reset.
        /// </summary>
        internal CoroutineState CoroutineState; //Co-frame.

        internal bool IsLocal => !(this is ExternalCallFrame);
        internal bool IsExternal => this is ExternalCallFrame;

        /// <summary>
        /// Returns null rather than throwing when the step made no synchronous external call.
        /// </summary>
        internal ExternalCallRequest GetExternalCallRequestMadeBy(int stepIndex)
        {
            if (this.ExternalCallsMade.ContainsKey(stepIndex))
                return this.ExternalCallsMade[stepIndex];

            return null;
        }

        internal void Reset()
        {
            this.Arguments = EmptyArguments.Instance;

            this.Tickets.Clear();
            this.Timeouts.Clear();
            this.Iterators.Clear();
            this.Intervals.Clear();
            this.CycleCounters.Clear();

            this.ExternalCallsMade.Clear();
            this.AsyncExternalCallCount = 0;
            this.AsyncExternalCallsMade.Clear();

            (this.Vars as ICollection<KeyValuePair<string, object>>).Clear();

            this.CoroutineState = null;
        }

        /// <summary>
        /// Missing or null entries are skipped, so any step index is accepted even if it appears in
        /// none of the maps.
        /// </summary>
        internal void Reset(int stepIndex)
        {
            if (this.Tickets.TryGetValue(stepIndex, out var ticket))
                ticket?.Reset();

            if (this.Timeouts.TryGetValue(stepIndex, out var timeout) && timeout != null)
                timeout.Reset();

            if (this.Intervals.TryGetValue(stepIndex, out var interval) && interval != null)
                interval.Reset();

            if (this.Iterators.TryGetValue(stepIndex, out var iterator))
                iterator?.Reset();

            if (this.CycleCounters.TryGetValue(stepIndex, out var counter))
                counter?.Reset();
        }
    }
}
