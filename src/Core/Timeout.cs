/*
 * Measures a length of time against a shared timekeeper instead of counting time itself. The start
 * point is captured lazily: the first Elapse or IsElapsed after construction or Reset reads the
 * timekeeper's Elapsed, less any already-elapsed amount, and fixes the target as start plus
 * Length. Elapse ignores its argument, so time advances only through the timekeeper.
 * CheckForElapse returns true once the timekeeper passes the target and then resets, so the next
 * check begins a new period.
 */
namespace Selvedex.Core
{
    public sealed class Timeout : ITimeout
    {
        public readonly ITimekeeper Timekeeper; //Record this to prevent elapsing with a different set of values.

        public double Length { get; internal set; }

        internal double InitialElapsed = 0;
        internal double TargetElapsed;

        private bool isActivated = false;
        /// <summary>
        /// A pre-elapsed amount that the next activation subtracts from the start, used only once.
        /// </summary>
        private double activateWithElapsed = 0;

        public Timeout(ITimekeeper timekeeper, double length)
        {
            this.Timekeeper = timekeeper;
            this.Length = length;
            this.Reset();
        }

        public Timeout(ITimekeeper timekeeper, double alreadyElapsed, double length)
        {
            this.Timekeeper = timekeeper;
            this.Length = length;
            this.Reset(alreadyElapsed);
        }

        /// <summary>
        /// Before the first activation, InitialElapsed is still 0, so this reads the timekeeper's
        /// full total.
        /// </summary>
        public double Elapsed => this.Timekeeper.Elapsed - this.InitialElapsed;

        public void Elapse(float elapsed)
        {
            this.Activate();
        }

        /// <summary>
        /// Leaves activateWithElapsed unchanged, so an amount not yet used still applies at the
        /// next activation.
        /// </summary>
        public void Reset()
        {
            this.isActivated = false;
        }

        internal void Reset(double alreadyElapsed)
        {
            this.isActivated = false;
            this.activateWithElapsed = alreadyElapsed;
        }

        private void Activate()
        {
            if (this.isActivated)
                return;

            this.InitialElapsed = this.Timekeeper.Elapsed;
            // Example: timekeeper at 10, already elapsed 2 and Length 5 give start 8 and target
            // 13; an already-elapsed value of 0 counts as none.
            if (this.activateWithElapsed != 0)
            {
                this.InitialElapsed -= this.activateWithElapsed;
                this.activateWithElapsed = 0;
            }

            this.TargetElapsed = this.InitialElapsed + this.Length;
            this.isActivated = true;
        }

        public bool IsElapsed
        {
            get
            {
                this.Activate();
                // The comparison is strict, so at exactly the target time the timeout has not yet
                // elapsed.
                return this.Timekeeper.Elapsed > this.TargetElapsed;
            }
        }

        /// <summary>
        /// Does not activate, so it uses the target from the latest activation.
        /// </summary>
        public double Remaining => this.TargetElapsed - this.Timekeeper.Elapsed;

        public bool CheckForElapse(float elapsed)
        {
            if (this.IsElapsed)
            {
                this.Reset();
                return true;
            }

            return false;
        }

        public bool CheckForElapse(float elapsed, out double totalElapsed)
        {
            if (this.IsElapsed)
            {
                // Read before Reset, while Elapsed is still measured from the start of the period
                // that just ended.
                totalElapsed = this.Elapsed;
                this.Reset();
                return true;
            }
            else
            {
                totalElapsed = 0;
                return false;
            }
        }
    }
}
