/*
 * Describes what can be read about a worker or a work group: its name, arguments and return value,
 * state predicates, step and watch counts, timekeeping, modes, peers, shared public data and
 * output device. WorkGroup implements it as well and returns null or fixed values for the members
 * that apply only to a single worker, such as Name, Group, Peer and RequestControl.
 */
using System.Runtime.CompilerServices;
using Selvedex.Core;

namespace Selvedex.Bebop
{
    public interface IWorkerPublicInfo
    {
		//Read-only properties:
		string Name { get; }
		ITuple Arguments { get; }
		object ReturnValue { get; }

		//Worker group level:
		ITimekeeper Timekeeper { get; }

        //Predicates:
        bool IsStarted { get; }
        bool IsPaused { get; }
        bool IsAborted { get; }
        bool IsDone { get; }
        bool IsFinished { get; } //IsDone || IsAborted
        bool IsContinuable { get; }
        bool IsSetup { get; }

        //Counts:
        int StepCount { get; }
        int StepsTaken { get; }
        int WatchCount { get; }

		//Timekeeping:
		double TotalElapsed { get; }
        int TotalContinues { get; }

        //Modes:
        bool IsTransient { get; }
        bool IsVital { get; }

        //Peers:
        IWorkerPublicInfo Group { get; }
		IWorkerPublicInfo Peer(string name);

		//Public properties:
		dynamic Public { get; }
		IWorkerOutputDevice Output { get; }

		//Un- restrictable control exported!
		IWorkerControl RequestControl();
	}
}
