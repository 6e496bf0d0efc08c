/*
 * Holds the tunable settings for one mechanic character and uses them to fill bills. These
 * settings cover speech line names, weapons, timings, spawn and blip data, business hours,
 * regard-keyed credit limits and fees, and grouped text messages. The constructor sets every
 * default. LoadSettings then overrides values from a DataFile section, passing each current value
 * as the default, and SaveSettings writes the same keys back. The three bill methods fill a
 * MechanicBill from the vehicle, business hours, upcoming weather, the holder's regard level and
 * the insurance policy. GetTextMessage draws a random line from a named group, and the repairs-key
 * helpers pick that group from vehicle health.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using GTA;
using GTA.Chrono;
using GTA.UI;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Extends PedSpec, whose Name, Model, Voice, Style and DrivingStyle fields are set here
    /// alongside the mechanic-specific ones.
    /// </summary>
    public sealed class MechanicSpec : PedSpec
    {
        /// <summary>
        /// Sets every default in one place. Each setting LoadSettings reads passes its current
        /// value as the default, so any value missing from the file keeps what is set here.
        /// </summary>
        internal MechanicSpec() : base()
        {
            // Speech entries are kept as plain strings so LoadSettings and SaveSettings can swap
            // them through the Line_* keys.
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
            // KeepWithinVisitRadius is derived from this value, so the default of 15 gives 15 ×
            // 1.5 = 22.5.
            PullUpDistance = 15f;
            // Only the car and bike lengths have file keys; WorkLengthAircraft always keeps the
            // value set here.
            WorkLengthCar = 5000;
            WorkLengthBike = 4500;
            WorkLengthAircraft = 8000;
            ApproachCheckDuration = 10000;
            ApproachCheckInterval = 500;
            ApproachCheckColdCutoff = 0.75f;
            // The two patience values are loaded independently; nothing here keeps the warn value
            // below the over value (30000 and 45000 by default).
            PaymentPatienceWarn = 30000;
            PaymentPatienceOver = 45000;
            // LoadSettings raises a loaded value below 10 to 10, but this default is not passed
            // through that clamp.
            ArrivalUpdateInterval = 45;
            // Only Radius has a file key for both spawn and despawn; VisibilityRadius stays at
            // this default.
            SpawnInfo = new SpawnSpec() { Radius = 100f, VisibilityRadius = 10f };
            DespawnInfo = new SpawnSpec() { Radius = 150f };
            // The blip color is given as a raw enum value; the BlipColor key in LoadSettings can
            // replace it.
            BlipInfo = new BlipSpec() { Sprite = BlipSprite.Mechanic, Color = (BlipColor)61, ScaleOnFoot = 1f, ScaleOnWheels = 2f };
            WarpIntoPositionTimeout = 7000;
            // One in-game hour, taken from the game clock rather than real time; no file key reads
            // or writes it.
            BaseTimeoutUnit = GameClockDuration.FromHours(1);
            WastedRecoveryMinutes = 4320;

            // Pink is a named color, so ToKnownColor in SaveSettings writes it back as a name and
            // LoadSettings can rebuild it with FromKnownColor.
            UpdateTextColor = System.Drawing.Color.Pink;
            OddsOfRefusedVisit = 3;
            OddsOfFreeVisit = 3;
            // IsWithinBusinessHours treats the first hour as inclusive and the last as exclusive,
            // so these defaults make hours 9 through 21 count as open and 22 as off hours.
            BusinessHoursFirst = 9;
            BusinessHoursLast = 22;
            // Minimum regard levels for the two delivery options.
            MinDeliverOnsiteRegard = RegardLevel.High;
            MinDeliverNearbyRegard = RegardLevel.Neutral;
            IncludeOnSiteBodyRepairs = true;
            // LoadSettings caps a loaded history size at BillHistorySizeLimit (10) and ignores
            // zero or negative values.
            BillHistorySize = 3;
            // Every table keyed by RegardLevel is read through the indexer in LoadSettings,
            // SaveSettings and the bill methods. Each of these five levels must therefore keep an
            // entry, or a KeyNotFoundException is thrown.
            CreditLimits = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 5000 }, { RegardLevel.High, 3000 }, { RegardLevel.Neutral, 1000 }, {RegardLevel.Low, 250 }, { RegardLevel.Lowest, 0 },
            };
            // The fee rises as regard falls, from 10 at Highest to 200 at Lowest.
            // PopulateRecoveryBill and PopulateReplacementBill pass the entry for the holder's
            // current level to AddServiceFee.
            ServiceFees = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 10 }, { RegardLevel.High, 25 }, { RegardLevel.Neutral, 50 }, { RegardLevel.Low, 100 }, { RegardLevel.Lowest, 200 },
            };
            // Follows the same falling-regard pattern as ServiceFees except at Highest, where it
            // is 20 rather than 10.
            DiscretionFee = new Dictionary<RegardLevel, int>
            {
                { RegardLevel.Highest, 20 }, { RegardLevel.High, 25 }, { RegardLevel.Neutral, 50 }, { RegardLevel.Low, 100 }, { RegardLevel.Lowest, 200 },
            };
            // Each key names a group of interchangeable lines, and GetTextMessage returns one line
            // at random. The Recovery* and Replacement* keys must match the names
            // GetRepairsTextKey builds. LoadSettings can replace any group or add new ones through
            // TxtMsg_Count_<key>, leaving unlisted groups as set here.
            TextMessages = new Dictionary<string, string[]>
            {
                { "OnTheWay",
                    new string[] {
                        "Hold tight, I'm on the way.",
                        "On my way.",
                        "Be there soon.",
                        "Just gimme a few to get there.",
                    }
                },
                { "StillOnTheWay",
                    new string[] {
                        "Still headed your way ...",
                        "Be there as soon as I can ...",
                        "I'll get there eventually ...",
                        "Gettin' there ...",
                        "Appreciate your patience ...",
                        "Still OMW, fast as I can ...",
                        "Getting there fast as possible ...",
                        "This traffic, though ...",
                    }
                },
                { "VisitWaitNotOver",
                    new string[] {
                        "Can't, I'm doing something else right now.",
                        "Already? Wasn't I just out?",
                        "I have other clients, ya know.",
                        "Think about safer travel for now.",
                        "What, you think I'm just an NPC at your beck and call?",
                        "There's always LS Customs ...",
                    }
                },
                { "UnhappyHospital",
                    new string[] {
                        "Next time I put YOU in the hospital, how's that?",
                        "My hospital bedpan reminds me of you, jackass.",
                        "This how you get your kicks? Wasting mechanics?",
                        "Really? Hospitalize me? What the fuck?",
                        "My doctor says you're an ass, too.",
                        "I may be in recovery, but you're the one who needs help. Jerk.",
                    }
                },
                { "UnhappyUnpaid",
                    new string[] {
                        "Skip out on paying me?!",
                        "I've reported your welching ass to the authorities.",
                        "Cheapskate jackass.",
                        "Let's see you tightwad tiptoe past the cops.",
                        "Dick move, deadbeat.",
                        "Now you owe the law, too.",
                    }
                },
                { "ThankDebtRepaid",
                    new string[] {
                        "Nice of you to pay me back.",
                        "I knew you'd be good for the money. Thanks.",
                        "That helps alot. Appreciated.",
                    }
                },
                { "NoVisitForDebt",
                    new string[] {
                        "I want what you owe me first.",
                        "Pay me back, then we'll deal.",
                        "C'mon, I don't help deadbeats.",
                    }
                },
                { "NoVisitForHours",
                    new string[] {
                        "You get to wait like the rest, jerk.",
                        "I could come out, but I won't.",
                        "Go screw with LS Customs, instead.",
                    }
                },
                { "NoVisitForRefusal",
                    new string[] {
                        "You need me, but I don't need you.",
                        "I've got better things to do.",
                        "I don't feel like dealing with your shit right now.",
                    }
                },
                { "NoVisitForWeather",
                    new string[] {
                        "Out in this? For you? No way.",
                        "Maybe if you weren't such a jerk ...",
                        "Try LS Customs. I'm staying in.",
                    }
                },
                { "NoVisitForRecovery",
                    new string[] {
                        "Sorry, I'm in the hospital.",
                        "I need to recover first, sorry.",
                        "The doctors aren't done with me yet.",
                    }
                },
                { "NoVisitForRecoveryBlame",
                    new string[] {
                        "Next time don't waste your mechanic, huh?",
                        "Do the crime, wait the time, jackass.",
                        "You put me in the hospital, remember?",
                        "Fuck off! You did this to me!",
                    }
                },
                { "NoVisitForLocale",
                    new string[] {
                        "How am I supposed to get there?",
                        "My GPS is good, but not that good.",
                        "Sorry, that's not somewhere I can get to.",
                        "Call back from somewhere I can find.",
                        "I can't find a good route there, sorry.",
                    }
                },
                { "BeingFollowed",
                    new string[] {
                        "Having fun following me?",
                        "Don't you have anywhere better to be?",
                        "Stalker much?",
                        "Our business is done. Move along.",
                        "Please, go follow someone else.",
                        "C'mon, this is lil' creepy.",
                        "This isn't cute. Get lost, okay?",
                    }
                },
                { "UnhappyTheft",
                    new string[] {
                        "That thing obviously didn't belong to you.",
                        "You think I couldn't tell it was stolen?",
                        "I won't be complicit in your theft.",
                        "You stole that thing, didn't you?",
                        "Seriously? You called me to repair stolen property?",
                    }
                },
                { "RecoveryRepairsLots",
                    new string[] {
                        "It was pretty beat up, but I fixed it.",
                        "It's all good now.",
                        "Wow, you're rough on your rides, huh?",
                    }
                },
                { "RecoveryRepairsMid",
                    new string[] {
                        "It needed some work. I handled it.",
                        "I fixed it up.",
                        "Some work later, it's good to go.",
                    }
                },
                { "RecoveryRepairsLow",
                    new string[] {
                        "Nice. It didn't need much work.",
                        "Wasn't much to fix. Not bad.",
                        "I almost didn't have to fix anything.",
                    }
                },
                { "RecoveryRepairsNone",
                    new string[] {
                        "I gave it a once-over. All good.",
                        "It was already like new. Nice.",
                        "Gave it my seal of approval.",
                    }
                },
                { "ReplacementRepairsLots",
                    new string[] {
                        "Don't know how it was already so busted, but I fixed it.",
                        "Was all banged-up somehow, but it's all good now.",
                        "Damn. In such bad shape so soon? I don't wanna know.",
                    }
                },
                { "ReplacementRepairsMid",
                    new string[] {
                        "Somehow it needed some work. I handled it.",
                        "Not sure why, but I had to fix it up first.",
                        "For some reason it needed repairs, but it's good to go now.",
                    }
                },
                { "ReplacementRepairsLow",
                    new string[] {
                        "Strangely, it needed a little work.",
                        "It got banged-up a little somehow. I took care of it.",
                        "Not sure why there was a bit to fix, but I fixed it.",
                    }
                },
                { "ReplacementRepairsNone",
                    new string[] {
                        "I gave it a once-over. All good.",
                        "Confirmed: it's still like new.",
                        "Still good to go. I kicked the tires.",
                    }
                },
            };
            // One shared generator serves every GetTextMessage call, so repeated calls draw from a
            // single sequence rather than from fresh instances.
            TextMessageRandomizer = new Random();
            Name = "Roxie";
            // Saved and loaded under the NameDecoCode key.
            NameDeco = "~q~";
            Model = "G_F_Y_Vagos_01";
            Voice = "A_F_Y_BEACH_01_WHITE_FULL_01";
            // LoadSettings clears this list and rebuilds it from the Style_0, Style_1, … keys. A
            // file with no Style_0 key therefore leaves the style empty rather than keeping these
            // entries.
            Style = new PedStyleSettings()
            {
                new PedStyleSetting(PedComponentType.Face, 1, 0),
                new PedStyleSetting(PedComponentType.Hair, 0, 2),
                new PedStyleSetting(PedComponentType.Torso, 0, 1),
                new PedStyleSetting(PedComponentType.Legs, 0, 2),
                new PedStyleSetting(PedComponentType.Special2, 0, 0),
            };
            DrivingSpeed = 20f;
            DrivingStylePreset = DrivingStylePresets.Aggressive;
            // The flag fields start from the presets here; the preset enum's bits are cast to
            // driving flags.
            DrivingStyle = (VehicleDrivingFlags)DrivingStylePreset;
            DeliveryStylePreset = DrivingStylePresets.Normal;
            DeliveryStyle = (VehicleDrivingFlags)DeliveryStylePreset;
        }

        /// <summary>
        /// Holds the presets the flag fields are cast from. Only the presets are written by
        /// SaveSettings; DrivingStyle and DeliveryStyle are recomputed from them on load.
        /// </summary>
        internal DrivingStylePresets DrivingStylePreset;
        internal VehicleDrivingFlags DeliveryStyle;
        internal DrivingStylePresets DeliveryStylePreset;

        /// <summary>
        /// Each speech string corresponds to one Line_* key in LoadSettings and SaveSettings.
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

        public WeaponHash Weapon1;
        public WeaponHash Weapon2;
        public WeaponHash Weapon3;

        /// <summary>
        /// Not set in the constructor, so it holds the enum's zero value until LoadSettings reads a
        /// RadioStation key.
        /// </summary>
        public RadioStation RadioStation;
        public float PullUpDistance;
        public int WorkLengthCar;
        public int WorkLengthBike;
        public int WorkLengthAircraft;
        public int ApproachCheckDuration;
        public int ApproachCheckInterval;
        public float ApproachCheckColdCutoff;
        public int PaymentPatienceWarn;
        public int PaymentPatienceOver;
        public int ArrivalUpdateInterval;
        public SpawnSpec SpawnInfo;
        public SpawnSpec DespawnInfo;
        public BlipSpec BlipInfo;
        public int WarpIntoPositionTimeout;
        /// <summary>
        /// Stored as a game-clock duration.
        /// </summary>
        public GameClockDuration BaseTimeoutUnit;
        public int WastedRecoveryMinutes;

        public System.Drawing.Color UpdateTextColor;
        public int OddsOfRefusedVisit;
        public int OddsOfFreeVisit;
        public int BusinessHoursFirst;
        public int BusinessHoursLast;
        public RegardLevel MinDeliverOnsiteRegard;
        public RegardLevel MinDeliverNearbyRegard;
        public bool IncludeOnSiteBodyRepairs;
        public int BillHistorySize;
        /// <summary>
        /// A const, so it cannot be changed from the file; it only bounds the value LoadSettings
        /// accepts for BillHistorySize.
        /// </summary>
        public const int BillHistorySizeLimit = 10;
        public Dictionary<RegardLevel, int> CreditLimits;
        public Dictionary<RegardLevel, int> ServiceFees;
        public Dictionary<RegardLevel, int> DiscretionFee;
        public Dictionary<string, string[]> TextMessages;
        /// <summary>
        /// Internal and set once in the constructor; every call to GetTextMessage shares it.
        /// </summary>
        internal Random TextMessageRandomizer;

        /// <summary>
        /// Recomputed on every read, so it always follows the current PullUpDistance: for example,
        /// 20 gives 30.
        /// </summary>
        public float KeepWithinVisitRadius
        {
            get => PullUpDistance * 1.5f;
        }

        /// <summary>
        /// Returns null for an unknown key or an empty group, and returns a sole line without
        /// touching the generator. Otherwise Random.Next(0, n) has an exclusive upper bound, so
        /// with 4 lines the index is 0 to 3. A group loaded with missing numbered entries can hold
        /// null slots, and drawing one returns null. A null key makes the dictionary lookup throw.
        /// </summary>
        public string GetTextMessage(string key)
        {
            if (!TextMessages.ContainsKey(key))
                return null;
            var options = TextMessages[key];
            // An empty group returns null, the same as an unknown key.
            if (options.Length == 0)
                return null;
            if (options.Length == 1)
                return options[0];
            return options[TextMessageRandomizer.Next(0, options.Length)];
        }

        /// <summary>
        /// Picks one of the four Recovery*Repairs* group names from the tracked health.
        /// </summary>
        public string GetRecoveryRepairsTextKey(VehicleHealthTracker vitals)
        {
            return GetRepairsTextKey("Recovery", vitals);
        }

        /// <summary>
        /// Picks one of the four Replacement*Repairs* group names from the tracked health.
        /// </summary>
        public string GetReplacementRepairsTextKey(VehicleHealthTracker vitals)
        {
            return GetRepairsTextKey("Replacement", vitals);
        }

        /// <summary>
        /// Builds "&lt;case&gt;Repairs&lt;level&gt;" from the tracker. A full 100 percent is
        /// checked before the category, so it yields None even when the category is Great. Great or
        /// Good yields Low, Terrible or Trashed yields Lots, and any other category falls through
        /// to Mid. For example, Recovery with a Good category at 80 percent gives
        /// "RecoveryRepairsLow".
        /// </summary>
        private string GetRepairsTextKey(string repairCase, VehicleHealthTracker vitals)
        {
            VehicleHealthCategory category = vitals.HealthCategory;
            string res;
            // This test must stay first; moving it below the category tests would turn a perfect
            // vehicle with a Great category into the Low group.
            if (vitals.HealthPercent == 100)
                res = $"{repairCase}RepairsNone";
            else if ((category == VehicleHealthCategory.Great) || (category == VehicleHealthCategory.Good))
                res = $"{repairCase}RepairsLow";
            else if ((category == VehicleHealthCategory.Terrible) || (category == VehicleHealthCategory.Trashed))
                res = $"{repairCase}RepairsLots";
            else
                res = $"{repairCase}RepairsMid";
            return res;
        }

        /// <summary>
        /// Starts a bill for on-site repair work. It adds the basics with the body-repair setting,
        /// then an off-hours line when the game clock is outside business hours. It then adds a
        /// weather line for the upcoming weather and, only when the player holds a matching policy,
        /// an insurance line. The body-repair flag is read from script.MechanicSpec, not from this
        /// instance.
        /// </summary>
        internal void StartRepairBill(IMainScript script, MechanicBill bill, Vehicle vehicle)
        {
            bill.AddRepairBasics(vehicle, script.MechanicSpec.IncludeOnSiteBodyRepairs);
            if (!IsWithinBusinessHours(GameClock.Now.Time))
                bill.AddOffHours();
            // The SkipWeatherCheck hack forces degree 0. Otherwise the next weather is scored, so
            // an upcoming thunderstorm adds degree 3 even while the current sky is clear.
            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));
            // A null result means no policy covers this vehicle, and the bill then gets no
            // insurance line.
            var policy = script.PlayerData.Policies.FindPolicyFor(vehicle);
            if (policy != null)
                bill.AddInsurance(policy);
        }

        /// <summary>
        /// Fills a bill for recovering an insured vehicle. Every context object comes from the
        /// policy, so the policy and its company must be non-null. The service fee comes from the
        /// policy holder's regard level, not the current player's. Unlike StartRepairBill,
        /// insurance is always added here.
        /// </summary>
        internal void PopulateRecoveryBill(MechanicBill bill, Policy policy, Vehicle vehicle, VehicleHealthTracker lastKnownVitals = null)
        {
            IMainScript script = policy.Company.Main;
            PlayerData playerData = script.GetPlayerData(policy.Holder, false);
            bill.AddRecoveryBasics(vehicle);
            bill.AddServiceFee(ServiceFees[playerData.Regard.Level]);
            // Prefers the caller's vitals only when they are non-null and report known values. For
            // example, a tracker with VitalsKnown false falls back to the policy's stored vitals.
            VehicleHealthTracker vitals = (lastKnownVitals != null && lastKnownVitals.VitalsKnown) ? lastKnownVitals : policy.LastKnownVitals;
            bill.AddRepairs(vehicle, vitals);
            if (!IsWithinBusinessHours(GameClock.Now.Time))
                bill.AddOffHours();
            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));
            bill.AddInsurance(policy);
        }

        /// <summary>
        /// Does the same as PopulateRecoveryBill but adds no repair line; it uses replacement
        /// basics, the regard-based service fee, off hours, weather and insurance.
        /// </summary>
        internal void PopulateReplacementBill(MechanicBill bill, Policy policy, Vehicle vehicle)
        {
            IMainScript script = policy.Company.Main;
            PlayerData playerData = script.GetPlayerData(policy.Holder, false);
            bill.AddReplacementBasics(vehicle);
            bill.AddServiceFee(ServiceFees[playerData.Regard.Level]);
            if (!IsWithinBusinessHours(GameClock.Now.Time))
                bill.AddOffHours();
            bill.AddWeather(script.Hacks.SkipWeatherCheck ? 0 : GetInclementWeatherDegree(World.NextWeather));
            bill.AddInsurance(policy);
        }

        /// <summary>
        /// Overrides settings from one section of the data file. Every read passes the current
        /// value as the default, so absent keys leave fields unchanged. Numeric reads use the given
        /// culture so separators parse consistently with SaveSettings. The call should come after
        /// the constructor, because the regard tables must already hold entries for the indexer
        /// reads.
        /// </summary>
        internal void LoadSettings(DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            Name = file.GetValue<string>(section, "Name", Name);
            Model = file.GetValue<string>(section, "Model", Model);
            Voice = file.GetValue<string>(section, "Voice", Voice);
            Style.Clear();
            int i;
            // Reads Style_0, Style_1, … and stops at the first missing index. With keys Style_0,
            // Style_1 and Style_3, only the first two are read. An entry that fails TryParse is
            // skipped without ending the loop.
            for (i = 0; file.ContainsKey(section, $"Style_{i}"); i++)
            {
                PedStyleSetting style;
                if (PedStyleSetting.TryParse(file.GetValue<string>(section, $"Style_{i}", ""), culture, out style))
                    Style.Add(style);
            }
            BlipInfo.Color = file.GetValue<BlipColor>(section, "BlipColor", BlipInfo.Color);
            BlipInfo.Sprite = file.GetValue<BlipSprite>(section, "BlipSprite", BlipInfo.Sprite);
            NameDeco = file.GetValue<string>(section, "NameDecoCode", NameDeco);
            // The color goes through KnownColor both ways, so only named colors survive a load.
            UpdateTextColor = System.Drawing.Color.FromKnownColor(file.GetValue<System.Drawing.KnownColor>(section, "UpdateTextColor", UpdateTextColor.ToKnownColor()));
            // The type argument is inferred from the WeaponHash default.
            Weapon1 = file.GetValue(section, "Weapon1", Weapon1);
            Weapon2 = file.GetValue(section, "Weapon2", Weapon2);
            Weapon3 = file.GetValue(section, "Weapon3", Weapon3);
            SpeechForGreeting = file.GetValue<string>(section, "Line_Greeting", SpeechForGreeting);
            SpeechForInsult = file.GetValue<string>(section, "Line_Insult", SpeechForInsult);
            SpeechForInsult2 = file.GetValue<string>(section, "Line_Insult2", SpeechForInsult2);
            SpeechForWorkingLow = file.GetValue<string>(section, "Line_Working_Low", SpeechForWorkingLow);
            SpeechForWorkingHigh = file.GetValue<string>(section, "Line_Working_High", SpeechForWorkingHigh);
            SpeechForBilling = file.GetValue<string>(section, "Line_Billing", SpeechForBilling);
            SpeechForThanks = file.GetValue<string>(section, "Line_Thanks", SpeechForThanks);
            SpeechForParting = file.GetValue<string>(section, "Line_Parting", SpeechForParting);
            SpeechForAggression = file.GetValue<string>(section, "Line_Aggro", SpeechForAggression);
            SpeechForShock = file.GetValue<string>(section, "Line_Shock", SpeechForShock);
            RadioStation = file.GetValue<RadioStation>(section, "RadioStation", RadioStation);
            PullUpDistance = file.GetValue<float>(section, "PullUpDistance", PullUpDistance, culture);
            WorkLengthCar = file.GetValue<int>(section, "WorkLengthCar", WorkLengthCar, culture);
            WorkLengthBike = file.GetValue<int>(section, "WorkLengthBike", WorkLengthBike, culture);
            SpawnInfo.Radius = file.GetValue<float>(section, "SpawnRadius", SpawnInfo.Radius, culture);
            DespawnInfo.Radius = file.GetValue<float>(section, "DespawnRadius", DespawnInfo.Radius, culture);
            // The flag fields follow the loaded presets, as they do in the constructor.
            DrivingStylePreset = file.GetValue<DrivingStylePresets>(section, "DrivingStylePreset", DrivingStylePreset);
            DeliveryStylePreset = file.GetValue<DrivingStylePresets>(section, "DeliveryStylePreset", DeliveryStylePreset);
            // The casts must follow both preset reads; placing them earlier would cast the old
            // presets.
            DrivingStyle = (VehicleDrivingFlags)DrivingStylePreset;
            DeliveryStyle = (VehicleDrivingFlags)DeliveryStylePreset;
            // The indexer reads the current value as the default, so each level must already exist
            // in the table.
            CreditLimits[RegardLevel.Highest] = file.GetValue<int>(section, "CreditLimit_Highest", CreditLimits[RegardLevel.Highest], culture);
            CreditLimits[RegardLevel.High] = file.GetValue<int>(section, "CreditLimit_High", CreditLimits[RegardLevel.High], culture);
            CreditLimits[RegardLevel.Neutral] = file.GetValue<int>(section, "CreditLimit_Neutral", CreditLimits[RegardLevel.Neutral], culture);
            CreditLimits[RegardLevel.Low] = file.GetValue<int>(section, "CreditLimit_Low", CreditLimits[RegardLevel.Low], culture);
            CreditLimits[RegardLevel.Lowest] = file.GetValue<int>(section, "CreditLimit_Lowest", CreditLimits[RegardLevel.Lowest], culture);
            ServiceFees[RegardLevel.Highest] = file.GetValue<int>(section, "ServiceFee_Highest", ServiceFees[RegardLevel.Highest], culture);
            ServiceFees[RegardLevel.High] = file.GetValue<int>(section, "ServiceFee_High", ServiceFees[RegardLevel.High], culture);
            ServiceFees[RegardLevel.Neutral] = file.GetValue<int>(section, "ServiceFee_Neutral", ServiceFees[RegardLevel.Neutral], culture);
            ServiceFees[RegardLevel.Low] = file.GetValue<int>(section, "ServiceFee_Low", ServiceFees[RegardLevel.Low], culture);
            ServiceFees[RegardLevel.Lowest] = file.GetValue<int>(section, "ServiceFee_Lowest", ServiceFees[RegardLevel.Lowest], culture);
            DiscretionFee[RegardLevel.Highest] = file.GetValue<int>(section, "DiscretionFee_Highest", DiscretionFee[RegardLevel.Highest], culture);
            DiscretionFee[RegardLevel.High] = file.GetValue<int>(section, "DiscretionFee_High", DiscretionFee[RegardLevel.High], culture);
            DiscretionFee[RegardLevel.Neutral] = file.GetValue<int>(section, "DiscretionFee_Neutral", DiscretionFee[RegardLevel.Neutral], culture);
            DiscretionFee[RegardLevel.Low] = file.GetValue<int>(section, "DiscretionFee_Low", DiscretionFee[RegardLevel.Low], culture);
            DiscretionFee[RegardLevel.Lowest] = file.GetValue<int>(section, "DiscretionFee_Lowest", DiscretionFee[RegardLevel.Lowest], culture);
            OddsOfFreeVisit = file.GetValue<int>(section, "OddsOfFreeVisit", OddsOfFreeVisit, culture);
            OddsOfRefusedVisit = file.GetValue<int>(section, "OddsOfRefusedVisit", OddsOfRefusedVisit, culture);
            BusinessHoursFirst = file.GetValue<int>(section, "BusinessHoursFirst", BusinessHoursFirst, culture);
            BusinessHoursLast = file.GetValue<int>(section, "BusinessHoursLast", BusinessHoursLast, culture);
            ApproachCheckDuration = file.GetValue<int>(section, "ApproachCheckDuration", ApproachCheckDuration, culture);
            ApproachCheckInterval = file.GetValue<int>(section, "ApproachCheckInterval", ApproachCheckInterval, culture);
            ApproachCheckColdCutoff = file.GetValue<float>(section, "ApproachCheckColdCutoff", ApproachCheckColdCutoff, culture);
            PaymentPatienceWarn = file.GetValue<int>(section, "PaymentPatienceWarn", PaymentPatienceWarn, culture);
            PaymentPatienceOver = file.GetValue<int>(section, "PaymentPatienceOver", PaymentPatienceOver, culture);
            WastedRecoveryMinutes = file.GetValue<int>(section, "WastedRecoveryMinutes", WastedRecoveryMinutes, culture);
            // Raises any value below 10 to 10: a file value of 5 gives 10, while 60 stays 60.
            ArrivalUpdateInterval = Math.Max(10, file.GetValue<int>(section, "ArrivalUpdateInterval", ArrivalUpdateInterval, culture));
            MinDeliverOnsiteRegard = file.GetValue<RegardLevel>(section, "MinDeliverOnsiteRegard", MinDeliverOnsiteRegard);
            MinDeliverNearbyRegard = file.GetValue<RegardLevel>(section, "MinDeliverNearbyRegard", MinDeliverNearbyRegard);
            // Passes 0 as the default rather than the current value, so a missing key and any
            // value of 0 or less both keep BillHistorySize as it is. A value of 25 is capped to
            // 10, and 4 is used as is.
            int historySize = file.GetValue<int>(section, "BillHistorySize", 0, culture);
            if (historySize > 0)
            {
                if (historySize > BillHistorySizeLimit)
                    historySize = BillHistorySizeLimit;
                BillHistorySize = historySize;
            }
            IncludeOnSiteBodyRepairs = file.GetValue<bool>(section, "IncludeOnSiteBodyRepairs", IncludeOnSiteBodyRepairs);
            // Each key shaped like TxtMsg_Count_<group> defines a whole group. For example,
            // TxtMsg_Count_OnTheWay = 2 reads TxtMsg_OnTheWay0 and TxtMsg_OnTheWay1 and replaces
            // the OnTheWay lines. A missing numbered line stays null, because the default passed
            // is the empty array slot.
            string txtMsgPrefix = "TxtMsg_Count_";
            // The prefix match is ordinal, so the case must match exactly.
            foreach (var countSec in file.GetAllKeyNames(section).Where(sec => sec.StartsWith(txtMsgPrefix, StringComparison.Ordinal)))
            {
                int count = file.GetValue<int>(section, countSec, 0, culture);
                // A count of 0 makes an empty group, which GetTextMessage treats like an unknown
                // key. A negative count makes this allocation throw an OverflowException.
                string[] messages = new string[count];
                string key = countSec.Substring(txtMsgPrefix.Length);
                for (int j = 0; j < count; j++)
                {
                    messages[j] = file.GetValue<string>(section, $"TxtMsg_{key}{j}", messages[j]);
                }
                TextMessages[key] = messages;
            }
        }

        /// <summary>
        /// Writes the same keys LoadSettings reads, with the same culture, so a save followed by a
        /// load restores those fields. The DrivingStyle and DeliveryStyle flags are not written;
        /// the saved presets regenerate them.
        /// </summary>
        internal void SaveSettings(DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            file.SetValue<string>(section, "Name", Name);
            file.SetValue<string>(section, "Model", Model);
            file.SetValue<string>(section, "Voice", Voice);
            // Uses ToString(culture) so PedStyleSetting.TryParse with the same culture can read
            // the entries back.
            for (int i = 0; i < Style.Count; i++)
                file.SetValue<string>(section, $"Style_{i}", Style[i].ToString(culture));
            file.SetValue<BlipColor>(section, "BlipColor", BlipInfo.Color);
            file.SetValue<BlipSprite>(section, "BlipSprite", BlipInfo.Sprite);
            file.SetValue<string>(section, "NameDecoCode", NameDeco);
            // Writes the color as a KnownColor name, matching the FromKnownColor rebuild in
            // LoadSettings.
            file.SetValue<System.Drawing.KnownColor>(section, "UpdateTextColor", UpdateTextColor.ToKnownColor());
            file.SetValue<WeaponHash>(section, "Weapon1", Weapon1);
            file.SetValue<WeaponHash>(section, "Weapon2", Weapon2);
            file.SetValue<WeaponHash>(section, "Weapon3", Weapon3);
            file.SetValue<string>(section, "Line_Greeting", SpeechForGreeting);
            file.SetValue<string>(section, "Line_Insult", SpeechForInsult);
            file.SetValue<string>(section, "Line_Insult2", SpeechForInsult2);
            file.SetValue<string>(section, "Line_Working_Low", SpeechForWorkingLow);
            file.SetValue<string>(section, "Line_Working_High", SpeechForWorkingHigh);
            file.SetValue<string>(section, "Line_Billing", SpeechForBilling);
            file.SetValue<string>(section, "Line_Thanks", SpeechForThanks);
            file.SetValue<string>(section, "Line_Parting", SpeechForParting);
            file.SetValue<string>(section, "Line_Aggro", SpeechForAggression);
            file.SetValue<string>(section, "Line_Shock", SpeechForShock);
            file.SetValue<RadioStation>(section, "RadioStation", RadioStation);
            file.SetValue<float>(section, "PullUpDistance", PullUpDistance, culture);
            file.SetValue<int>(section, "WorkLengthCar", WorkLengthCar, culture);
            file.SetValue<int>(section, "WorkLengthBike", WorkLengthBike, culture);
            file.SetValue<float>(section, "SpawnRadius", SpawnInfo.Radius, culture);
            file.SetValue<float>(section, "DespawnRadius", DespawnInfo.Radius, culture);
            file.SetValue<DrivingStylePresets>(section, "DrivingStylePreset", DrivingStylePreset);
            file.SetValue<DrivingStylePresets>(section, "DeliveryStylePreset", DeliveryStylePreset);
            file.SetValue<int>(section, "CreditLimit_Highest", CreditLimits[RegardLevel.Highest], culture);
            file.SetValue<int>(section, "CreditLimit_High", CreditLimits[RegardLevel.High], culture);
            file.SetValue<int>(section, "CreditLimit_Neutral", CreditLimits[RegardLevel.Neutral], culture);
            file.SetValue<int>(section, "CreditLimit_Low", CreditLimits[RegardLevel.Low], culture);
            file.SetValue<int>(section, "CreditLimit_Lowest", CreditLimits[RegardLevel.Lowest], culture);
            file.SetValue<int>(section, "ServiceFee_Highest", ServiceFees[RegardLevel.Highest], culture);
            file.SetValue<int>(section, "ServiceFee_High", ServiceFees[RegardLevel.High], culture);
            file.SetValue<int>(section, "ServiceFee_Neutral", ServiceFees[RegardLevel.Neutral], culture);
            file.SetValue<int>(section, "ServiceFee_Low", ServiceFees[RegardLevel.Low], culture);
            file.SetValue<int>(section, "ServiceFee_Lowest", ServiceFees[RegardLevel.Lowest], culture);
            file.SetValue<int>(section, "DiscretionFee_Highest", DiscretionFee[RegardLevel.Highest], culture);
            file.SetValue<int>(section, "DiscretionFee_High", DiscretionFee[RegardLevel.High], culture);
            file.SetValue<int>(section, "DiscretionFee_Neutral", DiscretionFee[RegardLevel.Neutral], culture);
            file.SetValue<int>(section, "DiscretionFee_Low", DiscretionFee[RegardLevel.Low], culture);
            file.SetValue<int>(section, "DiscretionFee_Lowest", DiscretionFee[RegardLevel.Lowest], culture);
            file.SetValue<int>(section, "OddsOfFreeVisit", OddsOfFreeVisit, culture);
            file.SetValue<int>(section, "OddsOfRefusedVisit", OddsOfRefusedVisit, culture);
            file.SetValue<int>(section, "BusinessHoursFirst", BusinessHoursFirst, culture);
            file.SetValue<int>(section, "BusinessHoursLast", BusinessHoursLast, culture);
            file.SetValue<int>(section, "ApproachCheckDuration", ApproachCheckDuration, culture);
            file.SetValue<int>(section, "ApproachCheckInterval", ApproachCheckInterval, culture);
            file.SetValue<float>(section, "ApproachCheckColdCutoff", ApproachCheckColdCutoff, culture);
            file.SetValue<int>(section, "PaymentPatienceWarn", PaymentPatienceWarn, culture);
            file.SetValue<int>(section, "PaymentPatienceOver", PaymentPatienceOver, culture);
            file.SetValue<int>(section, "WastedRecoveryMinutes", WastedRecoveryMinutes, culture);
            file.SetValue<int>(section, "ArrivalUpdateInterval", ArrivalUpdateInterval, culture);
            file.SetValue<RegardLevel>(section, "MinDeliverOnsiteRegard", MinDeliverOnsiteRegard);
            file.SetValue<RegardLevel>(section, "MinDeliverNearbyRegard", MinDeliverNearbyRegard);
            // Writes the actual size, which LoadSettings accepts because it is always between 1
            // and 10 if it came from the defaults or a capped load.
            file.SetValue<int>(section, "BillHistorySize", BillHistorySize, culture);
            file.SetValue<bool>(section, "IncludeOnSiteBodyRepairs", IncludeOnSiteBodyRepairs);
            // For each group, writes the count key, then lines numbered from 0. This is exactly
            // the layout the TxtMsg_Count_ loop in LoadSettings reads back.
            foreach (var kvp in TextMessages)
            {
                file.SetValue<int>(section, $"TxtMsg_Count_" + kvp.Key, kvp.Value.Length, culture);
                for (int i = 0; i < kvp.Value.Length; i++)
                {
                    file.SetValue<string>(section, $"TxtMsg_{kvp.Key}{i}", kvp.Value[i]);
                }
            }
        }

        /// <summary>
        /// The first hour is inclusive and the last exclusive: with 9 and 22, hour 21 is open and
        /// hour 22 is not. A span crossing midnight, such as 22 to 6, gives false for every hour.
        /// </summary>
        public bool IsWithinBusinessHours(GameClockTime time)
        {
            return (time.Hour >= BusinessHoursFirst) && (time.Hour < BusinessHoursLast);
        }

        /// <summary>
        /// Maps weather to a severity passed to AddWeather. Light rain and light snow give 1, snow
        /// gives 2, thunderstorms and blizzards give 3, and every other weather gives 0.
        /// </summary>
        internal int GetInclementWeatherDegree(Weather weather)
        {
            switch (weather)
            {
                case Weather.Raining: return 1;
                case Weather.ThunderStorm: return 3;
                case Weather.Snowlight: return 1;
                case Weather.Snowing: return 2;
                case Weather.Blizzard: return 3;
                default: return 0;
            }
        }
    }
}
