/*
 * Collects a program's steps, watches, setups and cleanups through the add methods, and exposes
 * the same lists for internal use.
 */
using System.Collections.Generic;

namespace Selvedex.Bebop
{
    internal interface IProgramLinker
    {
        void AddStep(ProgramCommand dot);
        void AddWatch(ProgramAction watch);

        void AddSetup(ProgramAction setup);
        void AddCleanup(ProgramAction cleanup);

        //INTERNAL USAGE
        List<ProgramAction> Watches { get; }
		List<ProgramCommand> Steps { get; }

		List<ProgramAction> Setups { get; }
		List<ProgramAction> Cleanups { get; }
	}
}
