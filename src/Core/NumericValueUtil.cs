/*
 * Clamps floats and ints to a range and counts batches.
 */
using System;
using System.Linq;

namespace Selvedex.Core
{
	public static class NumericValueUtil
	{
		public static float Bounded(this float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Bounded(this int value, int min, int max) => value < min ? min : value > max ? max : value;

		/// <summary>
		/// Example: 51 items in batches of 25 gives ceil(2.04) = 3, and 0 items still gives 1.
		/// </summary>
		public static int GetBatchCount(this int count, int batchSize) => Math.Max(1, (int)Math.Ceiling((float) count / batchSize));
	}

}
