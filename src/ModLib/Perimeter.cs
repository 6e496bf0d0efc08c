/*
 * Size3 stores a box's height, width and length as floats and converts to and from Vector3 with
 * width on X, length on Y and height on Z. Its text form is height/width/length joined by '/', and
 * TryParse reads that form back with the same format provider. Equality compares all three fields
 * exactly, while the ordering operators mix any-field and all-field tests.
 */
using System;
using GTA;
using GTA.Math;


namespace Selvedex.ModLib
{
    public struct Size3
    {
        public static Size3 Zero = new Size3(0.0f, 0.0f, 0.0f);

        public float Height;
        public float Width;
        public float Length;
        public Size3(float height, float width, float length)
        {
            Height = height;
            Width = width;
            Length = length;
        }

        /// <summary>
        /// Height goes on the vertical Z axis. ToSize3 below applies the inverse mapping, so a
        /// round trip keeps every value in its place.
        /// </summary>
        public Vector3 ToVector3()
        {
            return new Vector3(Width, Length, Height);
        }

        public bool Equals(Size3 other)
        {
            return Height == other.Height && Width == other.Width && Length == other.Length;
        }

        public override int GetHashCode()
        {
            // Combines the three field hashes with the multiplier 397, so sizes that are equal
            // field by field also hash alike.
            return ((((Height.GetHashCode() * 397) ^ Width.GetHashCode()) * 397) ^ Length.GetHashCode());
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Size3)obj);
        }

        public override string ToString()
        {
            return ToString(DataCultures.LocalDefault);
        }

        public string ToString(IFormatProvider formatter)
        {
            return Height.ToString(formatter) + "/" + Width.ToString(formatter) + "/" + Length.ToString(formatter);
        }

        public static bool TryParse(string text, out Size3 size)
        {
            return TryParse(text, DataCultures.LocalDefault, out size);
        }

        /// <summary>
        /// Returns false on null, empty text, any number of parts other than three, or any part
        /// that fails to parse, and size is then Size3.Zero. For example, "2/1/3" gives height 2,
        /// width 1 and length 3.
        /// </summary>
        public static bool TryParse(string text, IFormatProvider formatter, out Size3 size)
        {
            size = Size3.Zero;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            string[] dimensions = text.Split(new[]{ '/' });
            if (dimensions.Length != 3)
            {
                return false;
            }
            float height;
            if (!float.TryParse(dimensions[0], NumberParsing.Float, formatter, out height))
            {
                return false;
            }
            float width;
            if (!float.TryParse(dimensions[1], NumberParsing.Float, formatter, out width))
            {
                return false;
            }
            float length;
            if (!float.TryParse(dimensions[2], NumberParsing.Float, formatter, out length))
            {
                return false;
            }
            size = new Size3(height, width, length);
            return true;
        }

        public static bool operator ==(Size3 left, Size3 right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Size3 left, Size3 right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// True when any single dimension is larger. For (1,5,1) against (2,2,2), &gt; holds
        /// because width 5 exceeds 2, and (2,2,2) &gt; (1,5,1) also holds because height 2 exceeds
        /// 1.
        /// </summary>
        public static bool operator >(Size3 left, Size3 right)
        {
            return (left.Height > right.Height || left.Width > right.Width || left.Length > right.Length);
        }

        /// <summary>
        /// True only when every dimension is smaller, which makes &lt; the exact negation of &gt;=,
        /// just as &lt;= is the negation of &gt;.
        /// </summary>
        public static bool operator <(Size3 left, Size3 right)
        {
            return (left.Height < right.Height && left.Width < right.Width && left.Length < right.Length);
        }

        public static bool operator >=(Size3 left, Size3 right)
        {
            return (left.Height >= right.Height || left.Width >= right.Width || left.Length >= right.Length);
        }

        public static bool operator <=(Size3 left, Size3 right)
        {
            return (left.Height <= right.Height && left.Width <= right.Width && left.Length <= right.Length);
        }
    }


    public static class Size3Extensions
    {
        public static Size3 ToSize3(this Vector3 vector)
        {
            return new Size3(vector.Z, vector.X, vector.Y);
        }
    }
}
