/*
 * Maps a vehicle's model hash and exact plate text to the holder ID of the policy covering it. Add
 * and Remove take a Policy, ignore null, inactive or empty-key policies, and mark the player
 * database for saving. Rebuild rebuilds the map from every loaded player's active policies.
 * TryLoad and Save persist it as a count plus indexed records written as "model/##plate##/holder".
 */
using System.Collections.Generic;
using Selvedex.ModLib;


namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// Maps (Model, Plate) to InsuranceHolder. Only Used in SavePolicyLookup=true mode.
	/// Useful if player vehicle service changes ownership (GTA V Online).
	/// Also useful for insured vehicles with outstanding bills, where player fled but came back.
	/// </summary>
	public sealed class PolicyHolderDict : Dictionary<(uint Model, string Plate), uint>
	{
		public readonly PlayerDatabase<PlayerData> PlayerDatabase;
		public PolicyHolderDict(PlayerDatabase<PlayerData> playerDb)
		{
			PlayerDatabase = playerDb;
		}
		public new void Add(Policy policy)
		{
			if (policy == null || policy.IsInactive)
				return;
			var key = policy.ModelPlateKey;
			if (key == Policy.EmptyModelPlateKey)
				return;
			// Removing first lets base.Add replace the holder instead of throwing on a duplicate
			// key.
			if (ContainsKey(key))
				Remove(key);
			base.Add(key, policy.Holder);
			PlayerDatabase.MarkToSave();
		}
		public new void Remove(Policy policy)
		{
			if (policy == null || policy.IsInactive)
				return;
			var key = policy.ModelPlateKey;
			if (key == Policy.EmptyModelPlateKey)
				return;
			// Resolves to the dictionary's own key overload, not back to Remove(Policy).
			Remove(key); // Remove key, value
			PlayerDatabase.MarkToSave();
		}
		internal void Rebuild()
		{
			Clear();
			var playerDb = PlayerDatabase;

			// Build from in-use data (extra maintenance but excludes removed ped data)
			playerDb.LoadAllKnownPeds(MemoryCulture.Active);
			var dataAll = playerDb.GetLoadedData();
			foreach (var Data in dataAll)
			{
				foreach (var item in Data.Policies)
				{
					// When two players hold active policies for the same key, the first one loaded
					// wins.
					if (item.IsActive && !ContainsKey(item.ModelPlateKey))
					{
						base.Add(item.ModelPlateKey, item.Holder);
					}
				}
			}
			playerDb.MarkToSave();
		}
		internal bool TryLoad(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			Clear();
			// Without the count key the map stays empty and false is returned; malformed records
			// are skipped and duplicates keep the first entry.
			if (!file.ContainsKey(section, "PolicyCount"))
				return false;
			var count = file.GetValue<int>(section, "PolicyCount", 0, culture);
			for (var i = 0; i < count; i++)
			{
				var item = file.GetValue<string>(section, "Policy" + i.ToString(culture), "");
				if (TryParseEntryRecord(item, out var key, out var owner, culture))
				{
					if (!ContainsKey(key))
						base.Add(key, owner);
				}
			}
			return true; // success
		}
		// Record = Model / ##License Plate## / Holder ID
		private bool TryParseEntryRecord(string record, out (uint Model, string Plate) key, out uint owner, System.Globalization.CultureInfo culture)
		{
			key = Policy.EmptyModelPlateKey;
			owner = 0;
			if (string.IsNullOrEmpty(record))
				return false;
			var recordParts = record.Split('/');
			if (recordParts.Length != 3)
				return false;
			if (!uint.TryParse(recordParts[0], NumberParsing.Int, culture, out var modelHash))
				return false;
			if (!(uint.TryParse(recordParts[2], NumberParsing.Int, culture, out owner)))
				return false;
			// Strips the ## markers Save wraps around the plate, e.g. "123/##AB 12##/7" → model
			// 123, plate "AB 12", holder 7.
			var licensePlate = recordParts[1].Replace("#", "");
			key = (modelHash, licensePlate);
			return true;
		}

		public void Save(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			var policyCount = this.Count;
			file.SetValue(section, "PolicyCount", policyCount, culture);
			// Indexes run from 0 to Count − 1, matching the loop in TryLoad.
			var itemIndex = 0;
			foreach (var item in this)
			{
				var record = FormatEntryRecord(item.Key, item.Value, culture);
				file.SetValue(section, "Policy" + itemIndex.ToString(culture), record);
				itemIndex += 1;
			}
		}

		public string FormatEntryRecord((uint Model, string Plate) key, uint owner, System.Globalization.CultureInfo culture)
		{
			// Format: Model / #License Plate# / Holder
			return key.Model.ToString(culture) + "/##" + key.Plate + "##/" + owner.ToString(culture);
		}
	}
}
