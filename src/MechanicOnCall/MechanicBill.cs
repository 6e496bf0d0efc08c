/*
 * Builds one service bill. Each Add method sets one charge from the vehicle's state or from the
 * Billing settings, then calls CalculateSubTotal to refresh SubTotal and mark the bill started.
 * The Basics methods must run before AddRepairs, because they set IncludesBodyRepairs, which
 * decides whether body damage is charged. Insurance reduces only the service charges and never the
 * surcharges. FormatBillText and GenerateReceipt turn the figures into receipt or estimate text
 * with inline ~ formatting tokens. Clear resets everything except Billing, so one instance can be
 * reused for the next job.
 */
using System;
using System.Text;
using Selvedex.ModLib;
using GTA;
using GTA.Chrono;


namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// The MechanicBill record holds help factors and written log.
	/// </summary>
	public sealed class MechanicBill
	{
		public string ServiceDescription = null;

		public int ServiceFee = 0;    // Mechanic fee
		
		/// <summary>
		/// RepairCost is body plus engine repair and is capped by Billing.MaxRepairCost in
		/// AddRepairs; MajorRepairCost holds the engine replacement part, which is never capped.
		/// </summary>
		public int RepairCost = 0;    // Repair (Major & Minor Replacements)
		public int MajorRepairCost = 0;
		public int OilCost = 0;       // Oil
		public int FuelCost = 0;      // Fuel
		public int TiresCost = 0;     // Tire

		/// <summary>
		/// Set only in AddRepairs, and only when the vehicle is dead, as the amount the
		/// TotalledCostFactor adds on top of RepairCost.
		/// </summary>
		public int DeadFee = 0;       // If car is undrivable

		// Additional fees:
		public int TravelFee = 0;
		public int LocationFee = 0;
		public int OffHoursFee = 0;
		public int WeatherFee = 0;
		public int ExtinguishFee = 0;
		public int NonPaymentFee = 0;
		public int InjuriesFee = 0;
		public int DiscretionFee = 0;
		/// <summary>
		/// The insured share of service charges, which CalculateSubTotal subtracts; surcharges such
		/// as travel or weather are outside it.
		/// </summary>
		public int CoverageAmount = 0;

		// exclusive 0-100 %
		internal int insurancePercent = 0; // for information only
		// exclusive 0-1.0
		internal float insuranceFactor = 0.0f; // System stores as multiplier

		public int Tip = 0;

		/// <summary>
		/// Recomputed from every fee by CalculateSubTotal; Tip is kept out of it and added only in
		/// Total.
		/// </summary>
		public int SubTotal = 0;
		public int Total => SubTotal + Tip;

		/// <summary>
		/// Set by CalculateSubTotal; while false, GenerateReceipt returns null instead of text.
		/// </summary>
		public bool IsStarted = false;

		public string Timestamp = null;
		public string VehicleSummary = null;
		public string LocationSummary = null;
		public float MaxHealth = 0;
		public float BodyHealth = 0;
		public float EngineHealth = 0;
		public float Health = 0;

		public bool IncludesBodyRepairs = false;
		public bool IsAReplacement = false;

		public int Paid = 0;
		/// <summary>
		/// Total minus Paid, read live, so a later tip or fee change alters what is owed.
		/// </summary>
		public int Owed => Total - Paid;

		public readonly MechanicBillSettings Billing;

		internal MechanicBill(MechanicBillSettings billing)
		{
			Billing = billing;
		}

		/// <summary>
		/// Resets every field but the readonly Billing settings, including IsStarted, so a cleared
		/// bill produces no receipt until a charge is added again.
		/// </summary>
		internal void Clear()
		{
			ServiceDescription = null;
			ServiceFee = 0;

			RepairCost = 0;
			MajorRepairCost = 0;
			OilCost = 0;
			FuelCost = 0;
			TiresCost = 0;

			DeadFee = 0;
			TravelFee = 0;
			LocationFee = 0;
			OffHoursFee = 0;
			WeatherFee = 0;
			ExtinguishFee = 0;
			NonPaymentFee = 0;
			InjuriesFee = 0;
			DiscretionFee = 0;
			CoverageAmount = 0;

			insurancePercent = 0;
			insuranceFactor = 0;

			Tip = 0;
			Paid = 0;
			SubTotal = 0;
			IsStarted = false;

			Timestamp = null;
			VehicleSummary = null;
			LocationSummary = null;
			IncludesBodyRepairs = false;
			IsAReplacement = false;
			MaxHealth = 0;
			BodyHealth = 0;
			EngineHealth = 0;
			Health = 0;
		}

		/// <summary>
		/// Overwrites Paid with the current Total; the int overload also overwrites, while
		/// AddPayment accumulates.
		/// </summary>
		internal void MarkPaid()
		{
			Paid = Total;
		}

		internal void MarkPaid(int amount)
		{
			Paid = amount;
		}

		internal void AddPayment(int amount)
		{
			Paid += amount;
		}

		/// <summary>
		/// Run before AddRepairs: includeBody is stored in IncludesBodyRepairs, and AddRepairs
		/// charges body damage only when it is true.
		/// </summary>
		internal void AddRepairBasics(Vehicle vehicle, bool includeBody)
		{
			Timestamp = GameClock.Now.ToString();
			AddVehicleDetails(vehicle);
			IncludesBodyRepairs = includeBody;
			ServiceDescription = "On-site repairs " + (IncludesBodyRepairs ? "(Full)" : "(Mechanical)");
		}

		/// <summary>
		/// Ceiling rounds up, then fees of 1 or less are dropped, e.g. 0.3 × factor 5 = 1.5 → 2 is
		/// kept, but 0.1 × 5 = 0.5 → 1 becomes 0.
		/// </summary>
		internal void AddOffroad(float offroadAmount)
		{
			LocationFee = (int)Math.Ceiling(offroadAmount * Billing.OffroadCostFactor);
			if (LocationFee <= 1)
				LocationFee = 0;
			CalculateSubTotal();
		}

		internal void AddOffHours()
		{
			OffHoursFee = (int)Billing.OffHourCharge;
			CalculateSubTotal();
		}

		/// <summary>
		/// Rounds up, e.g. degree 3 × factor 2.5 = 7.5 → 8.
		/// </summary>
		internal void AddWeather(int weatherDegree)
		{
			WeatherFee = (int)Math.Ceiling(weatherDegree * Billing.WeatherFactor);
			CalculateSubTotal();
		}


		internal void AddRecoveryBasics(Vehicle vehicle)
		{
			Timestamp = GameClock.Now.ToString();
			AddVehicleDetails(vehicle);
			IncludesBodyRepairs = true;
			ServiceDescription = "Recovery, repairs, and delivery";
		}

		internal void AddReplacementBasics(Vehicle vehicle)
		{
			Timestamp = GameClock.Now.ToString();
			AddVehicleDetails(vehicle);
			IncludesBodyRepairs = true;
			IsAReplacement = true;
			ServiceDescription = "Replacement delivery";
		}

		/// <summary>
		/// A null vehicle gives "None" for both summaries; the plate is shown in brackets only when
		/// it is not blank, and a null zone name becomes an empty string.
		/// </summary>
		private void AddVehicleDetails(Vehicle vehicle)
		{
			if (vehicle == null)
			{
				VehicleSummary = "None";
				LocationSummary = "None";
				return;
			}
			if (string.IsNullOrWhiteSpace(vehicle.Mods.LicensePlate))
			{
				VehicleSummary = vehicle.GetMake() + " " + vehicle.LocalizedName;
			}
			else
			{
				VehicleSummary = vehicle.GetMake() + " " + vehicle.LocalizedName + " [" + vehicle.Mods.LicensePlate + "]";
			}
			LocationSummary = World.GetZoneLocalizedName(vehicle.Position) ?? "";
		}

		internal void AddTravelTime(double travelTime)
		{
			// Rounds up, and Math.Max keeps the fee from going negative.
			TravelFee = Math.Max((int)Math.Ceiling(travelTime * Billing.TravelTimeCostFactor), 0);
			CalculateSubTotal();
		}

		internal void AddExtingisherFee()
		{
			ExtinguishFee = Billing.ExtinguishCharge;
			CalculateSubTotal();
		}

		internal void AddNonpayment()
		{
			NonPaymentFee = Billing.NonPaymentCharge;
			CalculateSubTotal();
		}

		internal void AddInjuries()
		{
			InjuriesFee = Billing.InjuriesCharge;
			CalculateSubTotal();
		}

		internal void AddDiscretion(int amount)
		{
			DiscretionFee = amount;
			CalculateSubTotal();
		}

		internal void AddServiceFee(int serviceFee)
		{
			ServiceFee = serviceFee;
			CalculateSubTotal();
		}

		internal void AddRepairs(Vehicle vehicle)
		{
			AddRepairs(vehicle, new VehicleHealthTracker(vehicle));
		}

		internal void AddRepairs(Vehicle vehicle, VehicleHealthTracker condition)
		{
			var maxHealth = vehicle.MaxHealthFloat;

			// With max health 1000 and tracked body health 700, body damage is 300, but only when
			// IncludesBodyRepairs is set; otherwise body damage costs nothing.
			var bodyDamageHealth = IncludesBodyRepairs ? Math.Max(0, maxHealth - condition.BodyHealth) : 0;

			float engineDamageHealth;
			float majorDamageHealth;
			// The branch is chosen by the vehicle's current engine health. Below zero, the full
			// max health is billed as engine repair, and the absolute value of the tracked engine
			// health is billed as a replacement part.
			if (vehicle.EngineHealth < 0)
			{
				engineDamageHealth = maxHealth; // repair engine
				majorDamageHealth = Math.Abs(condition.EngineHealth); // new engine replacement
			}
			else
			{
				engineDamageHealth = Math.Max(0, maxHealth - condition.EngineHealth);
				majorDamageHealth = 0;
			}

			MaxHealth = vehicle.MaxHealthFloat;
			BodyHealth = vehicle.BodyHealth;
			EngineHealth = vehicle.EngineHealth;
			Health = vehicle.HealthFloat;

			// Each cost is truncated separately, e.g. 300 × 0.75 = 225.0 → 225.
			var minorRepair = (int)Math.Truncate(bodyDamageHealth * Billing.BodyDamageCostFactor);
			var majorRepair = (int)Math.Truncate(engineDamageHealth * Billing.EngineDamageCostFactor);
			var majorPart = (int)Math.Truncate(majorDamageHealth * Billing.MajorDamageCostFactor);

			RepairCost = minorRepair + majorRepair;
			MajorRepairCost = majorPart;
			// A MaxRepairCost of zero or less means no cap; the cap leaves MajorRepairCost
			// untouched.
			if (Billing.MaxRepairCost > 0 && RepairCost > Billing.MaxRepairCost)
				RepairCost = Billing.MaxRepairCost;

			// Billed per tire lost; FormatBillText later divides by TireCharge to print the count.
			TiresCost = Billing.TireCharge * condition.TiresLost;

			if (vehicle.IsDead)
			{
				// Extra only, e.g. RepairCost 500 with factor 1.5 → ceiling 750 − 500 = 250 added
				// as DeadFee.
				DeadFee = (int)Math.Ceiling(RepairCost * Billing.TotalledCostFactor) - RepairCost;
			}

			// & Oil and fuel
			var oilUsed = Math.Max(0, vehicle.OilVolume - condition.OilLevel);
			// Oil and fuel are charged only for a positive gap between the vehicle's volume and
			// the tracked level, truncated after applying the cost factor.
			if (oilUsed > 0)
			{
				OilCost = (int)Math.Truncate(oilUsed * Billing.OilCostFactor);
			}
			var fuelUsed = Math.Max(0, vehicle.PetrolTankVolume - condition.FuelLevel);
			if (fuelUsed > 0)
			{
				FuelCost = (int)Math.Truncate(fuelUsed * Billing.FuelCostFactor);
			}

			// A repair pass resets any earlier tip before totals are recomputed.
			Tip = 0;

			CalculateSubTotal();
		}

		/// <summary>
		/// Only the factor affects money; the percent is kept for the receipt line.
		/// </summary>
		internal void AddInsurance(Policy policy)
		{
			insurancePercent = policy.CoveragePercent; // Info only
			insuranceFactor = policy.CoverageFactor;
			CalculateSubTotal();
		}

		/// <summary>
		/// Example: services 1000 with factor 0.8 → coverage 800; surcharges 150 → SubTotal 350.
		/// Floor rounds coverage down, so it never exceeds the computed share.
		/// </summary>
		internal void CalculateSubTotal()
		{
			var surcharges = NonPaymentFee + DiscretionFee + InjuriesFee + OffHoursFee + WeatherFee + TravelFee + LocationFee;
			var services = ServiceFee + RepairCost + MajorRepairCost + TiresCost + FuelCost + OilCost + DeadFee + ExtinguishFee;
			// Coverage is recalculated only when a factor is set, so later service changes update
			// it through this path.
			if (insuranceFactor > 0)
			{
				CoverageAmount = (int)Math.Floor(services * insuranceFactor);
				if (CoverageAmount < 0)
					CoverageAmount = 0;
			}
			SubTotal = surcharges + services - CoverageAmount;
			IsStarted = true;
		}

		internal void FormatBillHeader(StringBuilder buf,
			bool isEstimate = false, PaymentOption paymentChoice = PaymentOption.None)
		{
			buf.Append("Time: " + Timestamp + "\n");
			buf.Append("Place: " + LocationSummary + "\n");
			buf.Append("Vehicle: " + VehicleSummary + "\n");
			if (!string.IsNullOrEmpty(ServiceDescription))
			{
				buf.Append("Service: " + ServiceDescription + "\n");
			}
			// Estimates skip the payment line; receipts map each PaymentOption to a label, and
			// only some of them show the Paid amount.
			if (!isEstimate)
			{
				// Payment Recipt
				switch (paymentChoice)
				{
				case PaymentOption.None:
					buf.Append("Payment: Pending\n");
					break;
				case PaymentOption.Pay:
					buf.Append($"Payment: Cash ${Paid}\n");
					break;
				case PaymentOption.PayLater:
					buf.Append($"Payment: Credit ${Paid}\n");
					break;
				case PaymentOption.Waived:
					buf.Append($"Payment: Waived ${Paid}\n");
					break;
				case PaymentOption.DontPay:
					buf.Append("Payment: Denied\n");
					break;
				case PaymentOption.Interrupted:
					buf.Append("Payment: Interrupted\n");
					break;
				case PaymentOption.SkippedByHack:
					buf.Append($"Payment: Skipped ${Paid}\n");
					break;
				default:
					buf.Append("Payment: Unresolved\n");
					break;
				}
			}
		}

		internal string FormatBillText(int? playerMoney = null, bool healthSummary = false,
			bool isEstimate = false, PaymentOption paymentOption = PaymentOption.None)
		{
			var buf = new StringBuilder();
			FormatBillHeader(buf, isEstimate, paymentOption);
			var moneyMsg = "";
			// The warning appears only when a balance is given and it is below Total; zero gets
			// its own wording.
			if (playerMoney != null)
			{
				if (playerMoney.Value == 0)
					moneyMsg = "~y~(But you're broke!)~s~";
				else if (playerMoney.Value < Total)
					moneyMsg = $"~y~(But you only have ${playerMoney})~s~";
			}
			if (!isEstimate)
			{
				buf.Append($"~h~${Total} Total: {moneyMsg}~h~\n");
			}
			else
			{
				buf.Append("~h~Estimate:~h~\n");
			}
			if (ServiceFee > 0)
				buf.Append($"${ServiceFee} - Service fee\n");
			if (OilCost > 0)
				buf.Append($"${OilCost} - Oil\n");
			if (FuelCost > 0)
				buf.Append($"${FuelCost} - Fuel\n");
			if (RepairCost > 0)
				buf.Append($"${RepairCost} - Repairs\n");
			if (MajorRepairCost > 0)
				buf.Append($"~y~${MajorRepairCost} - Major Repairs~s~\n");
			// Prints the count back out, e.g. TiresCost 300 with TireCharge 100 → "Tires x 3".
			if (TiresCost > 0)
				buf.Append($"${TiresCost} - Tires x {TiresCost / Billing.TireCharge}\n");
			if (DeadFee > 0)
				buf.Append($"${DeadFee} - Totalled fee\n");
			if (ExtinguishFee > 0)
				buf.Append($"~y~${ExtinguishFee} - Extinguisher fee~s~\n");
			if (CoverageAmount > 0)
				buf.Append($"~g~-${CoverageAmount} - {insurancePercent}% insurance coverage~s~\n");
			if (IsAReplacement)
				buf.Append("~g~$0 - Fully Covered Replacement~s~\n");
			if (TravelFee > 0)
				buf.Append($"${TravelFee} - Travel fee\n");
			if (LocationFee > 0)
				buf.Append($"${LocationFee} - Location fee\n");
			if (WeatherFee > 0)
				buf.Append($"~y~${WeatherFee} - Weather fee~s~\n");
			if (OffHoursFee > 0)
				buf.Append($"~y~${OffHoursFee} - Off-hours fee~s~\n");
			if (DiscretionFee > 0)
				buf.Append($"~y~${DiscretionFee} - Discretion fee~s~\n");
			if (NonPaymentFee > 0)
				buf.Append($"~y~${NonPaymentFee} - Hassle fee~s~\n");
			if (InjuriesFee > 0)
				buf.Append($"~y~${InjuriesFee} - Injuries fee~s~\n");

			// Receipts show the subtotal and tip lines; estimates show one estimated total and the
			// note that travel and on-site factors are left out.
			if (!isEstimate)
			{
				buf.Append($"= ${SubTotal} - Subtotal\n");
				buf.Append($"+ ${Tip} Tip = ~h~${Total} Total~h~");
			}
			else
			{
				buf.Append($"${Total} Estimated {moneyMsg}");
			}
			if (healthSummary)
			{
				buf.Append(
					$"\n~b~Vehicle Heath: Max={MaxHealth}, BasicWas={Health}, EngineWas={EngineHealth}, BodyWas={BodyHealth})~s~");
			}
			if (isEstimate)
				buf.Append("\n~y~Travel time & on-site factors not included~s~.");
			return buf.ToString();
		}

		/// <summary>
		/// Returns null until CalculateSubTotal has run since construction or the last Clear.
		/// </summary>
		internal string GenerateReceipt(bool isEstimate = false, int? playerMoney = null, bool healthSummary = false, PaymentOption paymentChoice = PaymentOption.None)
		{
			if (!IsStarted)
				return null;
			return FormatBillText(playerMoney, healthSummary, isEstimate, paymentChoice);
		}
	}
}
