using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Battlefield.Core
{
    /// <summary>
    /// Small helpers shared by the engine and the quote code: hashing, set tests, the caller's name
    /// for logs and reading a module's embedded resource.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// MD5 of the text's UTF-8 bytes as 32 upper-case hex digits.
        /// </summary>
        public static string GetMD5String(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// True when every item of subset is also in superset (an empty subset always is).
        /// </summary>
        public static bool IsSubset<T>(this IEnumerable<T> subset, IEnumerable<T> superset)
        {
            var all = new HashSet<T>(superset);
            return subset.All(all.Contains);
        }

        /// <summary>
        /// "Type.Method" of the method that called the caller of this one (the request that asked
        /// for a log line); empty when the stack is not that deep.
        /// </summary>
        public static string GetStackTraceModelName()
        {
            var frames = new StackTrace().GetFrames();
            if (frames == null || frames.Length < 3)
            {
                return string.Empty;
            }

            var method = frames[2].GetMethod();
            return method.DeclaringType == null ? method.Name : method.DeclaringType.Name + "." + method.Name;
        }

        /// <summary>
        /// The text of the assembly's embedded resource whose name ends with resourceName (the
        /// default namespace that the build puts before it is not needed); null when it has none.
        /// </summary>
        public static string LoadResourceToString(Assembly assembly, string resourceName)
        {
            var name = assembly.GetManifestResourceNames().FirstOrDefault(item => item == resourceName || item.EndsWith("." + resourceName));
            if (name == null)
            {
                return null;
            }

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
