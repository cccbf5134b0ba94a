using System;
using System.IO;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// The running program as the old SDK's callers read it: its version (the product version of
    /// the launcher's file), its folder, version comparison and the copy of a user folder that the
    /// version check makes when it moves the users' settings to a new version's folder.
    /// </summary>
    public static class application
    {
        public static string get_version() => Weldalio.Sdk.Util.AppHelpers.GetExeVersion();

        /// <summary>The program's folder, ending in a separator (callers append relative paths).</summary>
        public static string current_path() => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Compares two dotted versions part by part as numbers, a missing part counting as 0:
        /// above 0 when a is newer, 0 when equal, below 0 when b is newer. A part that is no
        /// number counts as 0.
        /// </summary>
        public static int compare_version(string a, string b)
        {
            string[] left = (a ?? string.Empty).Split('.');
            string[] right = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                int l = i < left.Length && int.TryParse(left[i].Trim(), out int lv) ? lv : 0;
                int r = i < right.Length && int.TryParse(right[i].Trim(), out int rv) ? rv : 0;
                if (l != r)
                    return l.CompareTo(r);
            }
            return 0;
        }

        /// <summary>Copies a folder with its sub-folders, overwriting files of the same name.</summary>
        public static void DirctoryCopy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(source))
                DirctoryCopy(folder, Path.Combine(target, Path.GetFileName(folder)));
        }
    }
}
