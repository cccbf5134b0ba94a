/*
 * Extracts .gz, .tar and .7z archives into folders using SharpZipLib and SharpCompress. Each
 * method catches every exception and logs it, and reports failure differently: ExtractGZip returns
 * null, Unzip7zFile returns false, and ExtractTar returns nothing. Callers of ExtractTar must
 * check the target folder to learn whether it worked.
 */
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
using System.IO;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Tar;
using SharpCompress.Common;
using SharpCompress.Common.SevenZip;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Readers;

namespace Weldalio.Util
{
    public static class ZipHelper
    {
        public static string ExtractGZip(string gzipFileName, string targetDir)
        {
            try
            {
                // A missing source returns null without logging.
                if (!File.Exists(gzipFileName))
                    return null;

                byte[] dataBuffer = new byte[4096];
                using (System.IO.Stream fs = new FileStream(gzipFileName, FileMode.Open, FileAccess.Read))
                {

                    using (GZipInputStream gzipStream = new GZipInputStream(fs))
                    {
                        // The last extension is dropped, so "data.tar.gz" becomes
                        // targetDir\data.tar, a path ExtractTar can take next.
                        string fnOut = Path.Combine(targetDir, Path.GetFileNameWithoutExtension(gzipFileName));

                        // File.Create replaces any existing output file. targetDir must already
                        // exist, or the exception is logged and null is returned.
                        using (FileStream fsOut = File.Create(fnOut))
                        {
                            StreamUtils.Copy(gzipStream, fsOut, dataBuffer);
                            // The using blocks close both streams before the path reaches the
                            // caller, so the output file is complete.
                            return fnOut;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"ExtractGZip {gzipFileName} to {targetDir} error {e.ToString()}");
                return null;
            }
        }

        public static void ExtractTar(string tarFileName, string destFolder)
        {
            try
            {
                // A missing tar file returns silently, with nothing logged.
                if (!File.Exists(tarFileName))
                    return;

                using (Stream inStream = File.OpenRead(tarFileName))
                {
                    // Entry names in the tar archive are decoded as UTF-8.
                    using (TarArchive tarArchive = TarArchive.CreateInputTarArchive(inStream, System.Text.Encoding.UTF8))
                    {
                        tarArchive.ExtractContents(destFolder);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"ExtractTar {tarFileName} to {destFolder} error {e.ToString()}");
            }
        }

        public static bool Unzip7zFile(string sourcePath, string destPath, bool extractFullPath = true, bool overWrite = true)
        {
            try
            {
                // There is no existence check; a missing source throws here, is logged, and
                // returns false.
                using (var archieve = SevenZipArchive.Open(sourcePath))
                {
                    // With extractFullPath false, entries are written straight into destPath
                    // without their folders. With overWrite true, existing files are replaced.
                    archieve.ExtractAllEntries().WriteAllToDirectory(
                    destPath,
                    new ExtractionOptions()
                {
                        ExtractFullPath = extractFullPath,
                        Overwrite = overWrite
                });
                } 
                return true;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ZipHelper.Unzip7zFile", $"Unzip7zFile From {sourcePath} To {destPath}  Error: {ex.Message} ");
                return false;
            }
        }

    }
}
