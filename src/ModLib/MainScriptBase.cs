/*
 * Runs the shared lifecycle of a mod's main script. The constructor derives names from the
 * assembly, gets the config, builds the work site, blip helper and watchers, then hooks tick and
 * abort. The first tick runs initialisation once. Each tick then captures frame time, runs the
 * early hook, polls both watchers, advances the work site, fires the first-idle hook once deferred
 * init is flagged, and runs the main hook. Loading settings applies the logging and frame timer
 * choices, and logging writes to a file beside the script or to the console.
 */
using System;
using System.IO;
using GTA;
using Selvedex.Bebop;
using WorkSite = Selvedex.Bebop.WorkSite;

namespace Selvedex.ModLib;

public abstract class MainScriptBase : Script, IMainScriptBase, IModLogger, IModTextUI, IMainInternalsBase
{
    /// <summary>
    /// The first-tick and first-idle flags make their hooks run once. isDeferredInitComplete is
    /// only read in this class, so a derived script must set it before ScriptFirstIdle can fire.
    /// </summary>
    protected bool isFirstTicked;
    protected bool isFirstIdled;
    protected bool isDeferredInitComplete;

    public readonly string AssemblyName;
    public readonly string AssemblyVersion;
    public string AssemblyDescriptor
        => AssemblyName + " " + AssemblyVersion;

    public readonly string ModName;
    public string ModSubDirectory
        => Path.Combine(BaseDirectory, ModName);

    string IMainScriptBase.AssemblyName => AssemblyName;
    string IMainScriptBase.AssemblyVersion => AssemblyVersion;
    string IMainScriptBase.ModName => ModName;

    // WorkSite class external mirror interface
    protected readonly WorkSite Bebop;
    WorkSite IMainScriptBase.Bebop => Bebop;

    // BlipUtility interface
    protected readonly IBlipUtility Blips;
    IBlipUtility IMainScriptBase.Blips => Blips;

    // Subscription for resolution change events
    public readonly ResolutionWatcher ResolutionWatcher;
    ResolutionWatcher IMainScriptBase.ResolutionWatcher => ResolutionWatcher;

    protected readonly CharacterWatcher CharacterWatcher;
    CharacterWatcher IMainScriptBase.CharacterWatcher => CharacterWatcher;

    private readonly IModConfig Config;
    protected abstract IModConfig ScriptGetConfig();
    protected abstract void ScriptLoadSettings(ScriptSettings file);
    protected abstract void ScriptSaveSettings(ScriptSettings file);

    // MAIN SCRIPT CLASS
    public MainScriptBase()
    {
        // names and version info
        {
            (string, string) tuple = AssemblyHelper.GetThisNameAndVersion();
            var name = tuple.Item1;
            var version = tuple.Item2;
            AssemblyName = name;
            AssemblyVersion = version;
            // For a dotted assembly name only the last segment is used. For example,
            // "Selvedex.Mechanic" gives "Mechanic".
            ModName = name.IndexOf(".") > 0
                ? name.Substring(name.LastIndexOf(".") + 1)
                : name;
        }
        // Config comes from the derived class before any settings load, so ApplySettings and
        // LogStartupInfo can read it. FrameTimer starts as the game timer until ApplySettings may
        // replace it.
        Config = ScriptGetConfig();
        FrameTimer = GameFrameTimer.Instance;
        // Bebop must exist before the blip utility, which is built on it.
        Bebop = new ();

        // IBlipUtility interface
        Blips = new BlipUtility(Bebop);
        
        // setup resolution watcher and all it's events
        ResolutionWatcher = new ResolutionWatcher();
        CharacterWatcher = new ();
        
        // The handlers are attached last, after every watcher and helper they use has been
        // created.
        Tick += OnTick;
        Aborted += OnAborted;
    }

