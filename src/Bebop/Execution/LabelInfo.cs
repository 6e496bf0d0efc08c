/*
 * Stores a label's label, control and procedure indices; a procedure index of -1 means the label
 * lies outside any procedure.
 */
namespace Selvedex.Bebop.Execution
{
    internal class LabelInfo
    {
        internal int labelIndex;
        internal int controlIndex;
        internal int procedureIndex;

        internal bool IsInsideProcedure => this.procedureIndex != -1;
        internal bool IsOutsideProcedure => this.procedureIndex == -1;

        internal bool IsAtProgramOrProcedureLevel => this.controlIndex == this.procedureIndex;
    }
}
