/*
 * Callback shapes for a work group, for a worker within its group, or for a worker alone.
 */
namespace Selvedex.Bebop
{
    public delegate void WorkGroupAction(WorkGroup group);
    public delegate void WorkGroupWorkerAction(Worker worker, WorkGroup group);
    public delegate void WorkerAction(Worker worker);
}
