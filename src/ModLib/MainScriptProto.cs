using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using GTA;
using GTA.Graphics;
using GTA.Math;
using GTA.UI;
using Selvedex.Core;
using Font = GTA.UI.Font;

// a mod library

namespace Selvedex.ModLib
{
    /// <summary>
    /// Base for a mod's main script: runs the watchers each tick, one-time initialization on the
    /// first tick, a deferred first-idle stage, settings persistence and optional logging.
    /// </summary>
    public abstract class MainScriptProto
         : Script,
           IMainScriptProto, IModLogHost,
           IModTextUI, IModAudio,
           IMainInternalsProto
    {
        // Lifecycle state
        protected bool isFirstTicked;
        protected bool isFirstIdled;
        /// <summary>
        /// Set by the subclass; the first-idle stage only runs once this is true, so leaving it
        /// false means OnFirstIdle() never runs.
        /// </summary>
        protected bool isDeferredInitComplete;

        // Persistence
        protected readonly string SettingsFilename;

        // Assembly Identification
        public readonly string AssemblyName;
        public readonly string AssemblyVersion;
        public string AssemblyDescriptor { get { return AssemblyName + " " + AssemblyVersion; } }
        public readonly string ModName;
        public string ModDescriptor { get { return ModName + " " + AssemblyVersion; } }
        public string ModSubDirectory { get { return Path.Combine(BaseDirectory, ModName); } }

        // Configuration
        private readonly IModConfig Config;

        string IMainScriptProto.AssemblyName { get { return AssemblyName; } }
        string IMainScriptProto.AssemblyVersion { get { return AssemblyVersion; } }
        string IMainScriptProto.ModName { get { return ModName; } }
        string IMainScriptProto.SettingsFilename { get { return SettingsFilename; } }
        string IMainScriptProto.BaseDirectory { get { return BaseDirectory; } }

        // Components
        protected readonly ResolutionWatcher ResolutionWatch;
        protected readonly CharacterWatcher CharacterWatch;
        protected readonly MissionWatcher MissionWatch;
        protected readonly IBlipUtility Blips;
        protected readonly Bebop.WorkSite Bebop;
        protected readonly ScriptActivityGroup Activities;

        Bebop.WorkSite IMainScriptProto.Bebop { get { return Bebop; } }
        ScriptActivityGroup IMainScriptProto.Activities { get { return Activities; } }
        IBlipUtility IMainScriptProto.Blips { get { return Blips; } }
        ResolutionWatcher IMainScriptProto.ResolutionWatch { get { return ResolutionWatch; } }
        CharacterWatcher IMainScriptProto.CharacterWatch { get { return CharacterWatch; } }
        MissionWatcher IMainScriptProto.MissionWatch { get { return MissionWatch; } }

        // Framerate
        protected IFrameTimer FrameTimer;

        IFrameTimer IMainInternalsProto.FrameTimer
        {
            get { return FrameTimer; }
            set { FrameTimer = value; }
        }

        void IMainInternalsProto.SaveSettings()
        {
            SaveSettings();
        }

        // Logging
        protected Core.ILogWriter Logger;

        ILogWriter IModLogHost.Logger { get { return Logger; } }

        // IO Support
        public CultureInfo SettingsCulture { get; protected set; } = DataCultures.LocalDefault;

        // Features
        protected int ShowHelp_Version;

        public MainScriptProto()
        {
            // get my mod info
            var idn = Core.AssemblyHelper.GetThisNameAndVersion();
            AssemblyName = idn.Item1; // static assembly's own name
            AssemblyVersion = idn.Item2; // static assembly's own version string
            // Takes the text after the last dot, so "A.B.Mod" gives "Mod"; a name with no dot, or
            // one whose only dot is at index 0, is used whole.
            ModName = AssemblyName.IndexOf(".", StringComparison.Ordinal) > 0
                ? AssemblyName.Substring(AssemblyName.LastIndexOf(".", StringComparison.Ordinal) + 1)
                : AssemblyName;

            // use derived script's configuration
            Config = GetScriptConfig();

            // persistence
            SettingsFilename = Path.ChangeExtension(Filename, ".INI");

            // frame timers
            FrameTimer = GameFrameTimer.Instance;

            // components
            Bebop = new Bebop.WorkSite();
            Activities = new ScriptActivityGroup();
            Blips = new BlipUtility(Activities);
            ResolutionWatch = new ResolutionWatcher();
            CharacterWatch = new CharacterWatcher();
            MissionWatch = new MissionWatcher();

            // event handlers
            Tick += OnTick;
            Aborted += OnAborted;
        }

        /// <summary>
        /// Order matters: the watchers run before first-tick init, and init runs before the frame
        /// time is captured, so Initialize() sees current resolution and character state.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            // component watchers on every Tick()
            CharacterWatch.Watch();
            ResolutionWatch.Watch();
            MissionWatch.Watch();

            // first Tick does initialization
            if (!isFirstTicked) DoFirstTickInit();

            // timing
            float frameTime = FrameTimer.Capture();

            // timing-sensitive things should happen early in tick
            OnTickEarly(frameTime);

            // frequently needed components
            Bebop.Continue(frameTime);
            Activities.Act(frameTime);

            // once-set activities follow deferred initialization
            if (!isFirstIdled && isDeferredInitComplete) DoFirstIdle();

            // delegate to mod-specific subclass
            OnTickMain(frameTime);
        }

