namespace Selvedex.ModLib
{
    public static class DistanceUtil
    {
        /// <summary>
        /// 1 meter == 3.28084 feet
        /// </summary>
        public const float FEET_PER_METER = 3.28084f;

        /// <summary>
        /// Converts meters to an approximate whole number of feet.
        /// </summary>
        /// <param name="meters">Number of meters.</param>
        /// <returns>Number of feet.</returns>
        public static long GetApproxFeetFromMeters(float meters)
        {
            // Convert.ToInt64 rounds to nearest, with ties going to even. For example, 10 m is
            // 32.8084 ft, which gives 33.
            return System.Convert.ToInt64(meters * FEET_PER_METER);
        }
    }
    public static class GameDistance
    {
        /// <summary>
        /// Formats a distance in meters using the game's metric or imperial setting.
        /// </summary>
        /// <param name="distance">Distance in meters.</param>
        /// <returns>The formatted distance.</returns>
        public static string Format(float distance)
        {
            if (GTA.Native.Function.Call<bool>(GTA.Native.Hash.SHOULD_USE_METRIC_MEASUREMENTS))
            {
                float kilometers = distance / 1000;
                // Below 1 km the value is shown in whole meters: 850.4 gives "850m" and 1500 gives
                // "1.50km". N formatting uses the current culture's separators.
                if (kilometers < 1) return string.Format("{0:N0}m", distance);
                return string.Format("{0:N2}km", kilometers);
            }
            else
            {
                long feet = DistanceUtil.GetApproxFeetFromMeters(distance);
                // 5280 feet per mile. Miles come from the already rounded feet: 2000 m gives 6562
                // ft, which gives "1.24mi".
                float miles = feet / 5280f;
                if (miles < 1) return string.Format("{0:N0}ft", feet);
                return string.Format("{0:N2}mi", miles);
            }

        }
    }
}
