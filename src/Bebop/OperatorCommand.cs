/*
 * Defines counted and timed loop commands: one that runs for a length, one that cycles at an
 * interval, and one that iterates over integer indices. The indices come from constants, a count
 * function, or a callback that reports first, last and step. Each setting is kept as either a
 * fixed value or a function, and each command registers itself with its program when built.
 */
namespace Selvedex.Bebop
{
	public sealed class ForCommand : ProgramCommand, ITimeoutCommand, IIntervalCommand
	{
		float ITimeoutCommand.Length => Length;
		ProgramFloatFunction ITimeoutCommand.LengthSource => LengthSource;
		float IIntervalCommand.Interval => Interval;
		ProgramFloatFunction IIntervalCommand.IntervalSource => IntervalSource;
		/// <summary>
		/// Readonly fields keep their initializers when a constructor skips them, so the function
		/// constructor leaves Length at -1.
		/// </summary>
		internal readonly float Length = -1f;
		internal readonly ProgramFloatFunction LengthSource;
		internal float Interval = -1f;
		internal ProgramFloatFunction IntervalSource;
		internal ForCommand(IProgramLinker program, float length) : base(Opcode.For, program)
		{
			Length = length;
		}
		internal ForCommand(IProgramLinker program, ProgramFloatFunction length) : base(Opcode.For, program)
		{
			LengthSource = length;
		}
      /// <summary>
      /// The value is stored as given, with no clamping to zero.
      /// </summary>
      public ForCommand withInterval(float length)
      {
         Interval = length;
         return this;
      }
      public ForCommand withInterval(ProgramFloatFunction length)
      {
         IntervalSource = length;
         return this;
      }
	}
	public sealed class CycleCommand : ProgramCommand, IIntervalCommand
	{
		float IIntervalCommand.Interval => Interval;
		ProgramFloatFunction IIntervalCommand.IntervalSource => IntervalSource;
		/// <summary>
		/// Only one of the two constructors runs, so the other field keeps its default of 0 or
		/// null.
		/// </summary>
		internal readonly float Interval;
		internal readonly ProgramFloatFunction IntervalSource;
        internal CycleCommand(IProgramLinker program, float interval) : base(Opcode.Cycle, program)
      {
          Interval = interval;
      }
		internal CycleCommand(IProgramLinker program, ProgramFloatFunction interval) : base(Opcode.Cycle, program)
		{
			IntervalSource = interval;
		}
   }
   public sealed class IterateCommand : ProgramCommand, IIntervalCommand
   {
      /// <summary>
      /// Shape of the callback passed to a ParameterSpecAction. If step is omitted, it is 1.
      /// </summary>
      public delegate void ParameterSpec(int first, int last, int step = 1);
      public delegate void ParameterSpecAction(Continuity continuity, ParameterSpec iterate);
      float IIntervalCommand.Interval => Interval;
		ProgramFloatFunction IIntervalCommand.IntervalSource => IntervalSource;
		/// <summary>
		/// These defaults apply when a constructor doesn't assign the field. The count-only
		/// constructor gives StartIndex 0 and Increment 1, and the function and callback
		/// constructors also keep Iterations at 1.
		/// </summary>
		internal readonly int Iterations = 1;
      internal readonly int StartIndex;
      internal readonly int Increment = 1;
		internal float Interval = -1;
		internal ProgramFloatFunction IntervalSource;
		internal readonly ParameterSpecAction ParametersSource;
		internal readonly ProgramIntegerFunction IterationsSource;
		internal IterateCommand(IProgramLinker program, int iterations) : base(Opcode.Iterate, program)
      {
         Iterations = iterations;
      }
      internal IterateCommand(IProgramLinker program, int iterations, int increment, int startIndex) : base(Opcode.Iterate, program)
      {
         Iterations = iterations;
         Increment = increment;
         StartIndex = startIndex;
      }
		internal IterateCommand(IProgramLinker program, ProgramIntegerFunction iterations) : base(Opcode.Iterate, program)
		{
			IterationsSource = iterations;
		}
		internal IterateCommand(IProgramLinker program, ParameterSpecAction parameters) : base(Opcode.Iterate, program)
		{
			ParametersSource = parameters;
		}
		public IterateCommand withInterval(float length)
      {
         Interval = length;
         return this;
      }
      public IterateCommand withInterval(ProgramFloatFunction length)
      {
         IntervalSource = length;
         return this;
      }
   }
}
