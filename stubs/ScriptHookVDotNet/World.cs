// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// The world, the game and what the game would work out from its map (answered in the simplest way).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;
using StandIn;

namespace GTA
{
	public static class World
	{
		public static Weather NextWeather { get; } = Weather.Clear;

		public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => new Ped(model, position, heading);

		public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) => new Vehicle(model, position, heading);

		public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => new Prop(model, position, 0f);

		public static Blip CreateBlip(Vector3 position) => new Blip(null, position);

		public static Blip[] GetAllBlips(params BlipSprite[] blipTypes)
		{
			return Host.Blips.Where(b => blipTypes.Length == 0 || blipTypes.Contains(b.Sprite)).ToArray();
		}

		public static Vehicle[] GetAllVehicles(params Model[] models)
		{
			return Host.Entities.OfType<Vehicle>().Where(v => models.Length == 0 || models.Contains(v.Model)).ToArray();
		}

		public static Prop GetClosestProp(Vector3 position, float radius, params Model[] models)
		{
			return Host.Entities.OfType<Prop>()
				.Where(p => (models.Length == 0 || models.Contains(p.Model)) && p.Position.DistanceTo(position) <= radius)
				.OrderBy(p => p.Position.DistanceTo(position))
				.FirstOrDefault();
		}

