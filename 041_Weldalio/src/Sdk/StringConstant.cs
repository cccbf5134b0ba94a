using System.IO;
using System.Reflection;

namespace Weldalio.Sdk
{
    public static class StringConstant
    {
        /// <summary>
        /// The entry assembly's directory, read once on first use of the class.
        /// </summary>
        public static string CurrentPath = Path.GetDirectoryName((Assembly.GetEntryAssembly()).Location);
    }

}
