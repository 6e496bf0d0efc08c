/*
 * Holds one subject's standing with the mechanic: regard, debt and credit limit, recent bills,
 * garage choice, visit timer and insurance policies. It reads and writes all of these in one
 * section of a data file through Load and Save. Every regard change follows the same steps: adjust
 * RegardValue, recompute the credit limit from the spec table for the new level, refresh stats,
 * then show a message. Debt and bill changes save memory straight away. The delivery properties
 * combine the hack delivery mode with regard thresholds from the mechanic spec.
 */
using GTA;
using Selvedex.ModLib;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Selvedex.MechanicOnCall
{
    public sealed class PlayerData:PlayerDataProto
    {
        /// <summary>
        /// Supplies the mechanic spec, hacks, insurance, message schedule and saving that most
        /// members here depend on.
        /// </summary>
        private readonly IMainScript Main;
        /// <summary>
        /// RememberBill inserts at index 0, so the first entry is the newest bill; this is an empty
        /// string when there is no history.
        /// </summary>
        public string LastBill { get => BillHistory.Count > 0 ? BillHistory[0] : ""; }
        /// <summary>
        /// CreditLimit is reassigned from the spec table on every regard change, but Load reads the
        /// stored value directly instead of deriving it.
        /// </summary>
        public int Debt, CreditLimit;
        public readonly RegardValue Regard=new RegardValue();
        public readonly PolicyList Policies;
        /// <summary>
        /// Persisted under the MinutesUntilNextVisit and OriginalMinutesUntilNextVisit keys in Load
        /// and Save.
        /// </summary>
        public GameTimeWait VisitWait=new GameTimeWait();
        public string GarageId;
        public RadioStation GarageRadioStation;
        public readonly List<string> BillHistory=new List<string>();
        internal Random Randomizer=new Random();

        internal PlayerData(IMainScript main,uint subject):base(subject) 
        {
            Main=main;

            var insurance=Main.Insurance;
            // Policies need the insurance object and its MaxPolicies, so they are built here
            // rather than in a field initializer.
            Policies=new PolicyList(insurance,subject,insurance.MaxPolicies);
            // Regard starts at value 50 (Neutral), so the initial limit is the Neutral entry of
            // the spec table.
            ReevaluateCredit();
        }

        public bool MustAlwaysDeliverToParking => Main.Hacks.DeliveryMode==DeliveryModes.AlwaysToParking;
        public bool MustAlwaysDeliverOnSite => Main.Hacks.DeliveryMode==DeliveryModes.AlwaysOnSite;
        public bool WillDeliverOnSite => Regard.Level>=Main.MechanicSpec.MinDeliverOnsiteRegard;
        public bool NeverDeliverOnSite => MustAlwaysDeliverToParking;
        /// <summary>
        /// AlwaysToParking overrides everything else; AlwaysOnSite overrides the regard test;
        /// otherwise regard must reach MinDeliverOnsiteRegard.
        /// </summary>
        public bool ShouldDeliverOnSite=>!MustAlwaysDeliverToParking && (MustAlwaysDeliverOnSite || WillDeliverOnSite);
        public bool WillDeliverNearby => Regard.Level>=Main.MechanicSpec.MinDeliverNearbyRegard;
        public bool WontDeliverNearby => !WillDeliverNearby;

        /// <summary>
        /// Indexes the spec's CreditLimits table by the current regard level, so the limit steps
        /// only when the level crosses a band.
        /// </summary>
        private void ReevaluateCredit() => CreditLimit=Main.MechanicSpec.CreditLimits[Regard.Level];

        internal void DowngradeRegard(RegardLevel state,bool hack=false) 
        {
            // Passing hack as true makes the change even when SkipRegardChange is on.
            if(Main.Hacks.SkipRegardChange && !hack) return;
            Regard.DowngradeTo(state);
            ReevaluateCredit();
            Main.RefreshStats();
            ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
        }

        internal void UpgradeRegard(RegardLevel state,bool hack=false) 
        {
            if(Main.Hacks.SkipRegardChange && !hack) return;
            Regard.UpgradeTo(state);
            ReevaluateCredit();
            Main.RefreshStats();
            ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
        }

        internal void AssignRegard(RegardLevel state,bool hack=false) 
        {
            if(Main.Hacks.SkipRegardChange && !hack) return;
            Regard.Level=state;
            ReevaluateCredit();
            Main.RefreshStats();
            ShowRegardUpdate($"{Main.MechanicSpec.Name}'s regard: {state}");
        }

        internal void NudgeRegard(sbyte amount,bool hack=false) 
        {
            if(Main.Hacks.SkipRegardChange && !hack) return;
            // Returns before any refresh or message, so a zero nudge shows nothing.
            if(amount==0) return;
            RegardLevel previousLevel=Regard.Level;
            Regard.Nudge(amount);
            ReevaluateCredit();
            Main.RefreshStats();
            RegardLevel currentLevel=Regard.Level;

            // A nudge that crosses a band adds the new level on a second line. For example, value
            // 38 nudged by +5 becomes 43, which moves Low to Neutral and shows "+5" then
            // "Neutral".
            if(previousLevel==currentLevel) 
            {
                ShowRegardUpdate(amount>0 ? $"{Main.MechanicSpec.Name}'s regard +{amount}" : $"{Main.MechanicSpec.Name}'s regard {amount}");
            }
            else 
            {
                ShowRegardUpdate(amount>0 ? $"{Main.MechanicSpec.Name}'s regard +{amount}\n{currentLevel}" : $"{Main.MechanicSpec.Name}'s regard {amount}\n{currentLevel}");
            }
        }

        internal void ShowRegardUpdate(string message) 
        {
            if(Main.Hacks.RegardChangeNotifications) 
            {
                Main.Notify(message);
            } 
            else 
            {
                ((IModTextUIEx)Main).ShowUpdate(message,5000,true); 
            }
        }

        public void RememberBill(string bill) 
        {
            // Newest first; the trim below then drops the oldest entries from the end until the
            // count fits BillHistorySize.
            BillHistory.Insert(0,bill);

            int max=Main.MechanicSpec.BillHistorySize;
            while(BillHistory.Count>max) 
            {
                BillHistory.RemoveAt(BillHistory.Count-1);
            }
        }

        public bool TestOdds(int odds) => Randomizer.Next(1,odds)==1;

        /// <summary>Returns remaining credit limit in dollars.</summary>
        public int RemainingCredit => Math.Max(0,CreditLimit-Debt);

        /// <summary>Returns remaining credit limit in percents.</summary>
        public int RemainingCreditPercentage 
        {
            get 
            {
                // Example: limit 1000 and debt 250 give 750/1000*100 = 75; the result is clamped
                // to 0..100.
                int percentage=(int)((float)RemainingCredit/(float)CreditLimit*100.0F);

                if(percentage<0) 
                    return 0;
                if(percentage>100) 
                    return 100;

                return percentage;
            }
        }

        public bool AddToDebt(int amount,int indicationDelay=-1) 
        {
            // Zero or negative amounts return false and change nothing.
            if(amount<=0) return false;

            // With SkipBilling on, this reports success but leaves Debt unchanged and schedules no
            // message.
            if(Main.Hacks.SkipBilling) return true;

            Debt+=amount;

            // The default of -1 means no debt message; a value of zero or more schedules an
            // UpdateText message delivered after that timeout.
            if(indicationDelay>=0) 
            {
                Main.MessageSchedule.Add(message => {
                    message.OfType(FutureMessageType.UpdateText).To(SubjectModel).Body($"{Main.MechanicSpec.Name} debt\n + ${amount}").DeliverOnTimeout(indicationDelay);
                });
            }

            Main.SaveMemory(false);
            return true;
        }

        public bool AddBillToDebt(MechanicBill bill) 
        {
            if(!bill.IsStarted) return false;

            // The return value is ignored and no delay is passed, so no debt message is shown;
            // under SkipBilling the bill is still marked paid and recorded, but with
            // PaymentOption.None.
            AddToDebt(bill.Total); // no notifications

            bill.MarkPaid();
            string flatBill=bill.FormatBillText(null,Main.Hacks.ShowHealthOnBill,paymentOption:Main.Hacks.SkipBilling ? PaymentOption.None : PaymentOption.Pending);

            RememberBill(flatBill);

            Main.SaveMemory(false);
            
            return true;
        }

        public override void Load(DataFile file,string section,CultureInfo culture) 
        {
            VisitWait.Load(file,section,"MinutesUntilNextVisit","OriginalMinutesUntilNextVisit",culture);
            // Regard is stored as its raw value, so the level is derived again from it.
            Regard.Value=file.GetValue(section,nameof(Regard),Regard.Value,culture);
            CreditLimit=file.GetValue(section,nameof(CreditLimit),CreditLimit,culture);
            Debt=file.GetValue(section,nameof(Debt),Debt,culture);

            // Data with a chunked LastBill key becomes a one-entry history; otherwise the
            // BillHistory keys are read.
            if(file.ContainsKey(section,$"{nameof(LastBill)}{0.ToString(culture)}")) 
            { // backwards compat
                string lastBill=file.GetChunkedBase64String(section,nameof(LastBill),"",culture)??"";

                BillHistory.Clear();
                RememberBill(lastBill);
            } 
            else 
            {
                int size=Main.MechanicSpec.BillHistorySize;

                BillHistory.Clear();
                for(int i=0;i<size;i++) 
                {
                    string prefix=$"{nameof(BillHistory)}{i.ToString(culture)}";

                    // Stops at the first index whose first chunk key is missing, and reads at most
                    // BillHistorySize entries.
                    if(!file.ContainsKey(section,$"{prefix}{0.ToString(culture)}")) break;

                    string data=file.GetChunkedBase64String(section,prefix,"",culture)??"";
                    BillHistory.Add(data);
                }
            }

            GarageId=file.GetValue(section,nameof(GarageId),"");
            GarageRadioStation=file.GetValue(section,nameof(GarageRadioStation),RadioStation.LosSantosRockRadio);

            Policies.LoadState(file,section,culture);
        }

        public override void Save(DataFile file,string section,CultureInfo culture) 
        {
            VisitWait.Save(file,section,"MinutesUntilNextVisit","OriginalMinutesUntilNextVisit",culture);
            file.SetValue(section,nameof(Regard),Regard.Value,culture);
            file.SetValue(section,nameof(CreditLimit),CreditLimit,culture);
            file.SetValue(section,nameof(Debt),Debt,culture);
            for(int i=0;i<BillHistory.Count;i++) 
            {
                var bill=BillHistory[i];
                // Each bill is written as chunked base64 under BillHistory plus its index, with a
                // chunk size of 128, which Load reads back in order.
                file.SetChunkedBase64String(section,$"{nameof(BillHistory)}{i.ToString(culture)}",bill,culture,128);
            }
            file.SetValue(section,nameof(GarageId),GarageId);
            file.SetValue(section,nameof(GarageRadioStation),GarageRadioStation);

            Policies.SaveState(file,section,culture);
        }
    }
}
