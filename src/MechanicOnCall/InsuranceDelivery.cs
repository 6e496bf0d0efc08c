/*
 * Drives a policy through delivery. It snapshots the policy's last known build and vitals, links
 * the delivered vehicle, and moves the policy's status for a Recover or Replace task.
 * IsFirstAttempt is fixed in the constructor from the status at that moment, so it is unaffected
 * by the Mark calls.
 */
using System;
using GTA;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class InsuranceDelivery
	{
		public readonly InsuranceCompany Company;
		public readonly Policy Policy;

		public readonly VehicleBuild Build;
		public readonly bool IsFirstAttempt;
		public readonly VehicleHealthTracker PriorVitals;



		public Vehicle Vehicle { get; private set; }



		public InsuranceDelivery(Policy policy)
		{
			Company = policy.Company;
			Policy = policy;
			// AssureLastKnownBuild runs before LastKnownBuild is read, so Build takes whatever
			// that call leaves in place.
			policy.AssureLastKnownBuild();
			Build = policy.LastKnownBuild;
			PriorVitals = policy.LastKnownVitals.Copy();
			IsFirstAttempt = !Policy.IsDelivered && !Policy.IsAwaitingPickup && !Policy.IsInDelivery;
		}

		public void Assign(Vehicle v)
		{

			Vehicle = v;
			Policy.UpdateTracking(v);
		}


		public bool IsInProgress { get { return Policy.IsInDelivery; } }
		/// <summary>
		/// Any task other than Recover or Replace leaves Status unchanged but still refreshes
		/// tracking with Vehicle as last set by Assign.
		/// </summary>
		public void MarkInProgress(MechanicTask task)
		{

			if (task == MechanicTask.Recover)
			{
				Policy.Status = PolicyState.RecoveredInDelivery;
			}
			else if (task == MechanicTask.Replace)
			{
				Policy.Status = PolicyState.ReplacedInDelivery;
			}

			Policy.UpdateTracking(Vehicle);
		}

		/// <summary>
		/// Also counts as complete when the policy is, or was, with its owner.
		/// </summary>
		public bool IsComplete { get { return Policy.IsDelivered || Policy.IsOrWasWithOwner; } }
		public void MarkComplete(MechanicTask task)
		{
			if (task == MechanicTask.Recover)
			{
				Policy.Status = PolicyState.RecoveredDelivered;
			}
			else if (task == MechanicTask.Replace)
			{
				Policy.Status = PolicyState.ReplacedDelivered;
			}

			Policy.UpdateTracking(Vehicle);
		}

	}
}