    void OnTick(object sender, EventArgs e)
    {
        // Initialisation runs inside the first tick rather than in the constructor, and the flag
        // is set only after it finishes.
        if (!isFirstTicked)
        {
            DoFirstTickInit();
        }
        // The frame time is captured once per tick, and the same value goes to the early hook, the
        // work site and the main hook.
        var frameTime = FrameTimer.Capture();
        
        // script sync section for critical stuff
        ScriptTickEarly(frameTime);
        
        CharacterWatcher.Watch();
        ResolutionWatcher.Watch();

        Bebop.Continue(frameTime);

        // ScriptFirstIdle runs at most once, on the first tick after isDeferredInitComplete
        // becomes true, and after the work site has advanced on that tick.
        if (!isFirstIdled && isDeferredInitComplete)
        {
            DoFirstIdle();
        }

        // script sync section
        ScriptTickMain(frameTime);
    }

    // script tick worker
    protected virtual void ScriptTickEarly(float frameTime)
    {
    }
    protected virtual void ScriptTickMain(float frameTime)
    {
    }

    protected virtual void ScriptAborted()
    {
    }

    void OnAborted(object sender, EventArgs e)
    {
        Logger?.Log("Script aborted.");
        Blips.ClearPersistentBlips(); // when using persistent for any reason we gotta clean up else they'll linger afterwards
        ScriptAborted();
        // StopLog names the assembly of the event's sender as the stopper.
        if (Logger != null)
        {
            (string name, string version) = AssemblyHelper.GetModuleNameAndVersionOf(sender.GetType());
            var assemblyDescriptor = name + " " + version;
            StopLog("script abort event handler, fired by " + assemblyDescriptor);
        }
    }

    private void DoFirstTickInit()
    {
        Logger?.Log("Script First Tick: begun.");
        Initialize();
        ScriptInitialTick();
        isFirstTicked = true;
        Logger?.Log("Script First Tick: done.");
    }

    protected virtual void ScriptInitialTick()
    {
    }

    private void Initialize()
    {
        Logger?.Log("Script Init: begun.");
        
        InitializeResolutionUpdates();
        ScriptInitialize();
        
        Logger?.Log("Script Init: done.");
    }

    protected virtual void ScriptInitialize()
    {
    }

    void DoFirstIdle()
    {
        Logger?.Log("Script First Idle: detected.");
        ScriptFirstIdle();
        isFirstIdled = true;
    }

    protected virtual void ScriptFirstIdle()
    {
    }
    
    protected void LoadSettings()
    {
        // Base config reads from the Config section, then the derived class reads its own keys
        // from the same file. ApplySettings acts on the values only after both loads.
        Config.LoadSettings(Settings, "Config");
        ScriptLoadSettings(Settings);
        ApplySettings();
    }

    protected virtual void ApplySettings()
    {
        // Logging is enabled first so that the frame timer line below lands in the new log. A
        // System choice gives a fresh SystemFrameTimer, and any other value gives the shared game
        // timer.
        if (Config.WriteLogFile)
            EnableLogging(Config.ResetLogFile, "script constructor per settings");

        FrameTimer = Config.FrameTimerOption switch
        {
            FrameTimerOptions.System => new SystemFrameTimer(),
            _ => GameFrameTimer.Instance
        };
        Logger?.Log(("Frame Timer: started."));
    }

    protected void SaveSettings()
    {
        Logger?.Log("Settings: save begun.");
        var settings = Settings;
        // Clearing first means the saved file holds only the keys written by the two save calls
        // that follow.
        settings.Clear();
        Config.SaveSettings(settings, "Config");
        ScriptSaveSettings(settings);
        settings.Save();
        Logger?.Log("Settings: save complete.");
    }

    protected void AssureModSubFolder()
    {
        var d = ModSubDirectory;
        if (!Directory.Exists(d))
        {
            Logger?.Log($"Script Dir: creating subdirectory ({d})");
            Directory.CreateDirectory(d);
        }
        else
        {
            Logger?.Log($"Script Dir: subdirectory exists ({d})");
        }
    }
    
    //  LOGGING
    public void EnableLogging(bool reset, string starter, LoggingTarget target = LoggingTarget.File)
    {
        if (target == LoggingTarget.SHVDNConsole)
        {
            Logger = new ConsoleLogWriter(this.GetConsole());
        }
        else
        {
            // The log file sits beside the script with its extension swapped, so a script file
            // ending in .dll logs to the same name ending in .log.
            var path = Path.ChangeExtension(Filename, "log");
            Logger = new LogWriter(path);
        }
        // Reset clears the writer before StartLog, so the header and dependency lines open a fresh
        // log.
        if (reset)
            Logger.Clear();
        StartLog(starter);
    }
    
