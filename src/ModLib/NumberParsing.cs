using System.Globalization;

namespace Selvedex.ModLib
{
    /// <summary>
    /// Global variables that help parsing various number (-string) types.
    /// </summary>
    [System.CLSCompliant(true)]
    public static class NumberParsing
    {
        /// <summary>Number style largely dependent on CultureInfo, can support NaN, NegativeInfinity, PosInfinity and scientific numbers</summary>
        public static NumberStyles Float = NumberStyles.Float;

        /// <summary>Number style largely dependent on CultureInfo, can support negative sign followed by decimals</summary>
        public static NumberStyles Int = NumberStyles.Integer;
    }//class NumberParsing

}
