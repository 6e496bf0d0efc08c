/*
 * Tracks a coroutine bound to one call frame. The constructor links the state and the frame in
 * both directions, and UpdateCaller points the frame's control at the caller's step with the jump
 * one step later. Complete records the return value, breaks the link in both directions and drops
 * the unstacked frames. After Complete, CallFrame is null, so UpdateCaller must not be called
 * again.
 */
using System.Collections.Generic;

namespace Selvedex.Bebop.Execution
{
    internal sealed class CoroutineState : ICoroutineState
    {
        public object ReturnValue { get; internal set; }
        public int YieldCount { get; internal set; }
        public bool IsComplete { get; internal set; }

        internal CallFrame CallFrame;
        internal int YieldReturnIndex;
        internal readonly Stack<JumpFrame> Unstacked = new Stack<JumpFrame>();

        internal CoroutineState(CallFrame callFrame)
        {
            this.CallFrame = callFrame;
            callFrame.CoroutineState = this;
        }

        internal void UpdateCaller(int callerStepIndex)
        {
            CallFrame.ControlIndex = callerStepIndex;
            // Example: caller step 7 gives ControlIndex 7 and JumpIndex 8.
            CallFrame.JumpIndex = 1 + callerStepIndex;
        }

        internal void Complete(object returnValue = null)
        {
            this.IsComplete = true;
            this.CallFrame.CoroutineState = null;
            this.CallFrame = null;
            this.Unstacked.Clear();
            this.ReturnValue = returnValue;
        }
    }
}
