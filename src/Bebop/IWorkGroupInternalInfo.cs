/*
 * Exposes a work group's count of pending list edits and its current workers.
 */
using System.Collections.Generic;

namespace Selvedex.Bebop
{
    public interface IWorkGroupInternalInfo
    {
        int QueuedWorkerChangeCount { get; }
        IReadOnlyList<Worker> Workers { get; }
    }
}
