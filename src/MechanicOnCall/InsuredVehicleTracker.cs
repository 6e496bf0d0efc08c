using GTA;

namespace Selvedex.MechanicOnCall
{
	// Not a decorator. This class just manages what is essentially a GTA.Vehicle reference and some metadata, and performs some twiddling with a GTA.Ped only when needed.
	public sealed class InsuredVehicleTracker : Selvedex.ModLib.VehicleTracker
	{
		public InsuredVehicleTracker() : base() {}
		public bool Matches(Ped ped, Policy policy)
			=> Matches(ped) && policy is not null && policy.Matches(this.Vehicle, false);
		public bool Matches(uint ped, Policy policy)
			=> Matches(ped) && policy is not null && policy.Matches(this.Vehicle, false);
		public bool Update(Ped character, Vehicle currentVehicle, InsuranceCompany insurance)
		{
			// The base tracker's own update gets the first say; the policy is only touched when it
			// declines and this vehicle is the current one.
			if (Update(character, currentVehicle))
			{
				return true;
			}
			else if (Matches(currentVehicle))
			{
				// Marked taken before the policy lookup, so the tracker records the retrieval even
				// when no policy is found.
				this.MarkTaken();
				Policy policy = insurance.GetPolicy(character, currentVehicle);
				if (policy is null)
				{
					// No policy? They probably weren't in the driver seat when they enter... however unlikely.
					return true;
				}
				// Setting the status alone is not kept; the save call that follows writes it out.
				policy.Status = PolicyState.WithOwner; // We don't know if they still have the vehicle, but at this point it's just semantics.
				insurance.Main.SaveMemory(false);
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
