/*
 * Holds a fixed number of policy slots for one holder, created up front with indexes 0 to
 * maxPolicies − 1. VehicleLookup indexes only active slots by model hash and plate, and every Find
 * and TryFind method reads only that index. RefreshLookups must therefore run after slots change,
 * or lookups go stale. LoadState rebuilds the slots from saved sections and refreshes the index;
 * SaveState writes each slot to its own section.
 */
using System.Collections.Generic;
using Selvedex.ModLib;
using GTA;


namespace Selvedex.MechanicOnCall
{
	// Collect a range of policies; group by "holder"; lookup by vehicle model & plate number
	public sealed class PolicyList : List<Policy>
	{
		public readonly InsuranceCompany Company;
		public readonly uint Holder;
		public readonly int MaxPolicies = 1; // Value must match List<> Capacity
		internal readonly Dictionary<(uint Model, string Plate), Policy> VehicleLookup
			= new Dictionary<(uint Model, string Plate), Policy>();

		public PolicyList(InsuranceCompany company, uint holder, int maxPolicies) : base(maxPolicies)
		{
			Company = company;
			Holder = holder;
			MaxPolicies = maxPolicies;
			for (var i = 0; i < maxPolicies; i++)
			{
				var item = new Policy(Company, holder, i);
				Add(item);
			}
		}

		internal void RefreshLookups()
		{
			VehicleLookup.Clear();
			foreach (var item in this)
			{
				if (item.IsInactive)
					continue;
				// Dictionary.Add throws if two active slots share the same model and plate.
				VehicleLookup.Add((item.ModelHash, item.LicensePlate), item); // key, value pair
			}
		}

		public bool IsInsured(Vehicle vehicle)
			=> FindPolicyFor(vehicle) != null;
		
		/// <summary>
		/// An inactive slot counts as free, so this is true when at least one slot is inactive.
		/// </summary>
		public bool HasAvailablePolicy()
		{
			foreach (var item in this)
			{
				if (item.IsInactive)
					return true;
			}
			return false;
		}

		public Policy FindPolicyFor(Vehicle vehicle)
		{
			// A null vehicle yields null; a vehicle that no longer exists gives the key (0, null),
			// which matches no active policy.
			if (vehicle != null && VehicleLookup.TryGetValue(
				vehicle.GetPolicyLookupKey(),
				out var result))
				return result;
			return null;
		}

		public bool TryFindPolicyFor(Vehicle vehicle, out Policy policy)
		{
			if (vehicle == null)
			{
				policy = null;
				return false;
			}
			return VehicleLookup.TryGetValue(
				vehicle.GetPolicyLookupKey(),
				out policy);
		}

		public Policy FindPolicyFor(uint model, string plate)
		{
			if (TryFindPolicyFor(model, plate, out var result))
				return result;
			return null;
		}

		public bool TryFindPolicyFor(uint model, string plate, out Policy policy)
			=> VehicleLookup.TryGetValue((model, plate), out policy);

		public int FindPolicyIndexFor(Vehicle vehicle)
		{
			if (vehicle != null && VehicleLookup.TryGetValue(
				vehicle.GetPolicyLookupKey(),
				out var result))
				return result.Index;
			// Returns -1 when the vehicle is null or uninsured; otherwise the slot index.
			return -1;
		}
		internal void LoadState(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			Clear();
			// Slots with no saved section keep the state a new Policy is constructed with;
			// sections are named "<section>_policy_<i>".
			for (var i = 0; i < MaxPolicies; i++)
			{
				var item = new Policy(Company, Holder, i);
				Add(item);
				var key = section + "_policy_" + i.ToString(culture);
				if (file.ContainsSection(key))
					item.LoadState(file, key, culture);
			}
			RefreshLookups();
		}

		internal void SaveState(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			for (var i = 0; i < this.Count; i++)
			{
				var item = this[i];
				var key = section + "_policy_" + i.ToString(culture);
				item.SaveState(file, key, culture);
			}
		}
	}
}
