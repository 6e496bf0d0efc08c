/*
 * A work group that creates, names and tracks workers. Each worker made here receives the group's
 * Output and, if one was given, the NewWorkerAction hook. Perform adds a transient, ambient worker
 * running a program from a start action. Cancel aborts a member worker's continuity before
 * removing it.
 */
namespace Selvedex.Bebop
{
    public sealed class WorkSite : WorkGroup
    {
        private readonly WorkGroupWorkerAction NewWorkerAction;

        public WorkSite() : this(null, null) { }

        public WorkSite(WorkGroupWorkerAction newWorkerAction) : this(null, newWorkerAction) { }

        public WorkSite(WorkGroupAction groupAction) : this(groupAction, null) { }

        public WorkSite(WorkGroupAction groupAction, WorkGroupWorkerAction newWorkerAction)
        {
            // This runs before the default worker is assigned below, so whatever group state it
            // leaves is in place when that worker copies Output.
            groupAction?.Invoke(this);

            DefaultWorker = new Worker()
            {
                Name = "Default",
                Priority = 150,
                IsVital = true,
                Output = Output
            };

            NewWorkerAction = newWorkerAction;
            NewWorkerAction?.Invoke(DefaultWorker, this);
        }

        public Program CreateProgram()
        {
            return new Program();
        }

        public Worker Perform(ProgramStartAction startAction)
        {
            return Perform("Perform:" + Worker.GenerateUniqueName(), startAction);
        }

        public Worker Perform(string workerName, ProgramStartAction startAction)
        {
            // A name clash returns null instead of a worker, so callers of either Perform overload
            // must check the result.
            if (HasWorkerNamed(workerName))
            {
                return null;
            }

            var performer = Add(new Worker()
            {
                Name = workerName,
                Output = Output,
                IsTransient = true,
                IsAmbient = true
            });

            // Here the hook runs after the worker joins the group, unlike
            // Add(WorkGroupWorkerAction) and Create, where it runs before.
            NewWorkerAction?.Invoke(performer, this);

            performer.Program(startAction);

            return performer;
        }

        public void Cancel(Worker worker)
        {
            if (worker == null) return;
            if (!Has(worker)) return;
            worker.Continuity.DeclareAbort();
            Remove(worker);
        }

        public Worker Add(WorkGroupWorkerAction action)
        {
            var worker = new Worker()
            {
                Output = Output
            };

            // The hook runs before action, so action can override anything the hook set.
            NewWorkerAction?.Invoke(worker, this);
            action(worker, this);
            Add(worker);

            return worker;
        }

        public Worker Add(WorkerAction action)
        {
            return Add(Create(action));
        }

        /// <summary>
        /// Builds and configures a worker without adding it to the group; action may be null.
        /// </summary>
        public Worker Create(WorkerAction action)
        {
            var worker = new Worker() { Output = Output };
            NewWorkerAction?.Invoke(worker, this);
            action?.Invoke(worker);
            return worker;
        }
    }
}
