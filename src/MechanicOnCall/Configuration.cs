/*
 * Holds the mod's user settings as public fields with built-in defaults, and maps them to and from
 * one section of a settings data file. LoadSettings lets the base class read its own values first,
 * then reads each field using the field's current value as the fallback, and finally applies the
 * safe-mode overrides. SaveSettings writes the same keys back. Any value that safe mode forced at
 * load, such as the menu key or the notification flag, is therefore written out on the next save.
 */
using GTA.Math;
using GTA.UI;
using Selvedex.Core;
using Selvedex.ModLib;
using System.Windows.Forms;

namespace Selvedex.MechanicOnCall
{
    public sealed class Configuration : ModConfigProto
    {
        // diagnostics

        public float DiagInfoInterval = 500;

        public float DiagTextScale = 0.65F;

        public float UpdateTextScale = 0.8F;

        public Keys ForceMenuKey;

        public bool ForceMenuKeyShift;

        public bool ForceMenuKeyControl;

        public bool ForceMenuKeyAlt;

        /// <summary>
        /// Builds the key label for display, adding a "SHIFT-" prefix only when the Shift flag is
        /// set: F10 with Shift gives "SHIFT-F10", and an unset key gives "None".
        /// </summary>
        public string ForceMenuKeyDescriptor => (ForceMenuKeyShift ? "SHIFT-" : "") + ForceMenuKey.ToString();

        // display

        public byte MarkerOpacity = 32;

        // gameplay

        public bool SafeMode;

        public int WantedLevelUnpaid = 1;
        public int WantedLevelWasted = 2;
        public int WantedLevelTheft = 1;
        public bool DisableContactIcon = false;
        public bool DisableTheftDetection = false;

        public bool StartStopNotifications = true;

        public int DialDuration = 2000;

        public int InitSafetyWait = 2000;

        public bool CustomCharacterIgnorePay = true;

        public bool EnableMemoryRectify = true;


        public override void LoadSettings(DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            // The base class reads its settings first, so the safe-mode block below can override
            // base fields such as WriteLogFile and FrameTimerOption after they are loaded.
            base.LoadSettings(file, section, culture);
            ForceMenuKey = file.GetValue(section, "ForceMenuKey", ForceMenuKey);
            ForceMenuKeyShift = file.GetValue(section, "ForceMenuKeyShift", ForceMenuKeyShift);
            SafeMode = file.GetValue(section, "SafeMode", SafeMode);
            UpdateTextScale = file.GetValue(section, "UpdateTextScale", UpdateTextScale, culture);
            MarkerOpacity = file.GetValue(section, "MarkerOpacity", MarkerOpacity, culture);
            WantedLevelUnpaid = file.GetValue(section, "WantedLevelUnpaid", WantedLevelUnpaid, culture);
            WantedLevelWasted = file.GetValue(section, "WantedLevelWasted", WantedLevelWasted, culture);
            WantedLevelTheft = file.GetValue(section, "WantedLevelTheft", WantedLevelTheft, culture);
            DiagInfoInterval = file.GetValue(section, "DiagInfoInterval", DiagInfoInterval, culture);
            DiagTextScale = file.GetValue(section, "DiagTextScale", DiagTextScale, culture);
            StartStopNotifications = file.GetValue(section, "StartStopNotifications", StartStopNotifications);
            DialDuration = file.GetValue(section, "DialDuration", DialDuration, culture);
            InitSafetyWait = file.GetValue(section, "InitSafetyWait", InitSafetyWait, culture);
            DisableContactIcon = file.GetValue(section, "DisableContactIcon", DisableContactIcon);
            DisableTheftDetection = file.GetValue(section, "DisableTheftDetection", DisableTheftDetection);
            CustomCharacterIgnorePay = file.GetValue(section, "CustomCharacterIgnorePay", CustomCharacterIgnorePay);
            // This key uses a literal default of true instead of the field's current value, so a
            // missing key turns the feature on no matter what the field held before loading.
            EnableMemoryRectify = file.GetValue(section, "EnableMemoryRectify", true);

            // Safe mode runs after every read, so its values replace anything loaded above. It
            // assigns Shift+F10 only when no menu key was configured, so a user's own key is kept.
            if (SafeMode)
            {
                if (ForceMenuKey == Keys.None)
                {
                    ForceMenuKey = Keys.F10;
                    ForceMenuKeyShift = true;
                }
                WriteLogFile = true;
                StartStopNotifications = true;
                FrameTimerOption = FrameTimerOptions.SystemFrameTimer;
                DiagInfoInterval = 500;
            }
        }

        public override void SaveSettings(DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            // Mirrors LoadSettings: the base section first, then this class's keys in the same
            // order they are read.
            base.SaveSettings(file, section, culture);
            file.SetValue(section, "ForceMenuKey", ForceMenuKey);
            file.SetValue(section, "ForceMenuKeyShift", ForceMenuKeyShift);
            file.SetValue(section, "SafeMode", SafeMode);
            file.SetValue(section, "UpdateTextScale", UpdateTextScale, culture);
            file.SetValue(section, "MarkerOpacity", MarkerOpacity, culture);
            file.SetValue(section, "WantedLevelUnpaid", WantedLevelUnpaid, culture);
            file.SetValue(section, "WantedLevelWasted", WantedLevelWasted, culture);
            file.SetValue(section, "WantedLevelTheft", WantedLevelTheft, culture);
            file.SetValue(section, "DiagInfoInterval", DiagInfoInterval, culture);
            file.SetValue(section, "DiagTextScale", DiagTextScale, culture);
            file.SetValue(section, "StartStopNotifications", StartStopNotifications);
            file.SetValue(section, "DialDuration", DialDuration, culture);
            file.SetValue(section, "InitSafetyWait", InitSafetyWait, culture);
            file.SetValue(section, "DisableContactIcon", DisableContactIcon);
            file.SetValue(section, "DisableTheftDetection", DisableTheftDetection);
            file.SetValue(section, "CustomCharacterIgnorePay", CustomCharacterIgnorePay);
            // The key is written only when the feature is off. Together with the true default on
            // load, an absent key means the feature is enabled.
            if (!EnableMemoryRectify)
            {
                file.SetValue(section, "EnableMemoryRectify", false);
            }
        }
    }
}
