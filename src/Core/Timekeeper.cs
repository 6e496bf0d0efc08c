/*
 * LocalTimekeeper adds up elapsed time from explicit Elapse calls. LocalTimeout adds a length:
 * CheckForElapse advances the time, and once Elapsed strictly exceeds Length it resets to zero and
 * reports true.
 */
namespace Selvedex.Core
{
	public class LocalTimekeeper : ITimekeeper
	{
		public double Elapsed { get; internal set; }

		public LocalTimekeeper() { }
		public LocalTimekeeper(double initialElapsed) => this.Elapsed = initialElapsed;

		public void Elapse(float elapsed)
		{
			this.Elapsed += elapsed;
		}

		public void Reset()
		{
			this.Elapsed = 0;
		}
	}

	public sealed class LocalTimeout : LocalTimekeeper, ITimeout
	{
		public readonly double Length;
		double ITimeout.Length => this.Length;

		public LocalTimeout(double intervalTime) => this.Length = intervalTime;

		public LocalTimeout(double initialElapsed, double length) : base(initialElapsed) => this.Length = length;

		public bool IsElapsed => this.Elapsed > this.Length;

		public double Remaining => this.Length - this.Elapsed;

		public bool CheckForElapse(float elapsed)
		{
			this.Elapse(elapsed);

			if (IsElapsed)
			{
				this.Reset();
				return true;
			}

			return false; ;
		}

		/// <summary>
		/// Example: Length 1.0 and three calls with 0.4 give 0.4, 0.8 and 1.2; the third call
		/// returns true with totalElapsed 1.2 and sets Elapsed back to 0, so the 0.2 overshoot is
		/// not carried over.
		/// </summary>
		public bool CheckForElapse(float elapsed, out double totalElapsed)
		{
			this.Elapse(elapsed);

			if (IsElapsed)
			{
				totalElapsed = this.Elapsed;
				this.Reset();
				return true;
			}

			totalElapsed = 0;
			return false;
		}
	}
}
