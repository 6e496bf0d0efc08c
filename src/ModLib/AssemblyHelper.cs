/*
 * Reads the simple name and version string of an assembly through reflection, either the assembly
 * running this code or the one that defines a given type, and reports the file path of the current
 * process's main module.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Selvedex.ModLib;

public static class AssemblyHelper
{
    public static (string name, string version) GetThisNameAndVersion()
    {
        var name = Assembly.GetExecutingAssembly().GetName();
        return (name.Name, name.Version.ToString());
    }

    public static (string name, string version) GetModuleNameAndVersionOf(Type type)
    {
        var assembly = Assembly.GetAssembly(type);
        if (assembly == null)
        {
            // Both tuple parts are null when no assembly is found, so log lines that interpolate
            // them show empty text.
            return (null, null);
        }
        var name = assembly.GetName();
        return (name.Name, name.Version.ToString());
    }

    public static (string name, string version) GetModuleNameAndVersionOf<T>() where T: class
        => GetModuleNameAndVersionOf(typeof(T));

    public static string GetThisExecutableFilename()
    {
        return Process.GetCurrentProcess()?.MainModule.FileName;
    }
}
