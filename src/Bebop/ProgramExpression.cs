using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop
{
    /// <summary>
    /// Fluent builder base: each method constructs a command linked to the same program, which
    /// registers it in order and returns it for chaining.
    /// </summary>
    public abstract class ProgramExpression
    {
        internal virtual IProgramLinker LinkingProgram
        {
            get;
        }

        /// <summary>
        /// Applies the inclusion to this expression and returns it.
        /// </summary>
        public ProgramExpression Include(ProgramInclusion inclusion)
        {
            inclusion(this);
            return this;
        }

        /// <summary>
        /// Catch all exceptions that occur within (until the innermost block ends) and continue normally with the next block.
        /// </summary>
        public TryCommand Try()
        {
            return new TryCommand(LinkingProgram);
        }

        /// <summary>
        /// Spawn the work group, making steps occur within a single frame.
        /// </summary>
        public AdhereCommand Tight()
        {
            return new AdhereCommand(LinkingProgram, Worker.StepAdhesion.Tight);
        }

        /// <summary>
        /// Spawn the work group, making steps occur within 2 frames.
        /// </summary>
        public AdhereCommand Loose()
        {
            return new AdhereCommand(LinkingProgram, Worker.StepAdhesion.Loose);
        }

        /// <summary>
        /// Declare the normal continuity behavior, where the group waits for the next tick to continue.
        /// </summary>
        public AdhereCommand Flow()
        {
            return new AdhereCommand(LinkingProgram, Worker.StepAdhesion.Normal);
        }

        /// <summary>
        /// Wait the number of seconds specified before continuing.
        /// </summary>
        public WaitCommand Wait(float length)
        {
            return new WaitCommand(LinkingProgram, length);
        }

        /// <summary>
        /// Wait the number of seconds specified before continuing.
        /// </summary>
        public WaitCommand Wait(ProgramFloatFunction length)
        {
            return new WaitCommand(LinkingProgram, length);
        }

        /// <summary>
        /// Pause the group until its resume condition is met and resume work.
        /// </summary>
        public ProgramCommand Pause()
        {
            return new PauseCommand(LinkingProgram);
        }

        /// <summary>
        /// Yield the program for a single elapsed period of time to other work groups before resuming.
        /// </summary>
        public ProgramCommand Yield()
        {
            return new YieldCommand(LinkingProgram);
        }

        /// <summary>
        /// Execute the given method when this statement is reached.
        /// </summary>
        public ActionCommand Do(ProgramAction method)
        {
            return new ActionCommand(LinkingProgram, method);
        }

        /// <summary>
        /// Wait for the specified condition to be true.
        /// </summary>
        public AwaitCommand Await(ProgramPredicate condition)
        {
            return new AwaitCommand(LinkingProgram, condition);
        }

        /// <summary>
        /// If the specified condition is true, continue with the next block.
        /// </summary>
        public IfCommand If(ProgramPredicate condition)
        {
            return new IfCommand(LinkingProgram, condition);
        }

        public ProgramCommand Else()
        {
            return new ElseCommand(LinkingProgram);
        }

        public ProgramCommand ElseIf(ProgramPredicate condition)
        {
            // Builds an Else followed directly by an If, so both commands are linked in that
            // order.
            return Else().If(condition);
        }

        /// <summary>
        /// Start a new block scope.
        /// </summary>
        public ProgramCommand Begin => new MarkerCommand(LinkingProgram, ProgramMarkerType.Begin);

        /// <summary>
        /// Start a new block scope.
        /// </summary>
        public ProgramCommand BeginBlock()
        {
            return Begin;
        }

        /// <summary>
        /// End the current block scope.
        /// </summary>
        public ProgramCommand End => new MarkerCommand(LinkingProgram, ProgramMarkerType.End);

        /// <summary>
        /// End the current block scope.
        /// </summary>
        public ProgramCommand EndBlock()
        {
            return End;
        }

        /// <summary>
        /// Finish the procedure at this point with no return value.
        /// </summary>
        public ProgramCommand Return()
        {
            return new ReturnCommand(LinkingProgram);
        }

        /// <summary>
        /// Finish the procedure at this point without returning a value.
        /// </summary>
        public void Finish()
        {
            // Same as Return() but returns nothing, so it cannot be chained further.
            new ReturnCommand(LinkingProgram);
        }

        /// <summary>
        /// Return a value to the procedure caller and finish at this point.
        /// </summary>
        public ProgramCommand Return(ProgramObjectFunction returnValue)
        {
            return new ReturnCommand(LinkingProgram, returnValue);
        }

        /// <summary>
        /// Return a value to the coroutine enumerator and await for the continuation of the coroutine.
        /// </summary>
        public ProgramCommand YieldReturn()
        {
            return new YieldReturnCommand(LinkingProgram);
        }

        /// <summary>
        /// End the coroutine/enumeration at this point immediately.
        /// </summary>
        public ProgramCommand YieldBreak()
        {
            return new YieldBreakCommand(LinkingProgram);
        }

        /// <summary>
        /// Return a value to the coroutine enumerator and await for the continuation of the coroutine.
        /// </summary>
        public ProgramCommand YieldReturn(ProgramObjectFunction returnValue)
        {
            return new YieldReturnCommand(LinkingProgram, returnValue);
        }

        /// <summary>
        /// Return a value to the coroutine enumerator and await for the continuation of the coroutine.
        /// </summary>
        public ProgramCommand YieldReturn(object returnValue)
        {
            return new YieldReturnCommand(LinkingProgram, returnValue);
        }

        /// <summary>
        /// Call the specified coroutine, returning an enumerator to assign to a variable.
        /// </summary>
        public CoroutineCallCommand Call(ProgramCoroutineFunction coroutineIn)
        {
            return new CoroutineCallCommand(LinkingProgram, coroutineIn);
        }

        /// <summary>
        /// Jump out of the innermost block.
        /// </summary>
        public ProgramCommand Break()
        {
            return new BreakCommand(LinkingProgram);
        }

        /// <summary>
        /// Jump to the innermost block's continuation bound.
        /// </summary>
        public ProgramCommand Continue()
        {
            return new ContinueCommand(LinkingProgram);
        }

        /// <summary>
        /// Execute the following scope of commands until the condition is false.
        /// </summary>
        public LoopCommand While(ProgramPredicate condition)
        {
            return new LoopCommand(LinkingProgram, condition);
        }

        /// <summary>
        /// Execute the following scope of commands until the condition is true.
        /// </summary>
        public LoopCommand Until(ProgramPredicate condition)
        {
            // The same loop command as While, but it continues while the condition is false.
            return new LoopCommand(LinkingProgram, condition) { ExpectedConditionResult = false };
        }

        /// <summary>
        /// Execute the following scope of commands for the specified amount of time in seconds.
        /// </summary>
        public ForCommand For(float length)
        {
            return new ForCommand(LinkingProgram, length);
        }

        /// <summary>
        /// Execute the following scope of commands for the specified amount of time in seconds.
        /// </summary>
        public ForCommand For(ProgramFloatFunction length)
        {
            return new ForCommand(LinkingProgram, length);
        }

        /// <summary>
        /// Execute the following scope of commands repeatedly at the specified interval in seconds until the enclosing block is broken.
        /// </summary>
        public CycleCommand Cycle(float interval)
        {
            return new CycleCommand(LinkingProgram, interval);
        }

        /// <summary>
        /// Execute the following scope of commands repeatedly at the specified interval in seconds until the enclosing block is broken.
        /// </summary>
        public CycleCommand Cycle(ProgramFloatFunction interval)
        {
            return new CycleCommand(LinkingProgram, interval);
        }

        /// <summary>
        /// Execute the following scope of commands the specified number of times.
        /// </summary>
        public IterateCommand Iterate(int iterations)
        {
            return new IterateCommand(LinkingProgram, iterations);
        }

        /// <summary>
        /// Execute the following scope of commands the specified number of times.
        /// </summary>
        public IterateCommand Iterate(ProgramIntegerFunction iterations)
        {
            return new IterateCommand(LinkingProgram, iterations);
        }

        /// <summary>
        /// Execute the following scope of commands, iterating from this value until the end (inclusive).
        /// </summary>
        public IterateCommand Iterate(int first, int last, int step = 1)
        {
            // Maximum is last + 1 because the iterator stops once Index >= MaxIndex; for example,
            // 1..3 runs the indices 1, 2 and 3. Overflows when last is int.MaxValue.
            return new IterateCommand(LinkingProgram, (last + 1), step, first);
        }

        /// <summary>
        /// Execute the following scope of commands, iterating the number of times and other values specified in the list.
        /// </summary>
        public IterateCommand Iterate(IterateCommand.ParameterSpecAction parameters)
        {
            return new IterateCommand(LinkingProgram, parameters);
        }

        /// <summary>
        /// Place this label on the next command.
        /// </summary>
        public LabelCommand Label(string name)
        {
            return new LabelCommand(LinkingProgram, name);
        }

        /// <summary>
        /// Jump to the specified command label.
        /// </summary>
        public GotoCommand Goto(string label)
        {
            return new GotoCommand(LinkingProgram, label);
        }

        /// <summary>
        /// Jump to the specified command label.
        /// </summary>
        public GotoCommand Goto(ProgramStringFunction label)
        {
            return new GotoCommand(LinkingProgram, label);
        }

        /// <summary>
        /// Start a switch block on the given value.
        /// </summary>
        public ProgramCommand Switch(ProgramObjectFunction value)
        {
            // Returns the Begin marker chained after the switch, so the cases follow inside a new
            // block.
            return new SwitchCommand(LinkingProgram, value).Begin;
        }

        /// <summary>
        /// Execute the constant block if the prior switch value is equal to the constant.
        /// </summary>
        public ProgramCommand Case<T>(T value)
        {
            return new CaseCommand<T>(LinkingProgram, value);
        }

        /// <summary>
        /// Execute the constant block if the prior switch expression evaluation is equal to the constant. If the expression does not evaluate to type T, the case continues execution.
        /// </summary>
        public ProgramCommand Case<T>(ProgramCasePredicate<T> check)
        {
            return new CaseCommand<T>(LinkingProgram, check);
        }

        /// <summary>
        /// Executes that block if the prior switch is satisfied - always satisfied
        /// </summary>
        public ProgramCommand Default()
        {
            return new DefaultCaseCommand(LinkingProgram);
        }

        /// <summary>
        /// Start a procedure block of the specified name and arguments.
        /// </summary>
        public ProcedureCommand Procedure(string name)
        {
            return new ProcedureCommand(LinkingProgram, name);
        }

        /// <summary>
        /// Call a procedure within this group with no argument list.
        /// </summary>
        public CallCommand Call(string procedure)
        {
            return new CallCommand(LinkingProgram, procedure);
        }

        /// <summary>
        /// Call a procedure within this group with an expression argument list.
        /// </summary>
        public CallCommand Call(string procedure, ProgramObjectFunction arguments)
        {
            return new CallCommand(LinkingProgram, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure within this group with a tuple argument list.
        /// </summary>
        public CallCommand Call(string procedure, ProgramTupleFunction arguments)
        {
            return new CallCommand(LinkingProgram, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure within this group with no argument list and no awaiting.
        /// </summary>
        public ExternalCallCommand Call(string worker, string procedure)
        {
            return new ExternalCallCommand(LinkingProgram, worker, procedure);
        }

        /// <summary>
        /// Call a procedure within this group with an expression argument list and no awaiting.
        /// </summary>
        public ExternalCallCommand Call(string worker, string procedure, ProgramObjectFunction arguments)
        {
            return new ExternalCallCommand(LinkingProgram, worker, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure within this group with a tuple argument list and no awaiting.
        /// </summary>
        public ExternalCallCommand Call(string worker, string procedure, ProgramTupleFunction arguments)
        {
            return new ExternalCallCommand(LinkingProgram, worker, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure within this group with no argument list asynchronously. To await its completion, call <seealso cref="Continuity.LastAsyncCall"/>.<seealso cref="IExternalCallAwaitable.Done"/> as a predicate to the <seealso cref="AwaitCommand"/>.
        /// </summary>
        public AsyncCallCommand CallAsync(string worker, string procedure)
        {
            return new AsyncCallCommand(LinkingProgram, worker, procedure);
        }

        /// <summary>
        /// Call a procedure within this group with an expression argument list asynchronously. To await its completion, call <seealso cref="Continuity.LastAsyncCall"/>.<seealso cref="IExternalCallAwaitable.Done"/> as a predicate to the <seealso cref="AwaitCommand"/>.
        /// </summary>
        public AsyncCallCommand CallAsync(string worker, string procedure, ProgramObjectFunction arguments)
        {
            return new AsyncCallCommand(LinkingProgram, worker, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure within this group with a tuple argument list asynchronously. To await its completion, call <seealso cref="Continuity.LastAsyncCall"/>.<seealso cref="IExternalCallAwaitable.Done"/> as a predicate to the <seealso cref="AwaitCommand"/>.
        /// </summary>
        public AsyncCallCommand CallAsync(string worker, string procedure, ProgramTupleFunction arguments)
        {
            return new AsyncCallCommand(LinkingProgram, worker, procedure, arguments);
        }

        /// <summary>
        /// Call a procedure dynamically, awaiting its completion and assigning its return value to a variable.
        /// </summary>
        public DynamicCallCommand DynamicCall(DynamicInvocationBinder binder)
        {
            return new DynamicCallCommand(LinkingProgram, binder);
        }

        /// <summary>
        /// Call a procedure dynamically without blocking, storing the handle for later and assigning its return value to a variable.
        /// </summary>
        public DynamicAsyncCallCommand DynamicCallAsync(DynamicInvocationBinder binder)
        {
            return new DynamicAsyncCallCommand(LinkingProgram, binder);
        }

        /// <summary>
        /// Call a procedure within this group with no argument list and return its return value.
        /// </summary>
        public CallCommand ReturnCall(string procedure)
        {
            // The call is linked first and the return second, so the return passes on the call's
            // result; the call command is returned so it can be configured further.
            var cc = new CallCommand(LinkingProgram, procedure);
            new ReturnCommand(LinkingProgram).chainLastReturn = true;
            return cc;
        }

        /// <summary>
        /// Call a procedure within this group a tuple argument list and return its return value.
        /// </summary>
        public CallCommand ReturnCall(string procedure, ProgramTupleFunction arguments)
        {
            var cc = new CallCommand(LinkingProgram, procedure, arguments);
            new ReturnCommand(LinkingProgram).chainLastReturn = true;
            return cc;
        }

        /// <summary>
        /// Call a procedure within this group with an expression argument list and return its return value.
        /// </summary>
        public CallCommand ReturnCall(string procedure, ProgramObjectFunction arguments)
        {
            var cc = new CallCommand(LinkingProgram, procedure, arguments);
            new ReturnCommand(LinkingProgram).chainLastReturn = true;
            return cc;
        }

        /// <summary>
        /// Print a message to the host output device. Creates a new line for the following message.
        /// </summary>
        public OutputCommand Print(object message)
        {
            return new OutputCommand(LinkingProgram, message, true);
        }

        /// <summary>
        /// Print a message to the host output device. Creates a new line for the following message.
        /// </summary>
        public OutputCommand Print(ProgramObjectFunction message)
        {
            return new OutputCommand(LinkingProgram, message, true);
        }

        /// <summary>
        /// Print a message to the host output device.
        /// </summary>
        public OutputCommand Output(object message)
        {
            return new OutputCommand(LinkingProgram, message, false);
        }

        /// <summary>
        /// Print a message to the host output device.
        /// </summary>
        public OutputCommand Output(ProgramObjectFunction message)
        {
            return new OutputCommand(LinkingProgram, message, false);
        }
    }
}
