/*
 * Collects diagnostic files into a zip under the temp folder and then opens that folder in the
 * shell. On a background task it creates watchers for five temp-file patterns and fires four debug
 * commands. It then waits until every watcher stops raising events, or until two seconds pass,
 * before zipping the files listed by the SDK file helper.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Weldalio.Common;
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.Debug
{
    public static class DebugHelper
    {
        /// <summary>
        /// 等待打开文件夹的时间
        /// </summary>
        private const double WaitOpenDirTime = 2d;
        /// <summary>
        /// Win32 ShellExecute, used only to open the output folder.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        private static extern IntPtr ShellExecute(
          IntPtr hwnd,
          string IpOperation,
          string IpFile,
          string IpParameters,
          string IpDirectory,
          int showcommand);
        public static void ShowDiagnoseInfomation()
        {
            //调试中心收到命令后生成zip，防止界面卡死在新线程中进行
            Task.Run(() =>
            {
                string curUserName = Helpers.GetCurUserName();
                string tempDir = Path.GetTempPath();
                // The zip goes in a per-version folder under the temp path and is named after the
                // current user; the final ShellExecute call opens that same folder.
                string DiagnoseFileName = tempDir + "\\Weldalio\\WeldalioB2C\\" + AppHelpers.GetExeVersion() + "\\" + curUserName + "(日志信息).zip";

                // The wait loop below checks each watcher's EnableRaisingEvents flag, so it can
                // end early only once all five report false.
                var token = Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempDir, "SessionState*.txt");
                var passwordToken = Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempDir, "PassPort*.txt");
                var pushToken = Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempDir, "PushJob*.txt");
                var hardToken = Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempDir, "Hard*.txt");
                var softToken = Weldalio.Util.WeldalioFileHelper.GenerationFileWatcher(tempDir, "Soft*.txt");

                // The commands run after the watchers exist and before the two-second timer
                // starts.
                WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE2", true);
                WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE4", true);
                WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE7", true);
                WeldalioDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE10", true);

                var now = DateTime.Now;
                // Polls every 20 ms. If any watcher stays enabled, the loop gives up after about 2
                // s (roughly 100 passes) and zipping proceeds anyway.
                while (token.EnableRaisingEvents || passwordToken.EnableRaisingEvents || pushToken.EnableRaisingEvents || hardToken.EnableRaisingEvents || softToken.EnableRaisingEvents)
                {
                    Thread.Sleep(20);
                    if ((DateTime.Now - now).TotalSeconds >= WaitOpenDirTime)
                    {
                        break;
                    }
                }

                var files = Weldalio.Sdk.Util.WeldalioFileHelper.GetFiles();
                // FileMode.Create overwrites an earlier zip with the same name.
                using (var zipFile = new FileStream(DiagnoseFileName, FileMode.Create))
                {
                    using (var zipHandler = new ZipArchive(zipFile, ZipArchiveMode.Create))
                    {
                        foreach (var item in files)
                        {
                            // Null entries and files that vanished since listing are skipped, so
                            // CreateEntryFromFile is not called on them.
                            if (item != null && File.Exists(item.FullName))
                            {
                                var filePath = item.FullName;
                                var fileName = item.Name;
                                zipHandler.CreateEntryFromFile(filePath, fileName);
                                // Only files whose name contains "copy" are deleted after being
                                // zipped.
                                if (fileName.Contains("copy"))
                                {
                                    Weldalio.Util.WeldalioFileHelper.Delete(filePath);
                                }
                            }
                        }
                    }
                }

                // Show command 5 is SW_SHOW; the folder opens only after the zip stream has been
                // disposed.
                ShellExecute(IntPtr.Zero, "open", tempDir + "\\Weldalio\\WeldalioB2C\\" + AppHelpers.GetExeVersion(), null, null, 5);
            });
        }
    }
}