        protected abstract IModConfig GetScriptConfig();
        
        // callback for subclass to run something at tick but before idle logic
        protected virtual void OnTickEarly(float frameTime) { }

        protected abstract void OnTickMain(float frameTime);

        // callback for subclass to perform abort stuff (separate from everything and before base)
        protected virtual void OnAborted() { }

        /// <summary>
        /// Persistent blips are cleared before the subclass hook and the activity group is cleared
        /// after it, so the subclass abort code can still use its activities.
        /// </summary>
        private void OnAborted(object sender, EventArgs e)
        {
            Logger?.Log("Script aborted.");
            
            // persistent blips are handled here
            Blips.ClearPersistentBlips();

            // Reads the module name from the sender's type, so sender must not be null when
            // logging is on.
            if (Logger != null)
            {
                (string n,string v) = Core.AssemblyHelper.GetModuleNameAndVersionOf(sender.GetType());
                StopLog($"script abort event handler, fired by {n} {v}");
            }

            // call subclass handler
            OnAborted();

            // clear components
            Activities.Clear();
        }

        // Initialize on first tick
        private void DoFirstTickInit()
        {
            Logger?.Log("Script First Tick: begun.");
            Initialize();
            OnTickInitial();
            // Set only after Initialize() and OnTickInitial() return; if either throws, the next
            // tick retries the whole first-tick stage.
            isFirstTicked = true;
            Logger?.Log("Script First Tick: done.");
        }

        // additional initialization called after everything else
        // is done initializing
        protected virtual void OnTickInitial() { }

        // Implementation contract
        // - Initialize(): for overridable stage to be done early in a session,
        //     after a possible reload from its serialized/saved state
        //     that loads Settings. Not Overridable
        // - OnInitialize(): overridable stage, MUST NOT assume all settings
        //     have been applied yet and MUST NOT assume any or all
        //     things initialized are in their "final" state and
        //     MUST NOT assume the world is loaded and in its
        //     "normal" state. This stage is a setup for the upcoming
        //     OnFirstIdle() which may be deferred until an
        //     application-specific condition is met. For example,
        //     something triggered from OnFirstIdle() may require
        //     a subsctantial amount of streaming, and the condition
        //     OnFirstIdle() is waiting on could be a situtation
        //     appropriate to do it on.

        // Mod-level initialization
        private void Initialize()
        {
            Logger?.Log("Script Init: begun.");

            InitializeResolutionUpdates();

            OnInitialize();

            Logger?.Log("Script Init: done.");
        }

        // override to implement base/caller first deferred initialization
        protected virtual void OnInitialize() { }

        // Initialization is complete and the game is in a normal state
        private void DoFirstIdle()
        {
            Logger?.Log("Script First Idle: detected.");
            OnFirstIdle();
            // Set after OnFirstIdle() returns, so an exception in it makes it run again on the
            // next tick.
            isFirstIdled = true;
        }

