/*
 * Declares the delegate shapes that program steps use. Most take the current Continuity and return
 * nothing, a bool, a number, a string, an object, an ITuple or an ICoroutineState. The using
 * directive brings in ITuple.
 */
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop
{
    public delegate void ProgramStartAction(StartCommand start);
    public delegate void ProgramAction(Continuity continuity);
    public delegate bool ProgramPredicate(Continuity continuity);
    /// <summary>
    /// The type parameter T lets a case test compare the continuity against a value of any type.
    /// </summary>
    public delegate bool ProgramCasePredicate<T>(Continuity continuity, T value);
    public delegate float ProgramFloatFunction(Continuity continuity);
    public delegate int ProgramIntegerFunction(Continuity continuity);
    public delegate string ProgramStringFunction(Continuity continuity);
    public delegate object ProgramObjectFunction(Continuity continuity);
    public delegate ITuple ProgramTupleFunction(Continuity continuity);
    public delegate void ProgramIntegerAction(Continuity continuity, int sent);
    public delegate void ProgramObjectAction(Continuity continuity, object sent);
    public delegate ICoroutineState ProgramCoroutineFunction(Continuity continuity);
    public delegate void ProgramCoroutineAction(Continuity continuity, ICoroutineState coroutine);
    /// <summary>
    /// Like the start action, this one takes a ProgramExpression or a StartCommand, not a
    /// Continuity.
    /// </summary>
    public delegate void ProgramInclusion(ProgramExpression program);
}
