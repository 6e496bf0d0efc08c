using System;
using GTA.Math;

namespace Selvedex.ModLib;

/// <summary>
/// Provides a way to serialize and deserialize a Vector3 position.
/// </summary>
public static class Vector3Format
{
	#region Static

	/// <summary>
	/// Converts a Vector3 to a string.
	/// </summary>
	/// <param name="vector"></param>
	/// <param name="formatter"></param>
	/// <returns></returns>
	public static string ToString(Vector3 vector, IFormatProvider formatter) => vector.X.ToString(formatter) + "/" + vector.Y.ToString(formatter) + "/" + vector.Z.ToString(formatter);

	/// <summary>
	/// Converts a string to a Vector3 or returns false if the string was not in the right format and no vector was created.
	/// </summary>
	/// <param name="str"></param>
	/// <param name="formatter"></param>
	/// <param name="vector"></param>
	/// <returns></returns>
	public static bool TryParse(string str, IFormatProvider formatter, out Vector3 vector)
	{
		// The out vector is zero on every failure path.
		vector = Vector3.Zero;
		if (string.IsNullOrEmpty(str))
			return false;

		// Exactly three slash-separated parts are required; '1/2' or '1/2/3/4' fails.
		string[] s = str.Split('/');
		if (s.Length != 3)
			return false;

		// All three parts must parse; the first failure returns false with the zero vector.
		if (!float.TryParse(s[0], NumberParsing.Float, formatter, out float t))
			return false;
		if (!float.TryParse(s[1], NumberParsing.Float, formatter, out float u))
			return false;
		if (!float.TryParse(s[2], NumberParsing.Float, formatter, out float v))
			return false;

		vector = new Vector3(t, u, v);
		return true;
	}
	#endregion
}