        // override to implement base/caller code called once upon entropy == idle == no overlays
        protected virtual void OnFirstIdle() { }

        //
        // Fundamental things mods should do early in life go here.
        // No specific order of definition should be assumed.
        //

        //
        // meta flags
        //
        public readonly string AutoConvertOffValue = "off";

        //
        // meta values
        //
        public string Meta_Culture { get; private set; }

        /// <summary>
        /// Once loading has run, any casing of "off" is stored as the lowercase value, so this
        /// compare works; before any load the property is null and counts as enabled.
        /// </summary>
        public bool IsAutoConvertCultureEnabled { get { return Meta_AutoConvertCultureTo != AutoConvertOffValue; } }
        public string Meta_AutoConvertCultureTo { get; private set; }

        //
        // settings association methods
        // 

        private void LoadSettings_Meta_Culture(DataFile file)
        {
            Meta_Culture = file.GetValue("Meta", "Culture", "");
            if (string.IsNullOrWhiteSpace(Meta_Culture))
            {
                // blank Culture config option, use default
                SettingsCulture = DataCultures.LocalDefault;
            }
            else
            {
                // An unknown culture name falls back to the local default instead of failing the
                // load.
                SettingsCulture = ResolveSpecifiedCulture(Meta_Culture, DataCultures.LocalDefault);
            }
            // A missing key defaults to the local culture's name, so auto-conversion is on unless
            // the file says "off".
            Meta_AutoConvertCultureTo = file.GetValue("Meta", "AutoConvertCultureTo", DataCultures.LocalDefault.GetName());
            if (Meta_AutoConvertCultureTo.ToLowerInvariant() == AutoConvertOffValue)
            {
                Meta_AutoConvertCultureTo = AutoConvertOffValue;
            } 
        }

        private void SaveSettings_Meta_Culture(DataFile file)
        {
            file.SetValue("Meta", "Culture", SettingsCulture.GetName());
            
            // special conversion movement config code logic
            if (IsAutoConvertCultureEnabled)
            {
                // interact only in these two ways
                string sval = SettingsCulture.GetName();
                string lval = DataCultures.LocalDefault.GetName();
                // Writes "local" when the settings culture already matches the local default,
                // otherwise the local culture's name, so another machine's load converts back to
                // its own local culture.
                string aval = sval == lval ? "local" : lval;
                file.SetValue("Meta", "AutoConvertCultureTo", aval);
            }
            else
            {
                file.SetValue("Meta", "AutoConvertCultureTo", AutoConvertOffValue);
            }
        }

        private CultureInfo
            ResolveSpecifiedCulture(string name, CultureInfo defaultCulture)
        {
            try
            {
                // "iv" and "local" are aliases; any other name goes to CultureInfo, and only
                // CultureNotFoundException is caught.
                switch (name)
                {
                    case "iv":
                        return DataCultures.Invariant;
 
                    case "local":
                        return DataCultures.LocalDefault;
 
                    default:
                        return new CultureInfo(name);
                }
            }
            catch (CultureNotFoundException)
            {
                return defaultCulture;
            }
        }
 
        //
        // process any config-time pending settings culture conversion
        //   called from ApplySettings.
        //   assumes we've already Loaded all settings, and this is
        //   essentially the last step of the settings applying process.
        //
        // Intentionally restricted to only process auto-convert,
        //   telling the CONFIG MAKER explicitly what the original
        //   author's format (culture) is. So we will only do any
        //   conversion if specifically requested in the config.
        //
        protected void ProcessSettingsCultureConversion()
        {
            
            if (!IsAutoConvertCultureEnabled)
            {
                Logger?.Log($"Settings Culture: auto-conversion disabled; culture({SettingsCulture.GetName()}) kept");
                return;
            }
            
            // resolve
            CultureInfo autoTo = ResolveSpecifiedCulture(Meta_AutoConvertCultureTo, DataCultures.LocalDefault);

            // Names are compared, not instances, so two CultureInfo objects for the same culture
            // count as equal and no rewrite happens.
            if (SettingsCulture.GetName() == autoTo.GetName())
            {
                Logger?.Log($"Settings Culture: auto-conversion unnecessary from ({SettingsCulture.GetName()}) to ({autoTo.GetName()})");
                return;
            }

            Logger?.Log($"Settings Culture: auto-converting from ({SettingsCulture.GetName()}) to ({autoTo.GetName()})");

            // adjust meta sections
            Meta_Culture = autoTo.GetName();
            Meta_AutoConvertCultureTo = autoTo.GetName();
            SettingsCulture = autoTo;

            // save in the new culture
            SaveSettings();

            Logger?.Log($"Settings Culture: auto-conversion complete to ({autoTo.GetName()})");
        }

