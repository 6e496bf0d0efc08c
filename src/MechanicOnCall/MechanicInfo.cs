/*
 * Holds the mechanic character's tunable settings and the helpers that read them: appearance,
 * voice lines, weapons, timings, regard-based money tables and text messages. The constructor
 * fills every field with defaults. LoadSettings then overwrites them from a ScriptSettings
 * section, passing each current value as the fallback. SaveSettings writes them back under the
 * same key names. The three bill methods add charges to a MechanicBill in a fixed order, each
 * checking the business-hours window, the next weather and the owning script's hacks, memory and
 * policies. GetTextMessage draws a random line from TextMessages, and the repair text-key methods
 * build the keys it is asked for from a vehicle's health.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;
using GTA.Chrono;
using GTA.Math;
using GTA.Native;
using Selvedex.ModLib;

using DrivePreset = Selvedex.ModLib.DrivingStylePresets;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Derives from PedInfo; the constructor and LoadSettings assign its Name, Model, Voice, Style,
    /// NameDeco, DrivingSpeed and DrivingStyle members alongside the mechanic-specific fields
    /// declared here.
    /// </summary>
    public sealed class MechanicInfo : PedInfo
    {
        /// <summary>
        /// Only the preset is loaded and saved; DrivingStyle is never written to the settings file
        /// itself, it is always re-derived from this value.
        /// </summary>
        internal DrivePreset DrivingStylePreset;
        /// <summary>
        /// Flags derived from DeliveryStylePreset in the constructor and again in LoadSettings.
        /// Like DrivingStyle, this field is not persisted on its own.
        /// </summary>
        internal GTA.VehicleDrivingFlags DeliveryStyle;
        internal DrivePreset DeliveryStylePreset;
        /// <summary>
        /// Speech context names kept as plain strings. Each has a constructor default and a
        /// matching Line_ key in the settings file, for example Line_Greeting for this one.
        /// </summary>
        public string SpeechForGreeting;
        public string SpeechForInsult;
        public string SpeechForInsult2;
        public string SpeechForWorkingLow;
        public string SpeechForWorkingHigh;
        public string SpeechForBilling;
        public string SpeechForThanks;
        public string SpeechForParting;
        public string SpeechForAggression;
        public string SpeechForShock;
        /// <summary>
        /// Three weapon slots, loaded and saved under the keys Weapon1, Weapon2 and Weapon3.
        /// </summary>
        public WeaponHash Weapon1;
        public WeaponHash Weapon2;
        public WeaponHash Weapon3;
        public RadioStation RadioStation;
        /// <summary>
        /// Base distance from which KeepWithinVisitRadius is derived, so changing it moves both
        /// values.
        /// </summary>
        public float PullUpDistance;
        /// <summary>
        /// Separate work lengths per vehicle class. Only the car and bike values are read from or
        /// written to settings, so WorkLengthAircraft keeps its constructor value of 8000.
        /// </summary>
        public int WorkLengthCar;
        public int WorkLengthBike;
        public int WorkLengthAircraft;
        /// <summary>
        /// Three approach-check values that are loaded and saved together; the cutoff is a float
        /// (0.75 by default), while the other two are integers.
        /// </summary>
        public int ApproachCheckDuration;
        public int ApproachCheckInterval;
        public float ApproachCheckColdCutoff;
        /// <summary>
        /// Two payment thresholds, warn below over by default: 30000, then 45000.
        /// </summary>
        public int PaymentPatienceWarn;
        public int PaymentPatienceOver;
        public int ArrivalUpdateInterval;
        public SpawnInfo SpawnInfo;
        public SpawnInfo DespawnInfo;
        public BlipInfo BlipInfo;
        public int WarpIntoPositionTimeout;
        /// <summary>
        /// One in-game hour, built with GameClockDuration.FromHours. It is not read from settings.
        /// </summary>
        public GameClockDuration BaseTimeoutUnit;
        /// <summary>
        /// Defaults to 60 * 24 * 3 = 4320 and can be overridden through the WastedRecoveryMinutes
        /// key.
        /// </summary>
        public int WastedRecoveryMinutes;
        public Color UpdateTextColor;
        public int OddsOfRefusedVisit;
        public int OddsOfFreeVisit;
        /// <summary>
        /// Hour bounds used by IsWithinBusinessHours: First is inclusive and Last is exclusive, so
        /// the defaults 9 and 22 cover hours 9 through 21.
        /// </summary>
        public int BusinessHoursFirst;
        public int BusinessHoursLast;
        /// <summary>
        /// Regard thresholds, defaulting to High for on-site and Neutral for nearby delivery. Each
        /// is loaded and saved under its own field name.
        /// </summary>
        public RegardLevel MinDeliverOnsiteRegard;
        public RegardLevel MinDeliverNearbyRegard;
        public bool IncludeOnSiteBodyRepairs;
        /// <summary>
        /// LoadSettings keeps this between 1 and BillHistorySizeLimit. A configured value of 0 or
        /// less leaves the current size unchanged.
        /// </summary>
        public int BillHistorySize;
        public const int BillHistorySizeLimit = 10;
        /// <summary>
        /// Each regard table holds an entry for all five RegardLevel values. LoadSettings and
        /// SaveSettings index every level directly, and the bill methods index ServiceFees, so a
        /// missing level throws KeyNotFoundException.
        /// </summary>
        public Dictionary<RegardLevel, int> CreditLimits;
        public Dictionary<RegardLevel, int> ServiceFees;
        public Dictionary<RegardLevel, int> DiscretionFee;
        /// <summary>
        /// Keyed by message name. GetTextMessage picks one string from the array, and LoadSettings
        /// can replace any array or add new names.
        /// </summary>
        public Dictionary<string, string[]> TextMessages;
        /// <summary>
        /// A single Random instance is reused across calls, so successive picks come from one
        /// sequence.
        /// </summary>
        internal Random TextMessageRandomizer;

        /// <summary>
        /// Sets every default. LoadSettings later reads each value with these as fallbacks, so a
        /// key absent from the file leaves the default in place.
        /// </summary>
        internal MechanicInfo()
            : base()
        {
            SpeechForGreeting = "GENERIC_HI";
            SpeechForInsult = "GENERIC_CURSE_MED";
            SpeechForInsult2 = "GENERIC_CURSE_HIGH";
            SpeechForWorkingLow = "CHALLENGE_ACCEPTED_GENERIC";
            SpeechForWorkingHigh = "GENERIC_HOWS_IT_GOING";
            SpeechForBilling = "CHAT_STATE";
            SpeechForThanks = "GENERIC_THANKS";
            SpeechForParting = "GENERIC_BYE";
            SpeechForAggression = "GENERIC_INSULT_HIGH";
            SpeechForShock = "GENERIC_SHOCKED_MED";
            Weapon1 = WeaponHash.Pistol;
            Weapon2 = WeaponHash.SMG;
            Weapon3 = WeaponHash.PumpShotgunMk2;

            // Action
            PullUpDistance = 15.0f;
            WorkLengthCar = 5000;
            WorkLengthBike = 4500;
            WorkLengthAircraft = 8000;
            ApproachCheckDuration = 10000;
            ApproachCheckInterval = 500;
            ApproachCheckColdCutoff = 0.75f;
            PaymentPatienceWarn = 30000;
            PaymentPatienceOver = 45000;
            ArrivalUpdateInterval = 45;
            // Spawning uses radius 100 with visibility radius 10. Despawning uses 150, so by
            // default the despawn ring lies outside the spawn ring.
            SpawnInfo = new SpawnInfo() { Radius = 100.0f, VisibilityRadius = 10.0f };
            DespawnInfo = new SpawnInfo() { Radius = 150.0f };
            BlipInfo = new BlipInfo() { Sprite = BlipSprite.Repair, Color = (BlipColor)61, ScaleOnFoot = 1.0f, ScaleOnWheels = 2.0f };
            WarpIntoPositionTimeout = 7000;
            BaseTimeoutUnit = GameClockDuration.FromHours(1);
            // 60 * 24 * 3 = 4320 minutes.
            WastedRecoveryMinutes = 60 * 24 * 3;
            UpdateTextColor = Color.Pink;

            // Logic
            OddsOfRefusedVisit = 3;
            OddsOfFreeVisit = 3;
            BusinessHoursFirst = 9;
            BusinessHoursLast = 22;
            MinDeliverOnsiteRegard = RegardLevel.High;
            MinDeliverNearbyRegard = RegardLevel.Neutral;
            IncludeOnSiteBodyRepairs = true;
            BillHistorySize = 3;

            // Credit limit falls as regard falls, from 5000 at Highest down to 0 at Lowest.
            CreditLimits = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 5000 },
                { RegardLevel.High, 3000 },
                { RegardLevel.Neutral, 1000 },
                { RegardLevel.Low, 250 },
                { RegardLevel.Lowest, 0 },
            };
            // Service fees rise as regard falls. PopulateRecoveryBill and PopulateReplacementBill
            // look up the holder's level here; for example, Neutral adds 50.
            ServiceFees = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 10 },
                { RegardLevel.High, 25 },
                { RegardLevel.Neutral, 50 },
                { RegardLevel.Low, 100 },
                { RegardLevel.Lowest, 200 },
            };
            // Same five-level layout as ServiceFees, but with its own values: 20 at Highest
            // against 10.
            DiscretionFee = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 20 },
                { RegardLevel.High, 25 },
                { RegardLevel.Neutral, 50 },
                { RegardLevel.Low, 100 },
                { RegardLevel.Lowest, 200 },
            };
            // Each key must match the name a caller passes to GetTextMessage. The Recovery and
            // Replacement repair keys are exactly the strings GetRepairsTextKey builds, such as
            // RecoveryRepairsMid.
            TextMessages = new Dictionary<string, string[]>
            {
                { "OnTheWay", new string[] {
                    "Hold tight, I'm on the way.",
                    "On my way.",
                    "Be there soon.",
                    "Just gimme a few to get there."
                } },
                { "StillOnTheWay", new string[] {
                    "Still headed your way ...",
                    "Be there as soon as I can ...",
                    "I'll get there eventually ...",
                    "Gettin' there ...",
                    "Appreciate your patience ...",
                    "Still OMW, fast as I can ...",
                    "Getting there fast as possible ...",
                    "This traffic, though ..."
                } },
                { "VisitWaitNotOver", new string[] {
                    "Can't, I'm doing something else right now.",
                    "Already? Wasn't I just out?",
                    "I have other clients, ya know.",
                    "Think about safer travel for now.",
                    "What, you think I'm just an NPC at your beck and call?",
                    "There's always LS Customs ..."
                } },
                { "UnhappyHospital", new string[] {
                    "Next time I put YOU in the hospital, how's that?",
                    "My hospital bedpan reminds me of you, jackass.",
                    "This how you get your kicks? Wasting mechanics?",
                    "Really? Hospitalize me? What the fuck?",
                    "My doctor says you're an ass, too.",
                    "I may be in recovery, but you're the one who needs help. Jerk."
                } },
                { "UnhappyUnpaid", new string[] {
                    "Skip out on paying me?!",
                    "I've reported your welching ass to the authorities.",
                    "Cheapskate jackass.",
                    "Let's see you tightwad tiptoe past the cops.",
                    "Dick move, deadbeat.",
                    "Now you owe the law, too."
                } },
                { "ThankDebtRepaid", new string[] {
                    "Nice of you to pay me back.",
                    "I knew you'd be good for the money. Thanks.",
                    "That helps alot. Appreciated."
                } },
                { "NoVisitForDebt", new string[] {
                    "I want what you owe me first.",
                    "Pay me back, then we'll deal.",
                    "C'mon, I don't help deadbeats."
                } },
                { "NoVisitForHours", new string[] {
                    "You get to wait like the rest, jerk.",
                    "I could come out, but I won't.",
                    "Go screw with LS Customs, instead."
                } },
                { "NoVisitForRefusal", new string[] {
                    "You need me, but I don't need you.",
                    "I've got better things to do.",
                    "I don't feel like dealing with your shit right now."
                } },
                { "NoVisitForWeather", new string[] {
                    "Out in this? For you? No way.",
                    "Maybe if you weren't such a jerk ...",
                    "Try LS Customs. I'm staying in."
                } },
                { "NoVisitForRecovery", new string[] {
                    "Sorry, I'm in the hospital.",
                    "I need to recover first, sorry.",
                    "The doctors aren't done with me yet."
                } },
                { "NoVisitForRecoveryBlame", new string[] {
                    "Next time don't waste your mechanic, huh?",
                    "Do the crime, wait the time, jackass.",
                    "You put me in the hospital, remember?",
                    "Fuck off! You did this to me!"
                } },
                { "NoVisitForLocale", new string[] {
                    "How am I supposed to get there?",
                    "My GPS is good, but not that good.",
                    "Sorry, that's not somewhere I can get to.",
                    "Call back from somewhere I can find.",
                    "I can't find a good route there, sorry."
                } },
                { "BeingFollowed", new string[] {
                    "Having fun following me?",
                    "Don't you have anywhere better to be?",
                    "Stalker much?",
                    "Our business is done. Move along.",
                    "Please, go follow someone else.",
                    "C'mon, this is lil' creepy.",
                    "This isn't cute. Get lost, okay?"
                } },
                { "UnhappyTheft", new string[] {
                    "That thing obviously didn't belong to you.",
                    "You think I couldn't tell it was stolen?",
                    "I won't be complicit in your theft.",
                    "You stole that thing, didn't you?",
                    "Seriously? You called me to repair stolen property?",
                } },
                { "RecoveryRepairsLots", new string[] {
                    "It was pretty beat up, but I fixed it.",
                    "It's all good now.",
                    "Wow, you're rough on your rides, huh?"
                } },
                { "RecoveryRepairsMid", new string[] {
                    "It needed some work. I handled it.",
                    "I fixed it up.",
                    "Some work later, it's good to go."
                } },
                { "RecoveryRepairsLow", new string[] {
                    "Nice. It didn't need much work.",
                    "Wasn't much to fix. Not bad.",
                    "I almost didn't have to fix anything."
                } },
                { "RecoveryRepairsNone", new string[] {
                    "I gave it a once-over. All good.",
                    "It was already like new. Nice.",
                    "Gave it my seal of approval."
                } },
                { "ReplacementRepairsLots", new string[] {
                    "Don't know how it was already so busted, but I fixed it.",
                    "Was all banged-up somehow, but it's all good now.",
                    "Damn. In such bad shape so soon? I don't wanna know."
                } },
                { "ReplacementRepairsMid", new string[] {
                    "Somehow it needed some work. I handled it.",
                    "Not sure why, but I had to fix it up first.",
                    "For some reason it needed repairs, but it's good to go now."
                } },
                { "ReplacementRepairsLow", new string[] {
                    "Strangely, it needed a little work.",
                    "It got banged-up a little somehow. I took care of it.",
                    "Not sure why there was a bit to fix, but I fixed it."
                } },
                { "ReplacementRepairsNone", new string[] {
                    "I gave it a once-over. All good.",
                    "Confirmed: it's still like new.",
                    "Still good to go. I kicked the tires."
                } },
            };
            // Created once per instance, so the same generator serves every GetTextMessage call.
            TextMessageRandomizer = new Random();

            // Substitute
            Name = "Roxie";
            // Character defaults inherited from PedInfo; LoadSettings can override the name,
            // model, voice, decoration code and style.
            NameDeco = "~q~";
            Model = "G_F_Y_Vagos_01";
            Voice = "A_F_Y_BEACH_01_WHITE_FULL_01";
            // LoadSettings clears this list every time before reading Style_0 onward. After a load
            // only the file's entries remain, and the list is empty if Style_0 is absent.
            Style = new PedStyleSettings
            {
                new PedStyleSetting(PedComponentType.Face, 1, 0),
                new PedStyleSetting(PedComponentType.Hair, 0, 2),
                new PedStyleSetting(PedComponentType.Torso, 0, 1),
                new PedStyleSetting(PedComponentType.Legs, 0, 2),
                new PedStyleSetting(PedComponentType.Special2, 0, 0),
            };
            // DrivingSpeed has no settings key, so it keeps this value after a load.
            DrivingSpeed = 20.0f;
            DrivingStylePreset = DrivePreset.Aggressive;
            // DrivingStyle is assigned from the preset here and again in LoadSettings, so changing
            // DrivingStylePreset anywhere else does not update DrivingStyle or DeliveryStyle
            // by itself.
            DrivingStyle = DrivingStylePreset;
            // Delivery uses a separate preset from regular driving. Both presets become flags
            // through the same assignment pattern as DrivingStyle.
            DeliveryStylePreset = DrivePreset.Normal;
            DeliveryStyle = DeliveryStylePreset;
        }

        /// <summary>
        /// Derived on each read: 15 * 1.5 = 22.5 with defaults. It follows any loaded
        /// PullUpDistance without being stored.
        /// </summary>
        public float KeepWithinVisitRadius => PullUpDistance * 1.5f;

        /// <summary>
        /// Returns a random line for key, or null when the key is unknown or its array is empty. An
        /// entry can also be null when LoadSettings found fewer lines than the count it read.
        /// </summary>
        public string GetTextMessage(string key)
        {
            // The ContainsKey check turns an unknown key into null instead of the
            // KeyNotFoundException the indexer below would throw.
            if (!TextMessages.ContainsKey(key))
            {
                return null;
            }

            string[] options = TextMessages[key];

            // A single option skips the random draw and is always returned. An empty array returns
            // null, the same as an unknown key.
            if (options.Length == 0)
            {
                return null;
            }
            if (options.Length == 1) // just one item, no need to incur the overhead
            {
                return options[0];
            }

            // Next(0, Length) excludes its upper bound, so with four options the index falls
            // between 0 and 3.
            return options[TextMessageRandomizer.Next(0, options.Length)];
        }

        /// <summary>
        /// Produces a key such as RecoveryRepairsLow from the vehicle's health, meant to be passed
        /// to GetTextMessage.
        /// </summary>
        public string GetRecoveryRepairsTextKey(VehicleHealthTracker vitals)
        {
            return GetRepairsTextKey("Recovery", vitals);
        }

        /// <summary>
        /// Same mapping as the recovery variant, but it yields Replacement-prefixed keys, which
        /// pick the replacement wording.
        /// </summary>
        public string GetReplacementRepairsTextKey(VehicleHealthTracker vitals)
        {
            return GetRepairsTextKey("Replacement", vitals);
        }

        /// <summary>
        /// Builds repairCase plus a severity suffix. HealthPercent 100 is checked first, so a fully
        /// healthy vehicle gets None even though its category is also Great. Great or Good give
        /// Low, Terrible or Trashed give Lots, and any other category gives Mid.
        /// </summary>
        private string GetRepairsTextKey(string repairCase, VehicleHealthTracker vitals)
        {
            VehicleHealthCategory condition = vitals.HealthCategory;
            string keySuffix;

            if (vitals.HealthPercent == 100)
            {
                keySuffix = repairCase+"RepairsNone";
            }
            else if (condition == VehicleHealthCategory.Great || condition == VehicleHealthCategory.Good)
            {
                keySuffix = repairCase + "RepairsLow";
            }
            else if (condition == VehicleHealthCategory.Terrible || condition == VehicleHealthCategory.Trashed)
            {
                keySuffix = repairCase + "RepairsLots";
            }
            else
            {
                keySuffix = repairCase + "RepairsMid";
            }

            return keySuffix;
        }

        /// <summary>
        /// Starts a repair bill in this order: basics, an off-hours charge, weather, then insurance
        /// if a policy covers the vehicle. Body repairs follow script.MechanicSpec, not this
        /// instance's own IncludeOnSiteBodyRepairs.
        /// </summary>
        internal void StartRepairBill(IMainScript script,
                                      MechanicBill bill, Vehicle vehicle)
        {
            bill.AddRepairBasics(vehicle, script.MechanicSpec.IncludeOnSiteBodyRepairs);

            // Uses the current game hour; with default hours, 23:00 falls outside the window and
            // adds the off-hours line.
            if (!IsWithinBusinessHours(GameClock.Now.Time))
            {
                bill.AddOffHours();
            }
            // Weather comes from World.NextWeather. With the SkipWeatherCheck hack set, degree 0
            // is passed instead, the same value clear weather yields.
            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));

            // A null result means the vehicle has no policy, and no insurance line is added.
            var policy = script.Memory.Policies.FindPolicyFor(vehicle);
            if (policy != null)
            {
                bill.AddInsurance(policy);
            }
        }

        /// <summary>
        /// Fills a recovery bill for a vehicle under policy. The script and the holder's memory are
        /// reached through policy.Company.Main, and memory.Regard.Level selects the service fee, so
        /// all of these must be non-null.
        /// </summary>
        internal void PopulateRecoveryBill(MechanicBill bill,
                                           Policy policy, Vehicle vehicle,
                                           VehicleHealthTracker lastKnownVitals = null)
        {
            var script = policy.Company.Main;
            var memory = script.GetMemoryOfCharacter(policy.Holder, false);

            bill.AddRecoveryBasics(vehicle);
            bill.AddServiceFee(ServiceFees[memory.Regard.Level]);
            // Caller-supplied vitals win only when they are non-null and VitalsKnown; otherwise
            // the policy's stored vitals price the repairs.
            var vitals = (lastKnownVitals != null && lastKnownVitals.VitalsKnown)
                         ? lastKnownVitals
                         : policy.LastKnownVitals;
            bill.AddRepairs(vehicle, vitals);
            if (!IsWithinBusinessHours(GameClock.Now.Time))
            {
                bill.AddOffHours();
            }

            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));
            // Insurance is added unconditionally here, unlike in StartRepairBill, since this
            // method cannot run without a policy.
            bill.AddInsurance(policy);
        }

        /// <summary>
        /// Same sequence as PopulateRecoveryBill, but it starts with replacement basics and adds no
        /// repairs line.
        /// </summary>
        internal void PopulateReplacementBill(MechanicBill bill, Policy policy,
                                              Vehicle vehicle)
        {
            var script = policy.Company.Main;
            var memory = script.GetMemoryOfCharacter(policy.Holder, false);

            bill.AddReplacementBasics(vehicle);
            bill.AddServiceFee(ServiceFees[memory.Regard.Level]);
            if (!IsWithinBusinessHours(GameClock.Now.Time))
            {
                bill.AddOffHours();
            }

            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));
            bill.AddInsurance(policy);
        }

        /// <summary>
        /// Overwrites fields from section, passing each current value as the default, so absent
        /// keys keep whatever the constructor set.
        /// </summary>
        internal void LoadSettings(ScriptSettings file, string section)
        {
            Name = file.GetValue(section, "Name", Name);
            Model = file.GetValue(section, "Model", Model);
            Voice = file.GetValue(section, "Voice", Voice);
            Style.Clear();
            // Reads indices from Style_0 upward and stops at the first missing index. An entry
            // that fails to parse is skipped without ending the loop, so Style_0, a bad Style_1
            // and a valid Style_2 give two components.
            for (int i = 0; file.ContainsKey(section, string.Format("Style_{0}", i)); i++)
            {
                PedStyleSetting setting;
                if (PedStyleSetting.TryParse(
                    file.GetValue<string>(section, string.Format("Style_{0}", i), ""),
                        out setting))
                {
                    Style.Add(setting);
                }
            }
            BlipInfo.Color = file.GetValue(section, "BlipColor", BlipInfo.Color);
            BlipInfo.Sprite = file.GetValue(section, "BlipSprite", BlipInfo.Sprite);
            NameDeco = file.GetValue(section, "NameDecoCode", NameDeco);
            // Stored as a KnownColor value and rebuilt with FromKnownColor, so only colors that
            // map to a KnownColor come back unchanged.
            UpdateTextColor = Color.FromKnownColor(file.GetValue(section,
                                                                 "UpdateTextColor",
                                                                 UpdateTextColor.ToKnownColor()));
            Weapon1 = file.GetValue(section, "Weapon1", Weapon1);
            Weapon2 = file.GetValue(section, "Weapon2", Weapon2);
            Weapon3 = file.GetValue(section, "Weapon3", Weapon3);
            SpeechForGreeting = file.GetValue(section, "Line_Greeting", SpeechForGreeting);
            SpeechForInsult = file.GetValue(section, "Line_Insult", SpeechForInsult);
            SpeechForInsult2 = file.GetValue(section, "Line_Insult2", SpeechForInsult2);
            SpeechForWorkingLow = file.GetValue(section, "Line_Working_Low", SpeechForWorkingLow);
            SpeechForWorkingHigh = file.GetValue(section, "Line_Working_High", SpeechForWorkingHigh);
            SpeechForBilling = file.GetValue(section, "Line_Billing", SpeechForBilling);
            SpeechForThanks = file.GetValue(section, "Line_Thanks", SpeechForThanks);
            SpeechForParting = file.GetValue(section, "Line_Parting", SpeechForParting);
            SpeechForAggression = file.GetValue(section, "Line_Aggro", SpeechForAggression);
            SpeechForShock = file.GetValue(section, "Line_Shock", SpeechForShock);
            RadioStation = file.GetValue(section, "RadioStation", RadioStation);
            PullUpDistance = file.GetValue(section, "PullUpDistance", PullUpDistance);
            WorkLengthCar = file.GetValue(section, "WorkLengthCar", WorkLengthCar);
            WorkLengthBike = file.GetValue(section, "WorkLengthBike", WorkLengthBike);
            SpawnInfo.Radius = file.GetValue(section, "SpawnRadius", SpawnInfo.Radius);
            DespawnInfo.Radius = file.GetValue(section, "DespawnRadius", DespawnInfo.Radius);
            // The presets are read first and the flags are re-derived from them just after.
            // Deriving before these reads would keep the previous preset's flags.
            DrivingStylePreset = file.GetValue(section, "DrivingStylePreset", DrivingStylePreset);
            DeliveryStylePreset = file.GetValue(section, "DeliveryStylePreset", DeliveryStylePreset);
            DrivingStyle = DrivingStylePreset;
            DeliveryStyle = DeliveryStylePreset;
            // Each regard level is read under its own suffixed key. The indexer reads supply the
            // fallbacks, so all five levels must already exist in each dictionary.
            CreditLimits[RegardLevel.Highest] = file.GetValue(section, "CreditLimit_Highest",
                                                              CreditLimits[RegardLevel.Highest]);
            CreditLimits[RegardLevel.High] = file.GetValue(section, "CreditLimit_High",
                                                           CreditLimits[RegardLevel.High]);
            CreditLimits[RegardLevel.Neutral] = file.GetValue(section, "CreditLimit_Neutral",
                                                           CreditLimits[RegardLevel.Neutral]);
            CreditLimits[RegardLevel.Low] = file.GetValue(section, "CreditLimit_Low",
                                                          CreditLimits[RegardLevel.Low]);
            CreditLimits[RegardLevel.Lowest] = file.GetValue(section, "CreditLimit_Lowest",
                                                          CreditLimits[RegardLevel.Lowest]);
            ServiceFees[RegardLevel.Highest] = file.GetValue(section, "ServiceFee_Highest",
                                                           ServiceFees[RegardLevel.Highest]);
            ServiceFees[RegardLevel.High] = file.GetValue(section, "ServiceFee_High",
                                                        ServiceFees[RegardLevel.High]);
            ServiceFees[RegardLevel.Neutral] = file.GetValue(section, "ServiceFee_Neutral",
                                                          ServiceFees[RegardLevel.Neutral]);
            ServiceFees[RegardLevel.Low] = file.GetValue(section, "ServiceFee_Low",
                                                       ServiceFees[RegardLevel.Low]);
            ServiceFees[RegardLevel.Lowest] = file.GetValue(section, "ServiceFee_Lowest",
                                                         ServiceFees[RegardLevel.Lowest]);
            DiscretionFee[RegardLevel.Highest] = file.GetValue(section, "DiscretionFee_Highest",
                                                             DiscretionFee[RegardLevel.Highest]);
            DiscretionFee[RegardLevel.High] = file.GetValue(section, "DiscretionFee_High",
                                                          DiscretionFee[RegardLevel.High]);
            DiscretionFee[RegardLevel.Neutral] = file.GetValue(section, "DiscretionFee_Neutral",
                                                            DiscretionFee[RegardLevel.Neutral]);
            DiscretionFee[RegardLevel.Low] = file.GetValue(section, "DiscretionFee_Low",
                                                         DiscretionFee[RegardLevel.Low]);
            DiscretionFee[RegardLevel.Lowest] = file.GetValue(section, "DiscretionFee_Lowest",
                                                           DiscretionFee[RegardLevel.Lowest]);
            OddsOfFreeVisit = file.GetValue(section, "OddsOfFreeVisit", OddsOfFreeVisit);
            OddsOfRefusedVisit = file.GetValue(section, "OddsOfRefusedVisit", OddsOfRefusedVisit);
            BusinessHoursFirst = file.GetValue(section, "BusinessHoursFirst", BusinessHoursFirst);
            BusinessHoursLast = file.GetValue(section, "BusinessHoursLast", BusinessHoursLast);
            ApproachCheckDuration = file.GetValue(section, "ApproachCheckDuration",
                                                  ApproachCheckDuration);
            ApproachCheckInterval = file.GetValue(section, "ApproachCheckInterval",
                                                  ApproachCheckInterval);
            ApproachCheckColdCutoff = file.GetValue(section, "ApproachCheckColdCutoff",
                                                    ApproachCheckColdCutoff);
            PaymentPatienceWarn = file.GetValue(section, "PaymentPatienceWarn", PaymentPatienceWarn);
            PaymentPatienceOver = file.GetValue(section, "PaymentPatienceOver", PaymentPatienceOver);
            WastedRecoveryMinutes = file.GetValue(section, "WastedRecoveryMinutes",
                                                  WastedRecoveryMinutes);
            ArrivalUpdateInterval = Math.Max(BillHistorySizeLimit, file.GetValue(section, "ArrivalUpdateInterval", ArrivalUpdateInterval));
            MinDeliverOnsiteRegard = file.GetValue(section, "MinDeliverOnsiteRegard",
                                                   MinDeliverOnsiteRegard);
            MinDeliverNearbyRegard = file.GetValue(section, "MinDeliverNearbyRegard",
                                                   MinDeliverNearbyRegard);
            // Read with fallback 0 rather than the current size, so a missing key or a value of 0
            // or less keeps the current size. For example, 15 is capped to 10, and 4 is taken as
            // is.
            int size = file.GetValue(section, "BillHistorySize", 0);
            if (size > 0)
            {
                BillHistorySize = (size > BillHistorySizeLimit ? BillHistorySizeLimit
                                                               : size);
            }

            IncludeOnSiteBodyRepairs = file.GetValue(section, "IncludeOnSiteBodyRepairs",
                                                     IncludeOnSiteBodyRepairs);

            // Each TxtMsg_Count_ key defines one message set. Names that have no count key in the
            // file keep their constructor arrays.
            string txtMsgPrefix = "TxtMsg_Count_";
            foreach (var key in from sec in file.GetAllKeyNames(section)
                                where sec.StartsWith(txtMsgPrefix)
                                select sec)
            {
                // The count key drives the array size, so a count of 0 stores an empty array for
                // that message key. GetTextMessage then returns null for that key.
                int count = file.GetValue(section, key, 0);
                string[] opts = new string[count];
                // Strips the prefix: TxtMsg_Count_OnTheWay gives OnTheWay, whose lines are then
                // read from TxtMsg_OnTheWay0, TxtMsg_OnTheWay1 and so on.
                string msgKey = key.Substring(txtMsgPrefix.Length);

                for (int i = 0; i < count; i++)
                {
                    // The fallback opts[i] is the fresh array's null, so a line missing from the
                    // file stays null in the stored array.
                    opts[i] = file.GetValue(section,
                                            string.Format("TxtMsg_{0}{1}", msgKey, i),
                                            opts[i]);
                }

                // Replaces the whole array. A count smaller than the default shrinks the set, and
                // a name not in the defaults adds a new set.
                TextMessages[msgKey] = opts;
            }
        }

        /// <summary>
        /// Writes the fields under the same key names LoadSettings reads, so saved values are found
        /// again on the next load.
        /// </summary>
        internal void SaveSettings(ScriptSettings file, string section)
        {
            file.SetValue(section, "Name", Name);
            file.SetValue(section, "Model", Model);
            file.SetValue(section, "Voice", Voice);
            // Writes Style_0 through Style_{Count-1} using PedStyleSetting.ToString. LoadSettings
            // passes these strings to PedStyleSetting.TryParse and stops at the first gap in the
            // numbering.
            for (int i = 0; i < Style.Count; i++)
            {
                file.SetValue(section, string.Format("Style_{0}", i), Style[i].ToString());
            }
            file.SetValue(section, "BlipColor", BlipInfo.Color);
            file.SetValue(section, "BlipSprite", BlipInfo.Sprite);
            file.SetValue(section, "NameDecoCode", NameDeco);
            // Saved as the KnownColor value, matching the FromKnownColor conversion in
            // LoadSettings.
            file.SetValue(section, "UpdateTextColor", UpdateTextColor.ToKnownColor());
            file.SetValue(section, "Weapon1", Weapon1);
            file.SetValue(section, "Weapon2", Weapon2);
            file.SetValue(section, "Weapon3", Weapon3);
            file.SetValue(section, "Line_Greeting", SpeechForGreeting);
            file.SetValue(section, "Line_Insult", SpeechForInsult);
            file.SetValue(section, "Line_Insult2", SpeechForInsult2);
            file.SetValue(section, "Line_Working_Low", SpeechForWorkingLow);
            file.SetValue(section, "Line_Working_High", SpeechForWorkingHigh);
            file.SetValue(section, "Line_Billing", SpeechForBilling);
            file.SetValue(section, "Line_Thanks", SpeechForThanks);
            file.SetValue(section, "Line_Parting", SpeechForParting);
            file.SetValue(section, "Line_Aggro", SpeechForAggression);
            file.SetValue(section, "Line_Shock", SpeechForShock);
            file.SetValue(section, "RadioStation", RadioStation);
            file.SetValue(section, "PullUpDistance", PullUpDistance);
            file.SetValue(section, "WorkLengthCar", WorkLengthCar);
            file.SetValue(section, "WorkLengthBike", WorkLengthBike);
            file.SetValue(section, "SpawnRadius", SpawnInfo.Radius);
            file.SetValue(section, "DespawnRadius", DespawnInfo.Radius);
            // Only the presets are written; the derived DrivingStyle and DeliveryStyle flags are
            // rebuilt from them on load.
            file.SetValue(section, "DrivingStylePreset", DrivingStylePreset);
            file.SetValue(section, "DeliveryStylePreset", DeliveryStylePreset);
            file.SetValue(section, "CreditLimit_Highest", CreditLimits[RegardLevel.Highest]);
            file.SetValue(section, "CreditLimit_High", CreditLimits[RegardLevel.High]);
            file.SetValue(section, "CreditLimit_Neutral", CreditLimits[RegardLevel.Neutral]);
            file.SetValue(section, "CreditLimit_Low", CreditLimits[RegardLevel.Low]);
            file.SetValue(section, "CreditLimit_Lowest", CreditLimits[RegardLevel.Lowest]);
            file.SetValue(section, "ServiceFee_Highest", ServiceFees[RegardLevel.Highest]);
            file.SetValue(section, "ServiceFee_High", ServiceFees[RegardLevel.High]);
            file.SetValue(section, "ServiceFee_Neutral", ServiceFees[RegardLevel.Neutral]);
            file.SetValue(section, "ServiceFee_Low", ServiceFees[RegardLevel.Low]);
            file.SetValue(section, "ServiceFee_Lowest", ServiceFees[RegardLevel.Lowest]);
            file.SetValue(section, "DiscretionFee_Highest", DiscretionFee[RegardLevel.Highest]);
            file.SetValue(section, "DiscretionFee_High", DiscretionFee[RegardLevel.High]);
            file.SetValue(section, "DiscretionFee_Neutral", DiscretionFee[RegardLevel.Neutral]);
            file.SetValue(section, "DiscretionFee_Low", DiscretionFee[RegardLevel.Low]);
            file.SetValue(section, "DiscretionFee_Lowest", DiscretionFee[RegardLevel.Lowest]);
            file.SetValue(section, "OddsOfFreeVisit", OddsOfFreeVisit);
            file.SetValue(section, "OddsOfRefusedVisit", OddsOfRefusedVisit);
            file.SetValue(section, "BusinessHoursFirst", BusinessHoursFirst);
            file.SetValue(section, "BusinessHoursLast", BusinessHoursLast);
            file.SetValue(section, "ApproachCheckDuration", ApproachCheckDuration);
            file.SetValue(section, "ApproachCheckInterval", ApproachCheckInterval);
            file.SetValue(section, "ApproachCheckColdCutoff", ApproachCheckColdCutoff);
            file.SetValue(section, "PaymentPatienceWarn", PaymentPatienceWarn);
            file.SetValue(section, "PaymentPatienceOver", PaymentPatienceOver);
            file.SetValue(section, "WastedRecoveryMinutes", WastedRecoveryMinutes);
            file.SetValue(section, "ArrivalUpdateInterval", ArrivalUpdateInterval);
            file.SetValue(section, "MinDeliverOnsiteRegard", MinDeliverOnsiteRegard);
            file.SetValue(section, "MinDeliverNearbyRegard", MinDeliverNearbyRegard);
            // Saves the size held at that moment; after a load this lies between 1 and
            // BillHistorySizeLimit.
            file.SetValue(section, "BillHistorySize", BillHistorySize);
            file.SetValue(section, "IncludeOnSiteBodyRepairs", IncludeOnSiteBodyRepairs);

            // Each set is written as a count key followed by numbered line keys, the layout the
            // prefix loop in LoadSettings reads back.
            foreach (var kv in TextMessages)
            {
                file.SetValue(section, "TxtMsg_Count_" + kv.Key, kv.Value.Length);

                for (int i = 0; i < kv.Value.Length; i++)
                {
                    file.SetValue(section, string.Format("TxtMsg_{0}{1}", kv.Key, i), kv.Value[i]);
                }
            }
        }

        /// <summary>
        /// Only the hour is compared. With defaults 9 and 22, 9:00 through 21:59 count as business
        /// hours and 22:00 does not. If BusinessHoursFirst is not below BusinessHoursLast, no hour
        /// matches, so the window does not wrap past midnight.
        /// </summary>
        public bool IsWithinBusinessHours(GameClockTime time)
        {
            int hour = time.Hour;

            return hour >= BusinessHoursFirst && hour < BusinessHoursLast;
        }

        /// <summary>
        /// Maps weather to a degree from 0 to 3 that the bill methods pass to AddWeather. Raining
        /// and Snowlight give 1, Snowing gives 2, and ThunderStorm and Blizzard give 3. Every other
        /// weather gives 0, which is also what the SkipWeatherCheck hack passes.
        /// </summary>
        internal int GetInclementWeatherDegree(Weather weather)
        {
            switch (weather)
            {
                case Weather.Raining:
                    return 1;
                case Weather.ThunderStorm:
                    return 3;
                case Weather.Snowlight:
                    return 1;
                case Weather.Snowing:
                    return 2;
                case Weather.Blizzard:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