    void StartLog(string starter)
    {
        LogHeader(starter);
        LogDependencies();
        LogStartupInfo();
    }

    protected virtual void LogStartupInfo()
    {
        Logger.Log($"Frame Timer: {Config.FrameTimerOption}");
    }

    protected virtual void LogDependencies()
    {
        // By default only the assembly that defines Script is listed. Overrides can add more
        // through either LogDependency form.
        LogDependency<Script>();
    }

    protected void LogDependency<T>() where T : class
    {
        (string name, string version) = AssemblyHelper.GetModuleNameAndVersionOf<T>();
        Logger.Log($"Dependency: {name} {version}.");
    }

    protected void LogDependency(Type t)
    {
        (string name, string version) = AssemblyHelper.GetModuleNameAndVersionOf(t);
        Logger.Log($"Dependency: {name} {version}.");
    }
    
    protected virtual void LogHeader(string starter)
    {
        Logger.Log($"{AssemblyDescriptor}: log started by {starter}.");
        Logger.Log($"DLL: {Filename}");
        Logger.Log($"Script: {GetType().FullName}.");
        Logger.Log($"GTAV: {(GameInfo.IsGTAVEnhanced ? "Enhanced" : "Legacy")} {Game.FileVersion}.");
    }

    public void DisableLogging(string stopper)
    {
        // The stop line is written before Logger is nulled, because every later Log call is
        // skipped by the null checks.
        StopLog(stopper);
        Logger = null;
    }

    protected virtual void StopLog(string stopper)
    {
        Logger?.Log($"{AssemblyDescriptor}: log stopped by {stopper}.");
    }
    
    protected IFrameTimer FrameTimer;
    protected ILogWriter Logger;
    ILogWriter IModLogger.Logger => Logger;

    private void InitializeResolutionUpdates()
    {
        Logger?.Log("Script Init: Resolution change detector.");
        var current = ResolutionWatcher.Current;
        Logger?.Log($"Resolution: {current.Resolution.Width} x {current.Resolution.Height} aspect ratio {current.AspectRatio}, safe zone {current.SafeZoneSize}");

        // The handler reads Logger each time a change fires, so it follows logging being enabled
        // or disabled later.
        ResolutionWatcher.ResolutionChanged += (object s, ResolutionChangeArgs e) =>
        {
            Logger?.Log(
                $"Resolution: updated {e.New.Resolution.Width} x {e.New.Resolution.Height} aspect ratio {e.New.AspectRatio}, safe zone {e.New.SafeZoneSize}");
        };
    }
    
    public virtual void ShowMessage(string message, int duration = 5000)
    {
        UI.Screen.ShowSubtitle(message, duration);
        Logger?.Log($"Subtitle({duration}): {message.ToLiteral()}");
    }

    public virtual void ShowHelp(string text, int duration = -1, bool beep = true)
    {
        UI.Screen.ShowHelpText(text, duration, beep, false);
        Logger?.Log($"HelpText({duration}): {text.ToLiteral()}");
        
    }

    public virtual void ClearHelp()
    {
        UI.Screen.ClearHelpText();
    }

    public virtual void Notify(string message)
    {
        UI.Notification.PostTicker(message, true, true);
        Logger?.Log($"Notification: {message.ToLiteral()}");
    }

    public virtual void ShowTextMessage(string fromName, GTA.Graphics.TextureAsset fromTexture, string message, bool important = false)
    {
        UI.Notification.PostMessageText(message, fromTexture, important, UI.FeedTextIcon.ChatBox, fromName, null);
        Logger?.Log($"TextSent(from:{fromName}, important:{important}): {message.ToLiteral()}");
    }
    
    string IMainScriptBase.BaseDirectory => BaseDirectory;

    void IMainInternalsBase.SaveSettings()
    {
        SaveSettings();
    }

    /// <summary>
    /// Lets outside code swap the timer that OnTick captures from on its next tick.
    /// </summary>
    IFrameTimer IMainInternalsBase.FrameTimer
    {
        get => FrameTimer;
        set => FrameTimer = value;
    }
}