        //
        // process and apply settings
        //
        protected void LoadSettings()
        {
            var file = DataFile.Load(SettingsFilename);

            LoadSettings_Meta_Culture(file);
            // The meta section must be read first because SettingsCulture decides how the Config
            // and subclass values are parsed.
            Config.LoadSettings(file, "Config", SettingsCulture);

            // load subclass's additional settings
            LoadSettings(file, SettingsCulture);

            // Runs after all values are loaded; it enables logging and may then convert and resave
            // the file.
            ApplySettings();
        }

        // apply Settings to features
        protected virtual void ApplySettings()
        {
            // initial logging
            if (Config.WriteLogFile || Config.DebugMode)
            {
                // Creating a new writer here replaces any earlier Logger; with reset on, the
                // existing log file is cleared.
                EnableLogging(Config.ResetLogFile, starter: "script constructor per settings");
            }

            // set a new frame timer if requested
            FrameTimer = Config.FrameTimerOption == FrameTimerOptions.SystemFrameTimer
                ? (IFrameTimer)new SystemFrameTimer()
                : GameFrameTimer.Instance;

            Logger?.Log("Frame Timer: started.");

            // currently only performed during settings loads
            ProcessSettingsCultureConversion();
        }

        // serialize our own settings
        protected void SaveSettings()
        {
            Logger?.Log("Settings: save begun.");

            // Starts a fresh file, so any key not written by the meta, Config or subclass save is
            // dropped.
            var file = DataFile.CreateNew(SettingsFilename);

            SaveSettings_Meta_Culture(file);
            Config.SaveSettings(file, "Config", SettingsCulture);

            // save subclass additional settings
            SaveSettings(file, SettingsCulture);

            file.Save();

            Logger?.Log("Settings: save complete.");
        }

        protected abstract void LoadSettings(DataFile file, CultureInfo culture);
        protected abstract void SaveSettings(DataFile file, CultureInfo culture);

        // Process file folder
        protected void AssureModSubFolder()
        {
            if (!Directory.Exists(ModSubDirectory))
            {
                Logger?.Log($"Script Dir: creating subdirectory ({ModSubDirectory})");
                Directory.CreateDirectory(ModSubDirectory);
            }
            else
            {
                Logger?.Log($"Script Dir: subdirectory exists ({ModSubDirectory})");
            }
        }

        // Enable a log writer
        public void EnableLogging(bool reset, string starter, LoggingTarget target = LoggingTarget.File)
        {
            if (target == LoggingTarget.SHVDNConsole)
            {
                Logger = new ConsoleLogWriter(this.GetConsole());
            }
            else
            {
                // The log goes next to the script file with a .log extension.
                Logger = new Core.LogWriter(Path.ChangeExtension(Filename, "log"));
            }

            if (reset) Logger?.Clear();
            StartLog(starter);
        }

        private void StartLog(string starter)
        {
            LogHeader(starter);
            LogDependencies();
            LogStartupInfo();
        }

        protected virtual void LogStartupInfo()
        {
            Logger?.Log($"Frame Timer: {Config.FrameTimerOption}");
        }

        protected virtual void LogDependencies()
        {
            LogDependency<Script>(); // ScriptHookVDotNet
        }

        protected void LogDependency<T>() where T : class
        {
            (string n,string v) = Core.AssemblyHelper.GetModuleNameAndVersionOf<T>();
            Logger?.Log($"Dependency: {n} {v}.");
        }

        protected void LogDependency(Type t)
        {
            (string n,string v) = Core.AssemblyHelper.GetModuleNameAndVersionOf(t);
            Logger?.Log($"Dependency: {n} {v}.");
        }

