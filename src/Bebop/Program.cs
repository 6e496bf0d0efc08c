/*
 * Holds a program as four lists: watch, setup and cleanup actions plus the ordered command steps.
 * Build creates an empty program and hands its Start command to the builder delegate. Commands
 * created from expressions receive the program as their IProgramLinker. Its Add methods append to
 * these lists in call order.
 */
using Selvedex.Bebop.Execution;
using System.Collections.Generic;

namespace Selvedex.Bebop
{
    public sealed class Program : IProgramLinker
    {
        /// <summary>
        /// These are initial list capacities only; the lists grow past them.
        /// </summary>
        private const int Action_Default_Capacity = 5;
        private const int Command_Default_Capacity = 10;

        public StartCommand Start
        {
            get;
            private set;
        }

        internal readonly List<ProgramAction> Watches = new List<ProgramAction>(Action_Default_Capacity);
        internal readonly List<ProgramAction> Setups = new List<ProgramAction>(Action_Default_Capacity);
        internal readonly List<ProgramAction> Cleanups = new List<ProgramAction>(Action_Default_Capacity);
        internal readonly List<ProgramCommand> Steps = new List<ProgramCommand>(Command_Default_Capacity);

        internal Program()
        {
            Start = new StartCommand(this);
        }

        public static Program Build(ProgramStartAction builder)
        {
            var program = new Program();
            builder(program.Start);
            return program;
        }

        /// <summary>
        /// Chaining to the parameterless constructor creates Start before the given arrays are
        /// appended.
        /// </summary>
        internal Program(ProgramAction[] watches, ProgramCommand[] steps, ProgramAction[] setups, ProgramAction[] cleanups) : this()
        {
            Watches.AddRange(watches);
            Steps.AddRange(steps);
            Setups.AddRange(setups);
            Cleanups.AddRange(cleanups);
        }

        /// <summary>
        /// Leaves Steps holding only Start, so later steps are appended after it again.
        /// </summary>
        internal void Clear()
        {
            Watches.Clear();
            Setups.Clear();
            Cleanups.Clear();
            Steps.Clear();
            Steps.Add(Start);
        }

        void IProgramLinker.AddWatch(ProgramAction watch)
        {
            Watches.Add(watch);
        }

        void IProgramLinker.AddStep(ProgramCommand step)
        {
            Steps.Add(step);
        }

        void IProgramLinker.AddSetup(ProgramAction setup)
        {
            Setups.Add(setup);
        }

        void IProgramLinker.AddCleanup(ProgramAction cleanup)
        {
            Cleanups.Add(cleanup);
        }

        List<ProgramAction> IProgramLinker.Watches => Watches;

        List<ProgramCommand> IProgramLinker.Steps => Steps;

        List<ProgramAction> IProgramLinker.Setups => Setups;

        List<ProgramAction> IProgramLinker.Cleanups => Cleanups;
    }
}
