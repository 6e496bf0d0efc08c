/*
 * Interprets a flat array of program commands a slice at a time, one Continue call per tick, for
 * workers that can call one another's public procedures. A program is loaded through Program or
 * StoreProgram as steps, watches, setups and cleanups. Each Continue runs the setups once, turns
 * at most one queued request from a peer into a call frame, runs the watches, then dispatches
 * steps by opcode until adhesion, a yield, a hold, a pause, an abort or the end stops it. Clause
 * bounds are found by scanning for claused opcodes and Begin/End markers and are cached by control
 * index. A stack of jump frames tracks open clauses, loops and calls, while per-step timers,
 * tickets and iterators live in the current call frame of Continuity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using IFS = Selvedex.Core;

using Selvedex.Bebop.Execution;
using Selvedex;

namespace Selvedex.Bebop
{
	/// <summary>
	/// The explicitly implemented interface members further down each expose a narrow view (public,
	/// internal, debug, control, timekeeping) of the same private state.
	/// </summary>
	public sealed class Worker
		: IWorkerPublicInfo, IWorkerInternalInfo, IWorkerDebugInfo, IWorkerControl, IFS.ITimekeeper

	{
		/// <summary>
		/// Level of "tightness" -- with the lowest being <see cref="Loose"/>, the medium being <see cref="Normal"/>, and the highest being <see cref="Tight"/>.
		/// The higher adhesion is, the more commands/steps that a <see cref="Worker"/> runs per call to <see cref="Worker.Continue"/> – i.e, per tick / logic frame.
		/// </summary>
		public enum StepAdhesion
		{
			/// <summary>
			/// Adhesion is applied after each step: Loose stops the Continue after one step, Normal
			/// continues only while the step asked to step again and under the per-Continue cap,
			/// and Tight continues whatever the step asked.
			/// </summary>
			Loose = -1,
			Normal = 0,
			Tight = 1,
		};

		/// <summary>
		/// Defaults to 150; the setter tells the owning WorkGroup to re-sort its workers on every
		/// assignment, even of an unchanged value, and does nothing more when the worker has no
		/// group.
		/// </summary>
		private byte _priority = 150;
		public byte Priority
		{
			get => _priority;
			set
			{
				_priority = value;
				
				WorkGroup?.RefreshWorkerOrder();
			}
		}
		public string Name { get; set; }
		public bool IsTransient { get; set; }
		public bool IsAmbient { get; set; }
		/// <summary>
		/// True only when the worker is ambient and not transient; assigning writes both flags, so
		/// assigning false leaves the worker transient and not ambient.
		/// </summary>
		public bool IsDaemon
		{
			get => !IsTransient && IsAmbient;
			set
			{
				IsTransient = !value;
				IsAmbient = value;
			}
		}
		public bool IsVital { get; set; }
		public WorkGroup WorkGroup { get; internal set; }

		public static string GenerateUniqueName()
		{
			// The "B" format gives the GUID as 32 hex digits with hyphens inside braces.
			return Guid.NewGuid().ToString("B");
		}

		public ITuple Arguments
		{
			// Arguments live on MainScope, the frame that program-level steps run in, so Restart
			// resetting MainScope affects them.
			get => MainScope.Arguments;
			set => MainScope.Arguments = value;
		}
		/// <summary>
		/// Set by a Return or YieldReturn at program level, and cleared to null by Restart.
		/// </summary>
		public object ReturnValue { get; internal set; }


		/// <summary>
		/// Handed to every program delegate; it also stores the abort flag and the current call
		/// frame that all per-step state is keyed into.
		/// </summary>
		public readonly Continuity Continuity;

		/// <summary>
		/// Cached copies of the array lengths; IsDone and the step loop compare NextStepIndex
		/// against _StepCount.
		/// </summary>
		private int _WatchCount;
		private int _StepCount;
		/// <summary>
		/// The program counter: the index into Steps of the next command to dispatch; any value at
		/// or past _StepCount means the program has finished.
		/// </summary>
		private int NextStepIndex;
		/// <summary>
		/// The effective adhesion for the current step, refreshed by SyncAdhesion from
		/// AdhesionStack or from Settings.
		/// </summary>
		private StepAdhesion Adhesion;

		public readonly WorkerSettings Settings = new WorkerSettings();
		public IWorkerOutputDevice Output = DummyOutputDevice.Singleton;

		/// <summary>
		/// Empty arrays make a new worker count as done (0 &gt;= 0) until a program is stored.
		/// </summary>
		private ProgramAction[] Watches = new ProgramAction[0];
		private ProgramCommand[] Steps = new ProgramCommand[0];
		private ProgramAction[] Setups = new ProgramAction[0];
		private ProgramAction[] Cleanups = new ProgramAction[0];

		/// <summary>
		/// Cleared only by PurgeProgram, so it survives Restart; programs reach it through
		/// IWorkerInternalInfo.Data.
		/// </summary>
		private readonly object Data = new ExpandoObject();
		/// <summary>
		/// Offered to peers through IWorkerPublicInfo.Public; no code here clears it.
		/// </summary>
		public readonly object Public = new ExpandoObject();

		/// <summary>
		/// Frames for open clauses, loops, switch cases and calls, innermost on top; most searches
		/// stop at the first CallFrame so they stay inside the current procedure call.
		/// </summary>
		private readonly Stack<JumpFrame> Stack = new Stack<JumpFrame>();

		/// <summary>
		/// Filled by other workers' MakeExternalCallRequest and MakeAsyncExternalCallRequest;
		/// drained one request per Continue by ProcessQueuedExternalCall.
		/// </summary>
		internal readonly Queue<ExternalCallRequest> ExternalCallRequests = new Queue<ExternalCallRequest>();
		/// <summary>
		/// The frame that program-level steps run in; its Vars are cleared before setups and after
		/// cleanups.
		/// </summary>
		internal readonly CallFrame MainScope = new CallFrame();

		/// <summary>
		/// Each Adhere step pushes its level and the end of its clause pops it, so the top entry is
		/// the innermost Adhere in effect.
		/// </summary>
		private readonly Stack<StepAdhesion> AdhesionStack = new Stack<StepAdhesion>();

		/// <summary>
		/// Jump frames are cached by their control step index, and procedures, labels and gotos by
		/// name or index, all of which refer to positions in the current Steps; Restart and
		/// StoreProgram therefore clear them.
		/// </summary>
		private readonly Dictionary<int, JumpFrame> JumpFrameCache = new Dictionary<int, JumpFrame>();
		private readonly Dictionary<string, ProcFrame> ProcFrameCache = new Dictionary<string, ProcFrame>();
		private readonly Dictionary<string, string> ProcPublicAliasCache = new Dictionary<string, string>();
		private readonly Dictionary<string, LabelInfo> LabelCache = new Dictionary<string, LabelInfo>();
		private readonly Dictionary<int, GotoInfo> GotoCache = new Dictionary<int, GotoInfo>();

		
		public Worker()
		{
			// Continuity needs the worker itself, so it can only be created here, not in a field
			// initializer.
			Continuity = new Continuity(this);
		}

		public void Reset()
		{
			// Unlike Restart, this also drops the loaded program and the private Data.
			PurgeProgram();
			Restart();
		}

		/// <summary>
		/// Rewinds the loaded program to its first step and clears every cache, frame, flag and
		/// counter so the next Continue runs setups again.
		/// </summary>
		public void Restart()
		{
			NextStepIndex = 0;

			Stack.Clear();
			JumpFrameCache.Clear();
			ProcFrameCache.Clear();
			ProcPublicAliasCache.Clear();
			LabelCache.Clear();
			GotoCache.Clear();

			AdhesionStack.Clear();

			IsPaused = false;
			IsAborted = false;

			IsSetup = false;
			IsCleanedUp = false;

			StepsTaken = 0;
			TotalElapsed = 0;
			TotalContinues = 0;

			Continuity.Reset();
			MainScope.Reset();

			(MainScope.Vars as ICollection<KeyValuePair<string, object>>).Clear();

			ReturnValue = null;
		}

		private void StoreProgram(IProgramLinker program)
		{
			// Resetting first guarantees that no cached frame or pending stack state from an
			// earlier program refers to indices in the new Steps.
			Reset();

			// Each sequence is copied into an array once so that steps can be addressed by index
			// during execution.
			Steps = program.Steps.ToArray();
			_StepCount = Steps.Length;

			Watches = program.Watches.ToArray();
			_WatchCount = Watches.Length;

			Setups = program.Setups.ToArray();
			Cleanups = program.Cleanups.ToArray();
		}
		/// <summary>
		/// Empties every program array and the private Data; does not touch the stack or caches, so
		/// it is only called through Reset, which restarts afterwards.
		/// </summary>
		private void PurgeProgram()
		{
			Steps = new ProgramCommand[0];
			_StepCount = 0;

			Watches = new ProgramAction[0];
			_WatchCount = 0;

			Setups = new ProgramAction[0];
			Cleanups = new ProgramAction[0];

			(Data as ICollection<KeyValuePair<string, object>>).Clear();
		}

		public void Program(ProgramStartAction startAction)
		{
			// The caller builds the program through program.Start; nothing runs until the result
			// is stored and Continue is called.
			Program program = new Program();
			startAction(program.Start);

			StoreProgram(program);
		}
		public Program EmitProgram()
		{
			// Wraps the arrays currently held, so a program emitted after PurgeProgram is empty.
			return new Program(Watches, Steps, Setups, Cleanups);
		}

		public static Worker Build(WorkerAction config)
		{
			Worker worker = new Worker();
			config(worker);
			return worker;
		}

		public void Abort()
		{
			// Only an unfinished program can be aborted; calling this after the last step has no
			// effect.
			if (IsDone == false)
				IsAborted = true;
		}

		public void Pause()
		{
			// A finished or aborted worker cannot be paused.
			if (IsFinished == false)
				IsPaused = true;
		}
		public bool Unpause()
		{
			// Returns true whenever the worker is unfinished, even if it was not paused, and false
			// once it is done or aborted.
			if (IsFinished == false)
			{

				if (IsPaused == true)
					IsPaused = false;

				return true;
			}

			return false;
		}

		public IFS.ITimekeeper Timekeeper => this;
		/// <summary>
		/// Timeouts created with this worker as their keeper read TotalElapsed, the sum of every
		/// elapsed value passed to a running Continue.
		/// </summary>
		double IFS.ITimekeeper.Elapsed => TotalElapsed;

		/// <summary>
		/// Counts program steps only, so a worker that has only run setups or watches is not yet
		/// started.
		/// </summary>
		public bool IsStarted => StepsTaken > 0;
		public bool IsPaused { get; private set; } = false;
		public bool IsAborted
		{
			// Stored in Continuity so that an abort declared while a delegate runs is seen by the
			// worker, which checks this flag after each delegate call.
			get => Continuity.abortDeclared;
			private set => Continuity.abortDeclared = value;
		}
		/// <summary>
		/// A worker whose program has ended is still not done while peers have requests queued on
		/// it, since Continue must still serve them.
		/// </summary>
		public bool IsDone => NextStepIndex >= _StepCount && ExternalCallRequests.Count == 0;
		public bool IsFinished => IsDone || IsAborted;
		/// <summary>
		/// Continue returns at once unless this is true.
		/// </summary>
		public bool IsContinuable => !IsDone && !IsPaused && !IsAborted;
		public bool IsSetup { get; private set; }
		public bool IsCleanedUp { get; private set; }

		public int StepCount => _StepCount;
		public int StepsTaken { get; private set; }
		public int WatchCount => _WatchCount;
		public double TotalElapsed { get; private set; }
		public int TotalContinues { get; private set; }

		object IWorkerPublicInfo.Public => Public;
		ITuple IWorkerPublicInfo.Arguments => MainScope.Arguments;
		object IWorkerPublicInfo.ReturnValue => ReturnValue;
		IWorkerPublicInfo IWorkerPublicInfo.Group => WorkGroup;
		IWorkerPublicInfo IWorkerPublicInfo.Peer(string name) => WorkGroup?[name];
		IWorkerOutputDevice IWorkerPublicInfo.Output => Output;
		IWorkerControl IWorkerPublicInfo.RequestControl() => this;

		object IWorkerInternalInfo.Data => Data;
		object IWorkerInternalInfo.Vars => MainScope.Vars;
		/// <summary>
		/// These query the stack of the current procedure call; each returns -1, null or 0 when no
		/// matching frame exists inside it.
		/// </summary>
		int IWorkerInternalInfo.GetCurrentIterateIndex() => FindTopmostCommandIndexOnStack<IterateCommand>(true);
		int IWorkerInternalInfo.GetOuterIterateIndex(int n) => FindNthTopmostCommandIndexOnStack<IterateCommand>(n, true);
		int IWorkerInternalInfo.GetCurrentForIndex() => FindTopmostCommandIndexOnStack<ForCommand>(true);
		object IWorkerInternalInfo.GetCurrentSwitchValue() => FindTopmostSwitchValueOnStack();
		int IWorkerInternalInfo.GetCurrentCycleCount() => FindTopmostCycleCountOnStack();

		int IWorkerDebugInfo.NextStepIndex => NextStepIndex;
		/// <summary>
		/// Reports NoOp for an out-of-range counter, such as after the program has ended.
		/// </summary>
		Opcode IWorkerDebugInfo.NextStepOpcode => (NextStepIndex < 0 || NextStepIndex >= StepCount) ? Opcode.NoOp : Steps[NextStepIndex].Opcode;
		int IWorkerDebugInfo.StackSize => Stack.Count;
		StepAdhesion IWorkerDebugInfo.Adhesion => Adhesion;
		int IWorkerDebugInfo.AdhesionStackSize => AdhesionStack.Count;

		void PerformSetups(in float elapsed)
		{
			(MainScope.Vars as ICollection<KeyValuePair<string, object>>).Clear();

			Continuity.Mode = Continuity.Modes.Setup;
			Continuity.LastElapsed = elapsed;

			// Setups run in order and stop at the first one that declares an abort; IsSetup is set
			// even then, so they are never re-run before a Restart.
			foreach (var sup in Setups)
			{
				sup(Continuity);

				if (Continuity.abortDeclared == true)
					break;
			}

			IsSetup = true;
		}
		void PerformCleanups(in float elapsed)
		{
			// Cleanups stop at the first abort too, but the variables are cleared afterwards so
			// every cleanup that runs can still read them.
			Continuity.Mode = Continuity.Modes.Cleanup;
			Continuity.LastElapsed = elapsed;

			foreach (var clu in Cleanups)
			{
				clu(Continuity);

				if (Continuity.abortDeclared == true)
					break;
			}

			(MainScope.Vars as ICollection<KeyValuePair<string, object>>).Clear();
			IsCleanedUp = true;
		}
		void PerformWatches(in float elapsed)
		{
			// Watches run on every Continue that gets this far, before any program step, and stop
			// at the first abort.
			Continuity.Mode = Continuity.Modes.Watch;
			Continuity.LastElapsed = elapsed;

			foreach (var wat in Watches)
			{
				wat(Continuity);

				if (IsAborted == true)
					break;
			}
		}

		public void Continue(float elapsed)
		{
			// Returns before the time and continue counters are touched, so a paused, aborted or
			// done worker accumulates no time.
			if (IsContinuable == false)
				return;

			// Every path below reaches ExitContinue at the EXIT label, so the enter and exit calls
			// always come in pairs once this line runs.
			Continuity.EnterContinue(elapsed);

			TotalElapsed += elapsed;
			TotalContinues++;

			// Perform setups and abort-out if prematurely aborted:
			if (IsSetup == false)
			{
				// Setups run on the first Continue after a Restart, before any queued request,
				// watch or step; an abort in a setup skips straight to abortion handling.
				PerformSetups(in elapsed);

				if (IsAborted == true)
					goto EXIT;
			}

			// Process and wait for mechanic-made requests:
			if (ExternalCallRequests.Count > 0)
				ProcessQueuedExternalCall();
			

			// Perform watches and abort-out if aborted in inner process:
			PerformWatches(in elapsed);			
			// By here, at most one queued peer request has become an ExternalCallFrame that moved
			// the counter to its procedure's first step, and the watches have run.
			if (IsAborted == true)
				goto EXIT;

			/// Step through the program until adhesion is loose or the program is done or aborted:


			// Run step-logic: 
			Continuity.Mode = Continuity.Modes.Program;
			{
				// STEP_AGAIN is each step's request to run another step in this Continue;
				// YIELD_OUT ends the Continue whatever the adhesion; HOLD means the step must run
				// again next Continue; extraAdhesion counts the steps taken in this Continue for
				// the Normal cap.
				bool STEP_AGAIN;
				bool YIELD_OUT = false;
				bool HOLD = false;
				int extraAdhesion = 0;
				bool STEP_AGAIN_OK;

				// Reads the innermost active Adhere level, or the configured default when no
				// Adhere clause is open.
				SyncAdhesion();

				do
				{
					// Preframe:
					int thisStepIndex = NextStepIndex;
					// Guards against a counter that is already past the end when the Continue
					// starts, such as after a served external call returns to the end.
					if (thisStepIndex >= _StepCount)
						break;
					ProgramCommand command = Steps[thisStepIndex];
					// Both flags are cleared before each step, so a step that sets neither makes
					// Normal adhesion stop; YIELD_OUT is not cleared because any true value ends
					// the loop.
					STEP_AGAIN = false;
					HOLD = false;
					switch (command.Opcode)
					{
						// Basic steps:
						case Opcode.Action: Execute(command as ActionCommand, ref STEP_AGAIN); break;
						// Block markers only advance the counter; ClingyNoOps decides whether
						// passing them costs the Continue's remaining steps.
						case Opcode.Marker: { NextStepIndex++; STEP_AGAIN = Settings.ClingyNoOps; } break;
						case Opcode.Wait: Execute(command as WaitCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						
						// Clausal steps:
						case Opcode.If: Execute(command as IfCommand, in thisStepIndex, ref STEP_AGAIN); break;
						// A false If lands on its Else, which steps into the else body; a true
						// If's jump frame carries the counter past the whole else clause, so the
						// Else is not reached.
						case Opcode.Else: { NextStepIndex++; STEP_AGAIN = Settings.ClingyNoOps; } break;
						case Opcode.Await: Execute(command as AwaitCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						case Opcode.Switch: Execute(command as SwitchCommand, in thisStepIndex, ref STEP_AGAIN); break;

						// Looping steps:
						case Opcode.Loop: Execute(command as LoopCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;

						// Procedural steps:
						case Opcode.Procedure: Execute(command as ProcedureCommand, in thisStepIndex, ref STEP_AGAIN); break;
						case Opcode.Call: Execute(command as CallCommand, in thisStepIndex, ref STEP_AGAIN); break;
						case Opcode.Return: Execute(command as ReturnCommand, ref STEP_AGAIN); break;
						
						// Misc. steps:
						case Opcode.Output: Execute(command as OutputCommand, ref STEP_AGAIN); break;
						case Opcode.Cycle: Execute(command as CycleCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						case Opcode.For: Execute(command as ForCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						case Opcode.Iterate: Execute(command as IterateCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						case Opcode.Try: Execute(command as TryCommand, in thisStepIndex, ref STEP_AGAIN); break;

						// Flow-affecting steps:
						case Opcode.Yield: { NextStepIndex++; YIELD_OUT = true; } break;
						case Opcode.Continue: ExecuteContinue(ref STEP_AGAIN); break;
						case Opcode.Break: ExecuteBreak(ref STEP_AGAIN); break;

						// Jump-targeting steps:
						case Opcode.Label: { CacheLabelInfo(command as LabelCommand, thisStepIndex); NextStepIndex++; STEP_AGAIN = Settings.ClingyNoOps; } break;
						case Opcode.Goto: Execute(command as GotoCommand, in thisStepIndex, ref STEP_AGAIN); break;

						// Adhesion-affecting steps:
						case Opcode.Pause: { NextStepIndex++; IsPaused = true; YIELD_OUT = true; } break;
						case Opcode.Adhere: Execute(command as AdhereCommand, in thisStepIndex, ref STEP_AGAIN); break;

						// Coroutine steps:
						case Opcode.CoroutineCall: Execute(command as CoroutineCallCommand, in thisStepIndex, ref STEP_AGAIN); break;
						case Opcode.YieldReturn: Execute(command as YieldReturnCommand, in thisStepIndex, ref STEP_AGAIN, ref YIELD_OUT); break;
						// YieldBreak ends a coroutine rather than suspending it.
						case Opcode.YieldBreak: ExecuteYieldReturn(in thisStepIndex, ref STEP_AGAIN); break;

						// A note Async Call is the same as a regular External Call except it does NOT wait for the request to complete.
						case Opcode.DynamicCall: Execute(command as DynamicCallCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;
						// These two leave STEP_AGAIN false, so under Normal adhesion they end the
						// stepping for this Continue.
						case Opcode.DynamicAsyncCall: Execute(command as DynamicAsyncCallCommand); break;
						case Opcode.AsyncCall: Execute(command as AsyncCallCommand); break;

						// External call requests:
						case Opcode.ExternalCall: Execute(command as ExternalCallCommand, in thisStepIndex, in elapsed, ref STEP_AGAIN, ref HOLD); break;

						// NoOps (either required or trivial):
						case Opcode.NoOp: { NextStepIndex++; STEP_AGAIN = Settings.ClingyNoOps; } break;
						// Any opcode without its own case, such as Case, is skipped as a no-op.
						default: { NextStepIndex++; STEP_AGAIN = Settings.ClingyNoOps; } break;

					}

					// An aborted step is not counted and gets no stack processing; the EXIT path
					// handles cleanups.
					if (IsAborted == true)
						break;

					// A held step runs again next Continue, so the stack post-processing that
					// follows is skipped for it: its clause end must not trigger pops or loop
					// jump-backs yet.
					StepsTaken++;
					extraAdhesion++;

					// Postframe:			
					if (HOLD == false)
						ProcessStackAfterStep(in thisStepIndex, ref STEP_AGAIN);

					// Cleanups run in the same Continue in which the last step finishes; with
					// ResetWhenDone the worker then calls Reset, which also removes the program,
					// not only rewinds it.
					if (IsDone == true)
					{
						PerformCleanups(in elapsed);

						if(IsAborted == false && Settings.ResetWhenDone == true)
							Reset();

						break;
					}

					// With Normal and a cap of 10, the tenth step leaves extraAdhesion at 10,
					// which is not below 10, so stepping stops even if that step asked to go on;
					// Tight ignores STEP_AGAIN, and only a yield, hold, pause, abort or the end
					// stops it.
					switch (Adhesion)
					{
						case StepAdhesion.Loose: STEP_AGAIN_OK = false; break;
						case StepAdhesion.Normal: STEP_AGAIN_OK = STEP_AGAIN && extraAdhesion < Settings.MaxStepsPerContinue; break;
						case StepAdhesion.Tight: STEP_AGAIN_OK = true; break;
						default: STEP_AGAIN_OK = false; break;
					}
				}
				while (YIELD_OUT == false && HOLD == false && STEP_AGAIN_OK == true && NextStepIndex < _StepCount && Continuity.abortDeclared == false && IsPaused == false);
			}

		// Reached normally or by goto when setups or watches abort.
		EXIT:


			if (IsAborted == true)
				ProcessAbortion(in elapsed);

			// The argument is always true here.
			Continuity.ExitContinue(true);
		}


		/// <summary>
		/// Adhere is the only basic clause that needs work on exit: its level is popped and the
		/// effective adhesion re-read; other basic frames need nothing.
		/// </summary>
		void ProcessBasicClauseExit(JumpFrame jumpFrame)
		{
			// Handle basic adhere frames:
			if (Steps[jumpFrame.ControlIndex].Opcode == Opcode.Adhere)
			{
				AdhesionStack.Pop();
				SyncAdhesion();
			}
		}

		/// <summary>
		/// Runs after each step that did not hold. The first loop closes every frame whose clause
		/// has just ended and moves the counter to that frame's jump target; the second part sends
		/// the counter back to a loop's control step when the step just run ended that loop's body.
		/// </summary>
		void ProcessStackAfterStep(in int thisStepIndex, ref bool STEP_AGAIN)
		{
			// Stack Usage:
			// Applies when a stack loop continues or when a stack frame has come to an end.

			int thisIndex = thisStepIndex;
			// Several frames can end together. With an If clause and an enclosing Adhere clause
			// both ending at step 7, step 7 runs and the counter is 8; the If frame pops and sets
			// the counter to 8, then the Adhere frame matches because 8 - 1 = 7 and pops too.
			while (thisIndex < _StepCount && Stack.Count > 0)
			{
					
				var jumpFrame = Stack.Peek();    			

				// Stack Frame Is Done (or Command-Framed loop ended):
				if (jumpFrame != null && ShouldJumpAtClauseEnd(jumpFrame, thisIndex, NextStepIndex))
				{
					// Stack Loop:					
					Stack.Pop();

					// The comparison index moves to the jump target, so enclosing frames are
					// tested against the position execution continues from.
					thisIndex = NextStepIndex = jumpFrame.JumpIndex;


					// Handle basic clause frames:
					if (jumpFrame is CallFrame)
					{
						// Leaving a procedure by running off its end returns null and hands
						// control back to the caller at the call frame's JumpIndex.
						ProcessCallReturn(jumpFrame as CallFrame);

						if (IsAborted == true)
							return;

						// ClingyCallReturns does not equal ClingyReturns because returning from external calls can occur after a yield
						// We don't usually want to run a step after a yield:
						STEP_AGAIN = Settings.ClingyCallReturns && !(jumpFrame is ExternalCallFrame);
					}

					else
						ProcessBasicClauseExit(jumpFrame);
				}
				else
					break;
			}


			// Stack Usage:
			// Does not apply when a stack loop continues or stack frame has come to an end.

			// Process loop jump-backs:
			JumpFrame jumpFrame_ = Stack.Count > 0 ? Stack.Peek() : null;
			// Tested against the step that actually ran, not the updated index, because a loop's
			// body end is decided by that step; Continue relies on this by jumping to one past the
			// loop end.
			if (jumpFrame_ != null && ShouldJumpBackToDecision(jumpFrame_, thisStepIndex, NextStepIndex))
			{
				// Loop back to jump's target, if not, jump to normal End:
				GetFramedCycleCount(jumpFrame_.ControlIndex).Cycle();

				// Looping frames use their control index as JumpIndex, so the loop command runs
				// again and re-checks its condition, interval or iterator.
				NextStepIndex = jumpFrame_.JumpIndex;

				STEP_AGAIN = Settings.ClingyLoopJumps;
			}
		}

		void ProcessAbortion(in float elapsed)
		{
			// When the abort happened while serving a peer's call, the request is flagged so the
			// calling worker learns the callee cancelled.
			if ((Continuity.CurrentFrame is ExternalCallFrame eframe))
				eframe.Request.DeclareCalleeCancelation();

			// Cleanups run at most once per run, even when the abort comes during or after them.
			if (IsCleanedUp == false)
				PerformCleanups(in elapsed);

			if (Settings.ResetWhenAborted == true)
			{
				Reset();
				// Restart clears the abort flag, so it is set again here to keep the reset worker
				// finished instead of runnable.
				IsAborted = true;
			}
		}
		void ProcessProgramLevelReturn(object returnValue)
		{
			Stack.Clear();
			ReturnValue = returnValue;
			// Moving the counter to the end makes IsDone true unless peer requests are still
			// queued.
			NextStepIndex = _StepCount;
		}

		// Adhesion

		void SyncAdhesion()
		{
			// Falls back to the configured adhesion when no Adhere clause is open.
			Adhesion = AdhesionStack.Count == 0 ? Settings.Adhesion : AdhesionStack.Peek();
		}

		// Execution

		void Execute(AdhereCommand adhere, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			// The clause frame is pushed first so that when the clause ends,
			// ProcessBasicClauseExit pops the level pushed here.
			StackBasicClauseOf(thisStepIndex);

			AdhesionStack.Push(adhere.Adhesion);
			Adhesion = adhere.Adhesion;

			NextStepIndex++;
			// Always asks to step again; the new adhesion already governs the check at the end of
			// this iteration.
			STEP_AGAIN = true;
		}

		/// <summary>
		/// Leaves the innermost loop of the current procedure call; with no such loop it acts as a
		/// no-op.
		/// </summary>
		void ExecuteBreak(ref bool STEP_AGAIN)
		{
			if (TryFindTopmostLoopingFrame(out var frame))
			{
				// The loop's per-step state in the current frame is reset with its control index,
				// so re-entering the loop later starts fresh.
				Continuity.CurrentFrame.Reset(frame.ControlIndex);

				// Frames nested inside the loop are popped first, with Adhere levels restored as
				// they go, and then the loop frame itself.
				while (Stack.Peek() != frame)
				{
					var jumpframe = Stack.Pop();
					if (jumpframe.JumpsBasic)
						ProcessBasicClauseExit(jumpframe);
				}

				Stack.Pop();

				// Jumps past the loop's last step, skipping the control step's exit path.
				NextStepIndex = 1 + frame.EndIndex;
				STEP_AGAIN = Settings.ClingyLoopOvers;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyNoOps;
			}
		}

		/// <summary>
		/// Starts the innermost loop's next pass: inner frames are popped but the loop frame stays,
		/// and the counter is put one past the loop end so that ProcessStackAfterStep sees the end
		/// as reached and jumps back to the control step.
		/// </summary>
		void ExecuteContinue(ref bool STEP_AGAIN)
		{
			if (TryFindTopmostLoopingFrame(out var frame))
			{
				while (Stack.Peek() != frame)
				{
					var jumpframe = Stack.Pop();
					if (jumpframe.JumpsBasic)
						ProcessBasicClauseExit(jumpframe);
				}

				// For a Try loop this clears the punch, so the Try runs its body again instead of
				// finishing.
				if (CheckForFramedTicket(frame.ControlIndex, out var ticket))
					ticket.Unpunch();

				NextStepIndex = 1 + frame.EndIndex;
				STEP_AGAIN = Settings.ClingyLoopJumps;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyNoOps;
			}
		}

		/// <summary>
		/// The first visit sends the request to the named peer and holds; each later visit, by the
		/// same step index, polls that request until it completes or its timeout passes.
		/// </summary>
		void Execute(ExternalCallCommand extCall, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			// Requests are keyed by step index in the current call frame, which is how a held step
			// finds its request again on the next Continue.
			var ecr = Continuity.CurrentFrame.GetExternalCallRequestMadeBy(thisStepIndex);

			if (ecr == null)
			{
				if (MakeExternalCallRequest(extCall, thisStepIndex) == true)
				{
					if (IsAborted == true)
						return;

					holdOnThisStep = true;
				}
				else
				{
					// With no group or no peer of that name, the call is skipped and stepping goes
					// on.
					NextStepIndex++;
					STEP_AGAIN = true;
				}
			}
			else
			{
				// Done copies the peer's return value into Continuity.ReturnValue; TimedOut
				// cancels the request and leaves that value null.
				var result = ProcessExternalCallRequest(ecr, extCall, thisStepIndex, elapsed, extCall.Fallback, Continuity);
				if (IsAborted == true)
					return;

				if (result == ECRProcessingResult.TimedOut)
				{
					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyAwaitOvers;
				}
				else if (result == ECRProcessingResult.Pending)
				{
					holdOnThisStep = true;
				}
				else if (result == ECRProcessingResult.Done)
				{
					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyCallReturns;
				}
			}
		}
		/// <summary>
		/// Sends the request without waiting; the handle is passed to the command's target so the
		/// program can track it, and the step always advances.
		/// </summary>
		void Execute(AsyncCallCommand asyncCall)
		{
			int handle = MakeAsyncExternalCallRequest(asyncCall);
			if (handle != -1)
				asyncCall.AwaitableHandleTarget?.Invoke(Continuity, handle);

			NextStepIndex++;
		}
		/// <summary>
		/// Like an external call, except that the binder picks the target when the step first runs,
		/// and a local invocation enters a procedure of this worker directly.
		/// </summary>
		void Execute(DynamicCallCommand dynamicCall, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			var ecr = Continuity.CurrentFrame.GetExternalCallRequestMadeBy(thisStepIndex);

			if (ecr == null)
			{
				var dynamicInvocation = ResolveDynamicInvocation(dynamicCall, Continuity);
				if (IsAborted == true)
					return;

				// A missing binding or an empty procedure name skips the step.
				if (dynamicInvocation == null)
				{
					NextStepIndex++;
					STEP_AGAIN = true;
					return;
				}

				if (dynamicInvocation.IsLocalCall)
				{
					// Pushes a call frame that returns to the step after this one; an unknown
					// procedure name leaves the stack untouched and skips the step.
					var localframe = StackProcedureCallReturn(thisStepIndex, dynamicInvocation.ProcedureName);
					
					if(localframe != null)
					{
						localframe.Arguments = dynamicInvocation.Arguments;
						
						Continuity.EnterProcedureCall(localframe);
						NextStepIndex = localframe.BeginIndex;
						STEP_AGAIN = Settings.ClingyCallJumps;
					}
					else
					{
						NextStepIndex++;
						STEP_AGAIN = true;
					}
				}
				else if (MakeExternalCallRequest(dynamicInvocation, thisStepIndex) == true)
				{
					if (IsAborted == true)
						return;

					holdOnThisStep = true;
				}
				else
				{
					NextStepIndex++;
					STEP_AGAIN = true;
				}
			}
			else
			{
				var result = ProcessExternalCallRequest(ecr, dynamicCall, thisStepIndex, elapsed, dynamicCall.Fallback, Continuity);
				if (IsAborted == true)
					return;

				if (result == ECRProcessingResult.TimedOut)
				{
					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyAwaitOvers;
				}
				else if (result == ECRProcessingResult.Pending)
				{
					holdOnThisStep = true;
				}
				else if (result == ECRProcessingResult.Done)
				{
					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyCallReturns;
				}
			}
		}
		void Execute(DynamicAsyncCallCommand call)
		{
			var dynamicInvocation = ResolveDynamicInvocation(call, Continuity);
			if (IsAborted == true)
				return;

			// No binding means no request is made and no handle is reported.
			int handle = dynamicInvocation == null ? -1 : MakeAsyncExternalCallRequest(dynamicInvocation);
			if (handle != -1)
				call.AwaitableHandleTarget?.Invoke(Continuity, handle);

			NextStepIndex++;
		}

		/// <summary>
		/// Handles YieldBreak: inside a call the coroutine is finished with a null value and
		/// control returns to the caller; at program level it ends the program with a null return
		/// value.
		/// </summary>
		void ExecuteYieldReturn(in int thisStepIndex, ref bool STEP_AGAIN)
		{
			if (IsWithinACall() == true)
			{
				// IsWithinACall has found a call frame, so this returns a coroutine and never null
				// here.
				var coroutine = UnstackYieldReturn(thisStepIndex, null);
				NextStepIndex = coroutine.CallFrame.JumpIndex;

				ProcessCallYieldReturn(coroutine, true);
				STEP_AGAIN = Settings.ClingyCallReturns;
			}
			else ProcessProgramLevelReturn(null);
		}
		void Execute(YieldReturnCommand yieldReturn, in int thisStepIndex, ref bool STEP_AGAIN, ref bool YIELD_OUT)
		{
			// A static value wins over the source; with neither, the yielded value is null.
			var returnValue = yieldReturn.HasStaticReturnValue == true ? yieldReturn.ReturnValue : yieldReturn.ReturnValueSource?.Invoke(Continuity);
			if (IsAborted == true)
				return;

			// Inside a call, the frames above the call frame are saved in the coroutine so a later
			// CoroutineCall can resume after this step.
			if (IsWithinACall() == true)
			{
				var coroutine = UnstackYieldReturn(thisStepIndex, returnValue);
				ProcessCallYieldReturn(coroutine);
				NextStepIndex = coroutine.CallFrame.JumpIndex;

				STEP_AGAIN = Settings.ClingyCallReturns;
			}
			else
			{
				// At program level the value becomes the worker's ReturnValue and the Continue
				// ends; unlike Return, the program goes on from the next step on the next
				// Continue.
				ReturnValue = returnValue;
				NextStepIndex++;
				YIELD_OUT = true;
			}
		}

		/// <summary>
		/// Resumes a suspended coroutine; a null or completed coroutine skips the step.
		/// </summary>
		void Execute(CoroutineCallCommand coCall, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			var coroutine = coCall.CoroutineSource?.Invoke(Continuity) as CoroutineState;
			if (IsAborted == true)
				return;

			// Puts the saved call frame and its inner frames back on the stack and resumes one
			// step after the last yield.
			if (RestackCoroutine(coroutine, thisStepIndex, out int coroutineNextIndex) == true)
			{
				Continuity.EnterProcedureCall(coroutine.CallFrame);
				NextStepIndex = coroutineNextIndex;
				STEP_AGAIN = Settings.ClingyCallJumps;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = true;
			}
		}

		void Execute(ReturnCommand @return, ref bool STEP_AGAIN)
		{
			// chainLastReturn passes on the value of the latest call result in Continuity instead
			// of evaluating a source.
			var returnValue = @return.chainLastReturn == true ? Continuity.ReturnValue : @return.ReturnValueSource?.Invoke(Continuity);
			if (IsAborted == true)
				return;

			// Pops every frame above the nearest call frame, restoring Adhere levels, then the
			// call frame itself; null means the Return is at program level.
			var callframe = UnwindReturnCallOnStack();
			if (callframe != null)
			{
				ProcessCallReturn(callframe, returnValue);

				if (IsAborted == true)
					return;

				// Resumes at the call frame's JumpIndex, which for a local call is the step after
				// the call site.
				NextStepIndex = callframe.JumpIndex;
				STEP_AGAIN = Settings.ClingyCallReturns;
			}
			else ProcessProgramLevelReturn(returnValue);
		}
		/// <summary>
		/// A procedure definition reached in sequence is not run: it is cached and stepped over to
		/// the step after its end.
		/// </summary>
		void Execute(ProcedureCommand proc, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			var frame = CacheProcedureInfo(thisStepIndex, proc);
			if (frame != null)
			{
				NextStepIndex = 1 + frame.EndIndex;
				STEP_AGAIN = true;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = true;
			}
		}
		void Execute(CallCommand call, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			// The call frame is pushed before the arguments are resolved.
			var callframe = StackProcedureCallReturn(thisStepIndex, call.ProcedureName);
			if (callframe != null)
			{
				callframe.Arguments = ResolveProcedureArguments(call, Continuity);
				if (IsAborted == true)
					return;

				Continuity.EnterProcedureCall(callframe);
				NextStepIndex = callframe.BeginIndex;
				STEP_AGAIN = Settings.ClingyCallJumps;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = true;
			}
		}

		/// <summary>
		/// Runs its body once, then on each return to this step decides whether to run it again
		/// using a ticket kept per step in the current call frame.
		/// </summary>
		void Execute(TryCommand @try, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			var ticket = GetFramedTicket(thisStepIndex);
			// A clean ticket means this is the first visit: a looping frame is pushed and the
			// ticket is punched before the body runs.
			if (ticket.IsClean == true)
			{
				// Process initial try:
				StackLoopingPoint(thisStepIndex);
				ticket.Punch();

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyConditionalClauses;

				return;
			}

			// Process re-try:
			if (@try.Condition != null)
			{
				// A true condition unpunches the ticket, which runs the body again; a false one
				// punches it, which ends the Try.
				if (@try.Condition(Continuity) == true)
					ticket.Unpunch();
				else ticket.Punch();

				if (IsAborted == true)
					return;
			}

			// Successful try (or end of current iteration):
			if (ticket.IsPunched == true)
			{
				var frame = UnstackLoopingPoint(thisStepIndex);

				JumpOverConditionalClause(thisStepIndex, frame);
				STEP_AGAIN = Settings.ClingyConditionalClauses;

				return;
			}

			// Try again after enclosed process:
			ticket.Punch();
			
			NextStepIndex++;
			STEP_AGAIN = Settings.ClingyConditionalClauses;
		}
		void Execute(IterateCommand iterate, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			bool ended = false;

			// The interval check returns 0 while the interval has not elapsed, which holds the
			// step, and -1 when no interval is set, which never holds.
			var checkInterval = GetFramedInterval(iterate, thisStepIndex, Continuity);
			var sdt = ProcessElapsedIntervalCycles(checkInterval, elapsed);
			if (sdt == 0)
				holdOnThisStep = true;

			else
			{
				var iterator = GetFramedIterator(iterate, thisStepIndex, Continuity);
				if (IsAborted == true)
					return;
				
				// If we're looping back:
				if (IsLoopControlIndexOnTopOfStack(thisStepIndex) == true)
					iterator.Iterate(1);
				
				// Process loop:
				if (iterator.IsOver == false)
				{
					StackLoopingPoint(thisStepIndex);

					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyLoopJumps;
				}
				// Process over:
				else
				{
					// The iterator is reset for the next time the loop is entered and the frame is
					// popped before jumping past the loop.
					iterator.Reset();
					ended = true;
				}
			}

			if (ended == true)
			{
				var frame = UnstackLoopingPoint(thisStepIndex);

				JumpOverConditionalClause(thisStepIndex, frame);
				STEP_AGAIN = Settings.ClingyLoopOvers;
			}
		}
		/// <summary>
		/// Repeats its body until a timeout kept per step elapses; the whole Continue's elapsed
		/// time is added each time this control step runs.
		/// </summary>
		void Execute(ForCommand @for, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			var timeout = GetFramedTimeout(@for, thisStepIndex, Continuity);
			var checkInterval = GetFramedInterval(@for, thisStepIndex, Continuity);
			timeout.Elapse(elapsed);

			if (timeout.IsElapsed == false)
			{
				var sdt = ProcessElapsedIntervalCycles(checkInterval, elapsed);
				if (sdt == 0)
					holdOnThisStep = true;

				else
				{
					StackLoopingPoint(thisStepIndex);

					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyPauseOvers;
				}
			}
			else
			{
				// Resetting the timeout lets a later entry into the loop time again from zero.
				timeout.Reset();
				var frame = UnstackLoopingPoint(thisStepIndex);

				JumpOverConditionalClause(thisStepIndex, frame);
				STEP_AGAIN = Settings.ClingyLoopOvers;
			}
		}
		/// <summary>
		/// Has no exit test of its own: each time its interval allows, it enters its body again, so
		/// only break, goto, return or an abort leaves it.
		/// </summary>
		void Execute(CycleCommand cycle, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			var checkInterval = GetFramedInterval(cycle, thisStepIndex, Continuity);

			var sdt = ProcessElapsedIntervalCycles(checkInterval, elapsed); 
			if (sdt == 0)
				holdOnThisStep = true;

			else
			{
				StackLoopingPoint(thisStepIndex);

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyLoopOvers;
			}
		}
		/// <summary>
		/// Repeats while the condition equals the expected result, optionally gated by an interval
		/// and bounded by a timeout.
		/// </summary>
		void Execute(LoopCommand loop, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			bool ended = false;

			var checkInterval = GetFramedInterval(loop, thisStepIndex, Continuity);
			var sdt = ProcessElapsedIntervalCycles(checkInterval, elapsed);
			if (sdt == 0)
			{
				holdOnThisStep = true;
				return;
			}

			// The frame is pushed or reused before the condition is tested, so the exit path can
			// pop it by control index.
			var frame = StackLoopingPoint(thisStepIndex);

			// Repeat loop:
			if (loop.Condition(Continuity) == loop.ExpectedConditionResult)
			{
				// Timeout:
				if (loop.Timeout >= 0 && ProcessElapsedTimeout(GetFramedTimeout(loop, thisStepIndex, Continuity), elapsed, loop.Fallback, Continuity) == true)
				{
					if (IsAborted == true)
						return;

					ended = true;
				}
				// Repeat:
				else
				{
					if (IsAborted == true)
						return;

					NextStepIndex++;
					STEP_AGAIN = Settings.ClingyConditionalClauses;
				}
			}
			// End loop:
			else
			{
				ended = true;
			}

			if (ended == true)
			{
				frame = UnstackLoopingPoint(thisStepIndex);

				JumpOverConditionalClause(thisStepIndex, frame);
				STEP_AGAIN = Settings.ClingyLoopOvers;
			}
		}

		/// <summary>
		/// Jumps to the step after the named label, popping frames when the label lies outside the
		/// goto's own clause; an unresolved label makes it a no-op.
		/// </summary>
		void Execute(GotoCommand @goto, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			var gotoInfo = ResolveGotoInfo(@goto, thisStepIndex, Continuity);
			if (IsAborted == true)
				return;


			if (gotoInfo != null)
			{
				UnwindStackForGotoJump(gotoInfo);

				NextStepIndex = 1 + gotoInfo.labelIndex;

				STEP_AGAIN = Settings.ClingyGotoJumps;
			}
			else
			{
				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyNoOps;
			}
		}
		void Execute(SwitchCommand @switch, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			// The value source runs on every visit, so each pass through the switch tests a new
			// value.
			var switchValue = @switch.ValueSource(Continuity);
			if (IsAborted == true)
				return;

			// The switch frame is only used for its bounds; it is cached but never pushed.
			var switchFrame = ResolveSwitchJumpFrame(thisStepIndex);
			var caseframe = ResolveMatchingCaseFrame(switchValue, switchFrame, Continuity);
			if (IsAborted == true)
				return;

			// No matching case jumps past the whole switch.
			if (caseframe == null)
			{
				NextStepIndex = 1 + switchFrame.EndIndex;
				STEP_AGAIN = Settings.ClingyConditionalClauses;
			}
			else
			{
				// The case frame carries the switch value for GetCurrentSwitchValue and returns to
				// the step after the switch when its body ends.
				Stack.Push(caseframe);

				NextStepIndex = caseframe.BeginIndex;
				STEP_AGAIN = Settings.ClingyConditionalClauses;
			}
		}
		/// <summary>
		/// A true condition enters the body, after pushing a frame that will jump past an Else
		/// clause if one follows; a false condition jumps to the step after the body, which is the
		/// Else when there is one.
		/// </summary>
		void Execute(IfCommand @if, in int thisStepIndex, ref bool STEP_AGAIN)
		{
			var result = @if.Condition(Continuity);

			if (result == true)
			{
				if (IsAborted == true)
					return;

				StackElseClauseJumpOver(thisStepIndex);

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyConditionalClauses;
			}
			else
			{
				NextStepIndex = 1 + FindEndIndexOfClauseFor(thisStepIndex);
				STEP_AGAIN = Settings.ClingyConditionalClauses;
			}
		}

		/// <summary>
		/// Checks run in order: timeout first, then the interval gate, then the condition, so a
		/// timed-out await moves on even if its condition would have held.
		/// </summary>
		void Execute(AwaitCommand @await, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			// Timed out:
			if (@await.Timeout >= 0 && ProcessElapsedTimeout(GetFramedTimeout(@await, thisStepIndex, Continuity), elapsed, @await.Fallback, Continuity) == true)
			{
				if (IsAborted == true)
					return;

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyAwaitOvers;
			}
			// Still processing:
			else if (@await.Interval >= 0 && ProcessElapsedIntervalCycles(GetFramedInterval(@await, thisStepIndex, Continuity), elapsed) == 0)
			{
				holdOnThisStep = true;
			}
			// Condition made:
			else if (@await.Condition(Continuity) == @await.ExpectedConditionResult)
			{
				if (IsAborted == true)
					return;

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyAwaitOvers;
			}
			// Not yet:
			else
			{
				holdOnThisStep = true;
			}
		}
		/// <summary>
		/// Holds until the timeout kept per step has elapsed, then resets it so the same Wait times
		/// afresh when reached again.
		/// </summary>
		void Execute(WaitCommand wait, in int thisStepIndex, in float elapsed, ref bool STEP_AGAIN, ref bool holdOnThisStep)
		{
			var timeout = GetFramedTimeout(wait, thisStepIndex, Continuity);
			timeout.Elapse(elapsed);

			if (timeout.IsElapsed == true)
			{
				timeout.Reset();

				NextStepIndex++;
				STEP_AGAIN = Settings.ClingyPauseOvers;
			}
			else
			{
				holdOnThisStep = true;
			}
		}

		void Execute(OutputCommand output, ref bool STEP_AGAIN)
		{
			// A fixed message wins over the source; a null result writes nothing but the step
			// still advances.
			object outputItem = output.Message ?? output.MessageSource(Continuity);
			if (IsAborted == true)
				return;

			if (outputItem != null)
			{
				if (output.AsLine == true)
					Output.OutputLinedItem(outputItem);
				else
					Output.OutputDirectItem(outputItem);
			}

			NextStepIndex++;
			STEP_AGAIN = Settings.ClingyActionSteps;
		}
		void Execute(ActionCommand action, ref bool STEP_AGAIN)
		{
			action.Action(Continuity);
			if (IsAborted == true)
				return;

			NextStepIndex++;
			STEP_AGAIN = Settings.ClingyActionSteps;
		}

		/// <summary>
		/// The frame spans from the step after the switch to the end of its clause and jumps past
		/// it; it is built once per switch index and then read from the cache.
		/// </summary>
		JumpFrame ResolveSwitchJumpFrame(int switchIndex)
		{
			var frame = JumpFrameCache.ContainsKey(switchIndex) == false
				? new JumpFrame() { ControlIndex = switchIndex, BeginIndex = switchIndex + 1, EndIndex = FindEndIndexOfClauseFor(switchIndex), JumpIndex = FindEndIndexOfClauseFor(switchIndex) + 1 }
				: JumpFrameCache[switchIndex];

			if (JumpFrameCache.ContainsKey(switchIndex) == false)
				JumpFrameCache.Add(switchIndex, frame);

			return frame;
		}
		/// <summary>
		/// Scans from two steps after the switch, which skips BeginIndex, testing case commands; a
		/// failed case moves to the next case when one follows directly, otherwise past that case's
		/// clause.
		/// </summary>
		SwitchCaseFrame ResolveMatchingCaseFrame(object switchValue, JumpFrame switchFrame, Continuity continuity)
		{
			// Find the first step that has a case-like command that passes, and then ignore any fall-through casings afterwards:

			int caseIndex;
			for (caseIndex = switchFrame.BeginIndex + 1; caseIndex < switchFrame.EndIndex; )
			{
				if (Steps[caseIndex] is ICaseCommand cmd)
				{
					if (cmd.IsStatic && cmd.Test(switchValue))
					{
						// OK
					}
					else if (!cmd.IsStatic && cmd.Test(continuity, switchValue))
					{
						// OK
					}
					else
					{
						if (IsStep<ICaseCommand>(caseIndex + 1) == false)
							caseIndex = 1 + FindEndIndexOfClauseFor(caseIndex);
						else
							caseIndex++;

						continue;
					}

					// Ignore any fallthrough cases:
					for (caseIndex++; caseIndex < switchFrame.EndIndex; caseIndex++)
					{
						if (Steps[caseIndex] is ICaseCommand == false)
							break;
					}

					break;
				}
				else
					caseIndex++;
			}


			if (caseIndex >= switchFrame.EndIndex)
				return null;

			return new SwitchCaseFrame
			{
				SwitchValue = switchValue,

				ControlIndex = switchFrame.ControlIndex,
				BeginIndex = caseIndex,
				EndIndex = FindEndIndexOfClauseFor(caseIndex - 1),
				JumpIndex = 1 + switchFrame.EndIndex
			};
		}

		// Name/Value Resolution

		private static DynamicInvocation ResolveDynamicInvocation(DynamicCallCommandProto dynamicCall, Continuity continuity)
		{
			// The binder receives a factory for building the invocation; a null result or an empty
			// procedure name means nothing is called.
			var invocation = dynamicCall.InvocationBinder(continuity, (procedure, arguments, worker) => new DynamicInvocation(procedure, arguments, worker));
			if (invocation == null || string.IsNullOrEmpty(invocation.ProcedureName) == true)
				return null;

			return invocation;
		}

		LabelInfo CacheLabelInfo(LabelCommand label, int labelIndex)
		{
			// The first index recorded for a name is kept, so of several labels with one name, the
			// one found first wins.
			if (LabelCache.ContainsKey(label.Name) == false)
				LabelCache[label.Name] = new LabelInfo()
				{
					labelIndex = labelIndex,
					controlIndex = FindClauseControlIndexOf(labelIndex),
					procedureIndex = FindParentProcedureIndexOf(labelIndex)
				};

			return LabelCache[label.Name];
		}
		/// <summary>
		/// Static gotos are cached by their own step index, including a null result, so a failed
		/// static goto is never resolved again; dynamic gotos are resolved on every visit.
		/// </summary>
		GotoInfo ResolveGotoInfo(GotoCommand goto_, int gotoIndex, Continuity continuity)
		{
			if (GotoCache.ContainsKey(gotoIndex))
				return GotoCache[gotoIndex];


			LabelInfo labelInfo = null;
			if (goto_.IsDynamic == false)
			{
				labelInfo = FindLabel(goto_.LabelName);
			}
			else
			{
				var name = goto_.LabelSource(continuity);
				labelInfo = FindLabel(name);
			}

			if (labelInfo == null)
				return null;


			var gotoProcIndex = FindParentProcedureIndexOf(gotoIndex);
			GotoInfo gotoInfo = null;

			// The label must be in the same procedure as the goto, with -1 standing for program
			// level; otherwise the result is null.
			if (labelInfo.procedureIndex == gotoProcIndex)
			{
				// Loop back to current clause control:
				if (FindClauseControlIndexOf(gotoIndex) == labelInfo.controlIndex)
				{
					gotoInfo = GotoInfo.BasedOn(labelInfo, false);
				}
				// Jump ahead within current clause:
				else if(labelInfo.IsAtProgramOrProcedureLevel)
				{
					gotoInfo = GotoInfo.BasedOn(labelInfo, true);
				}
				else
				{
					// A label inside some other clause is reachable only when the goto lies within
					// that clause's range, so stack frames above the label's clause can be popped;
					// jumps into a clause from outside resolve to null.
					int labelClauseEndIndex = FindEndIndexOfClauseFor(labelInfo.controlIndex);

					// Jump forward into clause:
					if (gotoIndex > labelInfo.controlIndex && gotoIndex <= labelClauseEndIndex)
					{
						gotoInfo = GotoInfo.BasedOn(labelInfo, true);
					}
				}				
			}



			if(goto_.IsDynamic == false)
				GotoCache[gotoIndex] = gotoInfo;

			return gotoInfo;
		}
		/// <summary>
		/// Pops frames down to the label's level, restoring Adhere levels, and never pops a
		/// CallFrame, so a goto cannot leave the current procedure call.
		/// </summary>
		void UnwindStackForGotoJump(GotoInfo gotoInfo)
		{
			if (gotoInfo.unwindToLabelFrame == false)
				return;

			if (gotoInfo.IsAtProgramOrProcedureLevel)
			{
				while (Stack.Count > 0)
				{
					if (Stack.Peek() is CallFrame)
						break;

					var jumpFrame = Stack.Pop();
					if (jumpFrame.JumpsBasic)
						ProcessBasicClauseExit(jumpFrame);
				}
			}
			else
			{
				while (Stack.Count > 0)
				{
					var frame = Stack.Peek();
					// For a label inside a clause, popping stops at the first frame whose control
					// index is at or before the label's clause control.
					if (frame is CallFrame || frame.ControlIndex <= gotoInfo.controlIndex)
						break;

					var jumpFrame = Stack.Pop();
					if (jumpFrame.JumpsBasic)
						ProcessBasicClauseExit(jumpFrame);
				}
			}
		}

		LabelInfo FindLabel(string name)
		{
			if (LabelCache.ContainsKey(name))
				return LabelCache[name];

			// Falls back to a forward scan of the whole program for the first label with the name.
			for (var i = 0; i < _StepCount; i++)
			{
				if (Steps[i] is LabelCommand label && label.Name == name)
				{
					var linfo = CacheLabelInfo(label, i);
					LabelCache[name] = linfo;

					return linfo;
				}
			}

			return null;
		}
		/// <summary>
		/// Walks backwards from the step to find the claused step whose clause contains it, or -1
		/// at top level. Each End marker, and each step that directly follows a claused step, adds
		/// a level that the next claused step found takes away; a claused step found at depth 0 is
		/// the answer.
		/// </summary>
		int FindClauseControlIndexOf(int index)
		{
			int depth = 0;

			// With 0 If, 1 Begin, 2 Action, 3 End, 4 Label: from 4, the End gives depth 1 and the
			// If uses it up, so the result is -1; from 2 the If is found at depth 0, so the result
			// is 0.
			for (int i = index - 1; i >= 0; i--)
			{
				if (IsBlockMarker(i, ProgramMarkerType.End))
					depth++;

				else if (IsBlockMarker(i, ProgramMarkerType.Begin))
				{
					// Block continuation:					
				}

				// Clause continuation:
				else if ((i - 1) > 0 && IsClausedStep(i - 1))
					depth++;


				if (IsClausedStep(i))
				{
					if (depth == 0)
						return i;

					depth--;
				}
			}

			return -1;
		}
		/// <summary>
		/// Climbs from enclosing clause to enclosing clause until a Procedure command is found, or
		/// returns -1 when the top level is reached first.
		/// </summary>
		int FindParentProcedureIndexOf(int index)
		{
			int far_index = index;

			for (int i = index; i >= 0; i--)
			{
				far_index = FindClauseControlIndexOf(far_index);

				if (far_index < 0)
					break;

				if (Steps[far_index] is ProcedureCommand)
					return far_index;
			}

			return -1;
		}
		// External Call Requests

		ExternalCallFrame ProcessQueuedExternalCall()
		{
			// Only one peer call is served at a time: while the current frame is already an
			// external call, the queue is left for a later Continue.
			if (Continuity.CurrentFrame is ExternalCallFrame)
				return null;

			var ecr = ExternalCallRequests.Dequeue();
			var proc = ResolvePublicProcedureInfo(ecr.Name);
			if (proc == null)
			{
				// An unknown public name marks the request Invalid and drops it from the queue.
				ecr.Status = ExternalCallStatus.Invalid;
				return null;
			}

			var callframe = new ExternalCallFrame()
			{
				ControlIndex = proc.ControlIndex,
				BeginIndex = proc.BeginIndex,
				EndIndex = proc.EndIndex,
				JumpIndex = NextStepIndex,

				Request = ecr,
				Arguments = ecr.Arguments,
				RestoreReturnValue = ReturnValue
			};

			Stack.Push(callframe);
			Continuity.EnterProcedureCall(callframe);

			ecr.Status = ExternalCallStatus.Activated;
			NextStepIndex = proc.BeginIndex;

			return callframe;
		}

		/// <summary>
		/// Looks up the peer by name in the WorkGroup; with no group or no such peer nothing is
		/// sent and false is returned.
		/// </summary>
		bool MakeExternalCallRequest(ExternalCallCommand extCall, int thisStepIndex)
		{
			Worker worker = WorkGroup?[extCall.WorkerName];

			if (worker == null)
				return false;

			var request = new ExternalCallRequest()
			{
				Name = extCall.ProcedureName,
				Arguments = ResolveProcedureArguments(extCall, Continuity),
				Status = ExternalCallStatus.Requested
			};

			worker.ExternalCallRequests.Enqueue(request);
			// Recorded under the calling step's index, so the held step can poll the request on
			// later Continues.
			Continuity.CurrentFrame.ExternalCallsMade.Add(thisStepIndex, request);
			return true;
		}
		bool MakeExternalCallRequest(DynamicInvocation invocation, int thisStepIndex)
		{
			Worker worker = WorkGroup?[invocation.WorkerName];

			if (worker == null)
				return false;

			var request = new ExternalCallRequest()
			{
				Name = invocation.ProcedureName,
				Arguments = invocation.Arguments,
				Status = ExternalCallStatus.Requested
			};

			worker.ExternalCallRequests.Enqueue(request);
			Continuity.CurrentFrame.ExternalCallsMade.Add(thisStepIndex, request);
			return true;
		}
		
		/// <summary>
		/// Pending keeps the step held; TimedOut cancels the request from the caller's side, runs
		/// the fallback inside the timeout check, and forgets the request; Done copies the returned
		/// value. Either of the last two removes the record so a later run of the step sends a new
		/// request.
		/// </summary>
		ECRProcessingResult ProcessExternalCallRequest(ExternalCallRequest ecr, ITimeoutCommand step, int thisStepIndex, in float elapsed, ProgramAction fallback, Continuity continuity)
		{
			if (ecr.IsDone == false)
			{
				var timeout = GetFramedTimeout(step, thisStepIndex, continuity);
				if (timeout.Length >= 0 && ProcessElapsedTimeout(timeout, elapsed , fallback, continuity))
				{
					ecr.DeclareCallerCancelation();

					continuity.ReturnValue = null;
					continuity.CurrentFrame.ExternalCallsMade.Remove(thisStepIndex);

					return ECRProcessingResult.TimedOut;
				}

				return ECRProcessingResult.Pending;
			}
			else
			{
				continuity.ReturnValue = ecr.ReturnValue;
				continuity.CurrentFrame.ExternalCallsMade.Remove(thisStepIndex);

				return ECRProcessingResult.Done;
			}
		}
		/// <summary>
		/// Handles count up from 0 within each call frame: the first async call gets 0, the next 1,
		/// and so on.
		/// </summary>
		int MakeAsyncExternalCallRequest(AsyncCallCommand asyncCall)
		{
			Worker worker = WorkGroup?[asyncCall.WorkerName];
			if (worker == null)
				return -1;

			var request = new ExternalCallRequest()
			{
				Name = asyncCall.ProcedureName,
				Arguments = ResolveProcedureArguments(asyncCall, Continuity),
				Status = ExternalCallStatus.Requested
			};

			worker.ExternalCallRequests.Enqueue(request);

			var callframe = Continuity.CurrentFrame;
			int handle = callframe.AsyncExternalCallCount;
			callframe.AsyncExternalCallsMade.Add(handle, request);
			callframe.AsyncExternalCallCount++;

			return handle;
		}
		int MakeAsyncExternalCallRequest(DynamicInvocation invocation)
		{
			Worker worker = WorkGroup?[invocation.WorkerName];
			if (worker == null)
				return -1;

			var request = new ExternalCallRequest()
			{
				Name = invocation.ProcedureName,
				Arguments = invocation.Arguments,
				Status = ExternalCallStatus.Requested
			};

			worker.ExternalCallRequests.Enqueue(request);

			var callframe = Continuity.CurrentFrame;
			int handle = callframe.AsyncExternalCallCount;
			callframe.AsyncExternalCallsMade.Add(handle, request);
			callframe.AsyncExternalCallCount++;

			return handle;
		}

		// Resolution:

		bool CheckForFramedTicket(int index, out Ticket found)
		{
			// Only looks a ticket up, unlike GetFramedTicket, which creates one.
			var cframe = Continuity.CurrentFrame;

			if (cframe.Tickets.TryGetValue(index, out found))
				return true;

			found = null;
			return false;
		}
		/// <summary>
		/// Creates a clean ticket the first time a step asks for one in the current call frame.
		/// </summary>
		Ticket GetFramedTicket(int index)
		{
			var cframe = Continuity.CurrentFrame;
			if (cframe.Tickets.ContainsKey(index) == false)
				cframe.Tickets.Add(index, new Ticket());

			return cframe.Tickets[index];
		}

		/// <summary>
		/// The length is fixed when the timeout is first created for this step in this call frame;
		/// LengthSource runs only when no entry exists yet.
		/// </summary>
		IFS.ITimeout GetFramedTimeout(ITimeoutCommand step, int index, Continuity continuity)
		{
			var cframe = Continuity.CurrentFrame;
			if (cframe.Timeouts.ContainsKey(index) == false)
			{
				if (step.LengthSource != null)
				{
					var length = step.LengthSource(continuity);
					cframe.Timeouts.Add(index, new IFS.Timeout(this, length));
				}
				else cframe.Timeouts.Add(index, new IFS.Timeout(this, step.Length));
			}

			return cframe.Timeouts[index];
		}
		CycleCounter GetFramedCycleCount(int index)
		{
			var cframe = Continuity.CurrentFrame;
			if (cframe.CycleCounters.ContainsKey(index) == false)
				cframe.CycleCounters.Add(index, new CycleCounter());

			return cframe.CycleCounters[index];
		}
		/// <summary>
		/// A length of zero or less stores null, which ProcessElapsedIntervalCycles treats as no
		/// gating, so the step proceeds on every visit.
		/// </summary>
		IFS.ITimeout GetFramedInterval(IIntervalCommand step, int index, Continuity continuity)
		{
			var cframe = Continuity.CurrentFrame;
			if (cframe.Intervals.ContainsKey(index) == false)
			{
				var length = step.Interval;
				var length_source = step.IntervalSource;
				if (length_source == null)
				{
					if (length > 0)
					{
						// Both the length and the starting value are set to the interval, so it
						// starts full and the first check after it arms passes.
						var timer = new IFS.Timeout(this, length, length);
						cframe.Intervals.Add(index, timer);
					}
					else cframe.Intervals.Add(index, null);
				}
				else
				{
					var ilength = length_source(continuity);
					if (ilength > 0)
					{
						var timer = new IFS.Timeout(this, ilength, ilength);
						cframe.Intervals.Add(index, timer);
					}
					else cframe.Intervals.Add(index, null);
				}
			}

			return cframe.Intervals[index];
		}

		/// <summary>
		/// The iteration count is read once, when the iterator is created for this step in the
		/// current call frame.
		/// </summary>
		Iterator GetFramedIterator(IterateCommand iterate, int index, Continuity continuity)
		{
			var cframe = Continuity.CurrentFrame;
			if (cframe.Iterators.ContainsKey(index) == false)
			{
				// The number of iterations during an Iteration CAN change during its operation, so we won't do that.
				if (iterate.IterationsSource != null)
				{
					var iterations = iterate.IterationsSource(continuity);
					cframe.Iterators.Add(index, new Iterator(iterations, iterate.Increment, iterate.StartIndex));
				}
				else if (iterate.ParametersSource != null)
				{
					Iterator iterator = null;
					// The callback's last value is inclusive: first 2, last 5, step 1 gives
					// Iterator(6, 1, 2).
					iterate.ParametersSource(continuity, (first, last, step) => iterator = new Iterator(last + 1, step, first));
					cframe.Iterators.Add(index, iterator);
				}
				else
				{
					cframe.Iterators.Add(index, new Iterator(iterate.Iterations, iterate.Increment, iterate.StartIndex));
				}
			}

			return cframe.Iterators[index];
		}

		/// <summary>
		/// A single-argument source wins over a multi-argument source; with neither, the shared
		/// empty arguments instance is returned.
		/// </summary>
		ITuple ResolveProcedureArguments(CallCommandProto call, Continuity continuity)
		{
			if (call.MonoArgumentSource != null)
				return new Tuple<object>(call.MonoArgumentSource(continuity));

			else if (call.MultiArgumentSource != null)
				return call.MultiArgumentSource(continuity);

			return EmptyArguments.Instance;
		}

		/// <summary>
		/// Cached by name, so the first procedure with a given name wins; JumpIndex is -1 because
		/// call frames copy only the bounds and set their own return point.
		/// </summary>
		ProcFrame CacheProcedureInfo(int procIndex, ProcedureCommand proc)
		{
			if (proc == null)
				return null;

			if (ProcFrameCache.ContainsKey(proc.Name))
				return ProcFrameCache[proc.Name];

			var frame = new ProcFrame()
			{
				Name = proc.Name,
				ControlIndex = procIndex,
				BeginIndex = procIndex + 1,
				EndIndex = FindEndIndexOfClauseFor(procIndex),
				JumpIndex = -1
			};

			ProcFrameCache[proc.Name] = frame;
			if (proc.IsPublic == true)
			{
				// Maps the public name to the internal name so peer requests can find the
				// procedure.
				ProcPublicAliasCache[proc.PublicName] = proc.Name;
			}

			return frame;
		}
		ProcFrame ResolveProcedureInfo(string name)
		{
			if (ProcFrameCache.ContainsKey(name))
				return ProcFrameCache[name];

			int procIndex = -1;
			// On a cache miss, the first Procedure command with the name is found by a linear
			// scan.
			for (int i = 0; i < _StepCount; i++)
			{
				if (Steps[i] is ProcedureCommand cmd && cmd.Name == name)
				{
					procIndex = i;
					break;
				}
			}

			if (procIndex == -1)
				return null;

			return CacheProcedureInfo(procIndex, Steps[procIndex] as ProcedureCommand);
		}
		ProcFrame ResolvePublicProcedureInfo(string publicName)
		{
			string name = null;

			// The alias cache only holds procedures that have already been cached, so other names
			// fall back to a scan for a public Procedure command.
			if (ProcPublicAliasCache.ContainsKey(publicName))
			{
				name = ProcPublicAliasCache[publicName];
			}
			else
			{
				foreach (var step in Steps)
					if (step is ProcedureCommand cmd && cmd.IsPublic == true && cmd.PublicName == publicName)
					{
						name = cmd.Name;
						break;
					}
			}


			if (name == null)
				return null;

			return ResolveProcedureInfo(name);
		}


		// Timing

		bool ProcessElapsedTimeout(IFS.ITimeout timeout, in float elapsed, ProgramAction fallback, Continuity continuity)
		{
			// A null timeout never elapses; an elapsed one is reset so the step can time again,
			// and the fallback runs before true is returned.
			if (timeout == null)
				return false;

			timeout.Elapse(elapsed);

			if (timeout.IsElapsed == true)
			{
				timeout.Reset();

				if (fallback != null)
					fallback(continuity);

				return true;
			}

			return false;
		}
		/// <summary>
		/// Returns -1 with no interval, 0 while it is still running, and 1 when it has elapsed,
		/// resetting it for the next period.
		/// </summary>
		int ProcessElapsedIntervalCycles(IFS.ITimeout checkInterval, in float elapsed)
		{
			if (checkInterval == null)
				return -1;

			checkInterval.Elapse(elapsed);
			if (checkInterval.IsElapsed == true)
			{
				checkInterval.Reset();
				return 1;
			}

			return 0;
		}

		// Stack & Indexing:

		int GetClauseDepthOfIndex(int index, int startIndex = 0)
		{
			// Counts the claused steps before the index whose clauses are still open there; each
			// clause's end index is stacked and popped when the scan reaches it.
			if (index < 0 || index > _StepCount)
				return -1;

			int depth = 0;

			int i = startIndex;
			var stack = new Stack<int>();
			for (; i < _StepCount; i++)
			{
				if (i == index)
					break;

				if (stack.Count > 0)
				{
					while (stack.Count > 0 && stack.Peek() == i)
					{
						stack.Pop();
						depth--;
					}
				}

				if (IsClausedStep(i))
				{
					depth++;
					stack.Push(FindEndIndexOfClauseFor(i));
				}
			}

			return depth;
		}
		bool AreOfSameClauseDepth(int index1, int index2)
		{
			// Both depths are measured from the start of the program.
			return GetClauseDepthOfIndex(index1, 0) == GetClauseDepthOfIndex(index2, 0);
		}

		/// <summary>
		/// The opcodes that open a clause, whose body is either the next single step or a
		/// Begin..End block.
		/// </summary>
		bool IsClausedStep(int index)
		{
			if (index < 0 || index >= _StepCount)
				return false;

			var opc = Steps[index].Opcode;
			return opc == Opcode.If ||
				opc == Opcode.Else ||
				opc == Opcode.Switch ||
				opc == Opcode.Case ||
				opc == Opcode.Await ||

				opc == Opcode.Loop ||
				opc == Opcode.For ||
				opc == Opcode.Cycle ||
				opc == Opcode.Iterate ||
				opc == Opcode.Try ||

				opc == Opcode.Procedure ||
				opc == Opcode.Adhere;
		}
		bool IsStep<T>(int index) where T : class
		{
			return (index >= 0) &&
				(index < _StepCount) &&
				(Steps[index] is T);
		}
		bool IsBlockMarker(int index, ProgramMarkerType mark)
		{
			// Index 0 is never treated as a block marker.
			if (index <= 0 || index >= _StepCount || ((Steps[index] is MarkerCommand marker) == false))
				return false;

			return marker.Mark == mark;
		}
		/// <summary>
		/// Counts nested Begin markers so that the End returned matches the given Begin; -1 when
		/// none matches.
		/// </summary>
		int FindMatchingEndBlockIndex(int beginIndex)
		{
			int depth = 0;

			for (int i = beginIndex + 1; i < _StepCount; i++)
			{
				if (IsBlockMarker(i, ProgramMarkerType.End))
				{
					if (depth == 0)
						return i;

					else depth--;
				}
				else if(IsBlockMarker(i, ProgramMarkerType.Begin))
					depth++;
			}

			return -1;
		}

		void JumpOverConditionalClause(int controlIndex, JumpFrame decisionFrame = null)
		{
			// Uses the frame's stored end when a frame was popped, and searches for the clause end
			// otherwise.
			if (decisionFrame == null)
				NextStepIndex = 1 + FindEndIndexOfClauseFor(controlIndex);
			else
				NextStepIndex = 1 + decisionFrame.EndIndex;
		}
		/// <summary>
		/// Finds the last step of the clause opened at the control index. A Begin block ends at its
		/// matching End; otherwise nested claused steps are passed through until the first
		/// non-claused step after a claused one, which ends the chain unless pending If steps still
		/// need an Else.
		/// </summary>
		int FindEndIndexOfClauseFor(int controlIndex)
		{
			if (JumpFrameCache.ContainsKey(controlIndex))
				return JumpFrameCache[controlIndex].EndIndex;


			var index = controlIndex + 1;
			var fallthroughs = 0;

			// With 0 If, 1 If, 2 Action, 3 Else, 4 Action: from 0, step 1 counts one fallthrough,
			// at 2 the Else at 3 takes it, and the clause ends at 4, so the inner If's else
			// belongs to the outer If's body.
			while (index < _StepCount)
			{
				if (IsBlockMarker(index, ProgramMarkerType.Begin))
				{
					var endBlockIndex = FindMatchingEndBlockIndex(index);
					if (endBlockIndex == -1)
						index++;

					else
					{
						index = endBlockIndex;
						break;
					}
					continue;
				}


				// Blank Case:
				if (Steps[index] is ICaseCommand)
				{
					// Consecutive case commands are passed over as one group.
					while (index + 1 < _StepCount && Steps[index + 1] is ICaseCommand)
						index++;
				}

				// Step Clause:
				else if (IsClausedStep(index))
				{
					// Track fallthroughs in if clauses:
					if (Steps[index] is IfCommand)
						fallthroughs++;

					index++;
					continue;
				}

				// End of Step Clause:
				else if (IsClausedStep(index - 1))
				{
					if (fallthroughs > 0 && IsStep<ElseCommand>(index + 1))
					{
						index++;
						fallthroughs--;
					}
					else
					{
						break;
					}
					continue;
				}

				index++;
			}

			return index;
		}

		// Return TRUE if the JumpFrame is ordered to jump back to its ControlIndex
		bool ShouldJumpBackToDecision(JumpFrame jumpFrame, int thisIndex, int nextIndex)
		{
			// The second comparison lets a loop close when the step that ran jumped to just past
			// its end, as Continue and skipped nested clauses do.
			return jumpFrame.JumpsBackToControl == true && (jumpFrame.EndIndex == thisIndex || jumpFrame.EndIndex == nextIndex - 1);
		}
		// Return TRUE if the JumpFrame is ordered to jump at the end of its clause
		bool ShouldJumpAtClauseEnd(JumpFrame jumpFrame, int thisIndex, int nextIndex)
		{
			return jumpFrame.JumpsBackToControl == false && (jumpFrame.EndIndex == thisIndex || jumpFrame.EndIndex == nextIndex - 1);
		}

		/// <summary>
		/// Pops only when the loop's frame is on top, also resetting the current frame's per-step
		/// state for that control index; otherwise returns null and the caller finds the clause end
		/// itself.
		/// </summary>
		JumpFrame UnstackLoopingPoint(int controlIndex)
		{
			var peekLoop = Stack.Count > 0 ? Stack.Peek() : null;
			if (peekLoop != null && peekLoop.ControlIndex == controlIndex)
			{
				Continuity.CurrentFrame.Reset(controlIndex);
				return Stack.Pop();
			}

			return null;
		}

		/// <summary>
		/// Returns null without pushing when the procedure is unknown; otherwise the frame returns
		/// to the step after the call site.
		/// </summary>
		CallFrame StackProcedureCallReturn(int callIndex, string name)
		{
			var procInfo = ResolveProcedureInfo(name);
			if (procInfo == null)
				return null;


			var callframe = new CallFrame()
			{
				ControlIndex = callIndex,
				BeginIndex = procInfo.BeginIndex,
				EndIndex = procInfo.EndIndex,
				JumpIndex = callIndex + 1
			};

			Stack.Push(callframe);

			return callframe;
		}

		// Save a call frame state for resuming a procedure later (in one or more continues) AFTER its current call/iterations complete:
		void ProcessCallYieldReturn(CoroutineState coroutine, bool yieldBreak = false)
		{
			// Ends the procedure call with the yielded value; for a local call the call site's
			// coroutine and return targets are told, and YieldBreak marks the coroutine complete
			// first.
			if (coroutine == null)
				return;

			var returnValue = coroutine.ReturnValue;
			var callframe = coroutine.CallFrame;

			Continuity.ExitProcedureCall(returnValue);

			if (yieldBreak == true)
				coroutine.Complete(null);

			if (callframe.IsLocal == true)
			{
				var procInvoker = Steps[callframe.ControlIndex];

				if (procInvoker is ICallCoroutineSite corutineOwner)
					corutineOwner.CoroutineTarget?.Invoke(Continuity, coroutine);

				if (procInvoker is ICallReturnSite returnOwner)
					returnOwner.ReturnTarget?.Invoke(Continuity, returnValue);
			}
		}
		/// <summary>
		/// Ends the procedure call; a local call site is given the return value and any coroutine
		/// is completed, while an external call hands the value back to the waiting peer.
		/// </summary>
		void ProcessCallReturn(CallFrame callFrame, object returnValue = null)
		{
			Continuity.ExitProcedureCall(returnValue);

			if (callFrame.IsLocal == true)
			{
				var procInvoker = Steps[callFrame.ControlIndex];

				if (procInvoker is ICallReturnSite returnOwner)
					returnOwner.ReturnTarget?.Invoke(Continuity, returnValue);

                var cframe = callFrame.CoroutineState;
                if(cframe != null)
				{
					if (procInvoker is ICallCoroutineSite corutineOwner)
					{
						callFrame.CoroutineState?.Complete(returnValue);
						corutineOwner.CoroutineTarget?.Invoke(Continuity, cframe);
					}
				}
			}
			else
			{
				if ((callFrame is ExternalCallFrame ecframe))
				{
					// The value saved when the peer's call frame was pushed replaces whatever the
					// exit left in Continuity.ReturnValue.
					Continuity.ReturnValue = ecframe.RestoreReturnValue;
					ecframe.Request.Status = ExternalCallStatus.Returned;
					ecframe.Request.ReturnValue = returnValue;
				}
			}
		}

		/// <summary>
		/// Counts the non-call frames above the nearest call frame, walking from the top; when none
		/// is found the count equals the stack size and null is returned.
		/// </summary>
		CallFrame UnwindReturnCallOnStack()
		{
			int nonCallFrameCount = 0;
			foreach (var frame in Stack)
			{
				if (frame is CallFrame)
					break;

				nonCallFrameCount++;
			}

			if (nonCallFrameCount >= Stack.Count)
				return null;

			for (int i = 0; i < nonCallFrameCount; i++)
			{
				var jumpFrame = Stack.Pop();
				if (jumpFrame.JumpsBasic)
					ProcessBasicClauseExit(jumpFrame);
			}

			return Stack.Pop() as CallFrame;
		}
		/// <summary>
		/// Ties the coroutine to the new call site, pushes its call frame, then pops the saved
		/// frames back on in their original order.
		/// </summary>
		bool RestackCoroutine(CoroutineState coroutine, int callerStepIndex, out int coroutineNextIndex)
		{
			if (coroutine == null || coroutine.IsComplete)
			{
				coroutineNextIndex = -1;
				return false;
			}

			coroutine.UpdateCaller(callerStepIndex);

			Stack.Push(coroutine.CallFrame);
			while (coroutine.Unstacked.Count > 0)
				Stack.Push(coroutine.Unstacked.Pop());

			coroutineNextIndex = 1 + coroutine.YieldReturnIndex;
			return true;
		}
		CoroutineState UnstackYieldReturn(int yieldReturnIndex, object returnValue)
		{
			int nonCallFrameCount = 0;
			CallFrame callframe = null;
			foreach (var frame in Stack)
			{
				if (frame is CallFrame)
				{
					callframe = frame as CallFrame;
					break;
				}

				nonCallFrameCount++;
			}

			if (nonCallFrameCount >= Stack.Count)
				return null;

			// An existing coroutine state is reused, with its saved frames discarded, so a
			// procedure that yields repeatedly keeps one state and a rising YieldCount.
			CoroutineState coroutine = callframe.CoroutineState;
			if (coroutine == null)
				coroutine = new CoroutineState(callframe);
			else
				coroutine.Unstacked.Clear();


			coroutine.YieldReturnIndex = yieldReturnIndex;
			coroutine.ReturnValue = returnValue;
			coroutine.YieldCount++;


			// Popping from the top and pushing onto Unstacked leaves the frame nearest the call
			// frame on top, which is what RestackCoroutine restores first.
			for (int i = 0; i < nonCallFrameCount; i++)
			{
				coroutine.Unstacked.Push(Stack.Pop());
			}

			Stack.Pop();
			return coroutine;
		}


		/// <summary>
		/// Makes sure the loop's frame is on top: reuses it when it is already there, pushes the
		/// cached one otherwise, and only then builds a new frame, ending at a Begin block or the
		/// clause end.
		/// </summary>
		JumpFrame StackLoopingPoint(int controlIndex)
		{
			var peekLoop = Stack.Count > 0 ? Stack.Peek() : null;
			if (peekLoop != null && peekLoop.ControlIndex == controlIndex)
			{
				peekLoop.JumpIndex = controlIndex;
				return peekLoop;
			}

			if (JumpFrameCache.ContainsKey(controlIndex))
			{
				peekLoop = JumpFrameCache[controlIndex];
				Stack.Push(peekLoop);
				return peekLoop;
			}

			// End with control condition:
			var beginIndex = controlIndex + 1;

			// A control step at the very end of the program has no body, so no frame is pushed.
			if (beginIndex >= _StepCount)
				return null;

			// End with bounding Begin-End Command:
			if (IsBlockMarker(beginIndex, ProgramMarkerType.Begin))
			{
				var beginBlockFrame = StackBlockBeginAt(beginIndex, controlIndex, true);
				if (beginBlockFrame != null)
					return beginBlockFrame;
			}

			// End naturally or with clause:
			var endIndex = FindEndIndexOfClauseFor(controlIndex);
			peekLoop = new JumpFrame()
			{
				ControlIndex = controlIndex,
				BeginIndex = beginIndex,
				EndIndex = endIndex,
				JumpIndex = controlIndex,
			};

			Stack.Push(peekLoop);
			JumpFrameCache [controlIndex] = peekLoop;
			return peekLoop;
		}
		/// <summary>
		/// A cached frame is pushed again; a top frame with the same control or begin index is
		/// reused without a push; an unmatched Begin gives null.
		/// </summary>
		JumpFrame StackBlockBeginAt(int beginIndex, int controlIndex = -1, bool withReturnToDecision = false)
		{
			JumpFrame frame;
			if (JumpFrameCache.ContainsKey(controlIndex))
			{
				frame = JumpFrameCache[controlIndex];
				Stack.Push(frame);
				return frame;
			}

			frame = Stack.Count > 0 ? Stack.Peek() : null;
			if (frame != null)
			{
				if (frame.ControlIndex == controlIndex || frame.BeginIndex == beginIndex)
					return frame;
			}


			int endBlockIndex = FindMatchingEndBlockIndex(beginIndex);
			if (endBlockIndex == -1)
				return null;

			frame = new JumpFrame()
			{
				ControlIndex = controlIndex,
				BeginIndex = beginIndex,
				EndIndex = endBlockIndex,

				JumpIndex = withReturnToDecision ? controlIndex : -1
			};

			Stack.Push(frame);
			JumpFrameCache[controlIndex] = frame;
			return frame;
		}

		/// <summary>
		/// The frame ends at the clause end and jumps to the step after it; the same cached object
		/// is pushed each time the clause is entered.
		/// </summary>
		JumpFrame StackBasicClauseOf(int controlIndex)
		{
			if (JumpFrameCache.ContainsKey(controlIndex))
			{
				var cached = JumpFrameCache[controlIndex];
				Stack.Push(cached);

				return cached;
			}

			var endIndex = FindEndIndexOfClauseFor(controlIndex);

			var frame = new JumpFrame()
			{
				ControlIndex = controlIndex,
				BeginIndex = controlIndex + 1,
				EndIndex = endIndex,
				JumpIndex = endIndex + 1,
			};

			JumpFrameCache[controlIndex] = frame;
			Stack.Push(frame);

			return frame;
		}
		/// <summary>
		/// Pushes a frame only when an Else directly follows the If clause; that frame ends with
		/// the If body and jumps past the end of the else clause.
		/// </summary>
		JumpFrame StackElseClauseJumpOver(int ifIndex)
		{
			if (JumpFrameCache.ContainsKey(ifIndex))
			{
				var cached = JumpFrameCache[ifIndex];
				Stack.Push(cached);

				return cached;
			}

			var endIndex = FindEndIndexOfClauseFor(ifIndex);
			var elseIndex = endIndex + 1 < _StepCount && Steps[endIndex + 1] is ElseCommand ? endIndex + 1 : -1;

			if (elseIndex == -1)
				return null;

			var elseEndIndex = FindEndIndexOfClauseFor(elseIndex);

			var frame = new JumpFrame()
			{
				ControlIndex = ifIndex,
				BeginIndex = ifIndex + 1,
				EndIndex = endIndex,
				JumpIndex = elseEndIndex + 1,
			};

			JumpFrameCache[ifIndex] = frame;
			Stack.Push(frame);

			return frame;
		}
		/// <summary>
		/// True when the loop's own frame is on top, which means execution has come back from the
		/// loop body rather than entering it.
		/// </summary>
		bool IsLoopControlIndexOnTopOfStack (int thisStepIndex)
		{
			if (Stack.Count > 0)
			{
				var topPeek = Stack.Peek();
				if(topPeek != null && topPeek.JumpsBackToControl)
					return topPeek.ControlIndex == thisStepIndex;
			}

			return false;
		}
		bool CheckForControlIndexOnTopOfStack<T>(int thisStepIndex, out JumpFrame foundFrame) where T:ProgramCommand
		{
			if (Stack.Count > 0)
			{
				var topPeek = Stack.Peek();
				if (topPeek != null && topPeek.ControlIndex == thisStepIndex && Steps[topPeek.ControlIndex] is T)
				{
					foundFrame = topPeek;
					return true;
				}
			}

			foundFrame = null;
			return false;
		}

		object FindTopmostSwitchValueOnStack()
		{
			// Searches only within the current procedure call for the nearest switch case.
			foreach (var frame in Stack)
			{
				if (frame is CallFrame)
					break;

				if (frame is SwitchCaseFrame switchcase)
					return switchcase.SwitchValue;
			}

			return null;
		}
		int FindTopmostCycleCountOnStack()
		{
			// Reports the pass count of the nearest looping frame in the current call, or 0 when
			// there is none.
			foreach (var frame in Stack)
			{
				if (frame is CallFrame)
					break;

				if (frame.JumpsBackToControl)
					return GetFramedCycleCount(frame.ControlIndex).Count;
			}

			return 0;
		}
		/// <summary>
		/// The search stops at the first call frame, so a loop in a calling procedure is never
		/// found.
		/// </summary>
		bool TryFindTopmostLoopingFrame(out JumpFrame foundFrame)
		{
			foreach (var frame in Stack)
			{
				if (frame is CallFrame)
					break;

				if (frame.JumpsBackToControl)
				{
					foundFrame = frame;
					return true;
				}
			}

			foundFrame = null;
			return false;
		}

		int FindTopmostCommandIndexOnStack<T>(bool withinCallFrame = true) where T:ProgramCommand
		{
			foreach (var frame in Stack)
			{
				if (withinCallFrame && (frame is CallFrame))
					break;

				if (Steps[frame.ControlIndex] is T)
					return frame.ControlIndex;
			}

			return -1;
		}

		/// <summary>
		/// Unlike the searches above, this looks past every frame, so any call anywhere on the
		/// stack counts.
		/// </summary>
		CallFrame FindTopmostCallFrame()
		{
			foreach (var frame in Stack)
			{
				if (frame is CallFrame cframe)
					return cframe;
			}

			return null;
		}
		bool IsWithinACall()
		{
			return FindTopmostCallFrame() != null;
		}


		/// <summary>
		/// n counts from the innermost match: with an Iterate at step 3 nested in one at step 1, n
		/// = 0 gives 3, n = 1 gives 1 and n = 2 gives -1.
		/// </summary>
		int FindNthTopmostCommandIndexOnStack<T>(int n, bool withinCallFrame = true) where T : ProgramCommand
		{
			int depth = 0;

			foreach (var frame in Stack)
			{
				if (withinCallFrame && (frame is CallFrame))
					break;

				if (Steps[frame.ControlIndex] is T)
				{
					if (depth++ == n)
						return frame.ControlIndex;
				}
			}

			return -1;
		}
	}
}
