/*
 * Static helpers for the update tool: shell file operations through cmd.exe, MD5 of files and
 * strings, a timestamped log in the temp folder, an emailed failure report, recursive directory
 * copies, the screen DPI scale and the component type check used by ProductInfo. OutPut appends to
 * update_logger.text and to loggerStr under one lock, and DeleteLoggerFile closes and removes that
 * file under the same lock. TrySend mails a body that MakeBody builds from a given log text.
 * MakeBody gets its report id from CaculateMD5, which falls back to GetMacAddress when hashing
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.Mail;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace QuaviRa
{
    public static class Helps
    {
        #region 文件操作
        /// <summary>
        /// Each shell wrapper first rejects paths containing characters from
        /// Path.GetInvalidPathChars and returns false without running anything. Otherwise it quotes
        /// the path and returns whether cmd exited with code 0.
        /// </summary>
        public static bool DeleteFile(string source_file)
        {
            if (!IsQuotablePath(source_file))
                return false;
            bool is_succeeded = ExecuteCommand($"del \"{source_file}\" /q");
            return is_succeeded;
        }
        public static bool CopyFile(string source_file, string target_file)
        {
            if (!IsQuotablePath(source_file) || !IsQuotablePath(target_file))
                return false;
            bool is_succeeded = ExecuteCommand($"copy \"{source_file}\" \"{target_file}\" /y"); 
            return is_succeeded;
        }
        public static bool CopyDirectory(string source_dir, string target_dir)
        {
            if (!IsQuotablePath(source_dir) || !IsQuotablePath(target_dir))
                return false;
            bool is_succeeded = ExecuteCommand($"xcopy \"{source_dir}\" \"{target_dir}\" /cherky");
            return is_succeeded;
        }
        public static bool CreateDirectory(string dir_path)
        {
            if (!IsQuotablePath(dir_path))
                return false;
            bool is_succeeded = ExecuteCommand($"md \"{dir_path}\"");
            return is_succeeded;
        }
        public static bool RemoveDirectory(string dir_path)
        {
            if (!IsQuotablePath(dir_path))
                return false;
            bool is_succeeded = ExecuteCommand($"rd \"{dir_path}\" /s /q");
            return is_succeeded;
        }
        /// <summary>
        /// True for null and for any path free of the characters that Path.GetInvalidPathChars
        /// lists.
        /// </summary>
        private static bool IsQuotablePath(string path)
        {
            return path == null || path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }
        /// <summary>
        /// Runs the text through "cmd /c" with no window, echoing it to the console first, and
        /// blocks the calling thread until cmd exits.
        /// </summary>
        public static bool ExecuteCommand(string full_command)
        {
            ProcessStartInfo process_start_info = new ProcessStartInfo() {
                UseShellExecute = false,
                FileName = "cmd.exe",
                Arguments = $"/c {full_command}",
                CreateNoWindow = true,
            };

            Console.WriteLine($"WeldalioAdmin > {full_command}");
            using (Process process = Process.Start(process_start_info))
            {
                process.WaitForExit();
                // Any nonzero exit code counts as failure.
                int exitCode = process.ExitCode == 0 ? 0 : 1;
                return exitCode == 0;
            }
        }
        #endregion

        #region 版本号操作
        /// <summary>
        /// Reads ProductVersion from the file version info of the entry assembly, the program that
        /// started the process.
        /// </summary>
        public static string GetExeVersion()
        {
            string exe_path = System.Reflection.Assembly.GetEntryAssembly().Location;
            string exe_version = FileVersionInfo.GetVersionInfo(exe_path).ProductVersion;
            return exe_version;
        }
        #endregion

        #region MD5校验
        /// <summary>
        /// Hashes the file's bytes with MD5 and returns 32 upper-case hex characters, or an empty
        /// string if the file does not exist; for example, bytes 0x0A,0xFF become "0aff" and then
        /// "0AFF".
        /// </summary>
        public static string GetMD5FromFile(string path)  
        {
            MD5 calculator = MD5.Create();
            if (File.Exists(path))
            {
                // Exceptions from opening or reading the file are not caught here and reach the
                // caller.
                FileStream fs = File.OpenRead(path);
                byte[] bytes = calculator.ComputeHash(fs);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sb.Append(bytes[i].ToString("x2"));
                }
                fs?.Close();
                return sb.ToString().ToUpper();
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region OpenHttp
        /// <summary>
        /// Hands the url to the shell, which opens it with the associated program; every exception
        /// is swallowed, so a failure to open leaves no trace.
        /// </summary>
        public static void OpenHttp(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch
            {

            }
        }
        #endregion

        #region 日志
        /// <summary>
        /// _sync serializes log writes and log deletion, and default_writer is opened on the first
        /// write and then kept open.
        /// </summary>
        private static object _sync = new object();
        private static StreamWriter default_writer = null; 

        /// <summary>
        /// loggerStr keeps the whole session's log in memory for TrySend, recording the raw format
        /// string rather than the text formatted with args.
        /// </summary>
        public static string loggerStr = String.Empty;
        public static void OutPut(string format, params object[] args)
        {
            lock (_sync)
            {
                try
                {
                    if (format == null)
                    {
                        return;
                    }
                    if (default_writer == null)
                    {
                        try
                        {
                            var path = Path.GetTempPath();
                            // Appends to update_logger.text in the user's temp folder; if the file
                            // cannot be opened, the call returns without logging and the next call
                            // tries to open it again.
                            default_writer = new StreamWriter(path + @"update_logger.text", true);
                        }
                        catch
                        {
                            default_writer = null;
                        }
                    }

                    if (default_writer == null)
                        return;

                    var now = DateTime.Now;
                    // Each line gets a local-time prefix in this pattern, used exactly as written.
                    var strT = now.ToString(@"[yyyy-MM-dd HH:mmm:ss,fff] - ");
                    default_writer.Write(strT);
                    // With no args the text is written as is, so braces in a plain message are
                    // never parsed as format items.
                    if (args == null || args.Length == 0)
                        default_writer.WriteLine(format);
                    else
                        default_writer.WriteLine(format, args);
                    // Flushing after every line keeps the file current even if the process ends
                    // abruptly, for example through Environment.Exit in ProductInfo.Init.
                    default_writer.Flush();
                    loggerStr += strT + format + "\r\n";
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Disposes the open writer before deleting, because the writer holds the file open; the
        /// next OutPut reopens a fresh file, and loggerStr is left unchanged.
        /// </summary>
        public static void DeleteLoggerFile()
        {
            var path = Path.GetTempPath() + @"update_logger.text";
            lock (_sync)
            {
                try
                {
                    if (default_writer != null)
                    {
                        default_writer.Dispose();
                        default_writer = null;
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }

                catch
                {

                }
            }
        }
        /// <summary>
        /// 发送日志
        /// </summary>
        /// <param name="LoggerStr"></param>
        /// <returns></returns>
        public static async Task TrySend(string LoggerStr)
        {
            // Builds a mail whose subject carries the entry assembly's product version and whose
            // body is a user line followed by MakeBody's output. It then sends the mail over the
            // shared SmtpClient with SSL on port 25.
            try
            {
                var exe_path = System.Reflection.Assembly.GetEntryAssembly().Location;
                var exe_version = FileVersionInfo.GetVersionInfo(exe_path).ProductVersion;
                MailAddress from = new MailAddress("reports@mail.example", "reporter");
                MailAddress to = new MailAddress("reports@mail.example");
                MailMessage mail_message = new MailMessage(from, to);

                mail_message.Subject = "[升级失败][weldalio][" + exe_version + "]";
                mail_message.BodyEncoding = System.Text.Encoding.UTF8;
                String exception_body = MakeBody($"UpdateFailed{LoggerStr}") ?? "";
                String user_name = $"UserName:weldalioUpdate\r\n";
                exception_body = user_name + exception_body;
                mail_message.Body = exception_body;

                smtp_client.Timeout = 5000;
                smtp_client.EnableSsl = true;
                smtp_client.Port = 25;
                smtp_client.UseDefaultCredentials = false;
                smtp_client.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp_client.Credentials = new NetworkCredential("<smtp-user>", "<smtp-password>");

                var send_task = smtp_client.SendMailAsync(mail_message);
                OutPut($"开始上传日志");
                // Waits for whichever ends first, the send or a 5000 ms delay; on timeout the
                // method returns while the send may still be running.
                await Task.WhenAny(send_task, Task.Delay(smtp_client.Timeout));
                OutPut($"结束上传日志");
            }
            catch (Exception e)
            {
                // Only errors raised while building the message or starting the send reach this
                // catch, because WhenAny does not rethrow a failed send.
                OutPut("发送bugreport异常:" + e.ToString());
            }
        }
        /// <summary>
        /// One SmtpClient is shared by every call, and TrySend sets its options again each time.
        /// </summary>
        private static SmtpClient smtp_client { get; } = new SmtpClient("mail.example");
        /// <summary>
        /// This value fills MakeBody's UserID line unless it is reassigned.
        /// </summary>
        public static string CurrentUserId = "1111";

        /// <summary>
        /// 生成mail日志
        /// </summary>
        /// <param name="LoggerStr"></param>
        /// <returns></returns>
        public static string MakeBody(String LoggerStr)
        {
            // Joins 17 "Key:value" lines with CRLF, ending with the call stack text. The OS,
            // browser, resolution, DPI and exception fields are fixed strings, not measured
            // values.
            var mailver = "MailVersion:Ver4";
            var time = $"Time:{DateTime.Now}";
            // The report id hashes the log text plus the time line, so the same text yields
            // different ids at different times.
            var reportid = $"ReportId:{CaculateMD5(LoggerStr + time)}";
            var user = $"UserID:{CurrentUserId}";
            var calls = LoggerStr;
            var callstack = $"callstack:{calls}";
            var product_name = $"ProductName:weldalio";
            var productversion = $"ProductVersion:{GetExeVersion()}";
            var productbuild = $"ProductBuild:{ GetExeVersion()}";
            var exceptioncode = $"ExceptionCode:0";
            var exceptiontype = $"ExceptionType:0";
            var exceptionaddress = $"ExceptionAddress:LR";
            var ProcessName = Process.GetCurrentProcess().ProcessName;
            // Reads the private working set of a process with the current process's name and
            // divides the bytes by 1024 twice, so 52,428,800 gives 50 MB; creating the counter can
            // throw, which reaches TrySend's catch.
            var pc = new PerformanceCounter("Process", "Working Set - Private", ProcessName);
            long workSet = pc.RawValue / 1024 / 1024;
            var workingset = $"ProcessWorkingSet:{workSet} MB";
            var os = $"OperatingSystem:Windows";
            var IE = $"InternetExplorer:IE11";
            var resolution = $"Resolution:1920*1080";
            var dpi = $"DPI:96";
            var computerName = $"ComputerName:" + Environment.MachineName;

            var body = string.Join("\r\n", new string[]{    mailver,reportid,user,
                                                            product_name,productversion,productbuild,
                                                            time,exceptioncode,exceptiontype,
                                                            exceptionaddress,workingset,os,
                                                            IE,resolution,dpi,computerName,callstack });
            return body;
        }
        /// <summary>
        /// 生成ReportID
        /// </summary>
        /// <param name="source_string"></param>
        /// <returns></returns>
        public static string CaculateMD5(string source_string)
        {
            // Hashes the UTF-16 bytes of the string and returns 32 upper-case hex digits by
            // removing BitConverter's dashes, so "0A-FF-..." becomes "0AFF...".
            try
            {
                var md5_calculator = new MD5CryptoServiceProvider();
                byte[] result = md5_calculator.ComputeHash(System.Text.Encoding.Unicode.GetBytes(source_string));
                string md5_string = BitConverter.ToString(result);
                string real_md5 = string.Join("",md5_string.Split('-'));
                return real_md5;
            }
            catch (Exception)
            {
                // When hashing throws, the id is the first adapter's MAC digits followed by a
                // fixed suffix.
                var mac_address_string = GetMacAddress();
                string id = string.Join("", mac_address_string.Split('-'));
                return id + "AABBCCDDEEFFGGHHIIGG";
            }
        }
        /// <summary>
        /// GetMacAddress fills this cache with the adapter list on first use, and code outside can
        /// also set it to supply its own list.
        /// </summary>
        public static NetworkInterface[] CurrentNetworkInterfaces2 { get; set; } = null;
        /// <summary>
        /// 获取硬件ID
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            // Takes the physical address of the first adapter in the list and formats it as
            // dash-separated pairs, for example "001A2B3C4D5E" becomes "00-1A-2B-3C-4D-5E"; with
            // no adapters the result is empty.
            if (CurrentNetworkInterfaces2 == null)
            {

                CurrentNetworkInterfaces2 = NetworkInterface.GetAllNetworkInterfaces();
            }
            var CurrentNetworkInterfaces = CurrentNetworkInterfaces2;
            string id = string.Empty;
            if (CurrentNetworkInterfaces.Length > 0)
            {
                var network = CurrentNetworkInterfaces[0];
                var ip_properties = network.GetIPProperties();
                id = network.GetPhysicalAddress().ToString();

            }
            var ms = new List<string>();
            for(int i=0;i<id.Length;i+=2)
            {
                ms.Add($"{id[i]}{id[i+1]}");
            }
            var result = string.Join("-", ms);
            return result;
        }
        #endregion

        #region 文件操作类
        /// <summary>
        /// Recreates every subdirectory and then copies every file with overwrite, deriving each
        /// target by replacing sourceDirName with destDirName in the full path; any error is logged
        /// and returns false, and files copied before it stay in place.
        /// </summary>
        public static bool DirctoryCopy(string sourceDirName, string destDirName)
        {
            try
            {
                var directories = Directory.GetDirectories(sourceDirName, "*", SearchOption.AllDirectories);
                foreach (string folder in directories)
                {
                    Directory.CreateDirectory(folder.Replace(sourceDirName, destDirName));
                }

                var files = Directory.GetFiles(sourceDirName, "*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    File.Copy(file, file.Replace(sourceDirName, destDirName), true);
                }
            }
            catch (Exception e)
            {
                OutPut(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks the tree the same way as DirctoryCopy but skips files that already exist at the
        /// destination, so existing files keep their content.
        /// </summary>
        public static bool DirctoryCopyOverWrite_False(string sourceDirName, string destDirName)
        {
            try
            {
                var directories = Directory.GetDirectories(sourceDirName, "*", SearchOption.AllDirectories);
                foreach (string folder in directories)
                {
                    Directory.CreateDirectory(folder.Replace(sourceDirName, destDirName));
                }

                var files = Directory.GetFiles(sourceDirName, "*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    string dest = file.Replace(sourceDirName, destDirName);
                    if (!File.Exists(dest))
                    {
                        File.Copy(file, dest, false);

                    }
                }
            }
            catch (Exception e)
            {
                OutPut(e.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region DPI
        /// <summary>
        /// Returns the horizontal DPI of a Graphics made for window handle zero, divided by 96, so
        /// 144 DPI gives 1.5.
        /// </summary>
        public static double get_dpi_scale()
        {

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (float)g.DpiX / 96d;
            }
        }
        #endregion

        /// <summary>
        /// Accepts only the exact, case-sensitive values "Trade" and "Cef", returning true and the
        /// same string; anything else gives false and "None", and a null value throws.
        /// </summary>
        public static bool GetComponentType(string value,out string type)
        {
            type = "None";
            if (value.Equals("Trade"))
            {
                type = "Trade";
                return true;
            }
            else if (value.Equals("Cef"))
            {
                type = "Cef";
                return true;
            }

            return false;
        }
    }
}
