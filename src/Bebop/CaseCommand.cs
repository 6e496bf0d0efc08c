/*
 * Case labels for a switch block, each answering whether a given switch value selects it.
 * DefaultCaseCommand accepts every value in both forms of Test. CaseCommand<T> holds either a
 * constant, compared with Equals, or a predicate that also receives the Continuity. IsStatic tells
 * which Test applies. A value that is not a T fails either test.
 */
namespace Selvedex.Bebop
{
    public sealed class DefaultCaseCommand : ProgramCommand, ICaseCommand
    {
        internal DefaultCaseCommand(IProgramLinker program) : base(Opcode.DefaultCase, program) { }

        bool ICaseCommand.IsStatic => true;

        bool ICaseCommand.Test(object switchValue)
        {
            return true;
        }

        bool ICaseCommand.Test(Continuity continuity, object switchValue)
        {
            return true;
        }
    }

    public sealed class CaseCommand<T> : ProgramCommand, ICaseCommand
    {
        internal readonly T CheckValue;
        internal readonly ProgramCasePredicate<T> CheckSource;

        internal CaseCommand(IProgramLinker program, T checkValue) : base(Opcode.Case, program)
        {
            CheckValue = checkValue;
        }

        internal CaseCommand(IProgramLinker program, ProgramCasePredicate<T> checkValue) : base(Opcode.Case, program)
        {
            CheckSource = checkValue;
        }

        /// <summary>
        /// True only for the constant constructor, since only the predicate constructor sets
        /// CheckSource.
        /// </summary>
        bool ICaseCommand.IsStatic => CheckSource == null;

        bool ICaseCommand.Test(object switchValue)
        {
            // A null switch value never matches here, because the is pattern rejects null.
            if (switchValue is T value)
            {
                return CheckValue.Equals(value);
            }

            return false;
        }

        bool ICaseCommand.Test(Continuity continuity, object switchValue)
        {
            if (switchValue is T value)
            {
                return CheckSource(continuity, value);
            }

            return false;
        }
    }
}
