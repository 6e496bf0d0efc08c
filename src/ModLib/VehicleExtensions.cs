using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Globalization;

namespace Selvedex.ModLib
{
    public static class VehicleExtensions
    {
        public static string GetDisplayName(this VehicleClass vc)
        {
            // Only classes whose enum names read badly get a custom label; every other class falls
            // back to its enum name.
            switch (vc)
            {
                case VehicleClass.OffRoad:
                    return "Off-road";
                case VehicleClass.OpenWheel:
                    return "Open Wheel";
                case VehicleClass.SportsClassics:
                    return "Sports Classics";
                default:
                    return vc.ToString();
            }
        }

        public static string GetClassDisplayName(this Vehicle v)
        {
            return GetDisplayName(v.ClassType);
        }

        public static string GetMake(this Vehicle v)
        {
            // The native returns an uppercase make name, or the sentinel checked below when the
            // model has none.
            string upper = Function.Call<string>(Hash._GET_MAKE_NAME_FROM_VEHICLE_MODEL,
                (InputArgument)v.Model.Hash);

            // The not-found sentinel maps to a readable placeholder before title-casing would turn
            // it into "Carnotfound".
            if (upper == "CARNOTFOUND") { return "(Unknown)"; }

            // Invariant culture keeps casing the same on every machine; lowering first matters
            // because title case leaves all-caps words untouched.
            TextInfo ti = CultureInfo.InvariantCulture.TextInfo;
            return ti.ToTitleCase(upper.ToLowerInvariant());
        }

        public static string GetMakeAndModelName(this Vehicle v)
        {
            return $"{v.GetMake()} {v.LocalizedName}";
        }

        public static string GetModelName(this Vehicle v)
        {
            return v.LocalizedName;
        }

        public static string GetFilenameStyleLicensePlate(this Vehicle v)
        {
            // A missing vehicle, mods or plate yields an empty string rather than an exception.
            return (v?.Mods?.LicensePlate ?? "").Replace(" ", "_");
        }

        public static string GetFilenameStyleLicensePlate(this string plate)
        {
            return (plate ?? "").Replace(" ", "_");
        }

        /// <summary>
        /// Reverses the underscore mapping, so a plate that already held underscores comes back
        /// with spaces instead.
        /// </summary>
        public static string GetLicensePlateFromFilenameStyle(string text)
        {
            return (text ?? "").Replace("_", " ");
        }

        public static bool TryGetSize3(this Vehicle vehicle, out Size3 size)
        {
            // Unlike the model overload, this checks that the vehicle exists and relies on its
            // model being available.
            if (vehicle?.Exists() == true)
            {
                vehicle.Model.GetDimensions(out Vector3 min, out Vector3 max);
                Vector3 extent = max - min;
                size = extent.ToSize3();
                return true;
            }
            else
            {
                size = Size3.Zero;
                return false;
            }
        }

        /// <summary>
        /// Determines whether the vehicle has drift tires (tires that lose grip when taking a turn).
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <returns></returns>
        public static bool HasDriftTires(this Vehicle v)
        {
            return Function.Call<bool>(Hash.GET_DRIFT_TYRES_SET, (InputArgument)v);
        }

        /// <summary>
        /// Sets the specified vehicle to have drift tires until changed again.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <param name="toggle">If set to <c>true</c>, allows drift tires on vehicle. If set to <c>false</c>, disallows drift tires on vehicle.</param>
        public static void SetDriftTires(this Vehicle v, bool toggle)
        {
            Function.Call(Hash.SET_DRIFT_TYRES, (InputArgument)v, (InputArgument)toggle);
        }

        /// <summary>
        /// Sets the vehicle alarm audio active/inactive.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <param name="toggle">If set to <c>true</c> [toggle].</param>
        public static void SetAlarmAudioActive(this Vehicle v, bool toggle)
        {
            Function.Call(Hash.SET_VEHICLE_ALARM, (InputArgument)v, (InputArgument)toggle);
        }

        /// <summary>
        /// Determines whether the vehicle is moving (a little over a slight speed).
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <param name="epsilon">The speed to be greater than, default +0.01f.</param>
        /// <returns>
        ///   <c>true</c> if the specified vehicle is moving; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsMoving(this Vehicle v, float epsilon = 0.01f)
        {
            // Strictly greater, so a vehicle at exactly the threshold counts as stopped.
            return v.Speed > epsilon;
        }

