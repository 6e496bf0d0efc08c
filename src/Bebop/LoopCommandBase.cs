/*
 * Base for loop commands built from a predicate, with fluent setters for a timeout, an optional
 * fallback action and a polling interval, each given either as a fixed number or as a function.
 */
using System;
using System.Linq;

namespace Selvedex.Bebop
{
	public abstract class LoopCommandBase : ProgramCommand, IIntervalCommand, ITimeoutCommand
	{
		internal readonly ProgramPredicate Condition;
		internal ProgramFloatFunction TimeoutSource;
		internal ProgramFloatFunction IntervalSource;
		float ITimeoutCommand.Length => Timeout;
		ProgramFloatFunction ITimeoutCommand.LengthSource => TimeoutSource;
		internal ProgramAction Fallback { get; set; }
		float IIntervalCommand.Interval => Interval;
		ProgramFloatFunction IIntervalCommand.IntervalSource => IntervalSource;

		/// <summary>
		/// The float setters clamp to zero and so never produce this -1 default; for example,
		/// withTimeout(-3) stores 0.
		/// </summary>
		internal float Timeout { get; set; } = -1.0f;
		internal float Interval { get; set; } = -1.0f;
		internal bool ExpectedConditionResult { get; set; } = true;

		internal LoopCommandBase(Opcode op, IProgramLinker program, ProgramPredicate condition) : base(op, program)
		{
			Condition = condition;
		}

		public LoopCommandBase withTimeout(float length)
		{
			Timeout = Math.Max(0, length);
			return this;
		}

		/// <summary>
		/// The function form goes into its own field and leaves the fixed Timeout untouched, so
		/// both can be set at once.
		/// </summary>
		public LoopCommandBase withTimeout(ProgramFloatFunction length)
		{
			TimeoutSource = length;
			return this;
		}

		public LoopCommandBase withTimeout(float length, ProgramAction fallback)
		{
			// A null fallback keeps any fallback set earlier instead of clearing it.
			if (!(fallback is null))
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}

		public LoopCommandBase withTimeout(ProgramFloatFunction length, ProgramAction fallback)
		{
			if (!(fallback is null))
			{
				Fallback = fallback;
			}
			return withTimeout(length);
		}

		public LoopCommandBase withInterval(float length)
		{
			Interval = Math.Max(0, length);
			return this;
		}

		public LoopCommandBase withInterval(ProgramFloatFunction length)
		{
			IntervalSource = length;
			return this;
		}
	}
}
