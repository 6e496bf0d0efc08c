/*
 * Holds a snapshot of a vehicle's condition and turns it into a percentage and a named category.
 * Update copies the live values and counts damaged tyres, Reset restores defaults with VitalsKnown
 * false, and Copy clones the snapshot. LoadState and SaveState move the values through a DataFile
 * section, reading or writing the numeric values only when VitalsKnown is set.
 */
using GTA;
using System;
using System.Globalization;

namespace Selvedex.ModLib
{
	public sealed class VehicleHealthTracker
	{
		public bool VitalsKnown;
		public float MaxHealth;
		public float BodyHealth;
		public float EngineHealth;
		public float OilLevel;
		public float FuelLevel;
		public int TiresLost;

		public int HealthPercent
		{
			get
			{
				// Averages body and engine health against the maximum and scales the result to
				// 0–100. For example, body 900, engine 750 and max 1000 give 1650 / 2000 * 100 =
				// 82.5.
				float percent = (BodyHealth + EngineHealth) / (MaxHealth * 2.0f) * 100.0f;
				if (percent > 100.0f)
					percent = 100.0f;
				else if (percent < 0.0f)
					percent = 0.0f;
				// Rounds up, so 82.5 becomes 83.
				return (int)Math.Ceiling(percent);
			}
		}

		public VehicleHealthCategory HealthCategory
		{
			get
			{
				int percent = HealthPercent;
				// Thresholds are checked from the top down, so 83 fails the Great check and
				// returns Good.
				if (percent >= 90) return VehicleHealthCategory.Great;
				if (percent >= 80) return VehicleHealthCategory.Good;
				if (percent >= 70) return VehicleHealthCategory.Fair;
				if (percent >= 50) return VehicleHealthCategory.Poor;
				if (percent >= 30) return VehicleHealthCategory.Terrible;
				return VehicleHealthCategory.Trashed;
			}
		}

		public VehicleHealthTracker()
		{
			Reset();
		}

		public VehicleHealthTracker(Vehicle v)
		{
			Update(v);
		}

		public void Update(Vehicle v)
		{
			MaxHealth = v.MaxHealth;
			BodyHealth = v.BodyHealth;
			EngineHealth = v.EngineHealth;
			OilLevel = v.OilLevel;
			FuelLevel = v.FuelLevel;
			// The count starts from zero on each call, and a wheel that is both punctured and
			// bursted counts only once.
			TiresLost = 0;
			foreach (VehicleWheel wheel in v.Wheels)
				if (wheel.IsPunctured || wheel.IsBursted)
					TiresLost++;
			VitalsKnown = true;
		}

		public void Reset()
		{
			MaxHealth = 1000f;
			BodyHealth = 0f;
			EngineHealth = 0f;
			OilLevel = 0f;
			FuelLevel = 0f;
			TiresLost = 0;
			VitalsKnown = false;
		}

		public VehicleHealthTracker Copy()
		{
			return new VehicleHealthTracker {
				MaxHealth = MaxHealth,
				BodyHealth = BodyHealth,
				EngineHealth = EngineHealth,
				OilLevel = OilLevel,
				FuelLevel = FuelLevel,
				TiresLost = TiresLost,
				VitalsKnown = VitalsKnown
			};
		}

		public void LoadState(DataFile file, string section, CultureInfo culture)
		{
			// Starting from defaults means any key missing from the section keeps its Reset value.
			// When VitalsKnown is false, every value keeps its Reset value.
			Reset();

			VitalsKnown = file.GetValue(section, "VitalsKnown", VitalsKnown);
			if (VitalsKnown)
			{
				MaxHealth = file.GetValue(section, "MaxHealth", 1000, culture);
				BodyHealth = file.GetValue(section, "BodyHealth", BodyHealth, culture);
				EngineHealth = file.GetValue(section, "EngineHealth", EngineHealth, culture);
				OilLevel = file.GetValue(section, "OilLevel", OilLevel, culture);
				FuelLevel = file.GetValue(section, "FuelLevel", FuelLevel, culture);
				TiresLost = file.GetValue(section, "TiresLost", TiresLost, culture);
			}
		}

		public void SaveState(DataFile file, string section, CultureInfo culture)
		{
			// When VitalsKnown is false, only this flag is written; LoadState likewise skips the
			// other keys.
			file.SetValue(section, "VitalsKnown", VitalsKnown);
			if (VitalsKnown)
			{
				file.SetValue(section, "MaxHealth", MaxHealth, culture);
				file.SetValue(section, "BodyHealth", BodyHealth, culture);
				file.SetValue(section, "EngineHealth", EngineHealth, culture);
				file.SetValue(section, "OilLevel", OilLevel, culture);
				file.SetValue(section, "FuelLevel", FuelLevel, culture);
				file.SetValue(section, "TiresLost", TiresLost, culture);
			}
		}
	}
}