        /// <summary>
        /// Halts the specified vehicle if true; otherwise resumes the vehicle.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <param name="halted">if set to <c>true</c> [halted].</param>
        public static void Halt(this Vehicle v, bool halted)
        {
            // Halting uses zero stopping distance and the -1 duration argument; passing false
            // resumes normal driving.
            if (halted) { v.BringToHalt(0f, -1, false); }
            else { v.StopBringingToHalt(); }
        }

        /// <summary>
        /// Toggles the hazard lights on the specified vehicle.
        /// </summary>
        /// <remarks>
        /// Straightforward, doesn't account for normal vehicle indicators.
        /// </remarks>
        /// <param name="v">The vehicle.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public static void BlinkHazards(this Vehicle v, bool active)
        {
            // Both indicators are set together; any indicator that was already on is overwritten.
            v.IsRightIndicatorLightOn = active;
            v.IsLeftIndicatorLightOn = active;
        }

        /// <summary>
        /// All vehicle door indexes
        /// </summary>
        public static VehicleDoorIndex[] AllVehicleDoorIndexes = new VehicleDoorIndex[]
        {
            VehicleDoorIndex.Hood, VehicleDoorIndex.Trunk, VehicleDoorIndex.FrontRightDoor,
            VehicleDoorIndex.FrontLeftDoor, VehicleDoorIndex.BackLeftDoor, VehicleDoorIndex.BackRightDoor,
        };

        /// <summary>
        /// Closes all doors on the specified vehicle.
        /// </summary>
        /// <remarks>
        /// Does not close special doors or "extra" doors
        /// </remarks>
        /// <param name="v">The vehicle.</param>
        /// <param name="instantly">if set to <c>true</c> [instantly].</param>
        public static void CloseAllDoors(this Vehicle v, bool instantly = false)
        {
            // Only the listed standard doors are visited; missing doors come back null and are
            // skipped.
            foreach (VehicleDoorIndex index in AllVehicleDoorIndexes)
            {
                VehicleDoor door = v.Doors[index];
                // Only open doors are closed, so calling this on a shut vehicle does nothing.
                if (door?.IsOpen == true) { door.Close(instantly); }
            }
        }

        /// <summary>
        /// Opens all doors on the specified vehicle.
        /// </summary>
        /// <remarks>
        /// Does not open special doors or "extra" doors
        /// </remarks>
        /// <param name="v">The vehicle.</param>
        /// <param name="instantly">if set to <c>true</c> [instantly].</param>
        public static void OpenAllDoors(this Vehicle v, bool instantly = false)
        {
            foreach (VehicleDoorIndex index in AllVehicleDoorIndexes)
            {
                VehicleDoor door = v.Doors[index];
                // Only doors reported as closed are opened; a null door is skipped.
                if (door?.IsOpen == false) { door.Open(false, instantly); }
            }
        }

        /// <summary>
        /// Closes all doors and windows on the specified vehicle and turns it off.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        /// <param name="instantly">if set to <c>true</c> [instantly].</param>
        public static void CloseUpTurnOff(this Vehicle v, bool instantly = false)
        {
            // Doors close before windows roll up and the engine stops last.
            CloseAllDoors(v, instantly);
            CloseAllWindows(v);
            TurnOff(v);
        }

        /// <summary>
        /// Turns off the specified vehicle.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        public static void TurnOff(this Vehicle v)
        {
            // Sirens are switched off only when the vehicle has one, before the engine is stopped.
            if (v.HasSiren)
            {
                v.IsSirenActive = false;
            }
            v.IsEngineRunning = false;
        }

        /// <summary>
        /// All vehicle window indexes
        /// </summary>
        public static VehicleWindowIndex[] AllVehicleWindowIndexes = new VehicleWindowIndex[]
        {
            VehicleWindowIndex.BackLeftWindow, VehicleWindowIndex.BackRightWindow,
            VehicleWindowIndex.ExtraWindow4, VehicleWindowIndex.FrontLeftWindow,
            VehicleWindowIndex.FrontRightWindow, VehicleWindowIndex.ExtraWindow1,
            VehicleWindowIndex.ExtraWindow2, VehicleWindowIndex.ExtraWindow3,
        };

