/*
 * Adds a flag for unwinding to the label's frame; BasedOn copies the label, control and procedure
 * indices from an existing label into a new goto.
 */
namespace Selvedex.Bebop.Execution
{
    internal sealed class GotoInfo : LabelInfo
    {
        internal bool unwindToLabelFrame;

        internal static GotoInfo BasedOn(LabelInfo labelInfo, bool unwindToLabelFrame)
        {
            return new GotoInfo
            {
                labelIndex = labelInfo.labelIndex,
                controlIndex = labelInfo.controlIndex,
                procedureIndex = labelInfo.procedureIndex,
                unwindToLabelFrame = unwindToLabelFrame,
            };
        }
    }
}
