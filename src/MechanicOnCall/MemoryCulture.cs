using SeD = System.Diagnostics;
using System.Globalization;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// Provides a culture determining service for the mod.
	/// </summary>
	/// If rectified, culture-sensitive text parsing is comptabile across cultures by forcing every reading to use InvariantCulture for text that was stored with InvariantCulture.
	/// If not rectified, culture-sensitive text parsing is inconsistent and/or be in error due to mod files containing text that is culture-sensitive. Hence, we use the initial/default (LocalDefault) to perform "as-designed" text parsing.
	public static class MemoryCulture
	{
		/// <summary>
		/// Indicates whether the sysem can read/write opscurred with the invariant culture.
		/// </summary>
		public static bool IsRectified = false;
		/// <summary>
		/// When not rectified, reads use the local default culture, so files written under that
		/// culture still parse as they were written.
		/// </summary>
		public static CultureInfo Active => IsRectified ? Invariant : DataCultures.LocalDefault;
		public static CultureInfo Invariant => DataCultures.Invariant;
	}
}
