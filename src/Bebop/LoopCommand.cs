/*
 * Defines conditional loop and await commands, which differ only in opcode. They share a base that
 * holds the predicate, an optional timeout with fallback and an optional interval. All fluent
 * setters return the base type, so they can be chained in any order.
 */
using System;

namespace Selvedex.Bebop
{
	public abstract class LoopCommandProto : ProgramCommand, IIntervalCommand, ITimeoutCommand
	{
		float ITimeoutCommand.Length => Timeout;
		ProgramFloatFunction ITimeoutCommand.LengthSource => TimeoutSource;
		internal readonly ProgramPredicate Condition;
		/// <summary>
		/// Timeout and Interval start at -1. The float setters clamp to zero or more, so -1 remains
		/// only when no constant was given.
		/// </summary>
		internal float Timeout { get; set; } = -1;
		internal ProgramFloatFunction TimeoutSource;
		internal ProgramAction Fallback { get; set; } = null;
		float IIntervalCommand.Interval => Interval;
		ProgramFloatFunction IIntervalCommand.IntervalSource => IntervalSource;
		internal float Interval { get; set; } = -1;
		internal ProgramFloatFunction IntervalSource;
		/// <summary>
		/// Starts true, and no constructor or setter in this file changes it.
		/// </summary>
		internal bool ExpectedConditionResult { get; set; } = true;
		internal LoopCommandProto(Opcode op, IProgramLinker program, ProgramPredicate condition) : base(op, program)
		{
			Condition = condition;
		}
		public LoopCommandProto withTimeout(float length)
		{
			Timeout = Math.Max(0f, length);
			return this;
		}
		public LoopCommandProto withTimeout(ProgramFloatFunction length)
		{
			TimeoutSource = length;
			return this;
		}
		/// <summary>
		/// A null fallback keeps any earlier one. The length then goes through the clamping
		/// overload.
		/// </summary>
		public LoopCommandProto withTimeout(float length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
		public LoopCommandProto withTimeout(ProgramFloatFunction length, ProgramAction fallback)
		{
			if (fallback != null)
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}
		public LoopCommandProto withInterval(float length)
		{
			Interval = Math.Max(0f, length);
			return this;
		}
		public LoopCommandProto withInterval(ProgramFloatFunction length)
		{
			IntervalSource = length;
			return this;
		}
	}
	public sealed class AwaitCommand : LoopCommandProto
	{
		internal AwaitCommand(IProgramLinker program, ProgramPredicate condition) : base(Opcode.Await, program, condition) {}
	}
	public sealed class LoopCommand : LoopCommandProto
	{
		internal LoopCommand(IProgramLinker program, ProgramPredicate condition) : base(Opcode.Loop, program, condition) {}
	}
}
