/*
 * Appends timestamped lines to one file, opening and closing it on each call so no handle stays
 * open between writes.
 */
namespace Selvedex.ModLib {
    public sealed class LogWriter : ILogWriter {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss:fffffff";

        public readonly string Filename;

        public LogWriter(string filename) {
            Filename = filename;
        }

        public void Clear() {
            // Empties the file, creating it if it does not exist.
            System.IO.File.WriteAllText(Filename, "");
        }

        public void Log(string text) {
            // Local time with seven fractional-second digits after a colon; each line ends in \n
            // whatever the platform.
            var line = $"[{System.DateTime.Now.ToString(DateFormat)}] {text}\n";
            System.IO.File.AppendAllText(Filename, line);
        }
    }
}
