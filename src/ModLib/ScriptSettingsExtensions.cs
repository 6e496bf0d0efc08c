/*
 * Stores colors, vectors and long strings in script settings as text and reads them back, using
 * the given default when stored text can't be parsed. Long strings are Base64-encoded and split
 * across keys named baseName0, baseName1 and so on. The reader joins consecutive keys until one is
 * missing or blank, and the writer blanks the key after its last chunk so leftovers from a longer
 * earlier value are not read.
 */
using GTA;
using GTA.Math;
using Selvedex.Core;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Selvedex.ModLib
{
    public static class ScriptSettingsExtensions
    {
        /// <summary>
        /// Eight digits keep all four ARGB bytes, so opaque red is written as FFFF0000.
        /// </summary>
        private const string colorHexFormat = "X8"; // X is the "hexadecimal" format specifier

        public static Color GetColor(this ScriptSettings settings, string section, string name, Color defaultValue)
        {
            // Hex parsing takes the 8-digit text as raw bits, so FF000000, with the alpha high bit
            // set, becomes a negative int that FromArgb accepts.
            if (Int32.TryParse(settings.GetValue(section, name, defaultValue.ToArgb().ToString(colorHexFormat)), NumberStyles.HexNumber, default, out int value))
                return Color.FromArgb(value);
            return defaultValue;
        }

        public static void SetColor(this ScriptSettings settings, string section, string name, Color value) =>
            settings.SetValue(section, name, value.ToArgb().ToString(colorHexFormat));

        public static Vector3 GetVector3(this ScriptSettings settings, string section, string name, Vector3 defaultValue) =>
            Vector3Format.FromString(settings.GetValue(section, name, Vector3Format.ToString(defaultValue))).GetValueOrDefault(defaultValue);

        public static void SetVector3(this ScriptSettings settings, string section, string name, Vector3 value) =>
            settings.SetValue(section, name, Vector3Format.ToString(value));

        public static string GetChunkedBase64String(this ScriptSettings settings, string section, string baseName, string defaultValue)
        {
            var sb = new StringBuilder();

            var i = 0;
            var name = $"{baseName}{i}";
            while (settings.ContainsKey(section, name))
            {
                var chunk = settings.GetValue(section, name, "");
                if (String.IsNullOrWhiteSpace(chunk))
                    break;
                sb.Append(chunk);
                i++;
                name = $"{baseName}{i}";
            }

            var result = sb.ToString();
            if (String.IsNullOrWhiteSpace(result))
                return defaultValue;
            return result.SafeDecodeFromBase64() ?? defaultValue;
        }

        public static void SetChunkedBase64String(this ScriptSettings settings, string sectionName, string baseName, string data, int chunkSize = 128)
        {
            if (!String.IsNullOrWhiteSpace(data))
            {
                var base64 = data.SafeEncodeToBase64();
                if (base64 != null)
                {
                    var chunks = base64.ToChunks(chunkSize).ToArray();
                    for (int i = 0; i < chunks.Length; i++)
                        settings.SetValue(sectionName, $"{baseName}{i}", chunks[i]);
                    // With three chunks stored before and one now, key 1 is blanked, so the reader
                    // stops there and never reaches the old key 2.
                    if (settings.ContainsKey(sectionName, $"{baseName}{chunks.Length}"))
                        settings.SetValue(sectionName, $"{baseName}{chunks.Length}", "");
                    return;
                }
            }
            // Empty data or a failed encode blanks key 0, so the reader returns its default.
            settings.SetValue(sectionName, baseName + "0", "");
        }

    }
}
