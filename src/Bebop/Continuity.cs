/*
 * Per-worker execution context handed to program delegates. It shares the worker's Data and Public
 * objects and tracks the current call frame. It forwards cycle, iterator, timer and switch lookups
 * to the worker's internal state. EnterContinue and ExitContinue bracket a continuation,
 * EnterProcedureCall and ExitProcedureCall push and pop CallStack to move CurrentFrame, and Reset
 * returns everything to the main scope.
 */
using Selvedex.Bebop.Execution;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop
{
    public sealed class Continuity
    {
        public enum Modes { Unknown, Setup, Watch, Program, Cleanup }

        internal bool abortDeclared = false;
        internal bool continuedNormal = false;
        internal Stack<CallFrame> CallStack = new Stack<CallFrame>();

        public readonly IWorkerPublicInfo Worker;
        private readonly IWorkerInternalInfo Internal;

        private readonly CallFrame MainScope;
        internal CallFrame CurrentFrame;

        public readonly object Public;
        public readonly object Data;

        public object ReturnValue;

        public bool Continued => continuedNormal;
        public float LastElapsed { get; internal set; }

        public IWorkerPublicInfo Group => Worker.Group;

        public IWorkerPublicInfo Peer(string name)
        {
            return Worker.Peer(name);
        }

        public Modes Mode { get; internal set; } = Modes.Unknown;

        /// <summary>
        /// Compares by reference against the frame captured at construction.
        /// </summary>
        public bool IsInMainScope => CurrentFrame == MainScope;
        public bool IsInCall => CurrentFrame != MainScope;
        public bool IsInExternalCall => CurrentFrame.IsExternal;
        public bool IsInLocalCall => CurrentFrame.IsLocal;
        /// <summary>
        /// The &amp;&amp; short-circuit keeps the cast from running on frames that are not
        /// external.
        /// </summary>
        public bool IsCancelledByCaller => CurrentFrame.IsExternal && (CurrentFrame as ExternalCallFrame).Request.Status == ExternalCallStatus.CancelledByCaller;

        public IExternalCallAwaitable AsyncCall(int handle)
        {
            if(!CurrentFrame.AsyncExternalCallsMade.ContainsKey(handle))
            {
                return null;
            }
            return CurrentFrame.AsyncExternalCallsMade[handle];
        }

        /// <summary>
        /// Looks up handle AsyncExternalCallCount - 1, so with a count of 3 it asks for handle 2;
        /// an absent handle yields null.
        /// </summary>
        public IExternalCallAwaitable LastAsyncCall => AsyncCall(CurrentFrame.AsyncExternalCallCount - 1);

        public bool HasPublicNamed(string name)
        {
            return (Public as IDictionary<string, object>).ContainsKey(name);
        }

        public IDictionary<string, object> PublicDictionary => Public as IDictionary<string, object>;

        public bool HasData(string name)
        {
            return (Data as IDictionary<string, object>).ContainsKey(name);
        }

        public IDictionary<string, object> DataDictionary => Data as IDictionary<string, object>;

        /// <summary>
        /// Returns defaultValue both when the key is missing and when the stored value is not a T,
        /// e.g. a stored string read as int.
        /// </summary>
        public T GetData<T>(string name, T defaultValue)
        {
            if (!DataDictionary.ContainsKey(name))
            {
                return defaultValue;
            }
            return DataDictionary[name] is T value ? value : defaultValue;
        }

        public T GetData<T>(string name)
        {
            return GetData(name, default(T));
        }

        public void SetData<T>(string name, T value)
        {
            DataDictionary[name] = value;
        }

        public void DropData(string name)
        {
            DataDictionary.Remove(name);
        }

        public object Vars => CurrentFrame.Vars;

        public bool HasVarNamed(string name)
        {
            return (Vars as IDictionary<string, object>).ContainsKey(name);
        }

        public IDictionary<string, object> VarsDictionary => Vars as IDictionary<string, object>;

        public ITuple Arguments => CurrentFrame.Arguments;

        /// <summary>
        /// Out-of-range indices and null entries yield defaultValue, but a non-null value of
        /// another type makes the cast throw.
        /// </summary>
        public T Argument<T>(int index, T defaultValue = default)
        {
            if(index < 0 || index >= CurrentFrame.Arguments.Length)
            {
                return defaultValue;
            }
            if(CurrentFrame.Arguments[index] == null)
            {
                return defaultValue;
            }
            return (T) CurrentFrame.Arguments[index];
        }

        public bool HasReturnValue => ReturnValue != null;

        /// <summary>
        /// Null gives default(T); any other value is cast directly and throws if it is not a T.
        /// </summary>
        public T ReturnValueAs<T>()
        {
            if(ReturnValue == null)
            {
                return default(T);
            }
            return (T)ReturnValue;
        }

        public int CycleCount => Internal.GetCurrentCycleCount();

        /// <summary>
        /// Each read and write resolves the iterator the worker reports as current within the
        /// current call frame, so iterators in different frames keep separate indices; reads give 0
        /// when none is registered.
        /// </summary>
        public int IteratorIndex
        {
            get
            {
                var itrIndex = Internal.GetCurrentIterateIndex();
                if(!CurrentFrame.Iterators.ContainsKey(itrIndex))
                {
                    return 0;
                }
                return CurrentFrame.Iterators[itrIndex].Index;
            }
            set
            {
                var itrIndex = Internal.GetCurrentIterateIndex();
                var iterator = CurrentFrame.Iterators.ContainsKey(itrIndex) ? CurrentFrame.Iterators[itrIndex] : null;
                // Assigning when no iterator is registered for the current key is silently
                // ignored.
                if (iterator == null)
                {
                    return;
                }
                iterator.Index = value;
            }
        }

        public int OuterIteratorIndex(int n)
        {
            // The worker maps n to an iterator key; 0 is returned when that key has no iterator in
            // this frame.
            var itrIndex = Internal.GetOuterIterateIndex(n);
            if (!CurrentFrame.Iterators.ContainsKey(itrIndex))
            {
                return 0;
            }
            return CurrentFrame.Iterators[itrIndex].Index;
        }

        public double ElapsedFor
        {
            get
            {
                // Elapsed of the current For timer in this frame, or 0 when none is registered.
                var nestIndex = Internal.GetCurrentForIndex();
                if (!CurrentFrame.Timeouts.ContainsKey(nestIndex))
                {
                    return 0;
                }
                return CurrentFrame.Timeouts[nestIndex].Elapsed;
            }
        }

        public object SwitchValue => Internal.GetCurrentSwitchValue();

        public T SwitchValueAs<T>()
        {
            // Returns default when the switch value is null or not a T.
            return Internal.GetCurrentSwitchValue() is T value ? value : default;
        }

        internal Continuity(Worker worker)
        {
            Worker = worker;
            Internal = worker;
            Data = Internal.Data;
            Public = worker.Public;
            MainScope = worker.MainScope;
            CurrentFrame = worker.MainScope;
        }

        /// <summary>
        /// Clears per-run state and the call stack but keeps the contents of Data and Public.
        /// </summary>
        internal void Reset()
        {
            Mode = Modes.Unknown;
            LastElapsed = 0;
            abortDeclared = false;
            continuedNormal = false;
            CurrentFrame = MainScope;
            ReturnValue = null;
            CallStack.Clear();
        }

        public bool IsPauseDeclared => Worker.IsPaused;

        public bool IsAbortDeclared => abortDeclared;

        public void DeclarePause()
        {
            // Pause goes through the worker's control object, while abort is only a local flag;
            // IsPauseDeclared reads the worker, not state held here.
            Worker.RequestControl().Pause();
        }

        public void DeclareAbort()
        {
            abortDeclared = true;
        }

        /// <summary>
        /// Both flags are cleared at the start of every continuation, so a DeclareAbort lasts only
        /// until the next EnterContinue.
        /// </summary>
        internal void EnterContinue(float elapsed)
        {
            LastElapsed = elapsed;
            abortDeclared = false;
            continuedNormal = false;
        }

        internal void ExitContinue(bool continued)
        {
            continuedNormal = continued;
        }

        internal void EnterProcedureCall(CallFrame callFrame)
        {
            CallStack.Push(callFrame);
            CurrentFrame = callFrame;
        }

        /// <summary>
        /// Pops the finished frame and resumes the one beneath it, or MainScope when none remains;
        /// ReturnValue is set even when the stack was already empty.
        /// </summary>
        internal void ExitProcedureCall(object returnValue)
        {
            if (CallStack.Count > 0)
            {
                CallStack.Pop();
                if (CallStack.Count > 0)
                {
                    CurrentFrame = CallStack.Peek();
                }
                else
                {
                    CurrentFrame = MainScope;
                }
            }
            ReturnValue = returnValue;
        }

        public void Print(object message)
        {
            Worker.Output.OutputLinedItem(message);
        }

        public void Output(object message)
        {
            Worker.Output.OutputDirectItem(message);
        }
    }
}
