/*
 * Reads the name and version of the executing assembly or of the assembly that defines a given
 * type, and the file path of the current process's main module.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Selvedex.Core
{
    public static class AssemblyHelper
    {
        public static (string name, string version) GetThisNameAndVersion()
        {
            AssemblyName asmName = Assembly.GetExecutingAssembly().GetName();
            // Reports the assembly that contains this helper, not the assembly of the code that
            // called it.
            return (asmName.Name, asmName.Version.ToString());
        }

        public static (string name, string version) GetModuleNameAndVersionOf(Type type)
        {
            var assembly = Assembly.GetAssembly(type);
            // Returns (null, null) when no assembly is found for the type.
            if (assembly == null)
                return (null, null);
            AssemblyName asmName = assembly.GetName();
            return (asmName.Name, asmName.Version.ToString());
        }

        public static (string name, string version) GetModuleNameAndVersionOf<T>() where T : class
            => GetModuleNameAndVersionOf(typeof(T));

        public static string GetThisExecutableFilename()
        {
            return Process.GetCurrentProcess().MainModule.FileName;
        }
    }
}
