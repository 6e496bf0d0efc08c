/*
 * Holds what the mechanic remembers about one subject, keyed by model hash: debt, credit limit,
 * regard, insurance policies, visit timer, bill history and garage choice. Each regard change
 * recomputes the credit limit from the spec's per-level table, refreshes stats and shows a
 * message. Adding debt and recording bills save memory through the main script. LoadState and
 * SaveState use the same section keys, with bills stored as chunked Base64 strings.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.UI;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class MemoryInfo
	{
		public readonly IMainScript Main;
		public readonly uint SubjectModel;
		private Ped subjectPed;
		public int Debt;
		public int CreditLimit;
		public readonly PolicyList Policies;
		public GameTimeWait VisitWait = new GameTimeWait();
		public readonly RegardValue Regard = new RegardValue();
		public readonly List<string> BillHistory = new List<string>();
		internal Random Randomizer = new Random();
		public string GarageId;
		public RadioStation GarageRadioStation;

		/// <summary>
		/// With no stored ped, the player's character stands in when the subject model is the
		/// player's; a stored ped that no longer exists yields null.
		/// </summary>
		public Ped SubjectPed
		{
			get
			{
				if (subjectPed == null)
				{
					return IsOfPlayer ? Game.Player.Character : null; 
				}
				else if (subjectPed.Exists())
				{
					return subjectPed;
				}
				else
				{
					return null;
				}
			}
			set => subjectPed = value;
		}

		public bool IsOfPlayer => SubjectModel == (uint)Game.Player.Character.Model.Hash;
		public string LastBill => BillHistory.Count > 0 ? BillHistory[0] : "";


		internal MemoryInfo(IMainScript main, uint subject)
		{
			Main = main;
			SubjectModel = subject;
			var ins = Main.Insurance;
			Policies = new PolicyList(ins, subject, ins.MaxPolicies);
			IsMarkedToSave = false;
		}

		public bool IsMarkedToSave { get; private set; }

		public void MarkToSave()
		{
			IsMarkedToSave = true;
		}

		public void MarkAsSaved()
		{
			IsMarkedToSave = false;
		}

		public bool MustAlwaysDeliverToParking => Main.Hacks.DeliveryMode == DeliveryModes.AlwaysToParking;
		public bool MustAlwaysDeliverOnSite => Main.Hacks.DeliveryMode == DeliveryModes.AlwaysOnSite;
		public bool WillDeliverOnSite => Regard.Level >= Main.MechanicSpec.MinDeliverOnsiteRegard;
		public bool NeverDeliverOnSite => MustAlwaysDeliverToParking;
		/// <summary>
		/// AlwaysToParking overrides everything; otherwise delivery is on site when forced or when
		/// regard reaches the spec's minimum.
		/// </summary>
		public bool ShouldDeliverOnSite => !MustAlwaysDeliverToParking && (MustAlwaysDeliverOnSite || WillDeliverOnSite);
		public bool WillDeliverNearby => Regard.Level >= Main.MechanicSpec.MinDeliverNearbyRegard;
		public bool WontDeliverNearby => !WillDeliverNearby;
		
		private void ReevaluateCredit()
		{
			CreditLimit = Main.MechanicSpec.CreditLimits[Regard.Level];
		}

		internal void DowngradeRegard(RegardLevel state, bool hack = false)
		{
			// Passing hack as true bypasses the SkipRegardChange setting; the same check guards
			// each regard method.
			if (Main.Hacks.SkipRegardChange && !hack) {return;}
			Regard.DowngradeTo(state);
			ReevaluateCredit();
			Main.RefreshStats();
			ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
		}

		internal void UpgradeRegard(RegardLevel state, bool hack = false)
		{
			if (Main.Hacks.SkipRegardChange && !hack) { return; }
			Regard.UpgradeTo(state);
			ReevaluateCredit();
			Main.RefreshStats();
			ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
		}

		internal void AssignRegard(RegardLevel state, bool hack = false)
		{
			if (Main.Hacks.SkipRegardChange && !hack) { return; }
			Regard.Level = state;
			ReevaluateCredit();
			Main.RefreshStats();
			ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
		}

		internal void NudgeRegard(sbyte amount, bool hack = false)
		{
			if (Main.Hacks.SkipRegardChange && !hack) { return; }
			if (amount == 0) { return; }
			RegardLevel oldLevel = Regard.Level;
			Regard.Nudge(amount);
			ReevaluateCredit();
			Main.RefreshStats();
			RegardLevel newLevel = Regard.Level;
			// Only a level change adds the new level on a second line; negative amounts already
			// print their minus sign, so only positive ones get a "+".
			if (oldLevel == newLevel)
			{
				ShowRegardUpdate(amount > 0
				? $"{Main.MechanicSpec.Name}'s regard +{amount}"
				: $"{Main.MechanicSpec.Name}'s regard {amount}");
			}
			else
			{
				ShowRegardUpdate(amount > 0
				? $"{Main.MechanicSpec.Name}'s regard +{amount}\n{newLevel}"
				: $"{Main.MechanicSpec.Name}'s regard {amount}\n{newLevel}");
			}
		}

		internal void ShowRegardUpdate(string message)
		{
			if (Main.Hacks.RegardChangeNotifications)
			{
				Main.Notify(message);
			}
			else
			{
				Main.ShowUpdate(message, 5000, true);
			}
		}

		public void RememberBill(string bill)
		{
			// The newest bill goes first and the oldest ones drop off the end; with a size of 3
			// and entries A, B, C, remembering D leaves D, A, B.
			BillHistory.Insert(0, bill);
			int limit = Main.MechanicSpec.BillHistorySize;
			while (BillHistory.Count > limit)
			{
				BillHistory.RemoveAt(BillHistory.Count - 1);
			}
		}

		public bool TestOdds(int odds)
		{
			// Next excludes its upper bound, so the result is 1 to odds and the chance is one in
			// odds: odds 4 passes a quarter of the time, and odds 1 always passes.
			return Randomizer.Next(1, odds + 1) == 1;
		}

		public int RemainingCredit => Math.Max(0, CreditLimit - Debt);
		public int RemainingCreditPercentage
		{
			get
			{
				// Example: a limit of 1000 and a debt of 250 leave 750, giving 75; the result is
				// clamped to 0–100.
				int value = (int)(((float)RemainingCredit / (float)CreditLimit) * 100.0f);
				if (value < 0) { return 0; }
				if (value > 100) { return 100; }
				return value;
			}
		}

		public bool AddToDebt(int amount, int indicationDelay = -1)
		{
			// Non-positive amounts are rejected; with billing skipped the call reports success
			// without changing the debt, scheduling a message or saving.
			if (amount <= 0) { return false; }
			if (Main.Hacks.SkipBilling) { return true; }
			Debt += amount;

			if (indicationDelay >= 0)
			{
				Main.MessageSchedule.Add(message => message
					.OfType(FutureMessageType.UpdateText)
					.To(SubjectModel)
					.Body($"{Main.MechanicSpec.Name} debt\n + ${amount}")
					.DeliverOnTimeout(indicationDelay)
				);
			}

			Main.SaveMemory(false);

			return true;
		}

		public bool AddBillToDebt(MechanicBill bill)
		{
			// A bill that never started is left untouched and reported as not added.
			if (!bill.IsStarted) { return false; }
			AddToDebt(bill.Total, -1);
			bill.MarkPaid();
			// With billing skipped, the debt stays the same, but the bill is still marked paid and
			// recorded, labelled as a free discount.
			string text = bill.FormatBillText(showHealth: Main.Hacks.ShowHealthOnBill, paidOption: Main.Hacks.SkipBilling ? PaymentOption.FreeDiscount : PaymentOption.AlreadyPaid);
			RememberBill(text);
			Main.SaveMemory(false);
			return true;
		}

		internal void LoadState(ScriptSettings file, string section)
		{
			VisitWait.Load(file, section, "MinutesUntilNextVisit", "OriginalMinutesUntilNextVisit");
			Regard.Value = file.GetValue(section, "Regard", Regard.Value);
			// CreditLimit is read as stored, not recomputed from the loaded regard.
			CreditLimit = file.GetValue(section, "CreditLimit", CreditLimit);
			Debt = file.GetValue(section, "Debt", Debt);
			
			// A "LastBill0" key without a "BillHistory00" key marks the single-bill layout, which is
			// read as a one-entry history. Otherwise indexed BillHistory entries are read until the
			// first gap.
			if (file.ContainsKey(section, "LastBill0") && !file.ContainsKey(section, "BillHistory00"))
			{
				// Going through RememberBill applies the same history-size limit as a new bill.
				string bill = file.GetChunkedBase64String(section, "LastBill", "") ?? "";
				BillHistory.Clear();
				RememberBill(bill);
			}
			else
			{
				int maxBills = Main.MechanicSpec.BillHistorySize;
				BillHistory.Clear();
				// Each entry's presence is tested by its first chunk key (index followed by 0),
				// and reading stops at the first missing entry or at the history size.
				for (int i = 0; i < maxBills && file.ContainsKey(section, $"BillHistory{i}0"); ++i)
				{
					string bill = file.GetChunkedBase64String(section, $"BillHistory{i}", "") ?? "";
					BillHistory.Add(bill);
				}
			}

			GarageId = file.GetValue<string>(section, "GarageId", "");
			// Missing garage keys load as an empty id and LosSantosRockRadio.
			GarageRadioStation = file.GetValue<RadioStation>(section, "GarageRadioStation", RadioStation.LosSantosRockRadio);
			Policies.LoadState(file, section);
		}

		internal void SaveState(ScriptSettings file, string section)
		{
			VisitWait.Save(file, section, "MinutesUntilNextVisit", "OriginalMinutesUntilNextVisit");
			file.SetValue<sbyte>(section, nameof(Regard), Regard.Value);
			file.SetValue(section, nameof(CreditLimit), CreditLimit);
			file.SetValue(section, nameof(Debt), Debt);
			
			for (int i = 0; i < BillHistory.Count; ++i)
			{
				// Each bill is written in chunks of size 128 under BillHistory plus its index, the
				// prefix that LoadState probes.
				file.SetChunkedBase64String(section, $"BillHistory{i}", BillHistory[i], 128);
			}

			file.SetValue(section, "GarageId", GarageId);
			file.SetValue(section, "GarageRadioStation", GarageRadioStation);
			Policies.SaveState(file, section);
		}
	}
}
