/*
 * Defines calls resolved through a DynamicInvocationBinder instead of a procedure name. A shared
 * base stores the binder, and a synchronous call adds an optional return handler, timeout and
 * timeout fallback. The command registers itself with its program on construction and is
 * configured afterward through fluent methods.
 */
using System.Dynamic;

namespace Selvedex.Bebop
{
	public abstract class DynamicCallCommandProto : ProgramCommand
	{
		internal DynamicInvocationBinder InvocationBinder;
		internal DynamicCallCommandProto(Opcode op, IProgramLinker program, DynamicInvocationBinder binder) : base(op, program)
		{
			InvocationBinder = binder;
		}
	}
	public sealed class DynamicCallCommand : DynamicCallCommandProto, ICallReturnSite, ITimeoutCommand
	{
		float ITimeoutCommand.Length => Timeout;
		ProgramFloatFunction ITimeoutCommand.LengthSource => TimeoutSource;
		ProgramObjectAction ICallReturnSite.ReturnTarget => ReturnTarget;

      // External procedure calls allow for setting up a timeout limit and an optional handler to execute in the event of said timeout, all prior to the call being issued.
      internal float Timeout { get; set; } = -1;
		internal ProgramFloatFunction TimeoutSource;
		internal ProgramAction Fallback { get; set; } = null;
		internal ProgramObjectAction ReturnTarget;

		internal DynamicCallCommand(IProgramLinker program, DynamicInvocationBinder binder) : base(Opcode.DynamicCall, program, binder)
		{}
		/// <summary>
		/// Every fluent method here returns ProgramCommand, so only one can be chained on a new
		/// command without a cast. Keep a DynamicCallCommand reference to set both a return handler
		/// and a timeout.
		/// </summary>
		public ProgramCommand onReturn(ProgramObjectAction returnHandler)
		{
			ReturnTarget = returnHandler;
			return this;
		}
		public ProgramCommand withTimeout(float length)
		{
			// Clamped, so a negative length stores 0.
			Timeout = System.Math.Max(0f, length);
			return this;
		}
		public ProgramCommand withTimeout(ProgramFloatFunction length)
		{
			TimeoutSource = length;
			return this;
		}
		public ProgramCommand withTimeout(float length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
		public ProgramCommand withTimeout(ProgramFloatFunction length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
	}
}
