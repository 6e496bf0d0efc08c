/*
 * Internal controls of a main script: its frame timer, switching logging on or off, and saving
 * settings.
 */
namespace Selvedex.ModLib
{
	public interface IMainInternalsBase
	{
		IFrameTimer FrameTimer { get; set; }

		void EnableLogging(bool reset, string starter, LoggingTarget target = LoggingTarget.File);
		void DisableLogging(string stopper);
		void SaveSettings();
	}
}
