/*
 * Adds the next step, stack sizes and step adhesion to a worker's internal information.
 */
namespace Selvedex.Bebop
{
    public interface IWorkerDebugInfo : IWorkerInternalInfo
    {
        int NextStepIndex { get; }
        Opcode NextStepOpcode { get; }

		int StackSize { get; }

        Worker.StepAdhesion Adhesion { get; }
		int AdhesionStackSize { get; }
    }
}
