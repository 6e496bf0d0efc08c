/*
 * Keeps up to 50 saved vehicles in memory and on disk. Each entry lives in a list, which keeps
 * insertion order and drives the index, and in a dictionary keyed by model hash and plate; every
 * add and remove updates both. Persist writes an entry's own file before adding it, and Depersist
 * deletes the file before removing it. Save and Load write and read a section that lists those
 * file names by index.
 */
using LemonUI.Elements;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Selvedex.Core;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class LockedVehicleDatabase
	{
		private readonly IModLogHost LogSource;
		private  ILogWriter Logger => LogSource?.Logger;
		public readonly string SaveDirectory;
		private readonly List<LockedVehicleData> entries;
		private readonly Dictionary<(int, string), LockedVehicleData> lookup; // key = (model, platestr)
		private const int max_capacity = 50;
		public int Capacity => max_capacity;
		public int Count => entries.Count;
		public LockedVehicleDatabase(string directory, IModLogHost logSource)
		{
			entries = new List<LockedVehicleData>(max_capacity);
			lookup = new Dictionary<ValueTuple<int, string>, LockedVehicleData>(max_capacity);
			SaveDirectory = directory;
			LogSource = logSource;
		}
		public IReadOnlyList<LockedVehicleData> Entries => entries;
		/// <summary>
		/// Out-of-range indexes return null instead of throwing: with 3 entries, both this[3] and
		/// this[-1] give null.
		/// </summary>
		public LockedVehicleData this[int index] => (index < 0 || index >= entries.Count) ? null : entries[index];
		public LockedVehicleData this[(int model, string plate) key] => lookup.TryGetValue(key, out LockedVehicleData entry) ? entry : null;
		public LockedVehicleData this[GTA.Vehicle vehicle] => TryGetExact(vehicle, out LockedVehicleData entry) ? entry : null;
		public LockedVehicleData this[Policy policy] => TryGet(policy, out LockedVehicleData entry) ? entry : null;
		public bool Has(ValueTuple<int, string> key) => lookup.ContainsKey(key);
		/// <summary>
		/// Has matches by model and plate only, so another vehicle with the same model and plate
		/// counts as present. HasExact also requires the stored Vehicle to equal this one.
		/// </summary>
		public bool Has(GTA.Vehicle vehicle) => (vehicle?.Exists() ?? false) && lookup.ContainsKey((vehicle.Model.Hash, vehicle.Mods.LicensePlate));
		public bool HasExact(GTA.Vehicle vehicle) => vehicle?.Exists() == true && lookup.TryGetValue((vehicle.Model.Hash, vehicle.Mods.LicensePlate), out LockedVehicleData entry) && entry.Vehicle == vehicle;
		public bool Has(Policy policy) => policy != null && TryGet(policy, out _);
		public bool TryGet(ValueTuple<int, string> key, out LockedVehicleData found)
		{
			if (lookup.TryGetValue(key, out LockedVehicleData entry))
			{
				found = entry;
				return true;
			}
			found = null;
			return false;
		}
		public bool TryGet(GTA.Vehicle vehicle, out LockedVehicleData found)
		{
			if (vehicle?.Exists() == true && lookup.TryGetValue((vehicle.Model.Hash, vehicle.Mods.LicensePlate), out LockedVehicleData entry))
			{
				found = entry;
				return true;
			}
			found = null;
			return false;
		}
		public bool TryGetExact(GTA.Vehicle vehicle, out LockedVehicleData found)
		{
			if (vehicle?.Exists() == true && lookup.TryGetValue((vehicle.Model.Hash, vehicle.Mods.LicensePlate), out LockedVehicleData entry) && entry.Vehicle == vehicle)
			{
				found = entry;
				return true;
			}
			found = null;
			return false;
		}
		public bool TryGetExact(GTA.Vehicle vehicle, GTA.Ped owner, out LockedVehicleData found)
		{
			if (vehicle?.Exists() == true && lookup.TryGetValue((vehicle.Model.Hash, vehicle.Mods.LicensePlate), out LockedVehicleData entry) && entry.Vehicle == vehicle && entry.IsOwnedBy(owner))
			{
				found = entry;
				return true;
			}
			found = null;
			return false;
		}
		public bool TryGet(Policy policy, out LockedVehicleData found)
		{
			// ModelHash is cast to int to match the int keys. For example, 3000000000 becomes
			// -1294967296 in the default unchecked context. The entry must also belong to the
			// policy's holder.
			if (policy != null && lookup.TryGetValue(((int)policy.ModelHash, policy.LicensePlate), out LockedVehicleData entry) && entry.Owner == policy.Holder)
			{
				found = entry;
				return true;
			}
			found = null;
			return false;
		}
		public bool Persist(GTA.Ped owner, GTA.Vehicle vehicle, out LockedVehicleData entry)
		{
			// Capacity is checked first, so at 50 entries nothing is written or logged and the out
			// entry is null.
			if (entries.Count >= max_capacity)
			{
				entry = null;
				return false;
			}
			if (Has(vehicle))
			{
				Logger?.Log("Persistence: blocked attempt to save over previously saved (" + LockedVehicleData.GetDisplayName(vehicle) + ")");
				entry = null;
				return false;
			}
			else
			{
				// The file is written before the entry joins the list and dictionary. The key
				// stored is the vehicle's current model hash and plate.
				entry = new LockedVehicleData(owner, vehicle);
				Save(entry);
				entries.Add(entry);
				lookup.Add((vehicle.Model.Hash, vehicle.Mods.LicensePlate), entry);
				return true;
			}
		}
		public bool Depersist(GTA.Vehicle vehicle, out LockedVehicleData entry)
		{
			// Uses the exact match, so a vehicle that only shares model and plate with an entry is
			// refused and no file is deleted.
			if (!TryGetExact(vehicle, out entry))
			{
				Logger?.Log("Persistence: can't match vehicle given for un-save (" + LockedVehicleData.GetDisplayName(vehicle) + ")");
				return false;
			}
			else
			{
				Unsave(entry);
				// The removal is done in this manner to prevent issues arising from being iterated upon.
				entry.Depersist(vehicle);
				entries.Remove(entry);
				lookup.Remove((vehicle.Model.Hash, vehicle.Mods.LicensePlate));
				return true;
			}
		}
		public bool Depersist(LockedVehicleData entry)
		{
			if (entries.Contains(entry))
			{
				Unsave(entry);
				// The key is read before entry.Depersist() and the list removal, so the dictionary
				// removal uses the key taken while the entry was still persisted.
				var key = entry.GetLookupKey();
				// The removal is done in this manner to prevent issues arising from being iterated upon.
				entry.Depersist();
				entries.Remove(entry);
				lookup.Remove(key);
				return true;
			}
			else
			{
				return false;
			}
		}
		private string GetPersistenceFilename(LockedVehicleData pv)
			=> "Persist-" + pv.ModelHash.ToString(MemoryCulture.Active) + "-" + pv.GetLicensePlateInFilenameFormat() + ".SAV";
		private string GetPersistenceFilename(GTA.Vehicle v)
			=> "Persist-" + ((uint)v.Model.Hash).ToString(MemoryCulture.Active) + "-" + v.GetFilenameStyleLicensePlate() + ".SAV";
		private string GetPersistenceFilename(uint model, string plate)
			=> "Persist-" + model.ToString(MemoryCulture.Active) + "-" + plate.GetFilenameStyleLicensePlate() + ".SAV";
		public bool Save(LockedVehicleData entry)
		{
			Logger?.Log("Persistence: saving vehicle(" + entry.DisplayName + "), owner(" + PlayerId.GetKeyName(entry.Owner) + ")");
			// The path combines SaveDirectory with the generated name, the same name that
			// Save(DataFile, ...) lists, so Load can find this file.
			var savefile = DataFile.CreateNew(Path.Combine(SaveDirectory, GetPersistenceFilename(entry)));
			entry.Save(savefile, MemoryCulture.Active);
			savefile.Save();
			return true;
		}
		public void Unsave(LockedVehicleData entry)
		{
			Logger?.Log("Persistence: un-saving vehicle(" + entry.DisplayName + "), owner(" + PlayerId.GetKeyName(entry.Owner) + ")");
			string path = Path.Combine(SaveDirectory, GetPersistenceFilename(entry));
			// A missing file is skipped silently, so un-saving an entry whose file is already gone
			// still completes.
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		public void Load(DataFile file, string section, CultureInfo culture)
		{
			// Both collections are emptied first, so Load replaces rather than merges, even when
			// the section has no count and total is 0.
			entries.Clear();
			lookup.Clear();
			int total = file.GetValue(section, "PersistedCount", 0, culture);
			// Clungus detector: more items than we could allow in a save file is either a hacked save or memory leak. But we're loading from existing saves, so memory leak seems more likely.
			if (total > max_capacity) // not >= because this is the 'size' of the list, not 'capacity' hmm...
			{
				// Slots past the cap are ignored: a count of 60 reads only Persisted0 through
				// Persisted49.
				total = max_capacity;
			}
			int loaded = 0;
			for (int x = 0; x < total; x++)
			{
				string filePathFragment = file.GetValue(section, "Persisted" + x.ToString(culture), "");
				// Blank slots are skipped without logging and don't count toward loaded.
				if (!string.IsNullOrWhiteSpace(filePathFragment))
				{
					string path = Path.Combine(SaveDirectory, filePathFragment);
					if (!File.Exists(path))
					{
						Logger?.Log("Persistence: cannot find " + path + "; de-persisted!");
						continue;
					}
					var found_item = LockedVehicleData.Load(path, culture);
					// Only active entries are kept. Two active files with the same model and plate
					// would make Dictionary.Add throw.
					if (found_item.IsActive)
					{
						entries.Add(found_item);
						lookup.Add(((int)found_item.ModelHash, found_item.LicensePlate), found_item);
						++loaded;
					}
					else
					{
						Logger?.Log("Persistence: unable to parse data in " + path + "; de-persisted!");
					}
				}
			}
			// total is the capped count, so 48 of 50 means two slots were blank, missing or
			// unparsable.
			Logger?.Log($"Persistence: loaded {loaded}/{total} vehicle(s)");
		}
		public void Save(DataFile file, string section, CultureInfo culture)
		{
			// Indexes follow list order from 0, matching the keys Load reads back. Each name is
			// rebuilt from its entry rather than kept.
			file.SetValue(section, "PersistedCount", entries.Count, culture);
			for (int x = 0; x < entries.Count; x++)
			{
				LockedVehicleData pv = entries[x];
				file.SetValue(section, "Persisted" + x.ToString(culture), GetPersistenceFilename(pv));
			}
		}
	}
}
