/*
 * A log output contract where Log takes text and Clear empties it.
 */
namespace Selvedex.Core
{
    public interface ILogWriter
    {
        void Clear();
        void Log(string text);
    }
}
