using System;
using System.IO;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Folders the program reads its shipped files from.
    /// </summary>
    public static class Directories
    {
        /// <summary>
        /// The modules folder beside the program, which holds document\default_param\ and the
        /// other shipped documents (its callers append "\document\..." to it).
        /// </summary>
        public static string Portable => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules");
    }
}
