/*
 * Holds a mechanic's call and repair counts and a recovery wait, started when a ped wastes the
 * mechanic, along with that ped's model hash. Load and Save move these values through one DataFile
 * section, and each uses the same key names.
 */
using System.Globalization;
using GTA;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class MechanicData
	{
		public uint LastWastedBy; // Model hash of the ped that wasted the mechanic
		public bool IsRecovering => RecoveryWait.IsWaiting;

		public GameTimeWait RecoveryWait = new GameTimeWait();

		public int TotalCalls;
		public int TotalRepairsDone;

		public void BeginRecovery(Ped ped, int recoveryMinutes)
		{
			// The unchecked cast keeps the bit pattern, so a negative int hash becomes a large
			// uint. WasLastWastedBy casts it back the same way before comparing.
			LastWastedBy = unchecked((uint)ped.Model.Hash);
			RecoveryWait.Start(recoveryMinutes);
		}

		public bool WasLastWastedBy(Ped ped) => ped.Model.Hash == unchecked((int)LastWastedBy);

		public string GetWastedByName()
		{
			var identity = PlayerId.GetIdentityOf(LastWastedBy);

			// A Custom identity has no useful enum name, so the generic word is shown.
			if (identity == PlayerIdentity.Custom)
				return "someone";

			return identity.ToString();
		}

		internal void Load(DataFile file, string section, CultureInfo culture)
		{
			TotalCalls = file.GetValue(section, nameof(TotalCalls), TotalCalls, culture);
			TotalRepairsDone = file.GetValue(section, nameof(TotalRepairsDone), TotalRepairsDone, culture);
			LastWastedBy = file.GetValue(section, nameof(LastWastedBy), LastWastedBy, culture);
			RecoveryWait.Load(file, section, "RecoveryRemainingMinutes", "RecoveryPeriodMinutes", culture);
		}

		internal void Save(DataFile file, string section, CultureInfo culture)
		{
			file.SetValue(section, nameof(TotalCalls), TotalCalls, culture);
			file.SetValue(section, nameof(TotalRepairsDone), TotalRepairsDone, culture);
			// The hash is saved only while the wait runs; otherwise zero is written.
			file.SetValue(section, nameof(LastWastedBy), IsRecovering ? LastWastedBy : default(uint), culture);
			RecoveryWait.Save(file, section, "RecoveryRemainingMinutes", "RecoveryPeriodMinutes", culture);
		}
	}
}
