/*
 * Defines the call-family commands a script builds: calls to a named procedure, coroutine calls,
 * calls that also carry a worker name (one with an optional timeout, one asynchronous with an
 * integer handle), asynchronous dynamic calls, and returns. Each command registers itself with its
 * program when constructed. Fluent methods then fill in handlers and limits and return the same
 * object, so they can be chained. Arguments come from either one object-valued function or one
 * tuple-valued function, fixed at construction. Several fluent methods return a base type, so the
 * order of calls in a chain matters.
 */
using System;

namespace Selvedex.Bebop
{
	public abstract class CallCommandProto : ProgramCommand, ICallReturnSite
	{
		internal readonly string ProcedureName;
		/// <summary>
		/// The constructor used decides which of these two is set. The name-only constructor leaves
		/// both null, so a call built without arguments has both null.
		/// </summary>
		internal readonly ProgramObjectFunction MonoArgumentSource;
		internal readonly ProgramTupleFunction MultiArgumentSource;
		internal ProgramObjectAction ReturnTarget;
		/// <summary>
		/// The explicit implementation exposes the handler to code holding the command as
		/// ICallReturnSite, while the field itself stays internal.
		/// </summary>
		ProgramObjectAction ICallReturnSite.ReturnTarget => ReturnTarget;

		internal CallCommandProto(Opcode op, IProgramLinker program, string procedure) : base(op, program)
		{
			ProcedureName = procedure;
		}
		/// <summary>
		/// Chains to the name-only constructor first, so ProcedureName is set on every path before
		/// the argument source is stored.
		/// </summary>
		internal CallCommandProto(Opcode op, IProgramLinker program, string procedure, ProgramObjectFunction argumentExpression) : this(op, program, procedure)
		{
			MonoArgumentSource = argumentExpression;
		}
		internal CallCommandProto(Opcode op, IProgramLinker program, string procedure, ProgramTupleFunction argumentExpression) : this(op, program, procedure)
		{
			MultiArgumentSource = argumentExpression;
		}
		/// <summary>
		/// Returns CallCommandProto, so call onYieldReturn or withTimeout before this one, because
		/// they can't be reached on the returned reference without a cast. A second call replaces
		/// the earlier handler.
		/// </summary>
		public CallCommandProto onReturn(ProgramObjectAction returnHandler)
		{
			ReturnTarget = returnHandler;
			return this;
		}
	}
	public sealed class CallCommand : CallCommandProto, ICallCoroutineSite
	{
		ProgramCoroutineAction ICallCoroutineSite.CoroutineTarget => CoroutineHandler;
		internal ProgramCoroutineAction CoroutineHandler;
		internal CallCommand(IProgramLinker program, string procedure) : base(Opcode.Call, program, procedure) {}
		internal CallCommand(IProgramLinker program, string procedure, ProgramObjectFunction argumentExpression) : base(Opcode.Call, program, procedure, argumentExpression) {}
		internal CallCommand(IProgramLinker program, string procedure, ProgramTupleFunction argumentExpression) : base(Opcode.Call, program, procedure, argumentExpression) {}
		/// <summary>
		/// Returns CallCommand, so onReturn can still follow in the same chain.
		/// </summary>
		public CallCommand onYieldReturn(ProgramCoroutineAction coroutineHandler)
		{
			CoroutineHandler = coroutineHandler;
			return this;
		}
	}
	public sealed class CoroutineCallCommand : ProgramCommand, ICallCoroutineSite
	{
		ProgramCoroutineAction ICallCoroutineSite.CoroutineTarget => CoroutineHandler;
		internal ProgramCoroutineFunction CoroutineSource;
		internal ProgramCoroutineAction CoroutineHandler;
		internal CoroutineCallCommand(IProgramLinker program, ProgramCoroutineFunction coroutineIn) : base(Opcode.CoroutineCall, program)
		{
			this.CoroutineSource = coroutineIn;
		}
		/// <summary>
		/// Returns ProgramCommand, so this ends a fluent chain.
		/// </summary>
		public ProgramCommand onYieldReturn(ProgramCoroutineAction coroutineOut)
		{
			CoroutineHandler = coroutineOut;
			return this;
		}
	}
	public abstract class ExternalCallCommandProto : CallCommandProto
	{
		internal readonly string WorkerName;
		internal ExternalCallCommandProto(Opcode op, IProgramLinker program, string worker, string procedure) : base(op, program, procedure)
		{
			WorkerName = worker;
		}
		internal ExternalCallCommandProto(Opcode op, IProgramLinker program, string worker, string procedure, ProgramObjectFunction argumentExpression) : base(op, program, procedure, argumentExpression)
		{
			WorkerName = worker;
		}
		internal ExternalCallCommandProto(Opcode op, IProgramLinker program, string worker, string procedure, ProgramTupleFunction argumentExpression) : base(op, program, procedure, argumentExpression)
		{
			WorkerName = worker;
		}
	}
	public sealed class ExternalCallCommand : ExternalCallCommandProto, ITimeoutCommand
	{
		/// <summary>
		/// A Timeout still at its initial -1 means withTimeout(float) was never called, because
		/// that method clamps to zero or more.
		/// </summary>
		float ITimeoutCommand.Length => Timeout;
		ProgramFloatFunction ITimeoutCommand.LengthSource => TimeoutSource;
		// External procedure calls allow for setting up a timeout limit and an optional handler to execute in the event of said timeout, all prior to the call being issued.
		internal float Timeout { get; set; } = -1;
		internal ProgramFloatFunction TimeoutSource;
		internal ProgramAction Fallback { get; set; } = null;
		internal ExternalCallCommand(IProgramLinker program, string worker, string procedure) : base(Opcode.ExternalCall, program, worker, procedure) {}
		internal ExternalCallCommand(IProgramLinker program, string worker, string procedure, ProgramObjectFunction argumentExpression) : base(Opcode.ExternalCall, program, worker, procedure, argumentExpression) {}
		internal ExternalCallCommand(IProgramLinker program, string worker, string procedure, ProgramTupleFunction argumentExpression) : base(Opcode.ExternalCall, program, worker, procedure, argumentExpression) {}
		// Timeout.
		public ExternalCallCommand withTimeout(float length)
		{
			// Negative lengths are clamped, so withTimeout(-5) stores 0 rather than leaving the
			// initial -1.
			Timeout = Math.Max(0f, length);
			return this;
		}
		public ExternalCallCommand withTimeout(ProgramFloatFunction length)
		{
			TimeoutSource = length;
			return this;
		}
		/// <summary>
		/// A null fallback leaves any earlier fallback in place rather than clearing it. The length
		/// then goes through the single-argument overload, so clamping still happens.
		/// </summary>
		public ExternalCallCommand withTimeout(float length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
		public ExternalCallCommand withTimeout(ProgramFloatFunction length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
	}
	public sealed class AsyncCallCommand : ExternalCallCommandProto
	{
		// AsyncCall doesn't set 'Timeout' because:
		//  1) may mislead the scripter about the true nature of the call
		//  2) may be undesirable or else not supported
		internal ProgramIntegerAction AwaitableHandleTarget;
		internal AsyncCallCommand(IProgramLinker program, string worker, string procedure) : base(Opcode.AsyncCall, program, worker, procedure) {}
		internal AsyncCallCommand(IProgramLinker program, string worker, string procedure, ProgramObjectFunction argumentExpression) : base(Opcode.AsyncCall, program, worker, procedure, argumentExpression) {}
		internal AsyncCallCommand(IProgramLinker program, string worker, string procedure, ProgramTupleFunction argumentExpression) : base(Opcode.AsyncCall, program, worker, procedure, argumentExpression) {}
		/// <summary>
		/// Stores where the integer handle of the asynchronous call goes. It returns
		/// AsyncCallCommand, so onReturn may still follow.
		/// </summary>
		public AsyncCallCommand withAwaitable(ProgramIntegerAction handleTarget)
		{
			AwaitableHandleTarget = handleTarget;
			return this;
		}
	}
	/// <summary>
	/// Holds only a binder and a handle target, with no return handler or timeout.
	/// </summary>
	public sealed class DynamicAsyncCallCommand : DynamicCallCommandProto
	{
		internal ProgramIntegerAction AwaitableHandleTarget;
		internal DynamicAsyncCallCommand(IProgramLinker program, DynamicInvocationBinder binder) : base(Opcode.DynamicAsyncCall, program, binder) {}
		/// <summary>
		/// Returns ProgramCommand, so this ends a fluent chain.
		/// </summary>
		public ProgramCommand withAwaitable(ProgramIntegerAction handleTarget)
		{
			AwaitableHandleTarget = handleTarget;
			return this;
		}
	}
	public sealed class ReturnCommand : ProgramCommand
	{
		internal ProgramObjectFunction ReturnValueSource;
		internal bool chainLastReturn = false;
		/// <summary>
		/// Without a value function, ReturnValueSource stays null.
		/// </summary>
		internal ReturnCommand(IProgramLinker program) : base(Opcode.Return, program) {}
		internal ReturnCommand(IProgramLinker program, ProgramObjectFunction returnValue) : base(Opcode.Return, program)
		{
			ReturnValueSource = returnValue;
		}
	}
}
