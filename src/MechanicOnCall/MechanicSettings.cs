/*
 * Holds configurable billing values, the settings for one vehicle's look, and a fixed catalogue of
 * garage interiors. The two settings classes each pair a LoadSettings with a SaveSettings that
 * read and write the same keys in one section of a DataFile, so a value saved by one is read back
 * by the other. The garage catalogue is built once in a static constructor and can be looked up by
 * string key through Index.
 */
using GTA;
using GTA.Math;
using Selvedex.ModLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Fifteen public, mutable billing values, each starting at the initializer shown and
    /// optionally replaced from a DataFile. Factors are floats and most flat charges are ints,
    /// except OffHourCharge, which is a float.
    /// </summary>
    public sealed class MechanicBillSettings 
    {
        public float BodyDamageCostFactor = 0.5f;
        public float EngineDamageCostFactor = 0.75f;
        public float OilCostFactor = 1f;
        public float FuelCostFactor = 0.75f;
        public float MajorDamageCostFactor = 0.1f;
        public int TireCharge = 25;
        public float TotalledCostFactor = 1.5f;
        public float TravelTimeCostFactor = 1f;
        public float OffroadCostFactor = 0.2f;
        public float WeatherFactor = 10f;
        public float OffHourCharge = 25f;
        public int ExtinguishCharge = 50;
        public int InjuriesCharge = 5000;
        public int NonPaymentCharge = 50;
        public int MaxRepairCost = 500;
        /// <summary>
        /// Reads every field from the section and hands GetValue the field's current value as its
        /// default argument. Key names do not always match field names: BodyDamageCostFactor is
        /// stored as Bill_BodyDamageFactor, and ExtinguishCharge is stored as
        /// Bill_ExtinguisherCharge.
        /// </summary>
        internal void LoadSettings(DataFile file, string section, CultureInfo culture)
        {
            this.BodyDamageCostFactor = file.GetValue<float>(section, "Bill_BodyDamageFactor", this.BodyDamageCostFactor, culture);
            this.EngineDamageCostFactor = file.GetValue<float>(section, "Bill_EngineDamageFactor", this.EngineDamageCostFactor, culture);
            this.OilCostFactor = file.GetValue<float>(section, "Bill_OilCostFactor", this.OilCostFactor, culture);
            this.FuelCostFactor = file.GetValue<float>(section, "Bill_FuelCostFactor", this.FuelCostFactor, culture);
            this.MajorDamageCostFactor = file.GetValue<float>(section, "Bill_MajorDamageCostFactor", this.MajorDamageCostFactor, culture);
            // TireCharge, ExtinguishCharge, InjuriesCharge, NonPaymentCharge and MaxRepairCost are
            // requested as int rather than float, matching their field types.
            this.TireCharge = file.GetValue<int>(section, "Bill_TireCharge", this.TireCharge, culture);
            this.TotalledCostFactor = file.GetValue<float>(section, "Bill_TotalledFactor", this.TotalledCostFactor, culture);
            this.TravelTimeCostFactor = file.GetValue<float>(section, "Bill_TravelTimeFactor", this.TravelTimeCostFactor, culture);
            this.OffroadCostFactor = file.GetValue<float>(section, "Bill_OffroadFactor", this.OffroadCostFactor, culture);
            this.WeatherFactor = file.GetValue<float>(section, "Bill_WeatherFactor", this.WeatherFactor, culture);
            this.OffHourCharge = file.GetValue<float>(section, "Bill_OffHourCharge", this.OffHourCharge, culture);
            this.ExtinguishCharge = file.GetValue<int>(section, "Bill_ExtinguisherCharge", this.ExtinguishCharge, culture);
            this.InjuriesCharge = file.GetValue<int>(section, "Bill_InjuriesCharge", this.InjuriesCharge, culture);
            this.NonPaymentCharge = file.GetValue<int>(section, "Bill_NonPaymentCharge", this.NonPaymentCharge, culture);
            this.MaxRepairCost = file.GetValue<int>(section, "Bill_MaxRepairCost", this.MaxRepairCost, culture);
        }
        /// <summary>
        /// Writes every field back under the same keys that LoadSettings reads. Renaming a key in
        /// only one of the two methods would leave the saved value unread on the next load, and the
        /// field would keep its current value instead.
        /// </summary>
        internal void SaveSettings(DataFile file, string section, CultureInfo culture)
        {
            file.SetValue(section, "Bill_BodyDamageFactor", this.BodyDamageCostFactor, culture);
            file.SetValue(section, "Bill_EngineDamageFactor", this.EngineDamageCostFactor, culture);
            file.SetValue(section, "Bill_OilCostFactor", this.OilCostFactor, culture);
            file.SetValue(section, "Bill_FuelCostFactor", this.FuelCostFactor, culture);
            file.SetValue(section, "Bill_MajorDamageCostFactor", this.MajorDamageCostFactor, culture);
            file.SetValue(section, "Bill_TireCharge", this.TireCharge, culture);
            file.SetValue(section, "Bill_TotalledFactor", this.TotalledCostFactor, culture);
            file.SetValue(section, "Bill_TravelTimeFactor", this.TravelTimeCostFactor, culture);
            file.SetValue(section, "Bill_OffroadFactor", this.OffroadCostFactor, culture);
            file.SetValue(section, "Bill_WeatherFactor", this.WeatherFactor, culture);
            file.SetValue(section, "Bill_OffHourCharge", this.OffHourCharge, culture);
            file.SetValue(section, "Bill_ExtinguisherCharge", this.ExtinguishCharge, culture);
            file.SetValue(section, "Bill_InjuriesCharge", this.InjuriesCharge, culture);
            file.SetValue(section, "Bill_NonPaymentCharge", this.NonPaymentCharge, culture);
            file.SetValue(section, "Bill_MaxRepairCost", this.MaxRepairCost, culture);
        }
    }

    /// <summary>
    /// Describes a vehicle by model name, plate and two colors. Each color is kept both as a preset
    /// VehicleColor and as a custom color, next to an IsColor1Custom or IsColor2Custom flag.
    /// </summary>
    public sealed class MechanicVehicleSpec : VehicleSpec
    {
        /// <summary>
        /// Sets the values a new instance holds before any file is loaded, and both custom-color
        /// flags start false. CustomColor1 and CustomColor2 are not assigned here, so they keep
        /// whatever VehicleSpec gives them.
        /// </summary>
        internal MechanicVehicleSpec()
        {
            this.Model = "torero";
            this.LicensePlate = "ROXIEX04U";
            this.Color1 = VehicleColor.HotPink;
            this.Color2 = VehicleColor.MatteBlack;
            this.IsColor1Custom = false;
            this.IsColor2Custom = false;
        }
        /// <summary>
        /// Unlike the bill settings, these GetValue and GetColor calls take no culture, and their
        /// keys carry no Bill_ prefix. The custom and the preset form of each color are both read,
        /// whatever the flag holds.
        /// </summary>
        internal void LoadSettings(DataFile file, string section, CultureInfo culture)
        {
            this.Model = file.GetValue<string>(section, "Vehicle", this.Model);
            this.LicensePlate = file.GetValue<string>(section, "LicensePlate", this.LicensePlate);
            this.IsColor1Custom = file.GetValue<bool>(section, "VehicleColor1IsCustom", this.IsColor1Custom);
            this.CustomColor1 = file.GetColor(section, "VehicleColor1Custom", this.CustomColor1);
            this.Color1 = file.GetValue<VehicleColor>(section, "VehicleColor1", this.Color1);
            this.IsColor2Custom = file.GetValue<bool>(section, "VehicleColor2IsCustom", this.IsColor2Custom);
            this.CustomColor2 = file.GetColor(section, "VehicleColor2Custom", this.CustomColor2);
            this.Color2 = file.GetValue<VehicleColor>(section, "VehicleColor2", this.Color2);
        }

        /// <summary>
        /// Mirrors LoadSettings key for key and writes both forms of each color whatever the flag
        /// holds, so the values that LoadSettings reads are always present in the file after a
        /// save.
        /// </summary>
        internal void SaveSettings(DataFile file, string section, CultureInfo culture)
        {
            file.SetValue(section, "Vehicle", this.Model);
            file.SetValue(section, "LicensePlate", this.LicensePlate);
            file.SetValue(section, "VehicleColor1IsCustom", this.IsColor1Custom);
            file.SetColor(section, "VehicleColor1Custom", this.CustomColor1);
            file.SetValue(section, "VehicleColor1", this.Color1);
            file.SetValue(section, "VehicleColor2IsCustom", this.IsColor2Custom);
            file.SetColor(section, "VehicleColor2Custom", this.CustomColor2);
            file.SetValue(section, "VehicleColor2", this.Color2);
        }
    }


    /// <summary>
    /// Fixed catalogue of three garage interiors. Each is a GarageInteriorSpec of positions,
    /// points, radii and map identifiers, built once in the static constructor.
    /// </summary>
    public static class GarageInteriorLibrary
    {
        /// <summary>
        /// These three fields are public and writable. Index captures the objects they hold when
        /// the static constructor runs, so assigning a new spec to a field later does not change
        /// what Index returns for that key.
        /// </summary>
        public static GarageInteriorSpec Basic10Car;
        public static GarageInteriorSpec Nice5Car;
        public static GarageInteriorSpec Basic2Car;

        /// <summary>
        /// Maps the keys "10-Car", "5-Car" and "2-Car" to the specs. The dictionary uses the
        /// default string comparer, so lookups are case-sensitive: "10-car" would not be found.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, GarageInteriorSpec> Index;
        /// <summary>
        /// Runs once, before first use of any member. The three specs are assigned before Index is
        /// built, and that order must stay, because building Index first would store null values
        /// under all three keys.
        /// </summary>
        static GarageInteriorLibrary()
        {
            // In each spec, Capacity matches the number of ParkingSpots entries. Here there are
            // five on each side, which gives 10, spaced 5 units apart along Y from -1001 to -981.
            // This is the only spec that sets ControlPoint and OnlineInteriorId, and its
            // UnloadInteriorId repeats that OnlineInteriorId value, 146433.
            Basic10Car = new GarageInteriorSpec
            {
                RequiresOnlineMap = false,
                Position = new Vector3(228.135f, -995.350f, -99f),
                InteriorId = 70146,
                OnlineInteriorId = 146433,
                IPL = "hw1_blimp_interior_v_garagel_milo_",
                UnloadInteriorId = new int[] { 146433 }, //unload previous online map interiors
                UnloadIPL = new string[] { "hei_hw1_blimp_interior_2_dlc_garage_high_new_milo_" }, //unload online map versions
                Capacity = 10,
                AllowsBigVehicles = true,
                MaxVehicleSize = new Size3(4.2f, 3.8f, 6.75f),
                AmbientRadioEmitter = "SE_MP_GARAGE_L_RADIO",
                RadioPoint = new SpawnPoint(230.7708f, -975.9466f, -98.99995f, 349.6102f),
                LaptopPoint = new SpawnPoint(235.909f, -977.7939f, -98.97997f, 272.5872f),
                ControlPoint = new SpawnPoint(236.4157f, -1006.754f, -98.99995f, 180.0533f),
                ArrivalPointWithVehicle = new SpawnPoint(228.1487f, -1006.401f, -98.99996f, 4.70552f),
                ArrivalPointOnFoot = new SpawnPoint(237.0315f, -1005.147f, -98.99995f, 50.08516f),
                PedDoorPoint = new SpawnPoint(241.1046f, -1004.703f, -98.99996f, 86.43668f),
                PedDoorRadius = 2.5f,
                CarDoorPoints = new List<SpawnPoint>
                {
                    new SpawnPoint(224.4047f, -1006.702f, -99f, 175.9485f),
                    new SpawnPoint(231.9273f, -1006.720f, -99f, 176.8584f)
                },
                CarDoorRadius = 1.25f,
                ParkingSpots = new List<SpawnPoint>()
                {
                    //right side
                    new SpawnPoint(223.4f, -1001f, -99.99999f, 241.3f),
                    new SpawnPoint(223.4f, -996f, -99.99999f, 241.3f),
                    new SpawnPoint(223.4f, -991f, -99.99999f, 241.3f),
                    new SpawnPoint(223.4f, -986f, -99.99999f, 241.3f),
                    new SpawnPoint(223.4f, -981f, -99.99999f, 241.3f),

                    //left side
                    new SpawnPoint(232.7f, -1001f, -99.99999f, 116.3f),
                    new SpawnPoint(232.7f, -996f, -99.99999f, 116.3f),
                    new SpawnPoint(232.7f, -991f, -99.99999f, 116.3f),
                    new SpawnPoint(232.7f, -986f, -99.99999f, 116.3f),
                    new SpawnPoint(232.7f, -981f, -99.99999f, 116.3f),
                }
            };
            // Capacity 5 comes from two right, two left and one front spot. No ControlPoint or
            // OnlineInteriorId is set, so those keep the GarageInteriorSpec defaults.
            // MaxVehicleSize is smaller in its first two dimensions than Basic10Car's (3.0 against
            // 4.2 and 3.8), while the third stays at 6.75.
            Nice5Car = new GarageInteriorSpec
            {
                RequiresOnlineMap = false,
                Position = new Vector3(199.9716f, -999.6678f, -99.0000f),
                InteriorId = 95234,
                IPL = "hw1_blimp_interior_v_garagem_milo_",
                Capacity = 5,
                AllowsBigVehicles = false,
                MaxVehicleSize = new Size3(3.0f, 3.0f, 6.75f),
                UnloadInteriorId = new int[] { 41986, 148737 }, //unload pre-dlc high end garage
                UnloadIPL = new string[] { "hw1_blimp_interior_v_garagem_sp_milo_" }, //unloads low-end AND pre-dlc
                AmbientRadioEmitter = "se_mp_garage_m_radio",
                RadioPoint = new SpawnPoint(201.9953f, -994.516f, -98.99999f, 358.0656f),
                LaptopPoint = new SpawnPoint(206.9114f, -996.4432f, -98.97996f, 270.0323f),
                ArrivalPointWithVehicle = new SpawnPoint(198.3823f, -1007.248f, -99.00002f, 354.0395f),
                ArrivalPointOnFoot = new SpawnPoint(207.0029f, -999.2203f, -99.00002f, 84.92178f),
                PedDoorPoint = new SpawnPoint(212.4687f, -998.9138f, -98.99994f, 258.6531f),
                PedDoorRadius = 1.25f,
                CarDoorPoints = new List<SpawnPoint>()
                {
                    new SpawnPoint(201.9954f, -1007.733f, -98.99999f,182.1223f),
                    new SpawnPoint(194.5179f, -1007.469f, -98.99999f, 181.0116f)
                },
                CarDoorRadius = 1.25f,
                ParkingSpots = new List<SpawnPoint>
                {
                    //right side
                    new SpawnPoint(204.2963f, -999.1327f, -99.99999f, 180.0f),
                    new SpawnPoint(200.3703f, -999.1327f, -99.99999f, 180.0f),
                    //left side
                    new SpawnPoint(196.6823f, -998.0820f, -99.99999f, 180.0f),
                    new SpawnPoint(192.9867f, -998.0820f, -99.99999f, 180.0f),
                    //front (pit) middle
                    new SpawnPoint(194.8055f, -1005.796f, -99.99999f, 270.0f)
                }
            };
            // The smallest spec: two parking spots give Capacity 2, and there is a single
            // CarDoorPoint. It sets no MaxVehicleSize, UnloadInteriorId, UnloadIPL, ControlPoint
            // or OnlineInteriorId, so all of these stay at whatever GarageInteriorSpec
            // initializes. Its PedDoorRadius of 0.5 is the smallest of the three; the others use
            // 2.5 and 1.25.
            Basic2Car = new GarageInteriorSpec
            {
                RequiresOnlineMap = false,
                Position = new Vector3(173.1176f, -1003.279f, -99.000f),
                InteriorId = 22530,
                IPL = "hw1_blimp_interior_v_garages_milo_",
                Capacity = 2,
                AllowsBigVehicles = false,
                AmbientRadioEmitter = "se_mp_garage_s_radio",
                RadioPoint = new SpawnPoint(176.2309f, -1000.094f, -98.99995f, 353.6717f),
                LaptopPoint = new SpawnPoint(177.8889f, -1004.112f, -98.99536f, 271.203f),
                ArrivalPointWithVehicle = new SpawnPoint(172.7986f, -1007.791f, -98.99998f, 354.0251f),
                ArrivalPointOnFoot = new SpawnPoint(178.9128f, -1006.276f, -98.99998f, 69.03375f),
                PedDoorPoint = new SpawnPoint(179.1028f, -1000.607f, -98.99998f, 356.4124f),
                PedDoorRadius = 0.5f,
                CarDoorPoints = new List<SpawnPoint>()
                {
                    new SpawnPoint(172.5509f, -1008.435f, -98.99995f, 169.4277f)
                },
                CarDoorRadius = 1.25f,
                ParkingSpots = new List<SpawnPoint>
                {
                    new SpawnPoint(175.2132f, -1004.104f, -99.99999f, -178.4487f),
                    new SpawnPoint(171.7141f, -1004.023f, -99.99999f, -178.4487f)
                }
            };
            // Built last, so every entry refers to a spec that is already constructed. A new
            // garage needs both a spec above and an entry here before it can be found by key.
            Index = new Dictionary<string, GarageInteriorSpec>()
            {
                { "10-Car", Basic10Car },
                { "5-Car", Nice5Car },
                { "2-Car", Basic2Car },
            };
        }
    }
}
