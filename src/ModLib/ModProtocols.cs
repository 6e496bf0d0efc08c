/*
 * Declares the contracts that a mod's main script and its internals offer: a log host, a text UI
 * and its extended form, sound, settings load and save, and blip handling. IMainScriptProto joins
 * the log host, text UI and audio contracts. It adds identity and directory strings plus the
 * shared work site, activity group and watchers.
 */
using GTA;
using GTA.Graphics;
using GTA.Math;

using Selvedex.Bebop;
using Selvedex.Core;
using System.Drawing;
using System.Globalization;

namespace Selvedex.ModLib
{
    public interface IMainInternalsProto
    {
        IFrameTimer FrameTimer { get; set; }

        /// <summary>
        /// When no target is given, logging goes to File.
        /// </summary>
        void EnableLogging(
            bool reset, string starter, LoggingTarget target = LoggingTarget.File);
        void DisableLogging(string stopper);
        void SaveSettings();
    }

    public interface IModLogHost
    {
        ILogWriter Logger { get; }
    }

    public interface IModTextUI
    {
        void ShowMessage(string message, int duration = 5000);
        /// <summary>
        /// The help duration defaults to -1 and the beep to Info, while ClearHelp's version also
        /// defaults to -1.
        /// </summary>
        int ShowHelp(string text, int duration = -1, BeepType beep = BeepType.Info);
        void ClearHelp(int version = -1);
        void ShowTextMessage(
            string fromName, TextureAsset fromTexture, string message, bool important = false);
        void Notify(string message);
    }

    public interface IModTextUIEx : IModTextUI
    {
        void ShowHelpThisFrame(string text);
        void DrawText(string text);
        void ShowUpdate(string text, int duration = 5000, bool log = true);
        void ShowUpdate(string text, Color color, int duration = 5000);
    }

    public interface IModAudio
    {
        void PlaySound(BeepType beep);
    }

    public interface IModConfig
    {
        bool DebugMode { get; }
        bool WriteLogFile { get; }
        bool ResetLogFile { get; }
        FrameTimerOptions FrameTimerOption { get; }

        /// <summary>
        /// Load and save take a data file, a section name and a culture, so values are read and
        /// written with a given culture.
        /// </summary>
        void LoadSettings(DataFile file, string section, CultureInfo culture);
        void SaveSettings(DataFile file, string section, CultureInfo culture);
    }

    public interface IMainScriptProto 
        : IModLogHost, IModTextUI, IModAudio
    {
        string AssemblyDescriptor { get; }
        string AssemblyName { get; }
        string AssemblyVersion { get; }
        string ModName { get; }
        string ModDescriptor { get; }
        string BaseDirectory { get; }
        string ModSubDirectory { get; }
        string SettingsFilename { get; }

        Bebop.WorkSite Bebop { get; }
        ScriptActivityGroup Activities { get; }
        ResolutionWatcher ResolutionWatch { get; }
        CharacterWatcher CharacterWatch { get; }
        MissionWatcher MissionWatch { get; }
        IBlipUtility Blips { get; }
    }

    public interface IBlipUtility
    {
        /// <summary>
        /// Allocation returns the Blip, so the caller can hand it back to RemovePersistentBlip.
        /// </summary>
        Blip AllocatePersistentBlip(BlipSprite sprite, string name, Vector3 position);
        void RemovePersistentBlip(Blip blip);
        void ClearPersistentBlips();

        /// <summary>
        /// Temporary indicators default to blue, flashing, with a duration of 7500.
        /// </summary>
        void IndicateWithTemporaryBlip(
            string name, Entity entity, BlipColor color = BlipColor.Blue,
            bool flashing = true, float duration = 7500);
    }
}