        /// <summary>
        /// Closes all windows on the specified vehicle.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        public static void CloseAllWindows(this Vehicle v)
        {
            // Windows the vehicle lacks come back null and are skipped.
            foreach (VehicleWindowIndex index in AllVehicleWindowIndexes)
            {
                VehicleWindow window = v.Windows[index];
                if (window != null) { window.RollUp(); }
            }
        }

        /// <summary>
        /// Opens all windows on the specified vehicle.
        /// </summary>
        /// <param name="v">The vehicle.</param>
        public static void OpenAllWindows(this Vehicle v)
        {
            foreach (VehicleWindowIndex index in AllVehicleWindowIndexes)
            {
                VehicleWindow window = v.Windows[index];
                if (window != null) { window.RollDown(); }
            }
        }

        /// <summary>
        /// Returns whether this vehicle can receive radio.
        /// </summary>
        /// <remarks>
        /// Bicycles. Why do you have to ruin this for everything!?
        /// </remarks>
        /// <param name="vehicle">The vehicle.</param>
        public static bool CanReceiveRadio(this Vehicle vehicle)
        {
            return Function.Call<bool>(Hash.CAN_VEHICLE_RECEIVE_CB_RADIO, (InputArgument)vehicle);
        }

        /// <summary>
        /// Returns whether the radio is retuning, often from weak signal or "interference".
        /// </summary>
        /// <param name="a">A vehicle. You don't even need to be in a vehicle to fetch this value. Hopefully GTA6 is less stupid.</param>
        /// <returns></returns>
        public static bool IsRadioRetuning(this Vehicle a)
        {
            // The vehicle argument is ignored; the native takes no arguments and reports the
            // global radio state.
            return Function.Call<bool>(Hash.IS_RADIO_RETUNING);
        }

        /// <summary>
        /// Sets the radio loud appropriately for the vehicle.
        /// </summary>
        /// <param name="vehicle">The vehicle.</param>
        /// <param name="toggle">if set to <c>true</c> [toggle].</param>
        public static void SetRadioLoud(this Vehicle vehicle, bool toggle)
        {
            Function.Call(Hash.SET_VEHICLE_RADIO_LOUD, (InputArgument)vehicle, (InputArgument)toggle);
        }

        /// <summary>
        /// Returns the player radio station in the vehicle.
        /// </summary>
        /// <remarks>
        /// Broken for bicycles.
        /// </remarks>
        /// <param name="vehicle">The vehicle.</param>
        /// <returns>Radio station, or Radio off if fails.</returns>
        public static RadioStation GetPlayerRadioStation(this Vehicle vehicle)
        {
            // Bicycles always report the radio as off instead of asking the player's station.
            if (vehicle.IsBicycle) { return RadioStation.RadioOff; }
            else { return Game.Player.GetLastRadioStation(); }
        }

        /// <summary>
        /// Creates a spawn point of a duplicated vehicle in a vehicle capture without dirt or damage.
        /// </summary>
        /// <remarks>
        /// For optimization, store and save the vehicle capture that results from this and spawn it multiple times.
        /// </remarks>
        /// <param name="v">The vehicle.</param>
        /// <param name="position">The position to spawn at.</param>
        /// <param name="heading">The heading.</param>
        /// <returns>Entity spawned.</returns>
        public static Vehicle CreateDuplicate(this Vehicle v, Vector3 position, float heading, VehicleSpawnOptions options = null)
        {
            // The capture is taken fresh on every call; passing false is what leaves out dirt and
            // damage.
            var capture = VehicleBuild.Capture(v, false);
            return capture.Spawn(position, heading, options);
        }

        /// <summary>
        /// Creates a spawn point of a duplicated vehicle in a vehicle capture without dirt or damage.
        /// </summary>
        /// <remarks>
        /// For optimization, store and save the capture that results from this and spawn it multiple times.
        /// </remarks>
        /// <param name="v">The vehicle.</param>
        /// <param name="point">The point to spawn at.</param>
        /// <returns></returns>
        public static Vehicle CreateDuplicate(this Vehicle v, SpawnPoint point, VehicleSpawnOptions options = null)
        {
            // Same as the position overload, but the spawn point supplies both position and
            // heading.
            var capture = VehicleBuild.Capture(v, false);
            return capture.Spawn(point, options);
        }
    }
}
