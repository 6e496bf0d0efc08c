// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
using System;
using System.Globalization;

namespace GTA.Math
{
	public struct Vector3 : IEquatable<Vector3>
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 Zero => new Vector3(0f, 0f, 0f);
		public static Vector3 One => new Vector3(1f, 1f, 1f);

		public readonly float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

		public readonly Vector3 Normalized
		{
			get
			{
				float length = Length();
				return length == 0f ? Zero : new Vector3(X / length, Y / length, Z / length);
			}
		}

		public readonly float DistanceTo(Vector3 position) => (position - this).Length();

		// Heading in degrees, 0 facing north (+Y), turning counter-clockwise.
		public readonly float ToHeading()
		{
			float heading = (float)(System.Math.Atan2(-X, Y) * 180.0 / System.Math.PI);
			return heading < 0f ? heading + 360f : heading;
		}

		public static Vector3 operator +(Vector3 left, Vector3 right) => new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
		public static Vector3 operator -(Vector3 left, Vector3 right) => new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
		public static Vector3 operator *(Vector3 vector, float scale) => new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
		public static bool operator ==(Vector3 left, Vector3 right) => left.Equals(right);
		public static bool operator !=(Vector3 left, Vector3 right) => !left.Equals(right);

		public readonly bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
		public override readonly bool Equals(object obj) => obj is Vector3 other && Equals(other);
		public override readonly int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);

		public override readonly string ToString() => string.Format(CultureInfo.CurrentCulture, "X:{0} Y:{1} Z:{2}", X, Y, Z);
	}
}
