namespace Selvedex.Bebop
{
    /// <summary>
    /// A timekeeper is an object to track how much time has elapsed.
    /// </summary>
    public interface ITimekeeper
    {
        /// <summary>
        /// Gets the total elapsed time of the timekeeper.
        /// </summary>
        double Elapsed { get; }
    }

    /// <summary>
    /// A timeout is an object to track how much time has elapsed.
    /// Can be used to track more than one timeout by having different timeout instances.
    /// </summary>
    public interface ITimeout : ITimekeeper
    {
        /// <summary>
        /// The length that this timeout is set to.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Increase the elapsed time provided by this timeout.
        /// </summary>
        void Elapse(float elapsed);

        /// <summary>
        /// Reset the elapsed time to 0 for this timeout.
        /// </summary>
        void Reset();

        /// <summary>
        /// True if this timeout has been reached.
        /// </summary>
        bool IsElapsed { get; }

        /// <summary>
        /// The amount of time before this timeout is reached. Can be negative.
        /// </summary>
        double Remaining { get; }

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float)"/>.</param>
        /// <returns>True if this timeout has been reached.</returns>
        bool CheckForElapse(float elapsed);

        /// <summary>
        /// Check for the timeout to be elapsed, and if it has, reset it.
        /// </summary>
        /// <param name="elapsed">The time that has elapsed since the previous <see cref="CheckForElapse(float, out double)"/>.</param>
        /// <param name="totalElapsed">The time that elapsed in the previous timeout.</param>
        /// <returns>True if this timeout has been reached.</returns>
        bool CheckForElapse(float elapsed, out double totalElapsed);
    }
}
