/*
 * Deletes oversized log files. It builds a per-version folder under the user's temp directory,
 * scans that folder and all its subfolders for .log files that match a fixed name prefix, and
 * removes each file larger than the given number of megabytes.
 */
using Weldalio.Core.Protocols;
using Weldalio.Util;
using System;
using System.IO;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 日志文件处理帮助类
    /// </summary>
    public class LoggerHelpers
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        private LoggerHelpers() { }

        /// <summary>
        /// 清理过大的log文件( 单位是MB )
        /// </summary>
        /// <param name="maxSize"></param>
        public static void ClearLogFile(int maxSize)
        {
            try
            {
                string logPath = Path.GetTempPath() + @"\Weldalio\WeldalioB2C\" + AppHelpers.GetExeVersion();
                if (Directory.Exists(logPath))
                {
                    DirectoryInfo di = new(logPath);
                    foreach (var item in di.GetFiles("同花顺远航版*.log", SearchOption.AllDirectories))
                    {
                        // maxSize is in megabytes, so 2 gives a limit of 2 × 1048576 = 2097152
                        // bytes. A file of exactly that size is kept.
                        if (item.Length > (1048576 * maxSize))
                        {
                            Weldalio.Util.WeldalioFileHelper.Delete(item.FullName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Logger.Error("清理日志失败", true);
            }
        }

    }
}
