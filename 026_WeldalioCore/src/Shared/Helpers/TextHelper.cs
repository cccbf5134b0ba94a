/*
 * Writes and reads whole text files as single byte arrays in a caller-chosen encoding, opening
 * each file with read/write sharing so other handles on it may stay open.
 */
using System.IO;
using System.Text;

namespace Weldalio.Core.Shared.Helpers
{
    public static class TextHelper
    {
        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, so the previous content
        /// is fully replaced.
        /// </summary>
        public static void WriteToFile(string str, Encoding encoding, string path)
        {
            byte[] bt = encoding.GetBytes(str);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                fs.Write(bt, 0, bt.Length);
                fs.Close();
                fs.Dispose();
            }
        }
        public static string ReadFromFile(string path, Encoding encoding)
        {
            // A missing file yields an empty string instead of an exception.
            if (File.Exists(path))
            {
                byte[] bt;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bt = new byte[fs.Length];
                    fs.Read(bt, 0, (int)fs.Length);
                    fs.Close();
                    fs.Dispose();
                }
                return encoding.GetString(bt);
            }
            return string.Empty;

        }
    }
}
