/*
 * Where log output goes: nowhere, to a file, or to the SHVDN console.
 */
namespace Selvedex.ModLib
{
    public enum LoggingTarget
    {
        None = 0,
        File,
        SHVDNConsole,
    }
}
