using System;
using System.IO;
using System.IO.Compression;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Members the module parts call on Helpers: the Hong Kong Level-2 right and the update
    /// package's extraction.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>
        /// Whether the signed-in user holds the Hong Kong Level-2 right (the passport's
        /// Hong Kong Level-2 permission); false before a login.
        /// </summary>
        public static bool IsHongKongLevel2()
        {
            return NewProtocol.CurrentToken?.AuthPassport?.IsHongkongLevel2() ?? false;
        }

        /// <summary>
        /// Extracts every file of the zip into the folder, keeping the zip's sub-folders and
        /// overwriting files of the same name; false (and a log line) when the zip cannot be read
        /// or a file not written.
        /// </summary>
        public static bool Extract_all(string target_dir, string zip_path)
        {
            try
            {
                string root = Path.GetFullPath(target_dir);
                using (ZipArchive zip = ZipFile.OpenRead(zip_path))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("extracting " + zip_path + " failed: " + ex.Message);
                return false;
            }
        }
    }
}
