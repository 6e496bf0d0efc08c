/*
 * Base configuration for the debug, log-file and frame-timer settings, which it saves to and loads
 * from one section of a DataFile. Subclasses can override both methods to add keys. The explicit
 * IModConfig members expose the same fields as read-only.
 */
using System.Globalization;

namespace Selvedex.ModLib
{
	public abstract class ModConfigProto : IModConfig
	{
		public bool
			DebugMode,
			WriteLogFile,
			ResetLogFile = true;

		public FrameTimerOptions FrameTimerOption;

		public virtual void SaveSettings(DataFile file, string section, CultureInfo culture)
		{
			// DEBUG_MODE is written only while it is on and removed otherwise, so the key is
			// present in the file only when debugging is enabled.
			if (DebugMode)
			{
				file.SetValue(section, "DEBUG_MODE", DebugMode);
			}
			else
			{
				file.RemoveKey(section, "DEBUG_MODE");
			}

			file.SetValue(section, "WriteLogFile", WriteLogFile);
			file.SetValue(section, "ResetLogFile", ResetLogFile);
			file.SetValue(section, "FrameTimerOption", FrameTimerOption);
		}

		public virtual void LoadSettings(DataFile file, string section, CultureInfo culture)
		{
			// Each current field value is passed as the fallback, so missing keys leave the fields
			// unchanged.
			DebugMode = file.GetValue(section, "DEBUG_MODE", DebugMode);
			WriteLogFile = file.GetValue(section, "WriteLogFile", WriteLogFile);
			ResetLogFile = file.GetValue(section, "ResetLogFile", ResetLogFile);
			FrameTimerOption = file.GetValue(section, "FrameTimerOption", FrameTimerOption);
		}

		bool IModConfig.DebugMode
		{
			get
			{
				return DebugMode;
			}
		}

		bool IModConfig.WriteLogFile
		{
			get
			{
				return WriteLogFile;
			}
		}

		bool IModConfig.ResetLogFile
		{
			get
			{
				return ResetLogFile;
			}
		}

		FrameTimerOptions IModConfig.FrameTimerOption
		{
			get
			{
				return FrameTimerOption;
			}
		}
	}
}
