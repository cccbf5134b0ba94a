/*
 * Reads and writes two per-account text files, a warning list and a result list, under a folder in
 * the application's users directory. A single instance is created when the class is first used.
 * Its constructor reads the current account, fixes both file paths for the life of the process,
 * and copies the old folder's contents into the new folder if the new folder does not exist yet.
 * Each read or write recreates the folder if needed, then logs and swallows any exception.
 */
using System;
using System.IO;

using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// 通知文件读写
    /// </summary>
    public class WarnFileManager
    {
        private const string OldDirectory = "StockWarn";
        private const string NewDirectory = "StockWarnNew";

        public static WarnFileManager instance { get => _instance; }

        /// <summary>
        /// Created eagerly with the type, so NewProtocol.CurrentToken must already hold the account
        /// when the type is first used.
        /// </summary>
        private static WarnFileManager _instance = new WarnFileManager();

        private string _filePath = string.Empty;
        private string _directory = string.Empty;

        private string _fileResultPath = string.Empty;

        private WarnFileManager()
        {
            var account = NewProtocol.CurrentToken.Info.Account;

            var oldPath = AppDomain.CurrentDomain.BaseDirectory + $"users\\{account}\\{OldDirectory}";

            // If this folder is missing, the old folder is copied into it once. When the old
            // folder is missing too, nothing is copied and the folder is only created by a later
            // read or write.
            _directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + $"users\\{account}\\{NewDirectory}");

            //USER目录下如果存在StockWarnNew取StockWarnNew的路径，否则去老的
            if (!Directory.Exists(_directory)) 
                CopyDirectory(oldPath, _directory);
            
            // Both file paths point into the new folder; data from the old folder is reached only
            // through the one-time copy above.
            _filePath = AppDomain.CurrentDomain.BaseDirectory + $"users\\{account}\\{NewDirectory}" +"\\alertlist.txt";
            _fileResultPath = AppDomain.CurrentDomain.BaseDirectory + $"users\\{account}\\{NewDirectory}" +"\\alertResultlist.txt";
        }

        /// <summary>
        /// Every call replaces the whole file with text plus a newline. Errors are logged and
        /// swallowed, so a failed save leaves no trace for the caller.
        /// </summary>
        public void WriteJson(string text)
        {
            try
            {
                if (!Directory.Exists(_directory))
                    Directory.CreateDirectory(_directory);
                File.WriteAllText(_filePath, text + Environment.NewLine);
            }
            catch(Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex,"WarnFileManager.WriteJson","");
            }
        }

        public string ReadJson()
        {
            var str = string.Empty;
            try
            {
                if (!Directory.Exists(_directory))
                    Directory.CreateDirectory(_directory);

                // A missing file is not an error, and the empty string returned here is the same
                // one a failed read returns, so callers cannot tell the two apart.
                if (!File.Exists(_filePath))
                    return str;
                str = File.ReadAllText(_filePath);
            }
            catch(Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnFileManager.ReadJson","");
            }
            return str;
        }

        public void WriteResultJson(string text)
        {
            try
            {
                if (!Directory.Exists(_directory))
                    Directory.CreateDirectory(_directory);
                // Same replace-whole-file behaviour as WriteJson, but for the result list file.
                File.WriteAllText(_fileResultPath, text + Environment.NewLine);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnFileManager.WriteResultJson","");
            }
        }

        public string ReadResultJson()
        {
            var str = string.Empty;
            try
            {
                if (!Directory.Exists(_directory))
                    Directory.CreateDirectory(_directory);

                if (!File.Exists(_fileResultPath))
                    return str;
                str = File.ReadAllText(_fileResultPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnFileManager.ReadResultJson","");
            }
            return str;
        }

        /// <summary>
        /// 递归拷贝文件夹
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        private static void CopyDirectory(string sourceDir, string targetDir)
        {
            try
            {
                // A missing source makes the copy a no-op and leaves the target folder uncreated.
                if (!Directory.Exists(sourceDir))
                    return;
                Directory.CreateDirectory(targetDir);

                //Copy文件夹里面所有的文件到指定目录
                foreach (var filePath in Directory.GetFiles(sourceDir))
                {
                    var fileName = Path.GetFileName(filePath);
                    var destFileName = Path.Combine(targetDir, fileName);

                    //覆盖重复文件
                    File.Copy(filePath, destFileName, true);
                }
                //Copy子文件夹里面的文件到指定目录
                foreach (var directoryPath in Directory.GetDirectories(sourceDir))
                {
                    var directoryName = Path.GetFileName(directoryPath);
                    // Each recursive call has its own try block, so an exception inside one
                    // subfolder is logged there and the loop goes on with the next subfolder.
                    var destDirectoryName = Path.Combine(targetDir, directoryName);

                    //递归子文件夹
                    CopyDirectory(directoryPath, destDirectoryName);
                }
            }
            catch(Exception ex)
            {
                // An exception at this level ends the copy of the current folder partway, and
                // files already copied stay in place.
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnFileManager.CopyDirectory","");
            }
        }
    }
}
