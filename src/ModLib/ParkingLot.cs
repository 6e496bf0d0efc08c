/*
 * Places vehicles at a fixed set of spawn points and keeps track of them until they are released;
 * the file also holds small ped description types. A caller fills ParkingSpecs through Load, each
 * spec naming a spot index and either an existing vehicle to move or a model and build to spawn.
 * It then waits on IsReadyToParkVehicles until the spawn models are loaded and calls ParkVehicles,
 * after which the vehicles stay persistent and listed until UnparkVehicle, ClearParkedVehicles or
 * Clear drops them.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
    public sealed class ParkingLot
    {
        /// <summary>
        /// Spot positions, indexed by ParkingSpotSpec.Index; the constructor keeps the list it is
        /// given rather than a copy, so later changes to that list show here.
        /// </summary>
        public readonly IReadOnlyList<SpawnPoint> ParkingSpots;

        /// <summary>
        /// A read-only view of the live tracking list, so it changes as vehicles are parked and
        /// released.
        /// </summary>
        public IReadOnlyList<Vehicle> ParkedVehicles {  get { return _parkedVehicles;  } }

        public readonly List<ParkingSpotSpec> ParkingSpecs = new List<ParkingSpotSpec>();

        private readonly List<Vehicle>
                  _parkedVehicles = new List<Vehicle>();


        public ParkingLot(List<SpawnPoint> parkingSpots)
        {
            ParkingSpots = parkingSpots;
        }

        public static ParkingLot CreateFor(GarageInteriorSpec interior)
        {
            return new ParkingLot(interior.ParkingSpots);
        }

        //
        // for Load action only
        //
        public delegate void ParkingSpecsAction(System.Action<ParkingSpotSpec> specs);

        /// <summary>
        /// True when every spec that must spawn has its model loaded; warp specs never block, and
        /// an empty spec list gives true.
        /// </summary>
        public bool IsReadyToParkVehicles
        {
            get
            {
                foreach (ParkingSpotSpec oneSpec in ParkingSpecs)
                {
                    if (oneSpec.MustSpawnVehicle && !oneSpec.IsReadyToSpawn) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The list is emptied, then the action gets a callback that appends each spec it passes
        /// in; a null action leaves the list empty.
        /// </summary>
        public void Load(ParkingSpecsAction action)
        {
            ParkingSpecs.Clear();
            action?.Invoke(spec => {
                ParkingSpecs.Add(spec);
            });
        }

        /// <summary>
        /// Every warp spec is handled before any spawn spec, each pass in list order, and specs
        /// that do neither are skipped. A spec Index outside ParkingSpots throws from the list
        /// indexer.
        /// </summary>
        public void ParkVehicles()
        {
            // teleport first to abvoid any possible collisions
            foreach (ParkingSpotSpec spot in ParkingSpecs)
            {
                if (spot.MustWarpVehicle)
                {
                    SpawnPoint position = ParkingSpots[spot.Index];
                    Vehicle v = spot.ParkVehicle(position);
                    _parkedVehicles.Add(v);
                    // Persistence keeps the game from cleaning the vehicle up while the lot tracks
                    // it; each release path below turns it off again.
                    v.IsPersistent = true;
                }
            }

            // then spawn as necessary
            foreach (ParkingSpotSpec spot in ParkingSpecs)
            {
                if (spot.MustSpawnVehicle)
                {
                    SpawnPoint position = ParkingSpots[spot.Index];
                    Vehicle v = spot.ParkVehicle(position);
                    _parkedVehicles.Add(v);
                    v.IsPersistent = true;
                }
            }
        }

        /// <summary>
        /// Stops tracking a vehicle without deleting it, leaving it non-persistent; vehicles the
        /// lot does not track are ignored.
        /// </summary>
        public void UnparkVehicle(Vehicle v)
        {
            if (!_parkedVehicles.Contains(v)) return;

            v.IsPersistent = false;
            _parkedVehicles.Remove(v); 
        }

        /// <summary>
        /// Deletes the tracked vehicles, but with leavePlayerVehicle the player's current or last
        /// vehicle is only made non-persistent and stays in the world. Either way the tracking list
        /// ends empty.
        /// </summary>
        public void ClearParkedVehicles(bool leavePlayerVehicle = true)
        {
            if (_parkedVehicles.Count == 0) return;

            Ped player = Game.Player.Character;
            Vehicle pl = player.LastVehicle;
            Vehicle pc = player.CurrentVehicle;
            foreach (Vehicle v in _parkedVehicles)
            {                
                v.IsPersistent = false;
                if (leavePlayerVehicle && (v == pc || v == pl)) continue;                
                v.Delete();
            }

            _parkedVehicles.Clear();
        }

        /// <summary>
        /// Releases each spec's model request before dropping the specs.
        /// </summary>
        internal void ClearParkingSpotSpecs()
        {
            foreach (ParkingSpotSpec spec in ParkingSpecs)
            {
                spec.MarkAsNoLongerNeeded();
            }
            ParkingSpecs.Clear();
        }

        public void Clear()
        {
            ClearParkedVehicles(leavePlayerVehicle: true);
            ClearParkingSpotSpecs();
        }
    }

    public sealed class ParkingSpotSpec
    {
        public readonly int Index;
        public readonly Model Model;
        public readonly VehicleBuild Build;
        public readonly Vehicle Vehicle;

        /// <summary>
        /// The model constructor leaves Vehicle null and the vehicle constructor leaves Build null,
        /// so at most one of these is true; a null build passed to the model constructor makes both
        /// false.
        /// </summary>
        public bool MustSpawnVehicle { get { return Build != null; } }
        public bool MustWarpVehicle { get { return Vehicle != null; } }
        public bool IsReadyToSpawn { get { return Model.IsLoaded; } }

        private readonly VehicleSpawnOptions
            ParkedVehicleSpawnOptions       = new VehicleSpawnOptions {
                                                    ClearArea = false,
                                                    IncludeIncidentals= true,
                                                    Clean = true
                                                };

        /// <summary>
        /// Requesting the model here lets IsReadyToSpawn turn true before the lot parks.
        /// </summary>
        public ParkingSpotSpec(int index, Model model, VehicleBuild build)
        {
            Index = index;
            Model = model;
            Build = build;
            Vehicle = null;

            // go ahead and tell the engine in the background to send it to the threadpool
            model.Request();
        }

        public ParkingSpotSpec(int index, Vehicle vehicle)
        {
            Index = index;
            Model = (string)null;
            Build = null;
            Vehicle = vehicle;
        }

        public void MarkAsNoLongerNeeded()
        {
            Model.MarkAsNoLongerNeeded();
        }

        /// <summary>
        /// Spawns a new vehicle from Build, or teleports the held vehicle and returns it; with
        /// neither it returns the null Vehicle.
        /// </summary>
        public Vehicle ParkVehicle(SpawnPoint parking)
        {
            if(MustSpawnVehicle) return Build.Spawn(parking, ParkedVehicleSpawnOptions);
            else if(MustWarpVehicle)
            {
                Vehicle.Teleport(parking);
                return Vehicle;
            }
            return Vehicle;
        }
    }

    public class PedSpec
    {
        public string Name;
        public string NameDeco;
        public string Model;
        public PedStyleSettings Style = new PedStyleSettings();
        public string Voice;
        public VehicleDrivingFlags DrivingStyle = VehicleDrivingFlags.SteerAroundStationaryVehicles
                                                | VehicleDrivingFlags.SteerAroundObjects
                                                | VehicleDrivingFlags.GoOffRoadWhenAvoiding
                                                | VehicleDrivingFlags.AllowGoingWrongWay
                                                | VehicleDrivingFlags.UseShortCutLinks
                                                | VehicleDrivingFlags.ChangeLanesAroundObstructions;
        public float DrivingSpeed;

        /// <summary>
        /// Ends with the GTA text token that resets formatting, e.g. NameDeco "~b~" and Name
        /// "Driver" give "~b~Driver~s~".
        /// </summary>
        public string PrettyName { get { return NameDeco + Name + "~s~"; } }
    }

    public class PedStyleSetting
    {
        public readonly PedComponentType Component;
        public readonly int Index;
        public readonly int TextureIndex;

        public PedStyleSetting(PedComponentType component, int index, int textureIndex = 0)
        {
            Component = component;
            Index = index;
            TextureIndex = textureIndex;
        }

        // return false to indicate failure
        public bool ApplyTo(Ped ped)
        {
            // Checks for a null ped, a missing component and an invalid variation in turn, and
            // sets the variation only when all three pass.
            if (ped == null) return false;
            PedComponent component = ped.Style[Component];
            if(component == null) return false;
            if (!component.IsVariationValid(Index, TextureIndex)) return false;
            component.SetVariation(Index, TextureIndex);
            return true;
        }

        public override string ToString()
        {
            return ToString(DataCultures.LocalDefault);
        }

        public string ToString(System.IFormatProvider formatter)
        {
            // Writes "Component/Index/TextureIndex", e.g. "Torso/3/1", with the numbers formatted
            // by the given provider.
            return string.Format("{0}/{1}/{2}", Component, Index.ToString(formatter), TextureIndex.ToString(formatter));
        }

        /// <summary>
        /// Accepts the ToString form or the same three parts split by commas, but not both:
        /// "Torso/3,1" splits on '/' into two tokens and fails. On any failure setting stays null.
        /// </summary>
        public static bool TryParse(string text, System.IFormatProvider formatter, out PedStyleSetting setting)
        {
            setting = null;
            if (text == null || string.IsNullOrEmpty(text)) return false;

            string[] tokens;
            if (text.IndexOf('/') != -1)
            {
                tokens = text.Split('/');
            }
            else
            {
                tokens = text.Split(',');
            }
            if (tokens.Length != 3) return false;

            PedComponentType r1;
            if (!System.Enum.TryParse(tokens[0], out r1)) return false;

            int r2;
            if (!int.TryParse(tokens[1], NumberParsing.Int, formatter, out r2)) return false;

            int r3;
            if (!int.TryParse(tokens[2], NumberParsing.Int, formatter, out r3)) return false;

            setting = new PedStyleSetting(r1, r2, r3);
            return true;
        }
    }

    public class PedStyleSettings : List<PedStyleSetting>
    {
        // return false to indicate failure
        public bool ApplyTo(Ped ped)
        {
            // An empty list succeeds, even for a null ped.
            if (Count == 0) return true;

            bool failure = false;
            // Keeps applying after a failure so every valid setting still lands; a single failure
            // makes the result false.
            foreach (var setting in this)
            {
                if(!setting.ApplyTo(ped)) failure = true;
            }
            return ! failure;
        }
    }
}
