/*
 * Builds the application's folder paths from the directory that holds the executing assembly,
 * recomputing them on every access. Each subfolder sits directly beside that assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace Battlefield.Engine
{
    public static class Environment
    {
        /// <summary>
        /// Every subfolder property below is combined from this value, so changing it relocates all
        /// of them.
        /// </summary>
        public static string CurrentDirectory { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }
        public static string ModulesDirectory { get { return Path.Combine(CurrentDirectory, "Modules"); } }
        public static string NativeModulesDirectory { get { return Path.Combine(CurrentDirectory, "NativeModules"); } }
        public static string PagesDirectory { get { return Path.Combine(CurrentDirectory, "Pages"); } }
        public static string ProductsDirectory { get { return Path.Combine(CurrentDirectory, "Products"); } }
        public static string ThemesDirectory { get { return Path.Combine(CurrentDirectory, "Themes"); } }
    }
}
