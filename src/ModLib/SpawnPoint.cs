using System;
using GTA;
using GTA.Math;
using Selvedex.Core;

namespace Selvedex.ModLib;

/// <summary>
/// Provides a reusable spawn point.
/// </summary>
public partial class SpawnPoint
{
	/// <summary>
	/// The point's position.
	/// </summary>
	public readonly Vector3 Position;

	/// <summary>
	/// The heading direction towards or from the position.
	/// </summary>
	public readonly float Heading;

	private static readonly string[] PARSE_SLASH = new string[] { "/" };
	private static readonly string[] PARSE_COMMASPACE = new string[] { ", " };

	#region Default Options
	private const float DEFAULT_NEAR_RADIUS = 10f;
	private const float DEFAULT_IN_VIEW_RADIUS = 5f;

	#endregion Default Options
	#region Constructor

	/// <summary>
	/// Creates a spawn point from X/Y.
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="z"></param>
	/// <param name="heading"></param>
	public SpawnPoint(float x, float y, float z, float heading)
	{
		Position = new Vector3(x, y, z);
		Heading = heading;
	}

	/// <summary>
	/// Creates a spawnpoint from a position vector.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="heading"></param>
	public SpawnPoint(Vector3 pos, float heading)
	{
		Position = pos;
		Heading = heading;
	}
	#endregion

	#region Formatting X/Y/Z/Heading

	/// <summary>
	/// Converts a string 'X/Y/Z/Heading' to a coordinate. Results in an undefined position if unsuccessful.
	/// </summary>
	/// <param name="text"></param>
	/// <param name="point"></param>
	/// <returns>Whether it was successful</returns>
	public static bool TryParse(string text, out SpawnPoint point)
	{
		return TryParse(text, DataCultures.LocalDefault, out point);
	}

	/// <summary>
	/// Converts a string 'X/Y/Z/Heading' to a coordinate. Results in an undefined position if unsuccessful. By default, <see cref="DataCultures.LocalDefault"/> is used.
	/// </summary>
	/// <param name="text"></param>
	/// <param name="formatter"></param>
	/// <param name="point"></param>
	/// <returns>Whether parsing was successful</returns>
	public static bool TryParse(string text, IFormatProvider formatter, out SpawnPoint point)
	{
		point = null;
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		string[] s;
		// The slash form takes priority; text containing both separators is split by slashes only.
		if (text.Contains(PARSE_SLASH[0]))
		{
			s = text.Split(PARSE_SLASH, System.StringSplitOptions.None);
			if (s.Length != 4)
			{
				return false;
			}
		}
		else if (text.Contains(PARSE_COMMASPACE[0]))
		{
			// The comma form needs a space after each comma, e.g. '1, 2, 3, 90'.
			s = text.Split(PARSE_COMMASPACE, System.StringSplitOptions.None);
			if (s.Length != 4)
			{
				return false;
			}
		}
		else
		{
			return false;
		}

		// Each component is parsed with the given culture, so the writer and reader must agree on
		// the decimal separator.
		if (float.TryParse(s[0], NumberParsing.Float, formatter, out float x) &&
			float.TryParse(s[1], NumberParsing.Float, formatter, out float y) &&
			float.TryParse(s[2], NumberParsing.Float, formatter, out float z) &&
			float.TryParse(s[3], NumberParsing.Float, formatter, out float h))
		{
			point = new SpawnPoint(x, y, z, h);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Converts the coordinate to the preferred 'X/Y/Z/Heading' format.
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return ToString(DataCultures.LocalDefault);
	}

	/// <summary>
	/// Converts the coordinate to the preferred 'X/Y/Z/Heading' format with a specific formatter.
	/// </summary>
	/// <returns></returns>
	public string ToString(IFormatProvider formatter)
	{
		// Always written with slashes, matching the first format TryParse accepts.
		return Position.X.ToString(formatter) + "/" + Position.Y.ToString(formatter) + "/" + Position.Z.ToString(formatter) + "/" + Heading.ToString(formatter);
	}
	#endregion

	#region Moves

	/// <summary>
	/// Uses this point's spawn to position the given entity.
	/// </summary>
	/// <param name="entity"></param>
	public void SendHere(Entity entity, float clearRadius = 0)
	{
		if (entity == null || !entity.Exists()) return;

		// The area is cleared only when the entity is farther away than the radius, so a nearby
		// entity moves without clearing.
		if (clearRadius > 0)
		{
			if (entity.Position.DistanceTo(Position) > clearRadius)
				World.ClearArea(Position, clearRadius, true, false, false);
		}

		entity.Position = Position;
		entity.Heading = Heading;
	}

	/// <summary>
	/// Constructs a spawn point from an entity's position.
	/// </summary>
	/// <param name="entity"></param>
	/// <returns></returns>
	public static SpawnPoint FromPlacementOf(Entity entity)
	{
		return new SpawnPoint(entity.Position, entity.Heading);
	}

	/// <summary>
	/// Reverses this spawn point's heading.
	/// </summary>
	/// <returns></returns>
	public SpawnPoint ReverseHeading()
	{
		// The heading is not wrapped; 90 becomes -90 and 0 becomes -180.
		return new SpawnPoint(Position, Heading - 180f);
	}
	#endregion

	/// <summary>
	/// Works like <see cref="IsNear(Vector3, float)"/> but inverts the result.
	/// </summary>
	/// <param name="position"></param>
	/// <param name="distance"></param>
	/// <returns></returns>
	public bool IsAwayFrom(Vector3 position, float distance = DEFAULT_NEAR_RADIUS)
	{
		return !IsNear(position, distance);
	}

	/// <summary>
	/// Checks whether the camera is pointing in the general direction of this spawn point which
	/// can indicate if it's in front of the player within the specified distance of <paramref name="radius"/>.
	/// </summary>
	/// <param name="radius"></param>
	/// <returns></returns>
	public bool IsInView(float radius = DEFAULT_IN_VIEW_RADIUS)
	{
		// A zero or negative radius is always out of view.
		return radius > 0 && Position.IsScreenVisible(radius);
	}

	/// <summary>
	/// Checks whether the camera is pointing away from the general direction of this spawn point for the given distance.
	/// </summary>
	/// <param name="radius"></param>
	/// <returns></returns>
	public bool IsOutOfView(float radius = DEFAULT_IN_VIEW_RADIUS)
	{
		return !IsInView(radius);
	}
}
