/*
 * Runs one mechanic visit as a state machine. AttemptStart vets the call and sets NextStatus; each
 * Tick, once the Bebop worker has no program still running, dispatches on NextStatus to a
 * TickMechanic method and then copies NextStatus into Status. Those methods either set the next
 * status directly or load a worker program whose watches, mainly HandleInterruptions, can abort it
 * and pick a new NextStatus. The bill is built at dispatch, grows on arrival and during repairs,
 * and is settled through the payment menu, whose commands set PaymentChoice. Entering None from
 * another status runs FinishVisit, which records debt, the receipt and follow-up texts, then
 * resets per-visit state.
 */
using GTA.Native;
using System;
using System.Text;
using Selvedex.Bebop;
using Selvedex.ModLib;
using Selvedex.LemonUI;
using GTA;
using GTA.Chrono;
using GTA.Math;
using GTA.UI;
using GTA.Graphics;
using GTA.Weapons;
using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;

namespace Selvedex.MechanicOnCall {
	
	
	/// <summary>
	/// Members used here but not declared, such as Task, Delivery, PlayerVehicle, CallPosition and
	/// PlayerCharacter, come from the MechanicVisitProspect base; Adopt copies them in from a
	/// prospect that passed its checks.
	/// </summary>
	public sealed class MechanicVisit : MechanicVisitProspect {
		/// <summary>
		/// One panel is shared by the bribe, tip, pay-now and pay-later items, so the single text
		/// update in RefreshMakePaymentCommands shows the current bill under each of them.
		/// </summary>
		private readonly TextPanel billPanel = new TextPanel {
			Lateral = true,
		};
		/// <summary>
		/// Runs the program for the current state; Tick only moves to the next state once this
		/// worker reports it is no longer continuable.
		/// </summary>
		public readonly Worker VisitWorker;
		public Ped Mechanic;
		public Vehicle MechanicVehicle;
		public Blip MechanicBlip;
		public PedProblemType MechanicProblem;
		public Prop NotepadProp;
		private Entity mechanicExitEntity;
		public GameClockDateTime CalledAtTime;
		public GameClockDateTime ArrivedAtTime;
		/// <summary>
		/// Game minutes from dispatch to arrival. CalledAtTime is set in TickMechanicDispatch and
		/// ArrivedAtTime at the end of the arrival program; called at 10:00 and arrived at 10:25
		/// gives 25, which is then billed as travel time.
		/// </summary>
		public double TotalTravelTime => (ArrivedAtTime - CalledAtTime).TotalMinutes;
        public bool TheftDetected;
        public MechanicBill Bill;
		public PaymentOption PaymentChoice;
		/// <summary>
		/// Regard change applied in the thanking state unless the bill was waived; set by the tip
		/// list, from -5 for no tip up to 15 for a 25% tip.
		/// </summary>
		public sbyte TipNudge;
		/// <summary>
		/// Status is the state whose handling last ran; NextStatus is what programs and watches
		/// write, and Tick copies it into Status after each dispatch.
		/// </summary>
		public MechanicVisitState Status;
		public MechanicVisitState NextStatus;
		/// <summary>
		/// The four timeouts below are started by the interruption and patience handlers while a
		/// condition persists, and are all cleared together by ClearTimeouts when the visit is
		/// forgotten.
		/// </summary>
		internal readonly TimeoutState AbandonmentState = new TimeoutState();
		internal readonly TimeoutState ObstructionState = new TimeoutState();
		internal readonly TimeoutState PreclusionState = new TimeoutState();
		internal readonly TimeoutState NoPaymentState = new TimeoutState();
		/// <summary>
		/// Tracks whether the gap between the player and the arriving mechanic is closing;
		/// IsAbandoning activates, updates and fails it.
		/// </summary>
		internal readonly ProximityTester ApproachTest = new ProximityTester();
		internal NativeMenu PayMenu;
		private NativeCheckboxItem bribeCommand;
		private NativeItem makePaymentCommand;
		private NativeItem payLaterCommand;
		private NativeItem denyPaymentCommand;
		private NativeListItem<string> adjustTipCommand;
		private StatsInfo creditStats;
		private StatsInfo cashStats;
		/// <summary>
		/// If the mechanic stands within this many units of WorkPosition, an obstruction reported
		/// by the base check is ignored in IsWorkObstructed.
		/// </summary>
		internal const float WorkClearanceBypass = 2.0f;
		/// <summary>
		/// Last seen movement mode, so HandleMechanicBlip rescales the blip only when the mechanic
		/// gets into or out of a vehicle.
		/// </summary>
		private bool mechanicOnFoot;

		/// <summary>
		/// Registers the named visit worker once for the lifetime of this object, and starts with
		/// an empty bill so menu refreshes and Forget can use Bill before PrepareBill replaces it.
		/// </summary>
		internal MechanicVisit (IMainScript main) : base(main, MechanicTask.None) {
			this.VisitWorker = Main.Bebop.Add((worker, group) => {
				worker.Name = "MechanicVisit";
				worker.IsVital = true;
				worker.Priority = 150;
			});
			this.Bill = new MechanicBill(Main.MechanicBilling);
		}

		/// <summary>
		/// A null prospect leaves this visit unchanged.
		/// </summary>
		internal void Adopt(MechanicVisitProspect prospect) {
			prospect?.ApplyTo(this);
		}

		/// <summary>
		/// Setting true on an active visit keeps the bribe item at index 0 only while theft is
		/// detected, inserting or removing it; this depends on SetupPaymentMenu adding the bribe
		/// first and on PayMenu already existing.
		/// </summary>
		internal bool IsPayMenuOpen {
			get => PayMenu.Visible;

			set {
				if (value) {
					if (IsInert == false) {
						if (TheftDetected && PayMenu.Items[0] != bribeCommand) {
							PayMenu.Items.Insert(0, bribeCommand);
						}
						else if (!TheftDetected && PayMenu.Items[0] == bribeCommand) {
							PayMenu.Items.RemoveAt(0);
						}
					}

					PayMenu.OpenFresh();
				}
				else {
					PayMenu.Visible = false;
				}
			}
		}

		/// <summary>
		/// Builds the payment menu once, registers it with the LemonUI pool and stores it in
		/// PayMenu; it must run before IsPayMenuOpen, HideMenus or IsAnyMenuOpen, which dereference
		/// PayMenu. Items are added in the order bribe, tip, pay now, pay later, don't pay.
		/// </summary>
		internal NativeMenu SetupPaymentMenu(ObjectPool luiObjectPool) {
			cashStats = Main.CashStatsInfo;
			creditStats = Main.CreditStatsInfo;

			var payMenu = new NativeMenu(Main.MenuTitleText, "Payment Menu");
	
			if (Config.SafeMode) {
				// i.e. red PayMenu
				payMenu.Banner = new ScaledRectangle(new System.Drawing.PointF(0.0f, 0.0f), new System.Drawing.SizeF(100.0f, 100.0f)) {
					Color = System.Drawing.Color.Red,
				};
			}
		
			// Each opening reloads player data and stats before refreshing the commands, so their
			// enabled state matches current cash and credit, and clears PaymentChoice so the
			// Closing guard below holds the menu open until a command is chosen.
			payMenu.Opening += (sender, e) => {
				Logger?.Log("Payment Menu: open.");
				Main.GetPlayerData();
				Main.RefreshStats();
				RefreshMakePaymentCommands();
				PaymentChoice = PaymentOption.None;
			};
			
			// The command handlers set PaymentChoice before hiding the menu, so their own close
			// gets past this guard.
			payMenu.Closing += (sender, e) => {	
				// cancel when awaiting and no choice was made

				if (Status == MechanicVisitState.AwaitingPayment && PaymentChoice == PaymentOption.None) {
					e.Cancel = true;
					Logger?.Log($"Payment Menu: close attempt blocked; visitStatus({Status}), visitChoice({PaymentChoice}).");
				}
				else {
					Logger?.Log($"Payment Menu: close; visitStatus({Status}), visitChoice({PaymentChoice}).");
				}
			};

			payMenu.ItemActivated += (sender, e) => {
				Logger?.Log("Payment Menu: activation(" + e.Item.Title + ")");
			};

			luiObjectPool.Add(payMenu);
			payMenu.ResetCursorWhenOpened = true;

			// Shown only when theft is detected. Checking it adds the discretion fee for the
			// current regard level; a non-zero DiscretionFee is what lets FinishVisit skip the
			// theft text and its wanted level.
			bribeCommand = new NativeCheckboxItem("Bribe", $"~y~{this.MechanicSpec.Name} noticed it is a stolen vehicle~s~. Bribe them to overlook it.");
			bribeCommand.CheckboxChanged += (s, e) => {
				var si = s as NativeCheckboxItem;
		
				if (si.Checked) {
					Bill.AddDiscretion(this.MechanicSpec.DiscretionFee[PlayerData.Regard.Level]);
					RefreshMakePaymentCommands();
				}
				else {
					Bill.AddDiscretion(0);
					RefreshMakePaymentCommands();
				}
			};
			bribeCommand.Panel = billPanel;
			// Every opening starts with the bribe unchecked.
			payMenu.Opening += (s, e) => {
				bribeCommand.Checked = false;
			};
			payMenu.Add(bribeCommand);

			adjustTipCommand = new NativeListItem<string>(
				"Tip",
				$"A tip for {this.MechanicSpec.Name}'s service.",
				"None",
				"5%",
				"10%",
				"15%",
				"20%",
				"25%"
			) {
				SelectedItem = "None",
			};

			// Maps the selection to a fraction of the subtotal and a regard nudge, then rounds the
			// tip up. Example: subtotal 250 at 15% gives 37.5, so Tip is 38 and TipNudge is 5; any
			// unknown selection falls into the None case.
			adjustTipCommand.ItemChanged += (s, e) => {
				float tipAmount;
		
				switch (adjustTipCommand.SelectedItem) {
					case "5%":
						tipAmount = 0.05f;
						TipNudge = 0;
						break;
					case "10%":
						tipAmount = 0.10f;
						TipNudge = 1;
						break;
					case "15%":
						tipAmount = 0.15f;
						TipNudge = 5;
						break;
					case "20%":
						tipAmount = 0.20f;
						TipNudge = 10;
						break;
					case "25%":
						tipAmount = 0.25f;
						TipNudge = 15;
						break;
					case "None":
					default:
						tipAmount = 0.0f;
						TipNudge = -5;
						break;
				}

				Bill.Tip = (int)Math.Ceiling(Bill.SubTotal * tipAmount);
				RefreshMakePaymentCommands();
			};
			adjustTipCommand.Panel = new MultiPanel(
					new StatsPanel(this.cashStats),
					this.billPanel
				);
			payMenu.Add(adjustTipCommand);
			// Every opening starts with no tip selected.
			payMenu.Opening += (s, e) => {
				adjustTipCommand.SelectedItem = "None";
			};

			// Only records the choice and hides the menu; the awaiting-payment program charges the
			// cash and picks the next state.
			makePaymentCommand = new NativeItem("Pay now", "Pay this bill now in cash.");
			makePaymentCommand.Activated += (sender, e) => {
				PaymentChoice = PaymentOption.Pay;
				payMenu.Visible = false;
			};
			makePaymentCommand.Panel = new MultiPanel(
					new StatsPanel(this.cashStats),
					this.billPanel
				);
			payMenu.Add(makePaymentCommand);
			
			// Records a credit payment; the awaiting-payment program adds the total to the
			// player's debt and falls back to non-payment if that fails.
			payLaterCommand = new NativeItem("Pay later", "Add this bill on your tab of credit. ");
			payLaterCommand.Activated += (sender, e) => {
				PaymentChoice = PaymentOption.PayLater;
				payMenu.Visible = false;
			};
			payLaterCommand.Panel = new MultiPanel(
					new StatsPanel(this.creditStats),
					this.billPanel
				);
			payMenu.Add(payLaterCommand);

			// Leads to the non-payment state, where the outcome depends on regard.
			denyPaymentCommand = new NativeItem("Don't pay", $"This will upset {this.MechanicSpec.Name}.");
			denyPaymentCommand.Activated += (sender, e) => {
				PaymentChoice = PaymentOption.DontPay;
				payMenu.Visible = false;
			};
			payMenu.Add(denyPaymentCommand);
			
			PayMenu = payMenu;
			return payMenu;
		}

		/// <summary>
		/// Called on menu opening, on a bribe toggle and on a tip change, so the panel text, the
		/// amounts and the enabled states always follow the latest Total. Example: cash 300 and
		/// total 320 disables Pay now while Pay later stays enabled if remaining credit is at least
		/// 320.
		/// </summary>
		private void RefreshMakePaymentCommands() {
			var cash = Main.PlayerCash;
			var cardBalance = PlayerData.RemainingCredit;
			var billText = Bill.FormatBillText(cash, Hacks.ShowHealthOnBill, false, PaymentOption.None);
			var sum = Bill.Total;

			this.billPanel.Text = billText;

			// N0 gives thousands separators and no decimals, for example 1500 becomes $1,500 in an
			// English culture.
			this.makePaymentCommand.AltTitle = string.Format("${0:N0}", sum);
			this.payLaterCommand.AltTitle = string.Format("${0:N0}", sum);

			this.makePaymentCommand.Enabled = cash >= sum;
			this.payLaterCommand.Enabled = cardBalance >= sum;
		}

		internal void HideMenus() {
			this.PayMenu.Visible = false;
		}

		/// <summary>
		/// The null check lets teardown run even when the menu was never set up.
		/// </summary>
		internal void TeardownMenus(ObjectPool luiObjectPool) {
			if (this.PayMenu != null) {
				luiObjectPool.Remove(this.PayMenu);
			}
		}

		public bool IsAnyMenuOpen => this.PayMenu.Visible;

