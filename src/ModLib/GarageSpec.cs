using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.UI;
using Selvedex.Core;
using GMath = System.Math;
using GScreen = GTA.UI.Screen;
using GWorld = GTA.World;
using GHash = GTA.Native.Hash;
using GNative = GTA.Native.Function;

namespace Selvedex.ModLib;

/// <summary>
/// Defines attributes on a Garage.
/// </summary>
public sealed class GarageSpec
{
	#region Metadata

	/// <summary>
	/// The show-on-map title, not to be displayed with <see cref="LocationPhrase"/>.
	/// </summary>
	public string LocationLine;

	/// <summary>
	/// The way to type or say the name, with articles and other locators to support phrases.
	/// </summary>
	/// <remarks>May be null if <see cref="LocationLine"/> is usable.</remarks>
	public string LocationPhrase;

	/// <summary>
	/// The zone name is this is on real coordinates and not the interior instance. May be null.
	/// </summary>
	public string Zone => World.GetZoneLocalizedName(GetMainEntry().Position);

	/// <summary>
	/// A simple name of <see cref="Type"/> to speak. (ex: low end, with spaces)
	/// </summary>
	public string TypeTerm => Type.ToString().SpacedWordsFromCamelCase();

	/// <summary>
	/// What stereotype the garage is about.
	/// </summary>
	public GarageType Type;


	#endregion

	#region Facilities and Setup

	/// <summary>
	/// A specification of the interior.
	/// </summary>
	public GarageInteriorSpec Interior;
	#endregion

	#region Exit and entry
	/// <summary>
	/// The only/primary ways to enter the garage from the map.
	/// </summary>
	public List<GaragePortal> EntryPoints;

	/// <summary>
	/// The only/primary ways to leave the garage.
	/// </summary>
	public List<GaragePortal> ExitPoints;

	/// <summary>
	/// Gets the first exit point that's not an on-foot only exit.
	/// </summary>
	/// <returns></returns>
	public GaragePortal GetMainExit()
	{
		// Order matters: the first exit in the list that allows vehicles wins, and null is
		// returned when every exit is on-foot only or the list is empty.
		foreach (GaragePortal exit in ExitPoints)
		{
			if (!exit.IsOnFootOnly)
				return exit;
		}
		return null;
	}

	/// <summary>
	/// Gets the on-foot only exit that can be used
	/// only by going on-foot.
	/// </summary>
	/// <returns></returns>
	public GaragePortal GetOnFootOnlyExit()
	{
		// Returns the first on-foot only exit, or null when none exists.
		foreach (GaragePortal exit in ExitPoints)
		{
			if (exit.IsOnFootOnly)
				return exit;
		}
		return null;
	}

	/// <summary>
	/// Gets the first and main entry point that's not an on-foot only exit.
	/// </summary>
	/// <returns></returns>
	public GaragePortal GetMainEntry()
	{
		// Zone depends on this; when every entry is on-foot only the null return makes Zone throw
		// on Position.
		foreach (GaragePortal entry in EntryPoints)
		{
			if (!entry.IsOnFootOnly)
				return entry;
		}
		return null;
	}

	/// <summary>
	/// Gets the on-footn only entry from the outside that can be used by walking.
	/// </summary>
	/// <returns></returns>
	public GaragePortal GetOnFootOnlyEntry()
	{
		// Returns the first walkable-only entry in list order, or null.
		foreach (GaragePortal entry in EntryPoints)
		{
			if (entry.IsOnFootOnly)
				return entry;
		}
		return null;
	}
	#endregion

	#region Spawn & Del points
	/// <summary>
	/// The coordinates by heading for a 'park car here' safezone marker.
	/// </summary>
	public SpawnPoint SafeParkPoint;

	/// <summary>
	/// The coordinates by heading for a 'park car here' safezone marker.
	/// </summary>
	public SpawnPoint DeliverParkPoint;

	#endregion
}
