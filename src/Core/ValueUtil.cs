/*
 * Clamps a float or int into an inclusive range, testing min first, so when min exceeds max,
 * values below min return min.
 */
namespace Selvedex.Core
{
    public static class ValueUtil
    {
        public static float Bounded(this float value, float min, float max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static int Bounded(this int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }
}