		/// <summary>
		/// Runs the checks in a fixed order and stops at the first failure without changing the
		/// visit: mechanic availability on this object, then a fresh prospect's game, task, vehicle
		/// (repair only) and proximity (on-site only) checks. Only after all pass is the prospect
		/// adopted and the state machine started.
		/// </summary>
		internal bool AttemptStart(MechanicTask task, InsuranceDelivery delivery = null) {
			Main.SaveMemory();
			
			if (this.VerifyMechanicConditions() == false) {
				return false;
			}

			// Repair prospects carry no delivery; the other tasks take the insurance delivery
			// passed in.
			var visitProspect = task == MechanicTask.Repair
				? new MechanicVisitProspect(Main, task)
				: new MechanicVisitProspect(Main, task, delivery);

			if (visitProspect.VerifyGameConditions() == false) {
				return false;
			}

			if (visitProspect.VerifyTaskConditions() == false) {
				return false;
			}

			if (visitProspect.Task == MechanicTask.Repair) {
				if (visitProspect.VerifyPlayerVehicleConditions(true) == false) {
					return false;
				}
			}

			if (visitProspect.IsTaskOnSite) {
				if (visitProspect.VerifyProximityConditions() == false) {
					return false;
				}
			}

			Adopt(visitProspect);
			if (Delivery != null) {
				// The policy's claim count grows only once a delivery visit has actually started.
				Delivery.Policy.ClaimCount++;
			}
			// Status is still None here; setting only NextStatus makes the visit active so the
			// next Tick runs TickMechanicCalled.
			NextStatus = MechanicVisitState.Called;

			Logger?.Log($"VisitState: ({Task}) begun; called successfully.");
			return true;
		}

