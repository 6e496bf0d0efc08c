/*
 * Holds the base logging and frame timer settings behind IModConfig and moves them to and from a
 * section of a settings file. DebugMode is fixed at false.
 */
using System.Globalization;
using GTA;

namespace Selvedex.ModLib;

public class ModConfigBase : IModConfig
{
    bool IModConfig.DebugMode => false;

    bool IModConfig.WriteLogFile => WriteLogFile;
    public bool WriteLogFile;
    
    bool IModConfig.ResetLogFile => ResetLogFile;
    public bool ResetLogFile = true;
    
    FrameTimerOptions IModConfig.FrameTimerOption => FrameTimerOption;
    public FrameTimerOptions FrameTimerOption;

    public virtual void LoadSettings(DataFile file, string section, CultureInfo culture)
    {
        // Each field's current value is the fallback, so a missing key keeps it; ResetLogFile, for
        // example, stays true.
        WriteLogFile = file.GetValue<bool>(section, nameof(WriteLogFile), WriteLogFile);
        ResetLogFile = file.GetValue<bool>(section, nameof(ResetLogFile), ResetLogFile);
        FrameTimerOption = file.GetValue<FrameTimerOptions>(section, nameof(FrameTimerOption), FrameTimerOption);
    }

    public virtual void SaveSettings(DataFile file, string section, CultureInfo culture)
    {
        file.SetValue(section, nameof(WriteLogFile), WriteLogFile);
        file.SetValue(section, nameof(ResetLogFile), ResetLogFile);
        file.SetValue(section, nameof(FrameTimerOption), FrameTimerOption);
    }
}
