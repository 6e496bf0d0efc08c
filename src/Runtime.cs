/*
 * Static debug and test helpers that act through one main script object, which BindTo stores in
 * Main; Main is null until BindTo runs. The helpers queue activities, move the player entity to
 * spawn points, place temporary blips, draw guide lines, append captured positions to CSV files,
 * snapshot and compare vehicle builds, and summarise Bebop workers and activities. Stateful
 * helpers keep their state in static fields: the shared text activity, the current spawn point
 * tour, one box drawer, the captured build and the spawned ped in M. Tours and the box drawer
 * subscribe to the script's KeyDown event while active and unsubscribe when ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GTA;
using GTA.Math;
using GTA.UI;
using Selvedex.Bebop;
using Selvedex.ModLib;
using Selvedex.Core;
using Color = System.Drawing.Color;

namespace Selvedex
{
    public static partial class Runtime
    {
        /// <summary>
        /// The first three properties below read Main with ?. and so yield null before binding; the
        /// rest read Main directly and need it bound.
        /// </summary>
        public static MechanicOnCall.IMainScript Main { get; private set; } = null;
        public static WorkSite Bebop => Main?.Bebop;
        public static IScriptActivitySite Activities => Main?.Activities;
        public static ILogWriter Logger => Main?.Logger;
		public static MechanicOnCall.Configuration Config => Main.Config;
        public static MechanicOnCall.ScriptHacks Hacks => Main.Hacks;
        public static MechanicOnCall.PlayerData PlayerData => Main.PlayerData;
        public static MechanicOnCall.MechanicVisit MechanicVisit => Main.MechanicVisit;
        public static MechanicOnCall.GarageVisit GarageVisit => Main.GarageVisit;
        public static MechanicOnCall.InsuranceCompany Insurance => Main.Insurance;
        /// <summary>
        /// Created on first use by ReadyTextActivity and reused by every ShowText call afterwards.
        /// </summary>
        public static TextElementActivity TextActivity = null;
        public static MechanicOnCall.LockedVehicleManager LockedVehicles => Main.LockedVehicles;
        
        internal static void BindTo(MechanicOnCall.IMainScript main) { Main = main; }

        /// <summary>
        /// The counter is compared before it is incremented, so the activity draws Count:0 through
        /// Count:100, returns Continue while the checked value is 0 to 99, and returns Done when it
        /// sees 100.
        /// </summary>
        public static void TestActivity()
        {
            int counter = 0;
            Main.Activities.Add((frameTime, site) =>
            {
                Main.DrawText($"Count:{counter}");
                if (counter++ < 100)
                { return ScriptActivityStatus.Continue; }
                else { return ScriptActivityStatus.Done; }
            });
        }
        
        /// <summary>
        /// Uses the Add overload that takes 2000 as its first argument; the counter is
        /// pre-incremented, so the updates show 1, 2 and 3, and the third run returns Done.
        /// </summary>
        public static void TestTimeoutActivity()
        {
            int counter = 0;
            Main.Activities.Add(2000,(frameTime, site) =>
            {
                ((IModTextUIEx)Main).ShowUpdate($"Timeout:{++counter}",Color.White,1000);
                if (counter < 3)
                { return ScriptActivityStatus.Continue; }
                else { return ScriptActivityStatus.Done; }
            });
        }
        /// <summary>
        /// Queues two one-shot actions through DoOnce, one plain and one with 2000 passed first,
        /// each showing its message for 1000.
        /// </summary>
        public static void TestDoOnceActivity()
        {
            Main.Activities.DoOnce((frame, site) =>
            {
                ((IModTextUIEx)Main).ShowUpdate($"Done once", Color.White,1000);
            });
            
            Main.Activities.DoOnce(2000,(frame, site) =>
            {
                ((IModTextUIEx)Main).ShowUpdate($"Done once (timeout)", Color.Yellow,1000);
            });
        }

        /// <summary>
        /// Builds the text activity only once; later calls return at once, so the format and
        /// position binding are set up a single time.
        /// </summary>
        private static void ReadyTextActivity()
        {
            if (TextActivity != null) return;
            TextActivity = new TextElementActivity(Activities, "RuntimeTest",
                new TextFormat()
                {
                    Font = Font.Pricedown, Color = Color.Purple,
                    Scale = Config.UpdateTextScale, Outline = true, Shadow = true
                });
            // The position is recomputed from the resolution watch: x is a quarter of PercentileX
            // plus the safe margin, and y is 50 times PercentileY plus the safe margin. For
            // example, PercentileX 10 with SafeMarginX 5 gives x = 7.5.
            TextActivity.BindScreenPosition(
                Main.ResolutionWatch,
                (screen) =>
                {
                    float x = screen.PercentileX*0.25f + screen.SafeMarginX;
                    float y = screen.PercentileY*50 + screen.SafeMarginY;
                    return new System.Drawing.PointF(x, y);
                });
        }
        /// <summary>
        /// Both overloads make sure the text activity exists before showing the text; duration
        /// defaults to 5000.
        /// </summary>
        public static void ShowText(string text, int duration = 5000)
        {
            ReadyTextActivity();
            TextActivity.Show(text,duration);
        }
        public static void ShowText(string text, Color color, int duration = 5000)
        {
            ReadyTextActivity();
            TextActivity.Show(text, color, duration);
        }
        
        /// <summary>
        /// Shared random source; SendTextMessage draws from it with Next(1,100), which yields 1 to
        /// 99.
        /// </summary>
        public static Random RNG = new Random();

        
        /// <summary>
        /// Steps the player entity through a fixed snapshot of spawn point keys, with B moving
        /// forward and G moving back while IsActive. The constructor subscribes to KeyDown, and End
        /// unsubscribes.
        /// </summary>
        public class SpawnPointTour
        {
            public bool IsActive = true;
            /// <summary>
            /// False until the first Next or Back, so the first press warps to the current Index
            /// instead of moving past it.
            /// </summary>
            public bool IsStarted = false;
            public readonly IReadOnlyDictionary<string,Selvedex.ModLib.SpawnPoint> Dict;
            public readonly string[] Keys;
            public int Index;

            public SpawnPointTour(IReadOnlyDictionary<string,Selvedex.ModLib.SpawnPoint> dict)
            {
                Dict = dict;
                // Copying the keys to an array gives Index a stable order to walk.
                Keys = dict.Keys.ToArray();
                Index = 0;
                ((GTA.Script)Runtime.Main).KeyDown += OnKey;
                ((IModTextUIEx)Runtime.Main).ShowUpdate("Tour ready\nB for forward\nG for back",5000,true);

            }
            private void OnKey(object sender, System.Windows.Forms.KeyEventArgs args)
            {
                // Presses after End are ignored.
                if (!IsActive) return;
                if (args.KeyCode == System.Windows.Forms.Keys.G)
                { Back(); return; }
                if (args.KeyCode == System.Windows.Forms.Keys.B)
                { Next(); return; }
            }

            private void Warp()
            {
                // Shows the position one-based, so Index 0 of 12 keys reads "1 / 12 : key".
                var point = Dict[Keys[Index]];
                GTA.Entity entity = Runtime.GetPlayerEntity();
                entity.Position = point.Position;
                entity.Heading = point.Heading;
                ((IModTextUIEx)Main)?.ShowUpdate($"{Index+1} / {Keys.Length} : {Keys[Index]}",5000,true);

            }
            /// <summary>
            /// Advances with wraparound: with 5 keys and Index 4, Index becomes 5 and then resets
            /// to 0 before the warp.
            /// </summary>
            public void Next()
            {
                if (IsStarted) { Index++; }
                if (Index >= Keys.Length) { Index = 0; }
                Warp();
                IsStarted = true;
            }            
            /// <summary>
            /// Mirrors Next: from Index 0 it goes to -1 and wraps to Keys.Length-1, the last key.
            /// </summary>
            public void Back()
            {
                if (IsStarted) { Index--; }
                if (Index < 0) { Index = Keys.Length-1; }
                Warp();
                IsStarted = true;
            }
            /// <summary>
            /// "Tour over" appears only on the first End, because IsActive is cleared afterwards.
            /// Resetting IsStarted and unhooking KeyDown leave the instance inert.
            /// </summary>
            public void End()
            {
                if (IsActive) {((IModTextUIEx)Main).ShowUpdate("Tour over", 5000, true);}
                IsActive = false;
                IsStarted = false;
                ((GTA.Script)Runtime.Main).KeyDown -= OnKey;
            }
        }
        /// <summary>
        /// At most one tour is current. Each Tour* starter ends the previous tour first, so its key
        /// handler is removed before the new tour subscribes.
        /// </summary>
        public static SpawnPointTour CurrentTour = null;
        
        public static void TourEnd()
        {
            CurrentTour?.End();
        }

        public static void TourShops()
        {
            CurrentTour?.End();
            CurrentTour = new SpawnPointTour(Main.Insurance.AutoShopSpawnPoints);
        }
        public static void TourParking()
        {
            CurrentTour?.End();
            CurrentTour = new SpawnPointTour(Main.Insurance.ParkingSpawnPoints);
        }

        public static void TourGarages()
        {
            CurrentTour?.End();
            // Garages are toured by each library entry's main spawn point, keyed like the library.
            var dict = new Dictionary<string, ModLib.SpawnPoint>();
            foreach(var pair in MechanicOnCall.GarageLibrary.Entries)
            { dict.Add(pair.Key,pair.Value.GetMainEntry());}
            CurrentTour = new SpawnPointTour(dict);
        }

        /// <summary>
        /// Runs the action once through an activity added with 100 as its first argument, then
        /// returns Done so it does not repeat.
        /// </summary>
        public static void Defer(Action action)
        { Activities.Add(100f,(float frame, IScriptActivitySite site) =>
        { action.Invoke();
         return ScriptActivityStatus.Done;});
        }

        public static void Rectify()
        {
            (Main as MechanicOnCall.MainScript).RectifyMemoryCulture();
        }

        public static void StepForward()
        {
            var player = GTA.Game.Player.Character;
            // Sends the character on a nav-mesh walk to the point 0.75 ahead of it.
            player.Task.FollowNavMeshTo(player.ForwardOf(0.75f),null,-1,0.25f,(FollowNavMeshFlags)1024,40000f);
        }

        /// <summary>
        /// The Goto, capture, tour and box helpers position themselves with this entity rather than
        /// with the character.
        /// </summary>
        public static GTA.Entity GetPlayerEntity()
        {
            return GTA.Game.Player.GetTeleportEntity();
        }
        public static GTA.RadioStation GetLastRadioStation()
        {
            return GTA.Game.Player.GetLastRadioStation();
        }
        /// <summary>
        /// Writes one line per worker: its index and name, with "(Unnabled)" when the name is null.
        /// The default worker's line starts with the ~y~ marker. Then come the priority, a class of
        /// Vital or Daemon, and the first matching status in the order continuable, aborted,
        /// paused, no-work.
        /// </summary>
        public static string BebopSummary
        {
            get
            {
                var b = new System.Text.StringBuilder();
                b.Append("\n");
                for (int i = 0; i < Bebop.WorkerCount; i++)
                    {
                        var worker = Bebop[i];
                        string name = worker.Name ?? "(Unnabled)";
                        if(worker == Bebop.DefaultWorker) {b.Append("~y~");}
                        b.Append($"{i}:{name} ");
                        b.Append($"priority={worker.Priority} ");
                        if (worker.IsVital) {b.Append($"class=Vital ");}
                        else if(worker.IsDaemon) {b.Append($"class=Daemon ");}
                        if(worker.IsContinuable) { b.Append($"status=~g~continuable ");}
                        else if(worker.IsAborted) { b.Append($"status=~r~aborted ");}
                        else if(worker.IsPaused) { b.Append($"status=paused ");}
                        else if(worker.IsDone) { b.Append($"status=no-work ");}
                        b.Append("\n");
                    }
                return b.ToString();
            }
        }
        /// <summary>
        /// Lists each activity's Name on its own line, after a leading newline.
        /// </summary>
        public static string ActivitySummary
        {
            get
            {
                var site = Activities;
                var builder = new StringBuilder();
                builder.Append("\n");
                for (int i = 0; i < site.Count; i++)
                {
                    builder.Append(site[i].Name+"\n");
                }
                return builder.ToString();
            }
        }

        public static void SendTextMessage()
        {
            // Schedules a phone text from the mechanic to the current player character. It carries
            // a FromMechanic=True meta entry and is delivered through DeliverOnTimeout(6000).
            Main.MessageSchedule.Add((FutureMessageExpression message)=>
            {
                message
                .OfType(FutureMessageType.PhoneText)
                .Meta("FromMechanic","True")
                .From(Main.MechanicSpec.Name)
                .To(Main.CharacterWatch.PlayerCharacter)
                .Body($"This is a random number {RNG.Next(1,100)}")
                .DeliverOnTimeout(6000);
            });
        }

        public static void Goto(string coords)
        {

            // Does nothing when the string does not parse as a spawn point.
            if (SpawnPoint.TryParse(coords,out var point))
            { point.SendHere(GetPlayerEntity(),0); }
        }

        public static void Goto(SpawnPoint point)
        {
            if (point == null) {return;}
            point.SendHere(GetPlayerEntity(),0);
        }

        public static void Goto(float x, float y, float z, float heading)
        {
            var point = new SpawnPoint(x,y,z,heading);
            point.SendHere(GetPlayerEntity(),0);
        }

        /// <summary>
        /// With no key, this picks the auto shop point nearest the entity, passing its position for
        /// both arguments; an unknown key moves nothing. Unlike Goto, it sets Position and Heading
        /// directly instead of calling SendHere.
        /// </summary>
        public static void GotoShop(string key = null)
        {
            var player = GetPlayerEntity();
            ModLib.SpawnPoint point = null;
            if (key == null)
            { point = Main.Insurance.GetAutoShopPointNearestPosition(player.Position,player.Position); }
            else
            {
                var dict = Main.Insurance.AutoShopSpawnPoints;
                if (dict.ContainsKey(key))
                { point = dict[key]; }
            }
            if (point == null) {return;}
            player.Position = point.Position;
            player.Heading = point.Heading;
        }
        /// <summary>
        /// Uses the same lookup rules as GotoShop, applied to the parking spawn points.
        /// </summary>
        public static void GotoParking(string key = null)
        {
            var player = GetPlayerEntity();
            ModLib.SpawnPoint point = null;
            if (key == null)
            { point = Main.Insurance.GetParkingPointNearestPosition(player.Position,player.Position); }
            else
            {
                var dict = Main.Insurance.ParkingSpawnPoints;
                if (dict.ContainsKey(key))
                { point = dict[key]; }
            }
            if (point == null) {return;}
            player.Position = point.Position;
            player.Heading = point.Heading;
        }
        
        /// <summary>
        /// All arguments pass straight through to ShowDictBlips, and radius defaults to 1000.
        /// </summary>
        public static void ShopBlips(string keyMatch = null, GTA.Entity entity = null, float radius = 1000f)
        {
            
            ShowDictBlips(Main.Insurance.AutoShopSpawnPoints,keyMatch, entity, radius);
        }

        public static void ParkingBlips(string keyMatch = null, GTA.Entity entity = null, float radius = 1000f)
        {
            ShowDictBlips(Main.Insurance.ParkingSpawnPoints,keyMatch, entity, radius);
        }
        
        /// <summary>
        /// Creates one blip per garage option at its main entry, with the sprite and name taken
        /// from GarageVisit, then has Bebop remove them.
        /// </summary>
        public static void GarageBlips()
        {
            var insurance = Main.Insurance;
            var blips = new List<GTA.Blip>();

            foreach (var pair in insurance.GarageOptions)
            {
                ModLib.SpawnPoint point = pair.Value.GetMainEntry();
                Vector3 position = point.Position;
                GTA.Blip blip = GTA.World.CreateBlip(position);
                blip.Sprite = Main.GarageVisit.GarageSprite;
                blip.Color = (GTA.BlipColor)66;
                blip.Name = Main.GarageVisit.GarageName;
                blip.CategoryType = (GTA.BlipCategoryType)1;
                blip.DisplayType = (GTA.BlipDisplayType)3;
                blips.Add(blip);
            }
            // The closure captures this list, so the worker deletes exactly these blips after
            // Wait(5000).
            Bebop.Perform((Start)=>
            {
                Start.Wait(5000f).Do((c)=>
                {
                    foreach (var blip in blips)
                    { blip.Delete(); }
                });
            });
        }


        /// <summary>
        /// Appends one row of zone,desc,X,Y,Z,heading,interiorId to CapturedInteriors.csv. An
        /// interior id of 0 writes nothing, and desc is written as is, so a comma in it adds a
        /// column.
        /// </summary>
        public static void CaptureInterior(string desc = "")
        {
            var player = GetPlayerEntity();
            int id = player.GetCurrentInteriorId();
            if (id == 0) { return; }
            string zone = GTA.World.GetZoneLocalizedName(player.Position);
            var builder = new System.Text.StringBuilder();
            builder.Append(zone+",");
            builder.Append(desc+",");
            builder.Append($"{player.Position.X},");
            builder.Append($"{player.Position.Y},");
            builder.Append($"{player.Position.Z},");
            builder.Append($"{player.Heading},");
            builder.Append($"{id}\n");
            File.AppendAllText(Path.Combine(Main.BaseDirectory,"CapturedInteriors.csv"),builder.ToString());
        }

        public static float LaptopDistance()
        {
            var player = GetPlayerEntity();
            var prop = GTA.World.GetClosestProp(player.Position, 100f, new GTA.Model[] {"prop_laptop_01a"});
            // Returns 0 both when no laptop prop is within 100 and when one sits exactly at the
            // entity's position.
            if (prop == null) { return 0f; }
            return player.Position.DistanceTo(prop.Position);
        }
        public static void Laptop()
        {
            GTA.Ped player = GTA.Game.Player.Character;
            float distance = 0.75f;
            // The offset is forward plus up scaled by 0.75. For example, forward (0,1,0) and up
            // (0,0,1) place the laptop 0.75 ahead and 0.75 above, facing the character's heading.
            Vector3 laptopSpawnPos = player.Position + (player.ForwardVector+player.UpVector) * distance;
            var laptop = GTA.World.CreateProp("prop_laptop_01a",laptopSpawnPos,false,true);
            laptop.Heading = player.Heading;
        }

        /// <summary>
        /// Loads the interior and sets its ambient radio from player data before teleporting. A ped
        /// goes to the on-foot arrival point when the interior has one; anything else, including a
        /// vehicle, goes to ParkingSpots[spot]. The gameplay camera is then pointed straight ahead.
        /// </summary>
        public static void GotoGarage(GarageInteriorSpec interior, int spot = 0)
        {
            GTA.Entity entity = GetPlayerEntity();
            interior.Load();
            interior.SetAmbientRadioStation(PlayerData.GarageRadioStation);
            if (entity.EntityType == GTA.EntityType.Ped && interior.ArrivalPointOnFoot != null)
            { entity.Teleport(interior.ArrivalPointOnFoot); }
            else {entity.Teleport(interior.ParkingSpots[spot]);}
            GameplayCameraUtils.LookDeadAhead();
        }
        public static void Goto10Car()
        { GotoGarage(MechanicOnCall.GarageInteriorLibrary.Basic10Car); }
        public static void Goto5Car()
        { GotoGarage(MechanicOnCall.GarageInteriorLibrary.Nice5Car); }
        public static void Goto2Car()
        { GotoGarage(MechanicOnCall.GarageInteriorLibrary.Basic2Car); }

        /// <summary>
        /// Unloads each interior handle and removes each IPL that the Nice5Car interior lists for
        /// unloading.
        /// </summary>
        public static void Fix6()
        {
            var interior = MechanicOnCall.GarageInteriorLibrary.Nice5Car;
            
            foreach (var id in interior.UnloadInteriorId)
            { GTA.InteriorProxy.FromHandle(id).Unload(true); }
            
            foreach (var name in interior.UnloadIPL)
            { ModLib.IPLProxy.FromIPL(name).Remove(); }
        }
        public static void NoLastVehicle()
        { GTA.Game.Player.Character.ForgetLastVehicle(); }
        
        
        /// <summary>
        /// Draws guide lines between up to four corners. Corner 1 is the entity position when
        /// drawing starts; G records corners 2, 3 and 4 in order, and B clears them newest first.
        /// Vector3.Zero marks an unset corner, so a corner captured exactly at the origin counts as
        /// unset.
        /// </summary>
        public class BoxUtil
        {
            private bool IsActive = false;
            private Vector3 BoxCorner1 = Vector3.Zero;
            private Vector3 BoxCorner2 = Vector3.Zero;
            private Vector3 BoxCorner3 = Vector3.Zero;
            private Vector3 BoxCorner4 = Vector3.Zero;
            private Selvedex.Bebop.Worker BoxWorker;
            
            private void OnKey(object sender, System.Windows.Forms.KeyEventArgs args)
            {
                if (!IsActive) return;
                if (args.KeyCode == System.Windows.Forms.Keys.G)
                {
                    Vector3 position = Runtime.GetPlayerEntity().Position;
                    // Each press fills only the first empty corner; once all four are set, G does
                    // nothing.
                    if (BoxCorner2 == Vector3.Zero) {BoxCorner2 = position; return;}
                    if (BoxCorner3 == Vector3.Zero) {BoxCorner3 = position; return;}
                    if (BoxCorner4 == Vector3.Zero) {BoxCorner4 = position; return;}
                }
                else if (args.KeyCode == System.Windows.Forms.Keys.B)
                {
                    // B never clears corner 1; only Draw(false) resets it.
                    if (BoxCorner4 != Vector3.Zero) {BoxCorner4 = Vector3.Zero; return;}
                    if (BoxCorner3 != Vector3.Zero) {BoxCorner3=Vector3.Zero; return;}
                    if (BoxCorner2 != Vector3.Zero) {BoxCorner2=Vector3.Zero;}
                }
            }
            /// <summary>
            /// Asking for the current state does nothing. Turning off clears all corners, aborts
            /// and drops the worker, and unhooks keys. Turning on records corner 1, hooks keys and
            /// starts a worker that redraws on every cycle.
            /// </summary>
            public void Draw(bool toggle)
            {
                if (IsActive == toggle) {return;}
                if (IsActive && !toggle)
                {
                    IsActive = false;
                    BoxCorner1 = Vector3.Zero;
                    BoxCorner2 = Vector3.Zero;
                    BoxCorner3 = Vector3.Zero;
                    BoxCorner4 = Vector3.Zero;
                    BoxWorker.Abort();
                    BoxWorker = null;
                    ((GTA.Script)Runtime.Main).KeyDown -= OnKey;
                }
                else if (!IsActive)
                {
                    if (toggle)
                    {
                        IsActive = true;
                        Vector3 position = Runtime.GetPlayerEntity().Position;
                        BoxCorner1 = position;
                        ((GTA.Script)Runtime.Main).KeyDown += OnKey;

                        System.Drawing.Color[] colors =
                        {   System.Drawing.Color.White, System.Drawing.Color.Yellow,
                            System.Drawing.Color.Green, System.Drawing.Color.Blue,
                            System.Drawing.Color.Red, System.Drawing.Color.HotPink
                        };
                        BoxWorker = Runtime.Bebop.Perform((start)=>
                        {
                            start.Cycle(0).Do((c)=>
                            {
                                Vector3 position = Runtime.GetPlayerEntity().Position;
                                // The index is CycleCount modulo colors.Length-1, which is 5, so
                                // cycle 7 uses index 2, Green.
                                System.Drawing.Color color = colors[c.CycleCount % (colors.Length-1)];

                                // Each unset corner is replaced by the live entity position, so
                                // the outline follows the entity. With three corners set, the
                                // shape closes back to corner 1 through the entity; with four set,
                                // it is a fixed closed loop.
                                if (BoxCorner2 == Vector3.Zero)
                                { World.DrawLine(BoxCorner1, position, color); 
                                }
                                else if (BoxCorner3 == Vector3.Zero)
                                {
                                    World.DrawLine(BoxCorner1, BoxCorner2, color);
                                    World.DrawLine(BoxCorner2, position, color);
                                }
                                else if (BoxCorner4 == Vector3.Zero)
                                {
                                    World.DrawLine(BoxCorner1, BoxCorner2, color);
                                    World.DrawLine(BoxCorner2, BoxCorner3, color);
                                    World.DrawLine(BoxCorner3, position, color);
                                    World.DrawLine(BoxCorner1, position, color);
                                }
                                else
                                {
                                    World.DrawLine(BoxCorner1, BoxCorner2, color);
                                    World.DrawLine(BoxCorner2, BoxCorner3, color);
                                    World.DrawLine(BoxCorner3, BoxCorner4, color);
                                    World.DrawLine(BoxCorner1, BoxCorner4, color);
                                }
                            });
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Single shared instance used by DrawBox.
        /// </summary>
        private static readonly BoxUtil Box = new BoxUtil();
       public static void DrawBox(bool toggle) 
       { Box.Draw(toggle); }
       

       /// <summary>
       /// Uses the same row layout as CaptureInterior without the interior id, appended to
       /// CapturedPoints.csv.
       /// </summary>
       public static void CapturePointCSV(string desc = "")
       {
           var entity = GetPlayerEntity();
           string zone = GTA.World.GetZoneLocalizedName(entity.Position);
           var builder = new System.Text.StringBuilder();
           builder.Append(zone+",");
           builder.Append(desc+",");
           builder.Append($"{entity.Position.X},");
           builder.Append($"{entity.Position.Y},");
           builder.Append($"{entity.Position.Z},");
           builder.Append($"{entity.Heading}\n");
           File.AppendAllText(Path.Combine(Main.BaseDirectory,"CapturedPoints.csv"),builder.ToString());
       }
       /// <summary>
       /// Records the zone, position and heading of the laptop prop closest to the entity within
       /// 100, in the same file and layout as CapturePointCSV.
       /// </summary>
       public static void CaptureLaptopCSV(string desc = "")
       {
           GTA.Entity entity = GetPlayerEntity();
           var prop = GTA.World.GetClosestProp(entity.Position, 100f, new GTA.Model[] {"prop_laptop_01a"});
           string zone = GTA.World.GetZoneLocalizedName(prop.Position);
           var builder = new System.Text.StringBuilder();
           builder.Append(zone+",");
           builder.Append(desc+",");
           builder.Append($"{prop.Position.X},");
           builder.Append($"{prop.Position.Y},");
           builder.Append($"{prop.Position.Z},");
           builder.Append($"{prop.Heading}\n");
           File.AppendAllText(Path.Combine(Main.BaseDirectory,"CapturedPoints.csv"),builder.ToString());
       }
       
       
       public static GTA.Ped M = null;
       public static void SpawnMechanic()
       {
           // The spawn runs later inside an activity added with 100 first. It creates the ped 5
           // ahead of the character, turned to face it (heading minus 180), applies the mechanic
           // configuration and style, and stores the ped in M.
           Activities.Add(100f,(float frame, IScriptActivitySite site) =>
           {
               GTA.Ped player = GTA.Game.Player.Character;
               var mechanic = Main.MechanicSpec;
               var data = Main.GetPlayerData();
               GTA.Ped spawnMechanic = World.CreatePed(new GTA.Model(Main.MechanicSpec.Model),player.ForwardOf(5),player.Heading-180);
               Main.MechanicVisit.ConfigureMechanicPed(spawnMechanic,mechanic,data);
               spawnMechanic.IsPersistent = false;
               spawnMechanic.IsVisible = true;
               Main.MechanicSpec.Style.ApplyTo(spawnMechanic);
               spawnMechanic.Task.StandStill(-1);
               M = spawnMechanic;
               return ScriptActivityStatus.Done;
           });
       }

       /// <summary>
       /// Holds the last build captured by CaptureBuild; DiffBuild compares the current vehicle
       /// against it.
       /// </summary>
       public static ModLib.VehicleBuild CapturedBuild = null;
       public static void CaptureBuild()
       {
           var player = Runtime.GetPlayerEntity();
           // A capture happens only when the entity is a vehicle; otherwise the earlier capture
           // stays.
           if (player is GTA.Vehicle vehicle)
           { CapturedBuild = ModLib.VehicleBuild.Capture(vehicle); }
       }

       public static string DiffBuild()
       {
           var player = Runtime.GetPlayerEntity();
           GTA.Vehicle vehicle = player as GTA.Vehicle;
           if (vehicle == null) { return "Not in vehicle"; }
           int index = 0;
           // With no captured build, ?? false turns the result into "No difference". On a
           // difference, GetDifferenceDetails breaks the index into a build item, mod and extra,
           // and a null mod or extra prints as None.
           if (CapturedBuild?.DiffersWith(vehicle, out index)??false)
           {
               ModLib.VehicleBuild.GetDifferenceDetails(index,out var buildItem, out var mod, out var extra);
               return $"index:{index} buildItem:{buildItem} mod:{mod?.ToString() ?? "None"} extra:{extra?.ToString() ?? "None"}";
           }
           return "No difference";
       }
       public static string VehicleSize()
       {
           var player = Runtime.GetPlayerEntity();
           if (player is GTA.Vehicle vehicle)
           {
               vehicle.TryGetSize3(out var size);
               return $"Height:{size.Height} Width:{size.Width} Length:{size.Length}";
           }

           // Returns an empty string when the entity is not a vehicle.
           return "";
       }

       public static void WritePolicyLookup()
       {
           // Creates a new data file, saves the policy lookup into it under "Policies" using the
           // active memory culture, then writes the file.
           var writer = ModLib.DataFile.CreateNew(Path.Combine(Main.BaseDirectory,"PolicyLookup.SAV"));
           Main.Insurance.PolicyHolderLookup.Save(writer,"Policies", MechanicOnCall.MemoryCulture.Active);
           writer.Save();
       }

       public static bool IsInsured()
       {
           var player = Runtime.GetPlayerEntity();
           // Returns false unless the entity is an existing vehicle; otherwise the result is
           // whether the lookup holds that vehicle's model-plate key.
           if (player is not GTA.Vehicle vehicle || !vehicle.Exists())
           { return false; }
           return Main.Insurance.PolicyHolderLookup.ContainsKey(MechanicOnCall.Policy.GetModelPlateKey(vehicle));
       }
    }
}
