namespace Selvedex.Bebop
{
    /// <summary>
    /// A timeout that uses an <see cref="ITimekeeper"/> to keep track of time.
    /// </summary>
    public sealed class Timeout : ITimeout
    {
        /// <summary>
        /// The timekeeper in use for the timeout.
        /// </summary>
        public readonly ITimekeeper Timekeeper;

        /// <summary>
        /// The length of the timeout.
        /// </summary>
        public double Length { get; internal set; }

        /// <summary>
        /// Both are set only when the timeout activates, on its first Elapse or IsElapsed after a
        /// reset. Until then Elapsed, Remaining and IsElapsed use values from the previous round.
        /// </summary>
        internal double InitialElapsed;
        internal double TargetElapsed;

        private bool isActivated;

        private double activateWithElapsed;

        /// <summary>
        /// Create a timeout with the given length and timekeeper.
        /// </summary>
        /// <param name="timekeeper">The timekeeper to use.</param>
        /// <param name="length">The length of the timeout.</param>
        public Timeout(ITimekeeper timekeeper, double length)
        {
            this.Timekeeper = timekeeper;
            this.Length = length;
            this.Reset();
        }

        /// <summary>
        /// Create a timeout with the given length and timekeeper, and an amount that has already elapsed.
        /// </summary>
        public Timeout(ITimekeeper timekeeper, double alreadyElapsed, double length)
        {
            this.Timekeeper = timekeeper;
            this.Length = length;
            this.Reset(alreadyElapsed);
        }

        /// <summary>
        /// Gets the total elapsed time of the timeout, not just the part used here.
        /// </summary>
        public double Elapsed => Timekeeper.Elapsed - InitialElapsed;

        /// <summary>
        /// Activates the timeout if needed; the given elapsed time is ignored, since the timekeeper keeps the time.
        /// </summary>
        public void Elapse(float elapsed)
        {
            this.Activate();
        }

        /// <summary>
        /// Reset the timeout.
        /// </summary>
        public void Reset()
        {
            // This does not touch the timekeeper. The next check restarts the count from the
            // timekeeper's current time.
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
            {
                return;
            }

            this.InitialElapsed = Timekeeper.Elapsed;

            // This moves the start back, so Elapsed includes the earlier time and the target comes
            // that much sooner. For example, with the clock at 50, 3 already elapsed and a length
            // of 10, Elapsed reads 3 and the timeout ends after 57.
            if (this.activateWithElapsed != 0)
            {
                this.InitialElapsed -= this.activateWithElapsed;
                // Cleared after use so that a plain Reset does not carry the earlier time into
                // later rounds.
                this.activateWithElapsed = 0;
            }

            this.TargetElapsed = this.InitialElapsed + this.Length;

            this.isActivated = true;
        }

        /// <summary>
        /// True if this timeout has been reached.
        /// </summary>
        public bool IsElapsed
        {
            get
            {
                Activate();
                // The comparison is strict, so the wait ends only once the timekeeper is past the
                // target, not when it equals it.
                return Timekeeper.Elapsed > TargetElapsed;
            }
        }

        /// <summary>
        /// This does not activate the timeout, so before the first check after a reset it reports
        /// the previous round.
        /// </summary>
        public double Remaining => TargetElapsed - Timekeeper.Elapsed;

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float)"/>.</param>
        /// <returns>True if this timeout has been reached.</returns>
        public bool CheckForElapse(float elapsed)
        {
            if (this.IsElapsed)
            {
                this.Reset();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float, out double)"/>.</param>
        /// <param name="totalElapsed">The time that elapsed in the previous timeout.</param>
        /// <returns>True if this timeout has been reached.</returns>
        public bool CheckForElapse(float elapsed, out double totalElapsed)
        {
            if (this.IsElapsed)
            {
                // Read before Reset, and it includes any time already elapsed from the
                // constructor.
                totalElapsed = this.Elapsed;
                this.Reset();
                return true;
            }

            totalElapsed = 0;
            return false;
        }
    }

    /// <summary>
    /// A timekeeper that is stored within itself.
    /// </summary>
    public class LocalTimekeeper : ITimekeeper
    {
        /// <summary>
        /// Elapsed game time stored in this timekeeper.
        /// </summary>
        public double Elapsed { get; internal set; }

        /// <summary>
        /// Create a local timekeeper at 0 seconds.
        /// </summary>
        public LocalTimekeeper()
        {

        }

        /// <summary>
        /// Create a local timekeeper at the given time in seconds.
        /// </summary>
        public LocalTimekeeper(double initialElapsed)
        {
            this.Elapsed = initialElapsed;
        }

        /// <summary>
        /// Increase the elapsed time on this timekeeper.
        /// </summary>
        public void Elapse(float elapsed)
        {
            // A float is added to a double, so small steps still accumulate without float rounding
            // in the total.
            this.Elapsed += elapsed;
        }

        /// <summary>
        /// Reset the elapsed time.
        /// </summary>
        public void Reset()
        {
            // This also drops any initial elapsed time given to the constructor. Later rounds
            // start from 0.
            this.Elapsed = 0;
        }
    }

    /// <summary>
    /// A local timeout that keeps its own elapsed time.
    /// </summary>
    public sealed class LocalTimeout : LocalTimekeeper, ITimeout
    {
        /// <summary>
        /// The length of the timeout.
        /// </summary>
        public readonly double Length;
        /// <summary>
        /// An explicit interface member is needed because the public Length is a field and the
        /// interface asks for a property.
        /// </summary>
        double ITimeout.Length => this.Length;

        /// <summary>
        /// Create a local timeout with the given length.
        /// </summary>
        public LocalTimeout(double length)
        {
            this.Length = length;
        }

        /// <summary>
        /// Create a local timeout with the given length and an already elapsed amount.
        /// </summary>
        public LocalTimeout(double initialElapsed, double length) : base(initialElapsed)
        {
            this.Length = length;
        }

        /// <summary>
        /// True if this timeout has been reached.
        /// </summary>
        public bool IsElapsed => this.Elapsed > this.Length;

        /// <summary>
        /// The amount of time before this timeout is reached. Can be negative.
        /// </summary>
        public double Remaining => this.Length - this.Elapsed;

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float)"/>.</param>
        /// <returns>True if this timeout has been reached.</returns>
        public bool CheckForElapse(float elapsed)
        {
            // The time is added before the test. For example, with a length of 1 and steps of 0.4,
            // the third call reaches 1.2 and returns true; the second, at 0.8, does not.
            this.Elapse(elapsed);

            if (this.IsElapsed)
            {
                this.Reset();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float, out double)"/>.</param>
        /// <param name="totalElapsed">The time that elapsed in the previous timeout.</param>
        /// <returns>True if this timeout has been reached.</returns>
        public bool CheckForElapse(float elapsed, out double totalElapsed)
        {
            this.Elapse(elapsed);

            if (this.IsElapsed)
            {
                totalElapsed = this.Elapsed;
                // Reset sets the count to 0, so any time past Length is dropped instead of carried
                // into the next round.
                this.Reset();
                return true;
            }

            totalElapsed = 0;
            return false;
        }
    }
}
