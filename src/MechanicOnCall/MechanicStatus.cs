/*
 * Tracks the mechanic's call and repair totals and a recovery wait after being killed, remembering
 * the killer's model hash, and reads or writes all of these in one data file section.
 */
using System.Globalization;
using GTA;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class MechanicStatus
	{
		public GameTimeWait RecoveryWait = new GameTimeWait();
		public uint LastWastedBy;
		public int TotalCalls;
		public int TotalRepairsDone;
		
		public bool IsRecovering => RecoveryWait.IsWaiting;

		public void BeginRecoveryFromBeingWastedBy(Ped ped, int recoveryMinutes)
		{
			// The signed model hash is kept as its unsigned bit pattern; WasLastWastedBy casts it
			// back before comparing.
			LastWastedBy = (uint)ped.Model.Hash;
			RecoveryWait.Start(recoveryMinutes);
		}

		public bool WasLastWastedBy(Ped ped) => ped.Model.Hash == (int)LastWastedBy;
		
		public string GetWastedByName()
		{
			var id = PlayerId.GetIdentityOf(LastWastedBy);
			// A hash that maps to the Custom identity is shown as "someone".
			return id == PlayerIdentity.Custom ? "someone" : id.ToString();
		}
		
		internal void LoadState(DataFile file, string section, CultureInfo culture)
		{
			TotalCalls = file.GetValue(section, nameof(TotalCalls), TotalCalls);
			TotalRepairsDone = file.GetValue(section, nameof(TotalRepairsDone), TotalRepairsDone);
			LastWastedBy = file.GetValue(section, nameof(LastWastedBy), LastWastedBy);
			RecoveryWait.Load(file, section, "RecoveryRemainingMinutes", "RecoveryPeriodMinutes", culture);
		}

		internal void SaveState(DataFile file, string section, CultureInfo culture)
		{
			file.SetValue(section, nameof(TotalCalls), TotalCalls);
			file.SetValue(section, nameof(TotalRepairsDone), TotalRepairsDone);
			// The killer is written only while recovery is still running; otherwise 0 is saved in
			// its place.
			file.SetValue(section, nameof(LastWastedBy), IsRecovering ? LastWastedBy : 0);
			RecoveryWait.Save(file, section, "RecoveryRemainingMinutes", "RecoveryPeriodMinutes", culture);
		}
	}
}