		// The ray hits an entity (not the one ignored) whose body it passes through, the body taken as a round of half its
		// width; a ped sitting in a vehicle is inside that vehicle's body. The options are not told apart.
		public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectFlags options, Entity ignoreEntity = null)
		{
			Vector3 ray = target - source;
			float lengthSquared = ray.X * ray.X + ray.Y * ray.Y + ray.Z * ray.Z;
			foreach (Entity entity in Host.Entities)
			{
				if (entity == ignoreEntity || (entity is Ped ped && ped.IsInVehicle())) continue;
				Vector3 to = entity.Position - source;
				float along = lengthSquared == 0f ? 0f : System.Math.Max(0f, System.Math.Min(1f, (to.X * ray.X + to.Y * ray.Y + to.Z * ray.Z) / lengthSquared));
				entity.Model.GetDimensions(out Vector3 min, out Vector3 max);
				if (entity.Position.DistanceTo(source + ray * along) <= System.Math.Min(max.X - min.X, max.Y - min.Y) / 2f) return new RaycastResult(true);
			}
			return new RaycastResult(false);
		}

		public static Vector3 GetNextPositionOnStreet(Vector3 position, bool unoccupied = false) => position;

		public static bool GetGroundHeightExcludingProps(Vector3 position, out float height, GetGroundHeightMode mode = GetGroundHeightMode.Normal)
		{
			height = position.Z;
			return true;
		}

		public static string GetZoneLocalizedName(Vector3 position) => "Los Santos";

		// Clears what the game itself put there: entities nobody keeps, apart from the player and their vehicle.
		public static void ClearArea(Vector3 position, float radius, bool deleteProjectiles, bool leaveCarGenCars = false, bool clearLowPriorityPickupsOnly = false)
		{
			Ped character = Host.Player.Character;
			foreach (Entity entity in Host.Entities.ToArray())
			{
				if (entity.IsPersistent || entity == character || entity == character.LastVehicle) continue;
				if (entity.Position.DistanceTo(position) <= radius) entity.Delete();
			}
		}

		// Kept for this frame's picture (printed by the frame loop when it changes); the colour is left out of it.
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
			Host.DrawnLines.Add($"{start.X:0.0}, {start.Y:0.0}, {start.Z:0.0} to {end.X:0.0}, {end.Y:0.0}, {end.Z:0.0}");
		}

		public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color, bool bobUpAndDown = false)
		{
			// Drawn every frame: printed once for each place a marker shows at.
			string at = $"{pos.X:0.0}, {pos.Y:0.0}, {pos.Z:0.0}";
			Output.Changed("marker " + at, "marker", $"{type} at {at}");
		}
	}

	public sealed class RaycastResult
	{
		internal RaycastResult(bool didHit)
		{
			DidHit = didHit;
		}

		public bool DidHit { get; }
	}

	public static class PathFind
	{
		public static bool GetClosestVehicleNodePosition(Vector3 position, out Vector3 closestNodePosition,
			GetClosestVehicleNodeFlags flags = GetClosestVehicleNodeFlags.None, float zMeasureMult = 3f, float zTolerance = 0f)
		{
			closestNodePosition = position;
			return true;
		}

		// The n-th closest node lies n * 10 m north of the point.
		public static bool GetNthClosestVehicleNodePositionWithHeading(Vector3 position, int nthClosest, out Vector3 closestNodePosition, out float heading,
			out int numLanes, GetClosestVehicleNodeFlags flags = GetClosestVehicleNodeFlags.None, float zMeasureMult = 3f, float zTolerance = 0f)
		{
			closestNodePosition = position + new Vector3(0f, 10f * nthClosest, 0f);
			heading = 0f;
			numLanes = 2;
			return true;
		}
	}

	public sealed class InteriorProxy
	{
		InteriorProxy(int handle)
		{
			Handle = handle;
		}

		public int Handle { get; }

		public static InteriorProxy FromHandle(int handle) => handle == 0 ? null : new InteriorProxy(handle);

		// Each spot (to the metre) is its own interior.
		public static InteriorProxy GetInteriorProxyAt(Vector3 position)
		{
			int handle = ((int)System.Math.Round(position.X) * 73856093) ^ ((int)System.Math.Round(position.Y) * 19349663) ^ ((int)System.Math.Round(position.Z) * 83492791);
			return new InteriorProxy(handle == 0 ? 1 : handle);
		}

		// Nothing in the stand-in reads an interior's state, so these change nothing.
		public void Cap(bool toggle)
		{
		}

		public void Disable(bool toggle)
		{
		}

		public void PinInMemory()
		{
		}

		public void UnpinFromMemory()
		{
		}

		public void Refresh()
		{
		}

		public static bool operator ==(InteriorProxy left, InteriorProxy right) => left?.Handle == right?.Handle;
		public static bool operator !=(InteriorProxy left, InteriorProxy right) => !(left == right);
		public override bool Equals(object obj) => obj is InteriorProxy other && other.Handle == Handle;
		public override int GetHashCode() => Handle;
	}

	public sealed class PedHeadshot
	{
		readonly int handle;

		PedHeadshot(int handle)
		{
			this.handle = handle;
		}

		public bool IsReady => true;

		public static PedHeadshot Register(Ped ped) => ped != null && ped.Exists() ? new PedHeadshot(ped.Handle) : null;

		public Graphics.Txd GetTxdNoStatusCheck() => new Graphics.Txd("pedmugshot_" + handle);

		public static bool operator ==(PedHeadshot left, PedHeadshot right) => left?.handle == right?.handle;
		public static bool operator !=(PedHeadshot left, PedHeadshot right) => !(left == right);
		public override bool Equals(object obj) => obj is PedHeadshot other && other.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class Game
	{
		public static Player Player => Host.Player;
		public static int GameTime => Host.GameTime;
		public static int FrameCount => Host.CurrentFrame;
		public static float LastFrameTime => Host.FrameMs / 1000f;
		public static bool IsPaused => false;
		public static bool IsMissionActive
		{
			get => Host.Values.TryGetValue("IsMissionActive", out object active) && (bool)active;
			set => Host.Values["IsMissionActive"] = value;
		}
		public static Version FileVersion => new Version(1, 0, 3095, 0);

		public static bool IsControlEnabled(Control control) => !Host.AllControlsDisabled && !Host.DisabledControls.Contains(control);
		// A control disabled this frame keeps the game from acting on it, while the script still reads it.
		public static bool IsControlPressed(Control control) => Host.Controls.Contains(control);
		public static bool IsControlJustPressed(Control control) => Host.Controls.Contains(control);
		public static bool IsKeyPressed(Keys key) => Host.HeldKeys.Contains(key);

		public static void DisableControlThisFrame(Control control)
		{
			Host.DisabledControls.Add(control);
		}

		public static void DisableAllControlsThisFrame()
		{
			Host.AllControlsDisabled = true;
		}
	}

	public static class GameplayCamera
	{
		public static float RelativeHeading { get; set; }
		public static float RelativePitch { get; set; }
	}

	public static class Audio
	{
		public static void PlaySoundFrontendAndForget(string soundName)
		{
			Output.Print("sound", soundName);
		}

		public static void PlaySoundFrontendAndForget(string soundName, string setName)
		{
			Output.Print("sound", $"{soundName} ({setName})");
		}
	}
}
