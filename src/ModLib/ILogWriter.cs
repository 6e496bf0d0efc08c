/*
 * Minimal log sink that appends text and can clear what was written.
 */
namespace Selvedex.ModLib
{
	public interface ILogWriter
	{
		void Clear();
		void Log(string text);
	}
}
