/*
 * Adds a live diagnostics text activity and its refresh call to the shared internals contract.
 */
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    public interface IModInternals : IMainInternalsProto
    {
        ITextActivity LiveDiagActivity { get; }

        void UpdateLiveDiagInfo();
    }
}
