using System;
using System.Globalization;

namespace Selvedex.ModLib
{
    /// <summary>Extension useful for SaveData</summary>
    [System.CLSCompliant(true)]
    public static class CultureInfoExtensions
    {
        public static string GetName(this CultureInfo culture) {
            string result = culture.Name;
            // When Name is empty, as for the invariant culture, the two-letter language name is
            // used instead.
            if (string.IsNullOrEmpty(result)) {
                result = culture.TwoLetterISOLanguageName;
            }
            return result;
        }
    }//class CultureInfoExtensions


    /// <summary>A standard for use when saving culture-sppecific data onto a portable class, like XML.</summary>
    public static class DataCultures
    {
        /// <summary>
        /// Captured once when the class is first used. Later changes to CurrentCulture are not
        /// seen.
        /// </summary>
        public static readonly CultureInfo LocalDefault = CultureInfo.CurrentCulture;

        public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// useUserOverride is false, so the user's regional settings cannot change these formats.
        /// </summary>
        public static readonly CultureInfo GTAUS = new CultureInfo("en-US", false); //That is the default in GTA V.

        public static readonly CultureInfo Origin = new CultureInfo("en-US", false);

        public static readonly string DefaultFormat = "";
    }//class DataCultures

}
