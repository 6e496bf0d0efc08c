/*
 * Holds per-worker options: reset after done or aborted, step adhesion and the clingy flags, the
 * step limit per continue, and interval clearing.
 */
namespace Selvedex.Bebop
{
	public sealed class WorkerSettings
	{
	    /// <summary>
	    /// True only while both reset flags are off; setting it turns both flags off for true and
	    /// on for false.
	    /// </summary>
	    public bool DebugMode
	    {
			get => !this.ResetWhenDone && !this.ResetWhenAborted;
			set
			{
				this.ResetWhenDone = !value;
				this.ResetWhenAborted = !value;
			}
		}
	    public bool ResetWhenDone = true;
		public bool ResetWhenAborted = true;

		public Worker.StepAdhesion Adhesion;

		public bool ClingyActionSteps = true;

		public bool ClingyPauseOvers = true;
		public bool ClingyAwaitOvers = true;
		public bool ClingyConditionalClauses = true;

		public bool ClingyLoopOvers = true;

		public bool ClingyLoopJumps = false;

		public bool ClingyNoOps = true;

		public bool ClingyCallJumps = true;
		public bool ClingyGotoJumps = true;
		public bool ClingyCallReturns = true;

	    public int MaxStepsPerContinue = 50;

		public bool ClearAllIntervalCyclesElapsed = true;
	}
}