		/// <summary>
		/// Runs from Tick when NextStatus becomes None. It starts the cooldown, charges
		/// non-payment, sends at most one follow-up text (mechanic killed, then unpaid at low
		/// regard, then undisclosed theft), moves any owed amount to debt, stores the receipt,
		/// hands over an undelivered vehicle and saves. Reset keeps the spawned entities but
		/// releases them, and leaves Status for Tick to set to None.
		/// </summary>
		private void FinishVisit() {
			Main.OnVisitFinished();
			SetNextAllowedVisit();

			// None, DontPay, Stall and Interrupted are the unacceptable choices that add a
			// non-payment charge to a started bill.
			if (Bill.IsStarted && IsPaymentChoiceAcceptable == false) {
				Bill.AddNonpayment();
			}

			// Injuries are charged here, and this is the only place that sets an injuries fee,
			// which the hospital help text below depends on.
			if (IsTaskOnSite && this.MechanicProblem == PedProblemType.KilledByPlayer) {
				Bill.AddInjuries();

				MechanicData.BeginRecovery(this.PlayerCharacter, this.MechanicSpec.WastedRecoveryMinutes);
				
				// The text is tagged with the mechanic's position, formatted with the saved-data
				// culture, and with the configured wanted level for a killing.
				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("FromMechanic", "True")
						.Meta("WhenMechanicGone", "True")
						.Meta("WhenPlayerAwayFrom", Vector3Format.ToString(this.Mechanic.Position, MemoryCulture.Active))
						.Meta("MakeWanted", Config.WantedLevelWasted)
						.From(this.MechanicSpec.Name)
						.To(this.PlayerCharacter)
						.Body(MechanicSpec.GetTextMessage("UnhappyHospital"))
						.DeliverOnTimeout(11000.0);
				});
			}
			else if (PaymentChoice == PaymentOption.DontPay) {
				// At Neutral or higher regard, refusing to pay produces no follow-up text here;
				// the non-payment charge above still applies.
				if (this.PlayerData.Regard.Level <= RegardLevel.Low) {
					Main.MessageSchedule.Add(msg => {
						msg.OfType(FutureMessageType.PhoneText)
							.Meta("FromMechanic", "True")
							.Meta("WhenMechanicGone", "True")
							.Meta("WhenPlayerAwayFrom", Vector3Format.ToString(this.Mechanic.Position, MemoryCulture.Active))
							.Meta("MakeWanted", Config.WantedLevelUnpaid)
							.From(this.MechanicSpec.Name)
							.To(this.PlayerCharacter)
							.Body(MechanicSpec.GetTextMessage("UnhappyUnpaid"))
							.DeliverOnTimeout(11000.0);
					});
				}
			}
			else if (Task == MechanicTask.Repair && IsPaymentWaivedOrSkipped == false && TheftDetected && Bill.DiscretionFee == 0) {
				// Sent for a repair where the stolen vehicle was noticed, the bill was not waived
				// or skipped and no bribe was paid; the wanted level is only set at Low regard or
				// below, and the regard nudge rides along in the message.
				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("FromMechanic", "True")
						.Meta("WhenMechanicGone", "True")
						.Meta("WhenPlayerAwayFrom", Vector3Format.ToString(this.Mechanic.Position, MemoryCulture.Active))
						.Meta("MakeWanted", PlayerData.Regard.Level <= RegardLevel.Low ? Config.WantedLevelTheft : (short)0)
						.Meta("NudgeRegard", (sbyte)-15)
						.From(this.MechanicSpec.Name)
						.To(this.PlayerCharacter)
						.Body(MechanicSpec.GetTextMessage("UnhappyTheft"))
						.DeliverOnTimeout(11000.0);
				});
			}

			// Whatever remains owed after the steps above, including non-payment and injury
			// charges, goes onto the player's tab unless billing is skipped.
			if (Bill.Owed > 0 && Hacks.SkipBilling == false) {
				var sum = Bill.Owed;
				var canBeHospitalized = Bill.InjuriesFee > 0;

				PlayerData.AddToDebt(sum, 5500);
				
				if (canBeHospitalized) {
					Main.MessageSchedule.Add(msg => {
						msg.OfType(FutureMessageType.HelpText)
							.To(this.PlayerCharacter)
							.Body("You owe " + MechanicSpec.Name + " for a hospital stay.")
							.DeliverOnTimeout(5500);
					});
				}
			}

			if (TheftDetected) {
				// Clearing the stolen flag means the repair program will not detect theft on this
				// vehicle again in a later visit.
				PlayerVehicle.IsStolen = false;
			}

			if (Bill.IsStarted) {
				PlayerData.RememberBill(GenerateBillReceipt());
			}

            // An on-site delivery that ended before the handover still gives the player the
            // vehicle; TransitionDeliveryVehicle returns early when there is no mechanic vehicle
            // left.
            if (IsTaskOnSiteDelivery && Delivery.IsComplete == false) {
				Logger?.Log($"VisitState: undelivered policy status by finish: {Delivery.Policy.Status}");
				TransitionDeliveryVehicle();
			}

			Main.HideMenus();
			PlayerData.MarkToSave();
			Main.SaveMemory();
			Reset(false, true);
		}

		/// <summary>
		/// Resets the base prospect fields, forgets this visit's entities and state, hides menus
		/// and disables call cancelling; the worker is only reset when asked, which FinishVisit
		/// does.
		/// </summary>
		internal void Reset(bool deleteGameObjects = false, bool resetBebop = false, bool resetVisitState = false) {
			base.Reset();
			Forget(deleteGameObjects, resetVisitState);
			Main.HideMenus();
			Main.CanCancelCall = false;
			if (resetBebop) {
				this.VisitWorker.Reset();
			}
		}

		/// <summary>
		/// Releases persistence on the blip, mechanic, mechanic vehicle and notepad, deleting them
		/// only when deleteGameObjects is set, then clears every per-visit reference, the bill,
		/// payment choice, tip nudge and timeouts. Status and NextStatus survive unless
		/// resetVisitState is set.
		/// </summary>
		internal void Forget(bool deleteGameObjects = false, bool resetVisitState = false) {
			if (this.PlayerVehicle is Vehicle v) {
				// Calls Halt(false) on the player's vehicle, the same call the payment and
				// interruption paths use when the visit lets go of it.
				v.Halt(false);
			}
			
			if (MechanicBlip != null && MechanicBlip.Exists()) {
				MechanicBlip.Delete();
			}

			if (MechanicVehicle != null && MechanicVehicle.Exists()) {
				MechanicVehicle.IsPersistent = false;
				if (deleteGameObjects) {
					MechanicVehicle.Delete();
				}
			}

			if (Mechanic != null && Mechanic.Exists()) {
				Mechanic.IsPersistent = false;
				if (deleteGameObjects) {
					Mechanic.Delete();
				}
			}

			if (NotepadProp != null && NotepadProp.Exists()) {
				NotepadProp.IsPersistent = false;
				if (deleteGameObjects) {
					NotepadProp.Delete();
				}
			}

			MechanicBlip = null;
			MechanicVehicle = null;
			mechanicExitEntity = null;
			MechanicProblem = PedProblemType.None;
			Mechanic = null;
			NotepadProp = null;
			PlayerVehicle = null;
			CallPosition = Vector3.Zero;
			StreetPositionNearestCall = Vector3.Zero;
			TheftDetected = false;

			ApproachTest.Deactivate();
			Bill?.Clear();
			PaymentChoice = PaymentOption.None;
			TipNudge = 0;
			
			ClearTimeouts();

			if (resetVisitState) {
				Status = MechanicVisitState.None;
				NextStatus = MechanicVisitState.None;
			}
		}

		/// <summary>
		/// A visit counts as inert only when both the current and the pending state are None, so a
		/// visit set to Called by AttemptStart is already active.
		/// </summary>
		internal bool IsInert {
			get => this.Status == MechanicVisitState.None && this.NextStatus == MechanicVisitState.None;
		}
		
		internal bool IsActive {
			get => !this.IsInert;
		}

		internal bool IsHoldingStatus {
			get => this.Status == this.NextStatus;
		}

		internal void ClearTimeouts() {
			AbandonmentState.Deactivate();
			ObstructionState.Deactivate();
			PreclusionState.Deactivate();
			NoPaymentState.Deactivate();
		}

		/// <summary>
		/// Starts the wait before the next visit at the base unit scaled by regard. Example: a
		/// 60-minute base gives 180 minutes at Lowest, 120 at Low, 60 at Neutral, 45 at High and 30
		/// at Highest.
		/// </summary>
		internal void SetNextAllowedVisit() {
			var memory = Main.PlayerData;
			var mechanicInfo = Main.MechanicSpec;
			var factor = memory.Regard.Level switch {
				RegardLevel.Lowest => 3.0f,
				RegardLevel.Low => 2.0f,
				RegardLevel.Neutral => 1.0f,
				RegardLevel.High => 0.75f,
				RegardLevel.Highest => 0.5f,
				_ => 1.0f,
			};

			memory.VisitWait.Start((mechanicInfo.BaseTimeoutUnit * (double)factor).TotalMinutes);
		}

		/// <summary>
		/// Prices a hypothetical repair on a throwaway bill and prospect, so this visit's Bill is
		/// untouched. If the task checks fail, the result is only the basic header plus the
		/// reported problem in yellow; otherwise it adds off-road distance, off-hours, weather,
		/// insurance, service fee and repairs before building the receipt.
		/// </summary>
		internal string GenerateEstimate() {
			var b = new MechanicBill(Main.MechanicBilling);
			var testVisit = new MechanicVisitProspect(Main, MechanicTask.Repair);
			string problem = null;
			
			// The callback captures the failure message so it can be appended to the estimate.
			if (testVisit.VerifyTaskConditions(message => problem = message) == false) {
				var sb = new StringBuilder();

				b.AddRepairBasics(testVisit.PlayerVehicle, this.MechanicSpec.IncludeOnSiteBodyRepairs);
				b.FormatBillHeader(sb, true, PaymentOption.None);
				sb.Append($"\n~y~{problem}~s~");

				return sb.ToString();
			}

			var pos = testVisit.PlayerVehicle.Position;

			b.AddRepairBasics(testVisit.PlayerVehicle, this.MechanicSpec.IncludeOnSiteBodyRepairs);
			b.AddOffroad(testVisit.GetOffroadAmount(pos, MechanicSpec.SpawnInfo.Radius));
			if (this.MechanicSpec.IsWithinBusinessHours(GameClock.Now.Time) == false) {
				b.AddOffHours();
		    }
			b.AddWeather(Hacks.SkipWeatherCheck ? 0 : this.MechanicSpec.GetInclementWeatherDegree(World.NextWeather));
			var insurancePolicy = testVisit.PlayerData.Policies.FindPolicyFor(testVisit.PlayerVehicle);
			if (insurancePolicy != null) {
				b.AddInsurance(insurancePolicy);
			}
			b.AddServiceFee(this.MechanicSpec.ServiceFees[Main.PlayerData.Regard.Level]);
			b.AddRepairs(testVisit.PlayerVehicle);
			
			return b.GenerateReceipt(true, Main.PlayerCash, false);
		}

		/// <summary>
		/// Replaces the bill with a fresh one priced for the task. Repair and Recover also charge
		/// off-road distance; RecoverRemote and Replace do not. A first ReplaceRemote attempt, or
		/// one without known prior vitals, gets nothing added here.
		/// </summary>
		internal void PrepareBill() {
			this.Bill = new MechanicBill(Main.MechanicBilling);

			if (Task == MechanicTask.Repair) {
				this.MechanicSpec.StartRepairBill(Main, Bill, PlayerVehicle);
				Bill.AddOffroad(this.GetOffroadAmount(this.MechanicSpec.SpawnInfo.Radius));
			}
			else if (Task == MechanicTask.Recover) {
				this.MechanicSpec.PopulateRecoveryBill(Bill, Delivery.Policy, Delivery.Vehicle, Delivery.PriorVitals);
				Bill.AddOffroad(this.GetOffroadAmount(this.MechanicSpec.SpawnInfo.Radius));
			}
			else if (Task == MechanicTask.RecoverRemote) {
				this.MechanicSpec.PopulateRecoveryBill(Bill, Delivery.Policy, Delivery.Vehicle, Delivery.PriorVitals);
			}
			else if (Task == MechanicTask.Replace) {
				this.MechanicSpec.PopulateReplacementBill(Bill, Delivery.Policy, Delivery.Vehicle);
			}
			else if (Task == MechanicTask.ReplaceRemote && Delivery.IsFirstAttempt == false && Delivery.PriorVitals.VitalsKnown) {
				this.MechanicSpec.PopulateReplacementBill(Bill, Delivery.Policy, Delivery.Vehicle);
				Bill.AddRepairs(Delivery.Vehicle, Delivery.PriorVitals);
			}
		}

		internal bool IsPaymentChoiceAcceptable => PaymentChoice == PaymentOption.Pay
			|| PaymentChoice == PaymentOption.PayLater
			|| PaymentChoice == PaymentOption.Waived
			|| PaymentChoice == PaymentOption.SkippedByHack;

		internal bool IsPaymentWaivedOrSkipped => PaymentChoice == PaymentOption.Waived || PaymentChoice == PaymentOption.SkippedByHack;

		internal string GenerateBillReceipt() => Bill.GenerateReceipt(false, null, Hacks.ShowHealthOnBill, PaymentChoice);

		/// <summary>
		/// With billing skipped the bill is marked paid without charging. Otherwise the total is
		/// taken from the player's cash and added to the mechanic ped's money; a failed charge
		/// leaves the bill unpaid and the caller moves to non-payment.
		/// </summary>
		internal bool AttemptToPayBillInCash() {
			if (Hacks.SkipBilling) {
				Bill.MarkPaid();
				return true;
			}

			if (Main.AttemptToPayCash(Bill.Total)) {
				Mechanic.Money += Bill.Total;
				Bill.MarkPaid();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Succeeds only when the total can be added to the player's debt.
		/// </summary>
		internal bool AttemptToPayBillWithCredit() {
			if (PlayerData.AddToDebt(Bill.Total)) {
				Bill.MarkPaid();
				return true;
			}

			return false;
		}

		internal bool HasPlayerChangedCharacter() {
			return Game.Player.Character != PlayerCharacter;
		}

		internal PlayerIdentity PlayerIdentity {
			get => PlayerId.GetIdentityOf(PlayerCharacter);
		}

		/// <summary>
		/// Off-road distance is the straight line from the call position to the nearest street
		/// point; when no street point was recorded (zero vector), the given default is used.
		/// Example: a street point 40 units away gives 40.
		/// </summary>
		internal float GetOffroadAmount(float defaultAmount) {
			return StreetPositionNearestCall == Vector3.Zero
				? defaultAmount
				: StreetPositionNearestCall.DistanceTo(CallPosition);
		}

		internal bool ShouldCheckVehicleConditions {
			get => Status == MechanicVisitState.Arriving || Status == MechanicVisitState.Arrived || Status == MechanicVisitState.Repairing;
		}

		internal void FixVehicle(bool includeBody, bool wash) {
			FixVehicle(this.PlayerVehicle, includeBody, wash);
		}

		internal Vehicle ReplaceVehicle() {
			return ReplaceVehicle(this.PlayerVehicle);
		}

		/// <summary>
		/// The mechanic walks to the left side of the player's vehicle when the player is inside
		/// one, otherwise to the player.
		/// </summary>
		internal Vector3 BillingPosition
			=> PlayerCharacter.IsInVehicle()
				? PlayerCharacter.CurrentVehicle.LeftPosition
				: PlayerCharacter.Position;

		/// <summary>
		/// Moves the vehicle to a street position near the visit target; if none is found, it goes
		/// in front of the target at PullUpDistance minus 3, for example 7 units when the pull-up
		/// distance is 10.
		/// </summary>
		internal void WarpVehicleToPlayer(Vehicle vehicle) {
			var pos = World.GetNextPositionOnStreet(this.VisitTarget.Position, true);

			if (pos == Vector3.Zero) {
				pos = this.VisitTarget.ForwardOf(MechanicSpec.PullUpDistance - 3.0f);
			}

			vehicle.Position = pos;
		}

		internal bool ShouldCheckWorkObstruction {
			get => Status == MechanicVisitState.Arriving
				|| Status == MechanicVisitState.Arrived;
		}

		/// <summary>
		/// An obstruction only counts when the base check reports one and the mechanic is missing
		/// or more than WorkClearanceBypass units from the work position; a mechanic 1.5 units away
		/// makes it count as clear.
		/// </summary>
		internal bool IsWorkObstructed() {
			var result = base.IsWorkObstructed();
			return result && (this.Mechanic == null ? true : this.Mechanic.Position.DistanceTo(WorkPosition) > WorkClearanceBypass);
		}

        /// <summary>
        /// Checks whether the mechanic will come at all, in a fixed order, and stops at the first
        /// refusal with a help message. Recovery, cooldown, debt, off-hours, refusal and weather
        /// refusals also schedule a phone text; the last three also start the cooldown through
        /// SetNextAllowedVisit.
        /// </summary>
        internal bool VerifyMechanicConditions() {
			var playerData = Main.PlayerData;
			var mechanicSpec = Main.MechanicSpec;
			var player = Game.Player.Character;
			
			// Any state other than None means an earlier visit is still running.
			if (Status != MechanicVisitState.None) {
				if (Status == MechanicVisitState.FightingPlayer) {
					Main.ShowHelp($"{mechanicSpec.PrettyName} is still pissed at you!");
				}
				else if (Status == MechanicVisitState.Leaving) {
					Main.ShowHelp($"{mechanicSpec.PrettyName} to still leaving the last visit.");
				}
				else {
					Main.ShowHelp($"{mechanicSpec.PrettyName} is already responding to your call.");
				}
				
				return false;
			}
			
			if (Main.HasPendingMechanicMessageFor(player)) {
				Main.ShowHelp($"{mechanicSpec.Name} is unavailable at the moment.");
				return false;
			}

			// The text differs depending on whether this player was the one who wasted the
			// mechanic.
			if (Hacks.SkipRecoveryCheck == false && MechanicData.IsRecovering) {
				Main.ShowHelp($"{mechanicSpec.Name} is recovering from being wasted by {MechanicData.GetWastedByName()}.");

				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("WhenMechanicGone", "True")
						.Meta("FromMechanic", "True")
						.From(mechanicSpec.Name)
						.To(player)
						.Body(mechanicSpec.GetTextMessage(
							MechanicData.WasLastWastedBy(player)
								? "NoVisitForRecoveryBlame"
								: "NoVisitForRecovery"
							)
						)
						.DeliverASAP();
				});
				return false;
			}

			if (Hacks.SkipNextVisitWait == false && playerData.VisitWait.IsWaiting) {
				Main.ShowHelp($"{mechanicSpec.Name} isn't available for another {Math.Ceiling(playerData.VisitWait.RemainingMinutes)} game minutes.");

				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("WhenMechanicGone", "True")
						.Meta("FromMechanic", "True")
						.From(mechanicSpec.Name)
						.To(player)
						.Body(mechanicSpec.GetTextMessage("VisitWaitNotOver"))
						.DeliverASAP();
				});
				return false;
			}

			// Debt equal to the credit limit still allows a visit.
			if (playerData.Debt > playerData.CreditLimit) {
				Main.ShowHelp("You are in too much debt to " + mechanicSpec.Name + ".");
				
				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("WhenMechanicGone", "True")
						.Meta("FromMechanic", "True")
						.From(mechanicSpec.Name)
						.To(player)
						.Body(mechanicSpec.GetTextMessage("NoVisitForDebt"))
						.DeliverASAP();
				});
				return false;
			}

			if (!Hacks.SkipBusinessHours) {
				// Off-hours calls are only refused at Low regard or below; higher regard is
				// served, with off-hours charges added at dispatch through the bill.
				if (!mechanicSpec.IsWithinBusinessHours(GameClock.Now.Time) && playerData.Regard.Level <= RegardLevel.Low) {
					Main.ShowHelp($"{mechanicSpec.Name} ~r~refuses~w~ to help you off-hours.");
					SetNextAllowedVisit();
					
					Main.MessageSchedule.Add(msg => {
						msg.OfType(FutureMessageType.PhoneText)
							.Meta("WhenMechanicGone", "True")
							.Meta("FromMechanic", "True")
							.From(mechanicSpec.Name)
							.To(player)
							.Body(mechanicSpec.GetTextMessage("NoVisitForHours"))
							.DeliverASAP();
					});
					return false;
				}
			}

			// At minimum regard the refusal is random, decided by the mechanic's refusal odds.
			if (playerData.Regard.IsMinimum && playerData.TestOdds(mechanicSpec.OddsOfRefusedVisit)) {
				Main.ShowHelp($"{mechanicSpec.Name} refuses to help you. Their regard for you is low.");
				SetNextAllowedVisit();
				
				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("WhenMechanicGone", "True")
						.Meta("FromMechanic", "True")
						.From(mechanicSpec.Name)
						.To(player)
						.Body(mechanicSpec.GetTextMessage("NoVisitForRefusal"))
						.DeliverASAP();
				});
				return false;
			}

			// Bad weather, judged from the next weather, only causes a refusal at Low regard or
			// below.
			if (!Hacks.SkipWeatherCheck && mechanicSpec.GetInclementWeatherDegree(World.NextWeather) > 0 && playerData.Regard.Level <= RegardLevel.Low) {
				Main.ShowHelp($"{mechanicSpec.Name} refuses to help you in this weather.");
				SetNextAllowedVisit();
				
				Main.MessageSchedule.Add(msg => {
					msg.OfType(FutureMessageType.PhoneText)
						.Meta("WhenMechanicGone", "True")
						.Meta("FromMechanic", "True")
						.From(mechanicSpec.Name)
						.To(player)
						.Body(mechanicSpec.GetTextMessage("NoVisitForWeather"))
						.DeliverASAP();
				});
				return false;
			}

			return true;
		}

		/// <summary>
		/// Requires Mechanic to be set; the blip scale is chosen from whether the mechanic is
		/// currently sitting in a vehicle.
		/// </summary>
		internal void AddMechanicBlip(MechanicSpec mechanicInfo) {
			this.MechanicBlip = Mechanic.AddBlip();
			this.MechanicBlip.Sprite = mechanicInfo.BlipInfo.Sprite;
			this.MechanicBlip.Color = mechanicInfo.BlipInfo.Color;
			this.MechanicBlip.Name = mechanicInfo.Name + " the Mechanic";
			this.mechanicOnFoot = !this.Mechanic.IsSittingInVehicle();
			this.MechanicBlip.Scale = this.mechanicOnFoot ? this.MechanicSpec.BlipInfo.ScaleOnFoot : this.MechanicSpec.BlipInfo.ScaleOnWheels;
		}

		/// <summary>
		/// A factor of zero keeps the full pull-up distance; otherwise it scales it, so 0.9 with a
		/// pull-up distance of 10 stops at 9. On-site deliveries use the delivery driving style.
		/// </summary>
		internal void MechanicDriveToTarget(float pullUpFactor = 0.0f) {
			this.Mechanic.Task.DriveTo(
				this.MechanicVehicle,
				this.VisitTarget.Position,
				this.MechanicSpec.DrivingSpeed,
				IsTaskOnSiteDelivery ? this.MechanicSpec.DeliveryStyle : this.MechanicSpec.DrivingStyle,
				pullUpFactor == 0.0f ? this.MechanicSpec.PullUpDistance : this.MechanicSpec.PullUpDistance * pullUpFactor);
		}

		/// <summary>
		/// The notepad model must already be loaded; the billing program awaits that before calling
		/// this. The prop is attached to the mechanic's left hand bone with a fixed offset and
		/// rotation.
		/// </summary>
		private Prop SpawnMechanicNotepad(Model notepadModel) {
			var prop = World.CreateProp(notepadModel, Mechanic.Position, true, false);

			prop.AttachTo(
				entityBone: Mechanic.Bones[Bone.SkelLeftHand],
				offset: new Vector3(
					0.12f,
					0.028f,
					0.0f),
				rotation: new Vector3(
					-75.0f,
					-50.0f,
					10.0f));

			return prop;
		}

		/// <summary>
		/// Turns the delivery vehicle into the player's vehicle and clears MechanicVehicle, so
		/// leaving and cleanup code no longer treat it as the mechanic's. It is unlocked, made
		/// damageable and released, undoing ConfigureMechanicVehicle. A second call returns early
		/// because MechanicVehicle is already null.
		/// </summary>
		internal void TransitionDeliveryVehicle () {
			if (this.MechanicVehicle == null) {
				return;
			}
			
			this.PlayerVehicle = this.MechanicVehicle;
			this.MechanicVehicle = null;
			this.PlayerVehicle.IsPersistent = false;
			this.PlayerVehicle.Halt(false);
			this.PlayerVehicle.LockStatus = VehicleLockStatus.Unlocked;
			this.PlayerVehicle.IsInvincible = false;
			this.PlayerVehicle.CanBeVisiblyDamaged = true;
			this.PlayerVehicle.IsEngineRunning = false;

			Delivery.MarkComplete(Task);
			Delivery.Company.VehiclePickup.Activate(this.PlayerCharacter, this.PlayerVehicle, $"Your {this.PlayerVehicle.GetMakeAndModelName()}");
		}

		/// <summary>
		/// Turns the mechanic toward the player and, if not facing within 1.5 seconds, sets the
		/// heading toward the player directly.
		/// </summary>
		private void MechanicFacePlayer(ProgramExpression program) {
			program
				.Do(c => Mechanic.Task.TurnTo(PlayerCharacter, -1))
				.Await(c => Mechanic.IsFacingToward(PlayerCharacter))
				.withTimeout(1500.0f, c => Mechanic.Heading = Mechanic.Position.HeadingToward(PlayerCharacter.Position))
			;
		}

		/// <summary>
		/// Needs a clear line of sight. Low or worse regard gets an insult, Lowest adds a rude
		/// gesture; High or better gets a greeting, Highest adds a wave; Neutral gets nothing.
		/// </summary>
		private void MechanicGreetPlayer(ProgramExpression program) {
			program
				.If(c => Mechanic.HasClearLineOfSightTo(PlayerCharacter))
					.Begin
					.If(c => PlayerData.Regard.Level <= RegardLevel.Low)
						.Begin
						.Do(c => Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult))
						.If(c => PlayerData.Regard.Level == RegardLevel.Lowest)
							.Begin
							.Do(c => Mechanic.Task.PlayAnimation("mp_player_int_upperfinger", "mp_player_int_finger_02_exit_fp"))
							.Wait(2000.0f)
						.End
					.End
					.If(c => PlayerData.Regard.Level >= RegardLevel.High)
						.Begin
						.Do(c => Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForGreeting))
						.If(c => PlayerData.Regard.Level == RegardLevel.Highest)
							.Begin
							.Do(c => Mechanic.Task.PlayAnimation("friends@frj@ig_1", "wave_c"))
							.Wait(2000.0f)
						.End
					.End
			.EndBlock();
		}

		/// <summary>
		/// With billing skipped, the bill is paid in full without a menu and the visit goes
		/// straight to thanking.
		/// </summary>
		private void MechanicBillPlayer() {
			if (Hacks.SkipBilling == false) {
				NextStatus = MechanicVisitState.Billing;
			}
			else {
				PlayerVehicle.Halt(false);
				PaymentChoice = PaymentOption.SkippedByHack;
				Bill.Paid = Bill.Total;
				NextStatus = MechanicVisitState.ThankingPayment;
			}
		}

		/// <summary>
		/// High or better regard gets thanks speech unless the bill was waived; High adds a thumbs
		/// up, Highest a salute when the player is in a vehicle or a thanking gesture on foot.
		/// </summary>
		private void MechanicSalutePlayer(ProgramExpression program) {
			program
				.If(c => this.PlayerData.Regard.Level >= RegardLevel.High)
					.Begin
					.Do(c => {
						if (PaymentChoice != PaymentOption.Waived) {
							Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForThanks);
						}
					})
					.If(c => PlayerData.Regard.Level == RegardLevel.High)
						.Begin
						.Do(c => Mechanic.Task.PlayAnimation("anim@mp_player_intupperthumbs_up", "idle_a"))
						.Wait(2000.0f)
					.End
					.If(c => PlayerData.Regard.Level == RegardLevel.Highest)
						.Begin
						.If(c => PlayerCharacter.IsInVehicle())
							.Begin
							.Do(c => Mechanic.Task.PlayAnimation("anim@mp_player_intcelebrationmale@salute", "salute"))
							.Wait(3000.0f)
						.End
						.Else()
							.Begin
							.Do(c => Mechanic.Task.PlayAnimation("mp_action", "thanks_male_06"))
							.Wait(2500.0f)
						.End
					.End
			.EndBlock();
		}

		/// <summary>
		/// Speaks only with a clear line of sight and regard above High.
		/// </summary>
		private void MechanicRemarkOnDepart (ProgramExpression program) {
			program
				.Do(c => {
					if (Mechanic.HasClearLineOfSightTo(PlayerCharacter) && this.PlayerData.Regard.Level > RegardLevel.High) {
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForParting);
					}
				});
		}

		/// <summary>
		/// Checks once a second until the mechanic is at least 30 units from the player and off
		/// screen. Every 60th check, if the mechanic is on screen within 15 units, Lowest regard
		/// starts a fight and aborts; otherwise the player is warned, possibly insulted, and loses
		/// 10 regard.
		/// </summary>
		private void AwaitMechanicGoneOnFoot(ProgramExpression program) {
			var MechanicEntity = this.Mechanic;
			var despawnRadius = 30.0f;
			var awarenessRadius = 15.0f;

			program
				.Until(c => MechanicEntity.Position.DistanceTo(
						PlayerCharacter.Position
					) >= despawnRadius
					&& !MechanicEntity.IsOnScreen)
				.withInterval(1000.0f)
				.Do(c => {
					// CycleCount above zero skips the first check, so warnings fall on cycles 60,
					// 120 and so on, about once a minute at the one-second interval.
					if (c.CycleCount > 0 && c.CycleCount % 60 == 0 && MechanicEntity.IsOnScreen) {
						// mechanic left on foot and is near but on screen
						if (PlayerCharacter.Position.DistanceTo(MechanicEntity.Position) <= awarenessRadius) {
							if (PlayerData.Regard.Level <= RegardLevel.Lowest) {
								NextStatus = MechanicVisitState.FightingPlayer;
								c.DeclareAbort();
								return;
							}
							Main.ShowHelp($"{MechanicSpec.PrettyName} wants to be left alone.");

							if (PlayerData.TestOdds(2)) {
								Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult);
							}
							else if (PlayerData.TestOdds(3)) {
								Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult2);
							}

							PlayerData.NudgeRegard(-10);
						}
					}
				});
		}

		/// <summary>
		/// Checks once a second until the vehicle is at least the despawn radius from the player
		/// and off screen. Every 60th check, a vehicle that has left the call area but is on
		/// screen, with the player within twice the visit radius, triggers the same fight, warning
		/// and regard penalty as on foot.
		/// </summary>
		private void AwaitMechanicGoneInVehicle(ProgramExpression program) {
			var MechanicEntity = this.MechanicVehicle;

			program
				.Until(c => MechanicEntity.Position.DistanceTo(
						PlayerCharacter.Position
					) >= MechanicSpec.DespawnInfo.Radius
					&& !MechanicEntity.IsOnScreen)
				.withInterval(1000.0f)
				.Do(c => {
					if (c.CycleCount > 0 && c.CycleCount % 60 == 0) {
						if (MechanicEntity.Position.DistanceTo(this.CallPosition) >= MechanicSpec.DespawnInfo.Radius && MechanicEntity.IsOnScreen) {
							// mechanic vehicle has left the call location

							if (PlayerCharacter.Position.DistanceTo(
									MechanicEntity.Position
								) <= MechanicSpec.KeepWithinVisitRadius * 2.0f
							) {
								// mechanic vehicle is near but on screen
								if (PlayerData.Regard.Level <= RegardLevel.Lowest) {
									NextStatus = MechanicVisitState.FightingPlayer;
									c.DeclareAbort();
									return;
								}
								Main.ShowHelp($"{MechanicSpec.PrettyName} wants to be left alone.");

								// The being-followed text is only sent while the mechanic is in
								// the vehicle and the player is more than 10 units from it.
								if (Mechanic.IsInVehicle()) {
									if (PlayerCharacter.Position.DistanceTo(MechanicEntity.Position) > 10.0f) {
										Main.MessageSchedule.Add(msg => {
											msg.OfType(FutureMessageType.PhoneText)
												.From(MechanicSpec.Name)
												.Meta("FromMechanic", "True")
												.To(PlayerCharacter)
												.Body(MechanicSpec.GetTextMessage("BeingFollowed"))
												.DeliverASAP();
										});
									}
								}
							
								PlayerData.NudgeRegard(-10);

							}
						}
					}
				});
		}

		/// <summary>
		/// Fallback when entering directly failed: walks the mechanic toward the vehicle until
		/// within 10 units or the vehicle is no longer usable, then enters as driver and drives off
		/// like MechanicLeaveInVehicle. If the vehicle is unusable at that point, the mechanic
		/// leaves on foot instead.
		/// </summary>
		private void MechanicLeaveInVehicle_new(ProgramExpression program) {
			program
				.Until(c => !IsMechanicVehicleUsable()
						|| Mechanic.Position.DistanceTo(
							MechanicVehicle.Position
						) <= 10.0f
				)
				.Begin

				.Do(c => Mechanic.Task.FollowNavMeshTo(
					MechanicVehicle.Position,
					null,
					-1, 0.25f, (FollowNavMeshFlags)1024))
				.Try()
					.Begin
						.Await(c => Mechanic.Position.DistanceTo(
							MechanicVehicle.Position
						) <= 10.0f)
						.withTimeout(7000.0f)

						.If(c => Mechanic.GetNavMeshRouteResult() == NavMeshRouteResult.RouteNotFound)
							.Continue()
					.End
				.End

				.If(c => IsMechanicVehicleUsable())
					.Begin
					.Do(c => Mechanic.Task.EnterVehicle(
						MechanicVehicle, VehicleSeat.Driver, -1, 2f, EnterVehicleFlags.WarpIfDoorIsBlocked))

						.Try()
							.Begin
							.Await(c => Mechanic.IsSittingInVehicle())
							.withTimeout(7000.0f)

							.If(c => (Mechanic.IsOnFoot && Mechanic.Speed > 0.0f) || Mechanic.IsEnteringVehicle)
								.Continue()
						.End

						.Include(MechanicRemarkOnDepart)

						.Do(c => {
							MechanicVehicle.BlinkHazards(false);
							Mechanic.Task.CruiseWithVehicle(
								MechanicVehicle,
								MechanicSpec.DrivingSpeed,
								MechanicSpec.DrivingStyle);
							MechanicVehicle.IsInvincible = true;
							mechanicExitEntity = MechanicVehicle;
						})
					.End

				.Else()
					.Begin
					.Include(MechanicLeaveOnFoot)
					.EndBlock();
		}

		/// <summary>
		/// Tries to enter the vehicle directly, waiting up to 7 seconds. Once seated, the mechanic
		/// remarks, turns off hazards and cruises away in an invincible vehicle; otherwise the
		/// longer walk-then-enter routine takes over.
		/// </summary>
		private void MechanicLeaveInVehicle(ProgramExpression program) {
			program
				.Do(c => Mechanic.Task.EnterVehicle(
					MechanicVehicle, VehicleSeat.Driver, -1, 2f, EnterVehicleFlags.WarpIfDoorIsBlocked))
				.Await(c => Mechanic.IsSittingInVehicle())
				.withTimeout(7000.0f)
				.If(c => Mechanic.IsSittingInVehicle())
					.Begin
					
					.Include(MechanicRemarkOnDepart)

					.Do(c => {
						MechanicVehicle.BlinkHazards(false);
						Mechanic.Task.CruiseWithVehicle(
							MechanicVehicle,
							MechanicSpec.DrivingSpeed,
							MechanicSpec.DrivingStyle);
						MechanicVehicle.IsInvincible = true;
						mechanicExitEntity = MechanicVehicle;
					})
					.End
				.Else()
					.Begin
					.Include(MechanicLeaveInVehicle_new)
					.EndBlock();
		}

		/// <summary>
		/// Sets the mechanic as the exit entity, which sends the leaving program to the on-foot
		/// departure check.
		/// </summary>
		private void MechanicLeaveOnFoot(ProgramExpression program) {
			program
				.Do(c => {
					Mechanic.Task.Wander(
						40000.0f,
						true);
					mechanicExitEntity = Mechanic;
				})
				.Include(MechanicRemarkOnDepart);
		}

		/// <summary>
		/// On failure it tells the player which entity could not be spawned; when the mechanic ped
		/// failed, the already spawned vehicle is deleted. On success the mechanic starts driving
		/// to the target at the full pull-up distance.
		/// </summary>
		internal bool SpawnOnSiteService() {
            if (!SpawnMechanicInVehicle(
				MechanicSpec,
				Main.MechanicVehicleSpec, Main.PlayerData)
			) {
				// MechanicVehicle is only assigned after the vehicle was created, so null here
				// means vehicle creation failed.
				if (this.MechanicVehicle == null) {
					Main.ShowMessage("Failed to spawn " + MechanicSpec.Name + "~w~'s vehicle. ~w~Please try again.");
				}

				if (this.Mechanic == null) {
					Main.ShowMessage("Failed to spawn " + MechanicSpec.Name + "~w~. ~w~Please try again.");
					this.MechanicVehicle?.Delete();
				}

				return false;
			}

            MechanicDriveToTarget(0.0f);
			return true;
		}
		
		/// <summary>
		/// Remote tasks spawn no mechanic: the insurance company places the vehicle in parking or
		/// at an auto shop and it is assigned to the delivery. Any other task returns false.
		/// </summary>
		internal bool SpawnRemoteService () {
			if (Task == MechanicTask.RecoverRemote) {
				var policy = Delivery.Policy;
				var vehicle = Delivery.Company.DeliverRecoveredToParking(PlayerCharacter, policy);
				Delivery.Assign(vehicle);
				return true;
			}
			
			if (Task == MechanicTask.ReplaceRemote) {
				var policy = Delivery.Policy;
				var vehicle = Delivery.Company.DeliverReplacementToAutoShop(PlayerCharacter, policy);
				Delivery.Assign(vehicle);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates the mechanic's own vehicle at the spawn point, applying a custom or palette
		/// colour for each of the two colour slots and the configured plate, then releases the
		/// model.
		/// </summary>
		private Vehicle SpawnMechanicVehicle(SpawnPoint spawnPoint, VehicleSpec vehicleInfo) {
			var model = new Model(vehicleInfo.Model);
			var vehicle = World.CreateVehicle(model, spawnPoint.Position, spawnPoint.Heading);
			
			if (vehicle == null) {
				return null;
			}

			if (vehicleInfo.IsColor1Custom) {
				vehicle.Mods.CustomPrimaryColor = vehicleInfo.CustomColor1;
			}
			else {
				vehicle.Mods.PrimaryColor = vehicleInfo.Color1;
			}

			if (vehicleInfo.IsColor2Custom) {
				vehicle.Mods.CustomSecondaryColor = vehicleInfo.CustomColor2;
			}
			else {
				vehicle.Mods.SecondaryColor = vehicleInfo.Color2;
			}
			
			vehicle.Mods.LicensePlate = vehicleInfo.LicensePlate;
			model.MarkAsNoLongerNeeded();

			return vehicle;
		}

		/// <summary>
		/// Delivery vehicles are built from the delivery's own build with the spawn area cleared;
		/// incidentals are included only for an on-site recovery.
		/// </summary>
		private Vehicle SpawnDeliveryVehicle(SpawnPoint spawnPoint) {
			return Delivery.Build.Spawn(
				spawnPoint.Position,
				spawnPoint.Heading,
				new VehicleSpawnOptions {
					ClearArea = true,
					IncludeIncidentals = Task == MechanicTask.Recover,
				}
			);
		}

		/// <summary>
		/// On-site delivery vehicles are made invincible and undamageable until
		/// TransitionDeliveryVehicle hands them over; a repair vehicle follows the invincibility
		/// setting. The vehicle is locked for the player unless jacking is allowed.
		/// </summary>
		private void ConfigureMechanicVehicle() {
			MechanicVehicle.IsEngineRunning = true;
			MechanicVehicle.IsPersistent = true;
			if (Task == MechanicTask.Repair) {
				MechanicVehicle.IsInvincible = Hacks.RideInvincible;
				MechanicVehicle.CanBeVisiblyDamaged = !Hacks.RideInvincible;
			}
			else if (IsTaskOnSiteDelivery) {
				MechanicVehicle.IsInvincible = true;
				MechanicVehicle.CanBeVisiblyDamaged = false;
			}
			if (Hacks.RideJackable == false) {
				MechanicVehicle.LockStatus = VehicleLockStatus.LockedForPlayer;
			}
			else {
				MechanicVehicle.LockStatus = VehicleLockStatus.None;
			}
		}

		/// <summary>
		/// Gives the mechanic 500 health and armour and a weapon by regard: weapon 1 at High or
		/// better, weapon 2 at Low, weapon 3 at Lowest, none at Neutral. The fire extinguisher is
		/// given in every case, since the repair program uses it on burning vehicles.
		/// </summary>
		internal void ConfigureMechanicPed(Ped p, MechanicSpec mechanicInfo, PlayerData memory) {
			p.IsPersistent = true;
			p.MaxHealth = 500;
			p.Health = 500;
			p.Armor = 500;
			p.CanSufferCriticalHits = true;
			p.CanBeTargetted = true;
			p.CanRagdoll = true;
			p.KeepTaskWhenMarkedAsNoLongerNeeded = true;
			p.Voice = mechanicInfo.Voice;
			mechanicInfo.Style.ApplyTo(p);

			if (memory.Regard.Level >= RegardLevel.High) {
				p.Weapons.Give(mechanicInfo.Weapon1, 100, false, true);
			}
			else if (memory.Regard.Level == RegardLevel.Low) {
				p.Weapons.Give(mechanicInfo.Weapon2, 200, false, true);
			}
			else if (memory.Regard.Level == RegardLevel.Lowest) {
				p.Weapons.Give(mechanicInfo.Weapon3, 300, false, true);
			}

			p.Weapons.Give(WeaponHash.FireExtinguisher, 100000, false, true);
		}

		/// <summary>
		/// Pairs the mechanic's and the mechanic vehicle's problems, as returned by DetectProblems
		/// for HandleInterruptions.
		/// </summary>
		internal class Problems {
			internal readonly PedProblemType withMechanic;
			internal readonly VehicleProblemType withMechanicVehicle;

			internal Problems(PedProblemType m, VehicleProblemType mv) {
				this.withMechanic = m;
				this.withMechanicVehicle = mv;
			}
		}

		private bool SpawnMechanicInVehicle(MechanicSpec mechanicInfo, VehicleSpec vehicleInfo, PlayerData memory) {
            // resolve where mechanic start
            // resolve vehicle info
            // query vehicle (model) create vehicle (model)
			// if vehicle failed spawning, exit
			// set vehicle (present state and appearance)

			// resolve ped (model) info
            // create ped (model) in the vehicle
            // if ped failed spawning, exit
            // set ped (present state and appearance)

            // spawn blip

			this.AssureGoodMechanicSpawnPoint();
            // A repair uses the mechanic's own vehicle; every other task spawns the delivery
            // vehicle, which is assigned to the delivery before the mechanic is seated in it.
            var spawnPoint = this.MechanicSpawnPoint;
			Vehicle vehicle;
			if (Task == MechanicTask.Repair) {
				vehicle = SpawnMechanicVehicle(spawnPoint, vehicleInfo);
			}
			else {
				vehicle = SpawnDeliveryVehicle(spawnPoint);
			}

			if (vehicle == null) {
				return false;
			}

			this.MechanicVehicle = vehicle;
			if (Task != MechanicTask.Repair && Delivery != null) {
				Delivery.Assign(vehicle);
			}
			ConfigureMechanicVehicle();

			var pedModel = new Model(mechanicInfo.Model);
			var ped = this.MechanicVehicle.CreatePedOnSeat(VehicleSeat.Driver, pedModel);
			// On this failure MechanicVehicle stays set, which is how SpawnOnSiteService knows to
			// delete it.
			if (ped == null) {
				return false;
			}

			ConfigureMechanicPed(ped, mechanicInfo, memory);
			this.Mechanic = ped;
			AddMechanicBlip(mechanicInfo);
			pedModel.MarkAsNoLongerNeeded();

			return true;
		}

		/// <summary>
		/// Looks for a street point beyond the despawn radius along the direction from the player
		/// toward the mechanic. Example with radius 100: candidates lie 100, 200 and 300 units out;
		/// around each, 30 points on a 100-unit circle are snapped to the street and the first one
		/// at least 100 from the player is returned. Without a match, the nearest street point to
		/// the player is used.
		/// </summary>
		internal Vector3 DetermineDespawnPoint(SpawnSpec despawn) {
            var pp = PlayerCharacter.Position;
            var direction = (this.Mechanic.Position - pp).Normalized;

			// Search progressively further along mechanic's path
			for (int step = 1; step <= 3; step++) {
				var candidate = pp + direction * despawn.Radius * step;

				// Radial search around candidate to avoid pavements/parking lots
				for (int i = 0; i < 30; i++) {
					// Steps of 12 degrees, converted to radians, so 30 steps cover the full
					// circle.
					float angle = i * 12.0f * (float)Math.PI / 180.0f;

					var point = World.GetNextPositionOnStreet(
						new Vector3(
							candidate.X + despawn.Radius * (float)Math.Cos(angle),
							candidate.Y + despawn.Radius * (float)Math.Sin(angle),
							candidate.Z));

					if (point == Vector3.Zero) {
						continue;
					}

					// Ensure the candidate street point is far enough from the player
					if (point.DistanceTo(PlayerCharacter.Position) >= despawn.Radius) {
						return point;
					}
				}
			}

			// Fallback: nearest street position to the player
			return World.GetNextPositionOnStreet(pp);
		}

		/// <summary>
		/// Turns the vehicle off, then either repairs it fully (washing it if asked) or restores
		/// engine, body health, helicopter parts and every wheel while leaving visible body damage.
		/// Hazards are turned off afterwards and planes get their engine running again.
		/// </summary>
		private void FixVehicle(Vehicle v, bool includeBody, bool wash) {
			v.TurnOff();

			if (includeBody) {
				v.Repair();
				if (wash) {
					v.Wash();
				}
			}
			else {
				float maxHealth = v.MaxHealthFloat;

				v.EngineHealth = maxHealth;
				v.Health = v.MaxHealth;

				if (v.IsHelicopter) {
					v.HeliEngineHealth = maxHealth;
					v.HeliMainRotorHealth = maxHealth;
					v.HeliTailRotorHealth = maxHealth;
				}

				foreach (var wheel in v.Wheels) {
					wheel.Fix();
				}
			}

			v.BlinkHazards(false);
			if (v.ClassType == VehicleClass.Planes) {
				v.IsEngineRunning = true;
			}
		}

		/// <summary>
		/// Warps the player out if inside, blocks the script for 500 ms, then duplicates the
		/// vehicle at the same position and heading and deletes the original; the caller swaps
		/// PlayerVehicle to the returned copy.
		/// </summary>
		private Vehicle ReplaceVehicle(Vehicle v) {
			if (PlayerCharacter.IsInVehicle(v)) {
				PlayerCharacter.Task.LeaveVehicle(LeaveVehicleFlags.WarpOut);
			}

			Script.Wait(500);
			var clone = v.CreateDuplicate(v.Position, v.Heading);
			v.MarkAsNoLongerNeeded();
			v.Delete();
			return clone;
		}

        /// <summary>
        /// Only 1 to 5 stars are applied; anything else, or the skip setting, leaves the wanted
        /// level unchanged.
        /// </summary>
        internal void MakeWanted(int stars) {
			if (Hacks.SkipMakeWanted || stars < 1 || stars > 5) {
				return;
			}

			Game.Player.Wanted.SetWantedLevelNoDrop(stars);
			Logger?.Log($"Made Wanted: {stars} star(s).");
        }

        /// <summary>
        /// Only on-site tasks are checked, and only from the call until payment is awaited.
        /// </summary>
        internal bool ShouldCheckAbandonment {
			get => IsTaskOnSite
				&& (Status == MechanicVisitState.Called
					|| Status == MechanicVisitState.Arriving
					|| Status == MechanicVisitState.Arrived
					|| Status == MechanicVisitState.Repairing
					|| Status == MechanicVisitState.Billing
					|| Status == MechanicVisitState.AwaitingPayment);
		}

		/// <summary>
		/// Within the visit radius of the call the player is never abandoning. Outside it, any
		/// state but Arriving counts as abandoning, as does leaving the vehicle during a repair's
		/// arrival. While arriving, being closer to the mechanic than the call-to-spawn distance is
		/// fine; otherwise the approach test runs and fails once its cold index passes the cutoff
		/// at a timeout.
		/// </summary>
		internal bool IsAbandoning(Continuity continuity) {
			if (!(PlayerCharacter.Position.DistanceTo(this.CallPosition) >= Main.MechanicSpec.KeepWithinVisitRadius)) {
				ApproachTest.Deactivate();
				return false;
			}

			if (Status != MechanicVisitState.Arriving) {
				ApproachTest.Deactivate();
				return true;
			}

			if (Task == MechanicTask.Repair && PlayerCharacter.IsInVehicle(PlayerVehicle) == false) {
				ApproachTest.Deactivate();
				return true;
			}
			
			// For a repair the distance is measured from the player's vehicle, otherwise from the
			// player.
			var playerObject = Task == MechanicTask.Repair ? (Entity) PlayerVehicle : PlayerCharacter;
			var distance = playerObject.Position.DistanceTo(Mechanic.Position);

			if (distance < DistanceFromCallToSpawn) {
				ApproachTest.Deactivate();
				return false;
			}

			if (!ApproachTest.IsActivated) {
				ApproachTest.Activate(
					continuity,
					Main.MechanicSpec.ApproachCheckInterval,
					Main.MechanicSpec.ApproachCheckDuration,
					distance);

				if (Task == MechanicTask.Repair) {
					ApproachTest.CreateBlip(CallPosition, Main.MechanicSpec.Name + " Work Site");
					
					Main.ShowMessage($"Meet {Main.MechanicSpec.PrettyName} on the way, or return to ~b~Work Site~b~.");
				}
				else {
					ApproachTest.CreateBlip(CallPosition, "Call Site");
					
					Main.ShowMessage($"Meet {Main.MechanicSpec.PrettyName} on the way, or return to ~b~Call Site~b~.");
				}
			}

			if (ApproachTest.IsFailed) {
				return true;
			}

			if (ApproachTest.CheckForUpdateInterval()) {
				ApproachTest.Update(distance);
			}

			if (ApproachTest.CheckForTimeout()) {
				// A timeout with a cold index at or under the cutoff just deactivates the test, so
				// it restarts with a fresh distance on the next call.
				if (ApproachTest.ColdIndex > Main.MechanicSpec.ApproachCheckColdCutoff) {
					ApproachTest.MarkAsFailed();
					return true;
				}
				ApproachTest.Deactivate();
			}

			return false;
		}

		internal Problems DetectProblems() {
			return new Problems(
					Mechanic.DetectPedProblem(),
					MechanicVehicle.DetectVehicleProblem()
				);
		}

        /// <summary>
        /// Runs as a watch on every on-site state program. Checks in order: cancellation, mechanic
        /// or mechanic vehicle problems, game conditions, a character swap, task-specific checks
        /// and abandonment. Each hit sets NextStatus and aborts the program through
        /// TriggerInterruption, except a swap during wind-down, which only ends the visit.
        /// </summary>
        internal void HandleInterruptions(Continuity continuity) {
            if (Status == MechanicVisitState.Cancelled) {
                NextStatus = MechanicVisitState.Cancelled;
                TriggerInterruption(continuity);
                return;
            }

			if (IsTaskOnSite && Status != MechanicVisitState.Locating) {  
				var problems =  DetectProblems();

				// Any problem value above zero counts; the mechanic's problem is checked before
				// the mechanic vehicle's, and only repairs react to the vehicle's.
				if (problems.withMechanic > 0) {
					if (problems.withMechanic == PedProblemType.FightingPlayer) {
                        // player assaulted mechanic
                        this.PlayerData.DowngradeRegard(RegardLevel.Low);
						NextStatus = MechanicVisitState.FightingPlayer;
					}
					else if (problems.withMechanic == PedProblemType.Fighting) {
						// mechanic in foot-chase
						NextStatus = MechanicVisitState.Interrupted;
					}
					else if (problems.withMechanic == PedProblemType.KilledByPlayer) {
						this.PlayerData.DowngradeRegard(RegardLevel.Lowest);
						// Going straight to None runs FinishVisit, which sees MechanicProblem set
						// to KilledByPlayer and adds the injuries charge.
						NextStatus = MechanicVisitState.None;
					}
					else if (problems.withMechanic == PedProblemType.Dead || problems.withMechanic == PedProblemType.Nonexistent) {
						// mechanic deceased or gone
                        if (Status == MechanicVisitState.Leaving) {
							// A mechanic lost while already leaving simply ends the visit instead
							// of interrupting it.
							NextStatus = MechanicVisitState.None;	
						}
						else {
							NextStatus = MechanicVisitState.Interrupted;
						}
					}
					else {
						NextStatus = MechanicVisitState.Interrupted;
					}

					this.MechanicProblem = problems.withMechanic;
					TriggerInterruption(continuity);
					return;
				}

				// player jacked or damaged the mechanic vehicle
				if (Task == MechanicTask.Repair && problems.withMechanicVehicle > 0) {
					NextStatus = MechanicVisitState.Interrupted;
					TriggerInterruption(continuity);
					return;
				}
			}

			// Failing game conditions costs 1 regard outside the leaving state; on-site visits are
			// interrupted and remote ones cancelled.
			if (this.Status != MechanicVisitState.Leaving && this.VerifyGameConditions() == false) {
				PlayerData.NudgeRegard(-1);
                NextStatus = IsTaskOnSite ? MechanicVisitState.Interrupted : MechanicVisitState.Cancelled;
				TriggerInterruption(continuity);
				return;
			}

			if (this.HasPlayerChangedCharacter()) {
				// During wind-down states a character swap only sets NextStatus to None without
				// aborting, so the remaining checks below still run.
				if (Status == MechanicVisitState.Leaving || Status == MechanicVisitState.ThankingPayment || Status == MechanicVisitState.FightingPlayer) {
					NextStatus = MechanicVisitState.None;
				}
				else {
					Main.ShowMessage(MechanicSpec.Name + "'s visit has been ~r~interrupted~w~.");
					NextStatus = MechanicVisitState.Interrupted;
					TriggerInterruption(continuity);
					return;
				}
			}

			// REPAIR specific protocols
			if (Task == MechanicTask.Repair) {
				if (HandleRepairInterruptions(continuity) == false) {
					TriggerInterruption(continuity);
					return;
				}
			}

			// RECOVER specific protocols
			if (Task == MechanicTask.Recover) {
				if (HandleRecoveryInterruptions(continuity) == false) {
					TriggerInterruption(continuity);
					return;
				}
			}

			// REPLACE specific protocols
			if (Task == MechanicTask.Replace) {
				if (HandleReplacementInterruptions(continuity) == false) {
					TriggerInterruption(continuity);
					return;
				}
			}

			if (ShouldCheckAbandonment) {
				if (IsAbandoning(continuity)) {
					if (AbandonmentState.IsActivated == false) {
						// Abandonment times out after 7 seconds, with the warning at 2 seconds;
						// both values are passed in milliseconds.
						AbandonmentState.Activate(continuity, 7000.0f, 2000.0f);
					}

					if (AbandonmentState.CheckForTimeout()) {
						Main.ShowHelp(MechanicSpec.Name + "'s visit has been ~r~abandoned~w~.");
						AbandonmentState.Deactivate();
						PlayerData.NudgeRegard(-10);
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult2);
						NextStatus = MechanicVisitState.Leaving;
						TriggerInterruption(continuity);
						return;
					}
					
					if (AbandonmentState.CheckForWarning()) {
						// A repair labels the site Call while arriving and Work afterwards; other
						// tasks always use Call.
						var b = Task == MechanicTask.Repair ? (Status == MechanicVisitState.Arriving ? "Call" : "Work") : "Call";
                        AbandonmentState.CreateBlip(CallPosition, MechanicSpec.Name + " " + b + " Site");
                        Main.ShowMessage($"Return to ~b~{b} Site~w~.");

						// Leaving during payment closes the menu with the choice already set to
						// Interrupted, so the Closing guard lets it close.
						if (Status == MechanicVisitState.AwaitingPayment) {
							PaymentChoice = PaymentOption.Interrupted;
							IsPayMenuOpen = false;
						}
						
						if (Hacks.ShowWarningTimers) {
							AbandonmentState.ShowTimebar(Main.TimerBars, "Abandonment");
						}
					}
					else {
						AbandonmentState.Update();
					}
				}
				else {
					// When the player returns and the timeout was running, a payment in progress
					// gets its menu back with a cleared choice.
					if (AbandonmentState.Deactivate() && Status == MechanicVisitState.AwaitingPayment) {
						PaymentChoice = PaymentOption.None;
						IsPayMenuOpen = true;
					}
				}
			}
		}

		/// <summary>
		/// Aborts the running program, releases the player's vehicle, closes the pay menu if
		/// payment was awaited, and marks a still-empty payment choice as Interrupted so
		/// FinishVisit treats the bill as unpaid.
		/// </summary>
		private void TriggerInterruption(Continuity continuity) {
			continuity.DeclareAbort();
			PlayerVehicle?.Halt(false);
			if (Status == MechanicVisitState.AwaitingPayment) {
				IsPayMenuOpen = false;
			}
			if (PaymentChoice == PaymentOption.None) {
				PaymentChoice = PaymentOption.Interrupted;
			}
			Main.HideMenus();
		}

		/// <summary>
		/// While no acceptable choice has been made, runs the patience timeout from the mechanic's
		/// settings; on timeout the choice becomes Stall, regard drops by 5 and the mechanic
		/// leaves. Once an acceptable choice exists the timeout is cleared.
		/// </summary>
		private void HandlePaymentPatience(Continuity continuity) {
			if (!Hacks.SkipPayPatience && !IsPaymentChoiceAcceptable) {
				if (!NoPaymentState.IsActivated) {
					NoPaymentState.Activate(continuity, this.MechanicSpec.PaymentPatienceOver, this.MechanicSpec.PaymentPatienceWarn);
				}

				if (NoPaymentState.CheckForTimeout()) {
					Main.ShowMessage($"{MechanicSpec.Name} ~r~lost patience~s~.");
					NoPaymentState.Deactivate();
					PaymentChoice = PaymentOption.Stall;
					PlayerData.NudgeRegard(-5);
					Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult);
					NextStatus = MechanicVisitState.Leaving;
					TriggerInterruption(continuity);
				}
				
				else if (NoPaymentState.CheckForWarning()) {
					Main.ShowMessage($"Warning: {MechanicSpec.Name} won't wait forever.");

					if (Hacks.ShowWarningTimers) {
						NoPaymentState.ShowTimebar(Main.TimerBars, "Patience");
					}
				}
				else {
					NoPaymentState.Update();
				}
			}
			else {
				NoPaymentState.Deactivate();
			}
		}

        /// <summary>
        /// Returns false, after setting NextStatus, when the repair must stop: a totalled vehicle
        /// sends the mechanic away, entering the mechanic's vehicle starts a fight. Unworkable
        /// vehicle conditions and a blocked work position each get their own timeout, 5 and 7
        /// seconds, before the mechanic leaves.
        /// </summary>
        private bool HandleRepairInterruptions(Continuity continuity) {
			if (Hacks.SkipTotalledCheck == false && PlayerVehicle.IsDead && Status != MechanicVisitState.Leaving) {
				Main.ShowHelp($"{MechanicSpec.Name} can't repair a totalled vehicle.");
				Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForShock);
				
				PlayerData.NudgeRegard(-1);
				NextStatus = MechanicVisitState.Leaving;
				return false;
            }
			else if (PlayerCharacter.IsInVehicle(MechanicVehicle)) {
				MechanicVehicle.BlinkHazards(false);
				NextStatus = MechanicVisitState.FightingPlayer;
				return false;
			}

			if (ShouldCheckVehicleConditions) {
				if (!VerifyPlayerVehicleConditions(false)) {
                    if (!PreclusionState.IsActivated) {
						PreclusionState.Activate(continuity, 5000.0f, 2000.0f);
					}

					if (PreclusionState.CheckForTimeout()) {
						PreclusionState.Deactivate();
						Main.ShowHelp(MechanicSpec.Name + " was unable to work with the vehicle like so.");
						PlayerData.NudgeRegard(-1);
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForShock);
						NextStatus = MechanicVisitState.Leaving;
						return false;
					}
					
					if (PreclusionState.CheckForWarning()) {
						// At the warning the vehicle conditions are checked again with true
						// instead of false, the only place that passes true during the visit.
						VerifyPlayerVehicleConditions(true);

						if (Hacks.ShowWarningTimers) {
							PreclusionState.ShowTimebar(Main.TimerBars, "Problem");
						}
					}
					else {
						PreclusionState.Update();
					}
				}
				else {
					PreclusionState.Deactivate();
				}
			}

			if (ShouldCheckWorkObstruction) {
				if (IsWorkObstructed()) {
					if (!ObstructionState.IsActivated) {
						ObstructionState.Activate(continuity, 7000.0f, 2000.0f);
					}

					if (ObstructionState.CheckForTimeout()) {
						ObstructionState.Deactivate();
						Main.ShowHelp(MechanicSpec.Name + " was blocked from continuing.");
						PlayerData.NudgeRegard(-1);
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForShock);
						NextStatus = MechanicVisitState.Leaving;
						return false;
					}
					
					if (ObstructionState.CheckForWarning()) {
						Main.ShowHelp($"The {WorkPositionPhrase} of your vehicle is blocked.");

						if (Hacks.ShowWarningTimers) {
							ObstructionState.ShowTimebar(Main.TimerBars, WorkPositionPhrase + " Blocked");
						}
					}
					else {
						ObstructionState.Update();
					}
				}
				else {
					ObstructionState.Deactivate();
				}
			}

			return true;
		}

		/// <summary>
		/// Recovery and replacement visits have no task-specific checks, so these always let the
		/// watch continue.
		/// </summary>
		private bool HandleRecoveryInterruptions(Continuity a) {
			return true;
		}
		
		private bool HandleReplacementInterruptions(Continuity a) {
			return true;
		}
		
		/// <summary>
		/// Rescales the blip only on a change between on foot and in a vehicle, using
		/// mechanicOnFoot to detect the change.
		/// </summary>
		internal void HandleMechanicBlip(Continuity continuity) {
			if (this.mechanicOnFoot && this.Mechanic.IsSittingInVehicle()) {
				// mechanic recently got into a vehicle
				this.MechanicBlip.Scale = this.MechanicSpec.BlipInfo.ScaleOnWheels;
				this.mechanicOnFoot = false;
			}
			else if (!this.mechanicOnFoot && this.Mechanic.IsOnFoot) {
				// mechanic recently left the vehicle
				this.MechanicBlip.Scale = this.MechanicSpec.BlipInfo.ScaleOnFoot;
				this.mechanicOnFoot = true;
			}
		}
		
		/// <summary>
		/// Watch for the leaving state. A mechanic that no longer exists ends the visit at once;
		/// one at least half the despawn radius away and off screen is deleted, and the mechanic
		/// vehicle is deleted too unless the player is driving it, in which case it is only
		/// released.
		/// </summary>
		internal void HandleClosures(Continuity continuity) {
			if (Mechanic == null || Mechanic.Exists() == false) {
				Mechanic?.Delete();
				MechanicVehicle?.Delete();
				continuity.DeclareAbort();
				NextStatus = MechanicVisitState.None;

				return;
			}
			else if (Mechanic.Position.DistanceTo(PlayerCharacter.Position) >= MechanicSpec.DespawnInfo.Radius / 2.0f
				&& !Mechanic.Position.IsScreenVisible(MechanicSpec.SpawnInfo.VisibilityRadius)
			) {
				Mechanic.Delete();
				if (MechanicVehicle != null) {
					if (MechanicVehicle.Driver == PlayerCharacter) {
						MechanicVehicle.MarkAsNoLongerNeeded();
					}
					else {
						MechanicVehicle.Delete();
					}
				}
				continuity.DeclareAbort();
				NextStatus = MechanicVisitState.None;
			}

		}

		/// <summary>
		/// Called repeatedly; does nothing while inert or while the worker still has a program to
		/// continue. Otherwise it runs the handler for NextStatus, finishes the visit if that moved
		/// into None, and then makes NextStatus the current Status.
		/// </summary>
		internal void Tick() {
			if (this.IsInert) {
				return;
			}

			if (VisitWorker.IsContinuable) {
				return;
			}

			Logger?.Log($"VisitState: ({Task}) transition; from status({Status}) -> to status({NextStatus}); worker({VisitWorker.Name})");
			switch (NextStatus) {
				case MechanicVisitState.Called:
					TickMechanicCalled();
					break;
				case MechanicVisitState.Locating:
					TickMechanicLocating();
					break;
				case MechanicVisitState.Dispatch:
					TickMechanicDispatch();
					break;
				case MechanicVisitState.Arriving:
					TickMechanicArriving();
					break;
				case MechanicVisitState.Arrived:
					TickMechanicArrived();
					break;
				case MechanicVisitState.Repairing:
					TickMechanicRepairing();
					break;
				case MechanicVisitState.Billing:
					TickMechanicBilling();
					break;
				case MechanicVisitState.AwaitingPayment:
					TickMechanicAwaitingPayment();
					break;
				case MechanicVisitState.NonPayment:
					TickMechanicNonPayment();
					break;
				case MechanicVisitState.ThankingPayment:
					TickMechanicThankingPayment();
					break;
				case MechanicVisitState.FightingPlayer:
					TickMechanicFightingPlayer();
					break;
				case MechanicVisitState.Leaving:
					TickMechanicLeaving();
					break;
				case MechanicVisitState.Cancelled:
					TickMechanicCancelled();
					break;
				case MechanicVisitState.Interrupted:
					TickVisitInterrupted();
					break;
				case MechanicVisitState.None:
					break;
			}

			// FinishVisit runs only on the transition into None, so repeated ticks in None do not
			// finish twice.
			if (NextStatus == MechanicVisitState.None && this.Status != NextStatus) {
				Logger?.Log($"VisitState: ({Task}) finishing; status ({NextStatus}), from status({Status})");
				this.FinishVisit();
			}

			this.Status = this.NextStatus;
		}

		/// <summary>
		/// Counts the call; repairs dispatch at once, every other task first goes through locating.
		/// </summary>
		internal void TickMechanicCalled() {
			this.MechanicData.TotalCalls++;
			if (Task == MechanicTask.Repair) {
				NextStatus = MechanicVisitState.Dispatch;
			}
			else {
				NextStatus = MechanicVisitState.Locating;
			}
		}
		
		/// <summary>
		/// Waits 5 seconds for on-site deliveries and 7.5 seconds for remote tasks before
		/// dispatching, telling the player who is getting, locating or sourcing the vehicle; a
		/// repair reaching this state waits zero.
		/// </summary>
		internal void TickMechanicLocating() {
			var delay = 0.0f;

			if (IsTaskOnSiteDelivery) {
				delay = 5000.0f;
			}
			else if (IsTaskRemote) {
				delay = 7500.0f;
			}

			if (delay > 0.0f) {
				var company = this.Delivery.Policy.Company;

				if (IsTaskRecovering) { 
					if (Delivery.Policy.IsGaraged) {
						Main.ShowHelp($"Please wait, {MechanicSpec.Name} is getting {PlayerVehiclePhrase}.");
					}
					else {
						Main.ShowHelp($"Please wait, {company.Name} is locating {PlayerVehiclePhrase}.");
					}
				}
				else if (IsTaskReplacing) { 
					if (Delivery.IsFirstAttempt) {
						Main.ShowHelp($"Please wait, {company.Name} is sourcing {PlayerVehiclePhrase}.");
					}
					else {
						Main.ShowHelp($"Please wait, {company.Name} is locating {PlayerVehiclePhrase}.");
					}
				}
			}

			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": locating program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": locating program done."))

					.Wait(delay)
					.Do(c => NextStatus = MechanicVisitState.Dispatch)
				;
			});
		}

		/// <summary>
		/// Spawns the service, and on success records the call time and prices the bill. On-site
		/// tasks move to Arriving; remote tasks settle their bill on the tab at once and end the
		/// visit. A failed spawn ends the visit.
		/// </summary>
		internal void TickMechanicDispatch() {
			if ((IsTaskOnSite && SpawnOnSiteService()) || (IsTaskRemote && SpawnRemoteService())) {
				this.CalledAtTime = GameClock.Now;

				PrepareBill();
				
				if (Task == MechanicTask.Repair || Task == MechanicTask.Replace) {
					Main.MessageSchedule.Add(msg => {
						msg.OfType(FutureMessageType.PhoneText)
							.From(MechanicSpec.Name)
							.Meta("FromMechanic", "True")
							.To(PlayerCharacter)
							.Body(MechanicSpec.GetTextMessage("OnTheWay"))
							.DeliverASAP();
					});
				}
				else if (Task == MechanicTask.Recover) {
					var recoveryTextKey = MechanicSpec.GetRecoveryRepairsTextKey(Delivery.PriorVitals);
					Main.MessageSchedule.Add(msg => {
						msg.OfType(FutureMessageType.PhoneText)
							.Meta("FromMechanic", "True")
							.From(MechanicSpec.Name)
							.To(Delivery.Policy.Holder)
							.Body(
								MechanicSpec.GetTextMessage(recoveryTextKey) +
								" " +
								MechanicSpec.GetTextMessage("OnTheWay")
							)
							.DeliverASAP();
					});
				}

				if (IsTaskOnSite) {
					if (Task == MechanicTask.Repair) {
						Main.CanCancelCall = true;
						Main.ShowHelp($"{MechanicSpec.PrettyName} is coming to repair the {PlayerVehiclePhrase}.");
						Main.Blips.IndicateWithTemporaryBlip("Your Vehicle", PlayerVehicle, BlipColor.Blue, true, 7500.0f);
					}
					else if (IsTaskOnSiteDelivery) {
						Delivery.MarkInProgress(Task);
						Main.ShowHelp($"{MechanicSpec.PrettyName} is coming to deliver {PlayerVehiclePhrase}.");
						if (IsTaskRecovering) {
							MechanicData.TotalRepairsDone++;
						}
					}
					NextStatus = MechanicVisitState.Arriving;
				}
				else {
					if (Task == MechanicTask.RecoverRemote) {
						Main.ShowHelp($"Your ~b~{Delivery.Policy.ModelName}~s~ is available for pickup in the {World.GetZoneLocalizedName(Delivery.Vehicle.Position)} area.");
						if (Bill.IsStarted) {
							var repairsTextKey = MechanicSpec.GetRecoveryRepairsTextKey(Delivery.PriorVitals);
							Main.MessageSchedule.Add(msg => {
								msg.OfType(FutureMessageType.PhoneText)
									.Meta("FromMechanic", "True")
									.From(MechanicSpec.Name)
									.To(Delivery.Policy.Holder)
									.Body(MechanicSpec.GetTextMessage(repairsTextKey))
									.DeliverASAP();
							});
							// Remote bills go straight onto the tab with PayLater (or
							// SkippedByHack), an acceptable choice, so FinishVisit adds no
							// non-payment charge.
							PaymentChoice = Hacks.SkipBilling ? PaymentOption.SkippedByHack : PaymentOption.PayLater;
							PlayerData.AddToDebt(Bill.Total, 5500);
							Bill.MarkPaid();
							MechanicData.TotalRepairsDone += 1;
						}
						NextStatus = MechanicVisitState.None;
					}
					else if (Task == MechanicTask.ReplaceRemote) {
						Main.ShowHelp($"Your ~b~new {Delivery.Policy.ModelName}~s~ is available for pickup at an auto shop in the {World.GetZoneLocalizedName(Delivery.Vehicle.Position)} area.");
						if (Delivery.IsFirstAttempt == false && Bill.IsStarted) {
							var repairsTextKey = MechanicSpec.GetReplacementRepairsTextKey(Delivery.PriorVitals);
							Main.MessageSchedule.Add(msg => {
								msg.OfType(FutureMessageType.PhoneText)
									.Meta("FromMechanic", "True")
									.From(MechanicSpec.Name)
									.To(Delivery.Policy.Holder)
									.Body(MechanicSpec.GetTextMessage(repairsTextKey))
									.DeliverASAP();
							});
							PaymentChoice = Hacks.SkipBilling ? PaymentOption.SkippedByHack : PaymentOption.PayLater;
							PlayerData.AddToDebt(Bill.Total, 5500);
							Bill.MarkPaid();
							MechanicData.TotalRepairsDone += 1;
						}
						NextStatus = MechanicVisitState.None;
					}
				}
			}
			else {
				NextStatus = MechanicVisitState.None;
			}
		}

		/// <summary>
		/// Drives until the vehicle has stopped within the pull-up distance, checking once a
		/// second. A stalled vehicle out of range is sent on again at 0.9 of the pull-up distance.
		/// On arrival the mechanic signals with hazards (repair) or two short horn blasts
		/// (delivery), gets out, and travel time is billed.
		/// </summary>
		internal void TickMechanicArriving() {
			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": arriving-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": arriving-state program done."))

					.Do(c => {
						this.MechanicVehicle.RadioStation = this.MechanicSpec.RadioStation;
						
						// this warps rather than drives if settings applied
						if (Hacks.WarpToArrive) {
							WarpVehicleToPlayer(this.MechanicVehicle);
						}
					})
					.Until(c => MechanicVehicle.IsStopped &&
						MechanicVehicle.Position.DistanceTo(this.VisitTarget.Position) <= this.MechanicSpec.PullUpDistance)
					.withInterval(1000.0f)
				.Begin
					.Do(c => {
						// At High regard or better, a still-on-the-way text is sent every
						// ArrivalUpdateInterval cycles while the vehicle is at least twice the
						// pull-up distance away; with an interval of 30 that is at cycles 30, 60
						// and so on.
						if (this.PlayerData.Regard.Level >= RegardLevel.High && c.CycleCount > 0 && (c.CycleCount % this.MechanicSpec.ArrivalUpdateInterval == 0)) {
							if (this.MechanicVehicle.Position.DistanceTo(this.VisitTarget.Position) >= this.MechanicSpec.PullUpDistance * 2.0f) {
								Main.MessageSchedule.Add(msg => {
									msg.OfType(FutureMessageType.PhoneText)
										.To(PlayerCharacter)
										.From(MechanicSpec.Name)
										.Meta("FromMechanic", "True")
										.Body(MechanicSpec.GetTextMessage("StillOnTheWay"))
										.DeliverASAP();
								});
							}
						}
					})
				
					.If(c => !MechanicVehicle.IsMoving(0.01f) && !MechanicVehicle.IsInRange(this.VisitTarget.Position, this.MechanicSpec.PullUpDistance))
						.Do(c => MechanicDriveToTarget(0.9f))

					.ElseIf(c => MechanicVehicle.IsInRange(this.VisitTarget.Position, this.MechanicSpec.PullUpDistance))
						.Break()
					.End
				
					.If(c => Mechanic.IsInVehicle())
						.Begin
							.If(c => Task == MechanicTask.Repair)
								.Do(c => MechanicVehicle.BlinkHazards(true))
							.ElseIf(c => IsTaskOnSiteDelivery)
								.Begin
									.Do(c => {
										MechanicVehicle.SoundHorn(250);
									})
									.Wait(500.0f)
									.Do(c => {
										MechanicVehicle.SoundHorn(250);
									})
								.End
							.Do(c => Mechanic.Task.LeaveVehicle(MechanicVehicle, true))
							.Await(c => Mechanic.IsOnFoot)
						.End

					.Do(c => {
						// From here the abandonment radius is measured from where the mechanic
						// arrived rather than where the call was made.
						this.CallPosition = this.VisitTarget.Position;
						this.ArrivedAtTime = GameClock.Now;
						
						if (Bill.IsStarted) {
							Bill.AddTravelTime(this.TotalTravelTime);			
						}

						NextStatus = MechanicVisitState.Arrived;
					})
				;
			});
		}

		/// <summary>
		/// A burning repair vehicle makes the mechanic skip the greeting and go straight to work.
		/// Deliveries hand over the vehicle, greet and go to billing. Repairs walk to the work
		/// position, retrying every 5 seconds, then face the vehicle and start repairing.
		/// </summary>
		internal void TickMechanicArrived() {
			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": arrived-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": arrived-state program done."))

					.If(c => Task == MechanicTask.Repair && PlayerVehicle.IsOnFire)
						.Begin
						.Do(c => Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForShock))
						.Goto("Approach")
						.End
					.Else()
						.Do(c => {
							if (IsTaskOnSiteDelivery) {
								TransitionDeliveryVehicle();
							}
						})
						.Include(MechanicFacePlayer)
						.Include(MechanicGreetPlayer)

					.Label("Approach")

					.If(c => IsTaskOnSiteDelivery)
						.Begin
						.Do(c => MechanicBillPlayer())
						.Return()
						.End
				
					.Until(c => Mechanic.Position.DistanceTo(WorkPosition) <= WorkProximity)
						.Begin
							.Do(c => Mechanic.Task.FollowNavMeshTo(WorkPosition))
							.Await(c => Mechanic.Position.DistanceTo(WorkPosition) <= WorkProximity)
							.withTimeout(5000.0f)
						.End

					.Do(c => {
						Mechanic.Task.TurnTo(PlayerVehicle);
						NextStatus = MechanicVisitState.Repairing;
					})
				;
			});
		}

		/// <summary>
		/// Prices and performs the repair in the PerformRepairs procedure, called either after a
		/// work animation or behind a screen fade. Before that it adds the service fee, holds the
		/// vehicle, ends call cancelling and puts out any fire; afterwards it counts the repair and
		/// moves to billing.
		/// </summary>
		internal void TickMechanicRepairing() {
			VisitWorker.Program(Start => {
				CrClipAsset repairClipAsset = default(CrClipAsset);
				VehicleDoor repairDoor = null;
				float repairTime = 0.0f;

				var animPosition = Vector3.Zero;
				var animRotationDegree = 0.0f;
				var animFlags = AnimationFlags.None; 
				
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": repairing-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": repairing-state program done."))

					.Procedure("PerformRepairs")
					.Begin
						.Do(c => {
							// Repairs are priced here, before the vehicle is fixed in the return
							// step, so the cost reflects the damage as found.
							Bill.AddRepairs(PlayerVehicle);

							if (PlayerVehicle.IsStolen && Hacks.SkipStolenCheck == false) {
								TheftDetected = true;
							}

							if (ShouldWorkUnderHood) {
								repairDoor?.Close();
							}
						})
						.Return(_ => {
							// A dead vehicle is replaced by a duplicate instead of fixed, and
							// PlayerVehicle then refers to the duplicate.
							if (PlayerVehicle.IsDead) {
								var replacement = ReplaceVehicle();
								
								if (replacement != null) {
									PlayerVehicle = replacement;
									return MechanicSpec.PrettyName + " restored your vehicle as well as they could.";
								}

								return MechanicSpec.PrettyName + " can't restore your vehicle.";
							}

							// Body repairs follow the bill; the wash is only included at Highest
							// regard.
							FixVehicle(Bill.IncludesBodyRepairs, PlayerData.Regard.Level >= RegardLevel.Highest);
							
							if (MechanicSpec.IncludeOnSiteBodyRepairs) {
								return MechanicSpec.PrettyName + " fully repaired your vehicle.";
							}
							return MechanicSpec.PrettyName + " repaired your vehicle.";
						})
					.End
					.Do(c => {
						PlayerVehicle.Halt(true);
						Main.CanCancelCall = false;
						Bill.AddServiceFee(MechanicSpec.ServiceFees[PlayerData.Regard.Level]);
					})

					.If(c => PlayerVehicle.IsOnFire)
						.Begin
							.Do(c => {
								Mechanic.Weapons.Select(WeaponHash.FireExtinguisher, true);
								Bill.AddExtingisherFee();
							})
							.While(c => PlayerVehicle.IsOnFire)
								.Begin
									.Do(c => Mechanic.Task.ShootAt(
										PlayerVehicle.LeftPosition,
										3000,
										FiringPattern.FullAuto))
									.Wait(1000.0f)
									.Do(c => {
										var weapPos = Mechanic.FrontPosition;
										var spread = 15.0f;

										// Every 3 seconds while the vehicle burns, the mechanic
										// sprays for a second, then the vehicle's fire and any
										// fire within 15 units in front of the mechanic are put
										// out through the game's natives.
										Function.Call(Hash.STOP_ENTITY_FIRE, PlayerVehicle.Handle);
										Function.Call(Hash.STOP_FIRE_IN_RANGE, weapPos.X, weapPos.Y, weapPos.Z, spread);
									})
									.Wait(2000.0f)
								.End
							.Do(c => Mechanic.Weapons.Select(WeaponHash.Unarmed))
						.End
				
					.Do(c => {
						if (ShouldWorkKneltBeside) {
							repairClipAsset = new CrClipAsset("mp_car_bomb", "car_bomb_mechanic");
							repairClipAsset.ClipDictionary.Request();
							repairTime = MechanicSpec.WorkLengthBike;
							animFlags = (AnimationFlags) 65536;
						}
						else if (ShouldWorkUnderHood) {
							// The door to open is the hood or the trunk depending on where the
							// engine is; vehicles without an engine door get none.
							repairDoor = Engine.DoorIndex == EngineDoorIndexOption.None ? null : PlayerVehicle.Doors[
								Engine.DoorIndex == EngineDoorIndexOption.Hood
									? VehicleDoorIndex.EngineDoor
									: VehicleDoorIndex.Trunk
								];
							repairDoor?.Open(false, false);
							repairClipAsset = new CrClipAsset("mini@repair", "fixing_a_ped");
							repairClipAsset.ClipDictionary.Request();
							repairTime = MechanicSpec.WorkLengthCar;
							animFlags = (AnimationFlags) 65537;

						}
						else {
							// Vehicles that need neither kneeling nor under-hood work get no clip,
							// which sends them to the fade-out repair below.
							repairClipAsset = default(CrClipAsset);
						}
					})
					.If(c => repairClipAsset != default(CrClipAsset))
						.Begin
							.Do(c => {
								Mechanic.Weapons.Select(WeaponHash.Unarmed);
							})
							.Wait(500.0f)
							.Await(c => repairClipAsset.ClipDictionary.IsLoaded)
							.withTimeout(500.0f)
							.Do(c => {
								// The animation starts at the work position but at the mechanic's
								// own height, rotated relative to the vehicle's heading.
								animPosition = WorkAnimationPosition;
								animRotationDegree = WorkAnimationRotation;
								animPosition.Z = Mechanic.Position.Z;

								var animRotation = new Vector3(
									0.0f,
									0.0f,
									PlayerVehicle.Heading + animRotationDegree
								);

								Mechanic.Task.PlayAnimationAdvanced(
									repairClipAsset,
									animPosition,
									animRotation,
									null,
									null,
									(int) repairTime,
									animFlags);
								
								// make it look like Mechanic does the work!
								PlayWorkingRemark();
							})
							.Wait(c => repairTime)
							.Call("PerformRepairs")
							.Do(c => {
								Main.ShowMessage(c.ReturnValueAs<string>());
							})
						.End
						.Else()
							.Begin
							.Do(_ => Screen.FadeOut(1000))
							.Await(_ => Screen.IsFadedOut)
							.Call("PerformRepairs")
							.Wait(1000.0f)
							.Do(_ => Screen.FadeIn(1000))
							.Await(_ => Screen.IsFadedIn)
							.Do(c => {
								PlayWorkingRemark();
								Main.ShowMessage(c.ReturnValueAs<string>());
							})
							.End
					
					.Do(c => {
						MechanicData.TotalRepairsDone++;
						MechanicBillPlayer();
					})
				;
				
				// Working remarks are spoken only at Low regard or below or at Highest.
				void PlayWorkingRemark() {
					if (PlayerData.Regard.Level <= RegardLevel.Low) {
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForWorkingLow);
					}
					else if (PlayerData.Regard.Level >= RegardLevel.Highest) {
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForWorkingHigh);
					}
				}
			});
		}

		/// <summary>
		/// Walks the mechanic to within 1.5 units of the billing position, retrying every 5
		/// seconds, and faces the player. At maximum regard the visit may be free by the mechanic's
		/// odds; otherwise the mechanic takes out a notepad, opens the pay menu and awaits payment.
		/// </summary>
		internal void TickMechanicBilling() {
			
			VisitWorker.Program(Start => {
                float approachRadius = 1.5f;
				Model notepadModel = default(Model);

                Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": billing-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": billing-state program done."))

					.Until(c => Mechanic.Position.DistanceTo(BillingPosition) <= approachRadius)
						.Begin
							.Do(c => Mechanic.Task.FollowNavMeshTo(BillingPosition, null, -1, approachRadius))
							.Await(c => Mechanic.Position.DistanceTo(BillingPosition) <= approachRadius)
							.withTimeout(5000.0f)
						.End

					.Do(c => Mechanic.Heading = Mechanic.Position.HeadingToward(PlayerCharacter.Position))

					.If(c => PlayerData.Regard.IsMaximum && this.PlayerData.TestOdds(this.MechanicSpec.OddsOfFreeVisit))
						.Begin
						.Do(c => {
							Main.ShowMessage(MechanicSpec.PrettyName + " is giving you this one for ~g~free~w~!");
							PlayerVehicle.Halt(false);

							PaymentChoice = PaymentOption.Waived;
							Bill.MarkPaid();
							NextStatus = MechanicVisitState.ThankingPayment;
						})
						.Return()
						.End
				
					.Do(c => {
						Mechanic.Weapons.Select(WeaponHash.Unarmed);
						notepadModel = new Model("prop_notepad_01");
						notepadModel.Request();
					})
					.Await(_ => notepadModel.IsLoaded)
					.Do(c => {
                        NotepadProp = SpawnMechanicNotepad(notepadModel);
						notepadModel.MarkAsNoLongerNeeded();

						var pref = PlayerData.Regard.Level;
						if (pref >= RegardLevel.Highest) {
							Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForBilling);
						}
						Mechanic.Task.PlayAnimation("amb@world_human_clipboard@male@idle_a", "idle_c");
						Mechanic.Task.LookAt(PlayerCharacter);
					})
					.Do(c => {
						// Other menus are hidden first so only the pay menu is open.
						Main.HideMenus();
						IsPayMenuOpen = true;
						NextStatus = MechanicVisitState.AwaitingPayment;
					})
				;
			});
		}

		/// <summary>
		/// Waits for a real choice, with the patience watch able to set Stall, then settles: cash
		/// or credit success leads to thanks, failure or refusal to non-payment, and a waiver to
		/// thanks.
		/// </summary>
		internal void TickMechanicAwaitingPayment() {
			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withWatch(HandlePaymentPatience)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": awaitingPayment-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": awaitingPayment-state program done."))

					.Await(c => PaymentChoice != PaymentOption.None && PaymentChoice != PaymentOption.Interrupted)
					.Do(c => {
						if (PaymentChoice == PaymentOption.None) {
							PaymentChoice = PaymentOption.Stall;
						}

						NotepadProp?.Delete();
						PlayerVehicle.Halt(false);

						if (PaymentChoice == PaymentOption.Pay) {
							if (AttemptToPayBillInCash()) {
								NextStatus = MechanicVisitState.ThankingPayment;
							}
							else {
								NextStatus = MechanicVisitState.NonPayment;
							}
						}
						else if (PaymentChoice == PaymentOption.PayLater) {
							if (AttemptToPayBillWithCredit()) {
								NextStatus = MechanicVisitState.ThankingPayment;
							}
							else {
								NextStatus = MechanicVisitState.NonPayment;
							}
						}
						else if (PaymentChoice == PaymentOption.DontPay) {
							NextStatus = MechanicVisitState.NonPayment;
						}
						else if (PaymentChoice == PaymentOption.Stall) {
							IsPayMenuOpen = false;
							NextStatus = MechanicVisitState.NonPayment;
						}
						else if (PaymentChoice == PaymentOption.Interrupted) {
							NextStatus = MechanicVisitState.Leaving;
						}
						else if (PaymentChoice == PaymentOption.Waived) {
							NextStatus = MechanicVisitState.ThankingPayment;
						}
					});
			});
		}

		/// <summary>
		/// Reacts to an unpaid bill by regard: Lowest starts a fight, Low through High insult the
		/// player and expect payback for 10 regard, and Maximum is handled below. Letting it slide
		/// costs 5 regard and waives the bill.
		/// </summary>
		internal void TickMechanicNonPayment() {
			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": nonPayment-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": nonPayment-state program done."))

					.Procedure("ExpectsPayback")
						.Do(c => {
							PlayerData.NudgeRegard(-10);
							Main.ShowMessage($"{MechanicSpec.PrettyName} expects you'll pay later.");
							NextStatus = MechanicVisitState.Leaving;
						})

					.Procedure("LetsItSlide")
						.Do(c => {
							PlayerData.NudgeRegard(-5);
							Main.ShowMessage($"{MechanicSpec.PrettyName} is letting this one slide for ~g~free~s~.");
							PaymentChoice = PaymentOption.Waived;
							Bill.MarkPaid();
							NextStatus = MechanicVisitState.Leaving;
						})
					
					.Switch(c => PlayerData.Regard.Level)
						.Case(RegardLevel.Lowest)
							.Do(c => NextStatus = MechanicVisitState.FightingPlayer)
						
						.Case(RegardLevel.Low)
							.Begin
							.Do(c => Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult2))
							.Call("ExpectsPayback")
							.End

						.Case(RegardLevel.Neutral)
						.Case(RegardLevel.High)
							.Begin
							.Do(c => Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForInsult))
							.Call("ExpectsPayback")
							.End

						// Maximum is the Highest band; its case expects payback unless regard is at the very
						// top and the free-visit odds come up.
						.Case(RegardLevel.Maximum)
							.If(c => this.PlayerData.Regard.IsMaximum && this.PlayerData.TestOdds(this.MechanicSpec.OddsOfFreeVisit))
								.Call("LetsItSlide")
							.Else()
								.Call("ExpectsPayback")
							.End
				
					.Return()
				;

			});
		}

		/// <summary>
		/// Applies the tip's regard nudge unless the bill was waived, so paying with no tip costs 5
		/// regard, then the mechanic faces the player, salutes by regard and leaves.
		/// </summary>
		internal void TickMechanicThankingPayment() {
			VisitWorker.Program(Start => {
				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": thanking-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": thanking-state program done."))

					.Do(c => {
						if (PaymentChoice != PaymentOption.Waived) {
							PlayerData.NudgeRegard(TipNudge);
						}						
					})

					.Include(MechanicFacePlayer)
					.Include(MechanicSalutePlayer)
					.Do(c => NextStatus = MechanicVisitState.Leaving)
				;
			});
		}

		/// <summary>
		/// Cancelling costs 1 regard and still sends the mechanic through the leaving state.
		/// </summary>
		internal void TickMechanicCancelled() {
			Main.ShowMessage($"You have ~r~cancelled~w~ {MechanicSpec.Name}'s visit.");
			Main.CanCancelCall = false;
			PlayerData.NudgeRegard(-1);
			NextStatus = MechanicVisitState.Leaving;
		}

		/// <summary>
		/// Goes straight to None, so FinishVisit runs on this Tick.
		/// </summary>
		internal void TickVisitInterrupted() {
			Main.ShowMessage($"{MechanicSpec.Name}'s visit has been ~r~interrupted~s~.");
			Main.CanCancelCall = false;
			NextStatus = MechanicVisitState.None;
		}

		/// <summary>
		/// A vehicle is usable only while it exists, is alive, not burning, not upside down and
		/// still driveable.
		/// </summary>
		private bool IsMechanicVehicleUsable() {
			return this.MechanicVehicle != null
				&& this.MechanicVehicle.Exists()
				&& !this.MechanicVehicle.IsDead
				&& !this.MechanicVehicle.IsOnFire
				&& !this.MechanicVehicle.IsUpsideDown
				&& this.MechanicVehicle.IsDriveable;
		}

		/// <summary>
		/// Repairs with a usable vehicle drive away; every other case leaves on foot. The exit
		/// entity optionally warps to a despawn point, the matching departure check waits until it
		/// is gone, then both mechanic and vehicle are deleted and the visit ends. HandleClosures
		/// can end it earlier.
		/// </summary>
		internal void TickMechanicLeaving() {
			VisitWorker.Program(Start => {
				mechanicExitEntity = null;

				Start
					.withWatch(HandleMechanicBlip)
					.withWatch(HandleClosures)
					.withWatch(HandleInterruptions)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": leaving-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": leaving-state program done."))

					.If(c => Task == MechanicTask.Repair && IsMechanicVehicleUsable())
						.Begin
						.Include(MechanicLeaveInVehicle)
						.End
					.Else()
						.Begin
						.Include(MechanicLeaveOnFoot)
						.End
					.Do(c => {
						if (Hacks.WarpToDepart) {
							mechanicExitEntity.Position = DetermineDespawnPoint(MechanicSpec.DespawnInfo);
						}
					})

					.If(c => mechanicExitEntity == MechanicVehicle)
						.Begin
						.Include(AwaitMechanicGoneInVehicle)
						.End
					.Else()
						.Begin
						.Include(AwaitMechanicGoneOnFoot)
						.End
					.Do(c => {
						if (MechanicVehicle?.Exists() ?? false) {
							MechanicVehicle.Delete();
						}
						if (Mechanic.Exists()) {
							Mechanic.Delete();
						}
						mechanicExitEntity = null;
						NextStatus = MechanicVisitState.None;
					})
					.Return()
				;
			});
		}

		/// <summary>
		/// Has no HandleInterruptions watch; its own watch sends the mechanic away once combat
		/// stops after starting or the player is half the despawn radius away. The fight also ends
		/// when either side is downed, the mechanic flees or disappears, or the distance reaches
		/// the full despawn radius, and the visit then ends.
		/// </summary>
		internal void TickMechanicFightingPlayer() {
			VisitWorker.Program(Start => {
				bool combatStarted = false;

				Start
					.withWatch(HandleMechanicBlip)
					.withSetup(c => Logger?.Log(c.Worker.Name + ": fighting-state program begun."))
					.withCleanup(c => Logger?.Log(c.Worker.Name + ": fighting-state program done."))
					.withWatch(c => {
						// combatStarted keeps the watch from tripping before the combat task has
						// been issued.
						if ((combatStarted && !Mechanic.IsInCombat) || Mechanic.Position.DistanceTo(PlayerCharacter.Position) >= MechanicSpec.DespawnInfo.Radius / 2.0f) {
							Mechanic.Task.ClearAll();
							c.DeclareAbort();
							NextStatus = MechanicVisitState.Leaving;
						}
					})

					.Do(c => {
						Main.ShowMessage($"{MechanicSpec.PrettyName} is pissed at you!");
						
						if (NotepadProp?.Exists() ?? false) {
							NotepadProp.Delete();
						}

						Mechanic.SetFleeAttributes(FleeAttributes.NeverFlee, false);
						Mechanic.PlayAmbientSpeech(MechanicSpec.SpeechForAggression);
						Mechanic.Weapons.Select(Mechanic.Weapons.BestWeapon);
						Mechanic.Task.Combat(PlayerCharacter);
						combatStarted = true;
						this.PlayerData.DowngradeRegard(RegardLevel.Low);
					})

					.Await(c => {
						// The player being wasted or killed by the mechanic ends the fight with no
						// further regard change.
						var pt = PlayerCharacter.DetectPedProblem(Mechanic);
						if (pt == PedProblemType.WastedByMechanic || pt == PedProblemType.KilledByMechanic) {
							return true;
						}

                        var mt = Mechanic.DetectPedProblem();
						switch (mt) {
							case PedProblemType.KilledByPlayer:
								this.PlayerData.DowngradeRegard(RegardLevel.Lowest);
								this.MechanicProblem = mt;
								return true;
							case PedProblemType.Fleeing:
								// A fleeing mechanic still lowers regard to at most Low, the same
								// as when the fight began.
								this.PlayerData.DowngradeRegard(RegardLevel.Low);
								this.MechanicProblem = mt;
								return true;
							case PedProblemType.Nonexistent:
							case PedProblemType.Dead:
								this.MechanicProblem = mt;
								return true;
							default:
								return Mechanic.Position.DistanceTo(PlayerCharacter.Position) >= MechanicSpec.DespawnInfo.Radius;
						}
					})
					.Do(c => NextStatus = MechanicVisitState.None);
			});
		}
	}
}