        protected virtual void LogHeader(string starter)
        {
            Logger?.Log($"{AssemblyDescriptor}: log started by {starter}.");
            if (Config.DebugMode)
            {
                Logger?.Log("Debug: DEBUG_MODE = True in settings.");
            }
            Logger?.Log($"Operating System: {RuntimeInformation.OSDescription}");
            Logger?.Log($"Culture: machine({CultureInfo.CurrentCulture}) settings({SettingsCulture.GetName()})");
            Logger?.Log($"GTAV: {(GameInfo.IsGTAVEnhanced ? "Enhanced" : "Legacy")} {GTA.Game.FileVersion}.");
            Logger?.Log($"DLL: " + Filename);
            Logger?.Log($"Script: " + GetType().FullName + ".");
        }

        // Close a log writer
        public void DisableLogging(string stopper)
        {
            StopLog(stopper);
            Logger = null;
        }

        protected virtual void StopLog(string stopper)
        {
            Logger?.Log($"{AssemblyDescriptor}: log stopped by {stopper}.");
        }

        private void InitializeResolutionUpdates()
        {
            Logger?.Log("Script Init: Resolution change detector.");
            var sm = ResolutionWatch.Current;
            Logger?.Log($"Resolution: {sm.Resolution.Width} x {sm.Resolution.Height} aspect ratio {sm.AspectRatio}, safe zone {sm.SafeZoneSize}");
            ResolutionWatch.ResolutionChanged += (object s, ResolutionChangeArgs e) =>
                Logger?.Log($"Resolution: updated {e.New.Resolution.Width} x {e.New.Resolution.Height} aspect ratio {e.New.AspectRatio}, safe zone {e.New.SafeZoneSize}");
        }

        #region ModLib Implementations

        // IModAudio
        //   No SHVDN-supplied free implementations

        public void PlaySound(BeepType beep)
        {
            switch (beep)
            {
                case BeepType.Info:
                    Audio.PlaySoundFrontendAndForget("INFO", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;

                case BeepType.Error:
                    Audio.PlaySoundFrontendAndForget("ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;

                case BeepType.Tick:
                    Audio.PlaySoundFrontendAndForget("NAV_LEFT_RIGHT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;

                case BeepType.Tock:
                    Audio.PlaySoundFrontendAndForget("NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;

                case BeepType.PressingUp:
                    Audio.PlaySoundFrontendAndForget("SELECT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;

                case BeepType.Exit:
                    Audio.PlaySoundFrontendAndForget("BACK", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                    break;
            }
        }
        // IModTextUI
        public virtual void ShowMessage(string message, int duration = 5000)
        {
            Screen.ShowSubtitle(message, duration);
            Logger?.Log($"Subtitle({duration}): {message.ToLiteral()}");
        }

        public virtual int ShowHelp(string text, int duration = -1, BeepType beep = BeepType.Info)
        {
            bool soundIsDefault = beep == BeepType.Info;
            // The Info sound is played by the help display itself; any other beep is played
            // separately, and the built-in sound is turned off.
            Screen.ShowHelpText(text, duration, soundIsDefault, false);
            if(!soundIsDefault) PlaySound(beep);
            Logger?.Log($"HelpText({duration}): {text.ToLiteral()}");
            // Each call returns a new version number; passing it to ClearHelp clears the help only
            // if no newer help text was shown since.
            return ++ShowHelp_Version;
        }

        public virtual void ClearHelp(int version = -1)
        {
            // -1 clears whatever help is shown.
            if (version == -1 || version == ShowHelp_Version)
            {
                Screen.ClearHelpText();
            }
        }

        public virtual void Notify(string message)
        {
            Notification_Fix.PostTicker(message, true, true);
            Logger?.Log("Notification: " + message.ToLiteral());  
        }

        public virtual void ShowTextMessage(string fromName, TextureAsset fromTexture, string message, bool important = false)
        {
            Notification_Fix.PostMessageText(message, fromTexture, important, GTA.UI.FeedTextIcon.ChatBox, fromName);
            Logger?.Log($"TextSent(from:{fromName}, important:{important}): {message.ToLiteral()}");
        }
        #endregion // ModLib Implementations
    }
}
