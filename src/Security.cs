/*
 * Reads an assembly's version from its AssemblyName.
 */
using System;
using System.Reflection;

namespace RALLAZO
{
    public class Security
    {
        public static Version GetAppVersion(Assembly assembly)
        {
            return assembly.GetName().Version;
        }
    }
}
