using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace CynoLix
{
    /// <summary>
    /// 安装/升级程序的工具方法：日志、文件与目录操作、外部命令、开机自启动、错误上报
    /// </summary>
    public static class Helps
    {
        /// <summary>当前用户，来自命令行 --UserId，随日志与上报一起发送</summary>
        public static string CurrentUserId = string.Empty;

        /// <summary>本次运行写过的全部日志，升级失败时随错误报告发送</summary>
        public static StringBuilder LoggerStr { get; } = new StringBuilder();

        private static readonly object _sync = new object();
        private static string _loggerFile = Path.Combine(Path.GetTempPath(), "CynoLixLogger.txt");

        #region 日志
        /// <summary>
        /// 之后的日志写到 dir\fileName（目录不存在时创建）
        /// </summary>
        public static void InitLoger(string dir, string fileName)
        {
            lock (_sync)
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    _loggerFile = Path.Combine(dir, fileName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 写一行带时间的日志。只有传了参数时才按 string.Format 格式化，所以不带参数的文本可以含有花括号。
        /// </summary>
        public static void OutPut(string format, params object[] args)
        {
            if (format == null)
                return;
            lock (_sync)
            {
                try
                {
                    string text = args != null && args.Length > 0 ? string.Format(format, args) : format;
                    string line = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss,fff] - ") + text;
                    LoggerStr.AppendLine(line);
                    File.AppendAllText(_loggerFile, line + Environment.NewLine, Encoding.UTF8);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 读取另一个日志文件的全文（文件可能正被写入），不存在或读取失败时返回空串
        /// </summary>
        public static string GetLoggerStr(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return string.Empty;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                OutPut("读取日志失败:" + path + "," + ex.Message);
                return string.Empty;
            }
        }
        #endregion

        #region 版本号与MD5
        /// <summary>
        /// 本程序的产品版本号，也就是安装包里新版本的版本号
        /// </summary>
        public static string GetExeVersion()
        {
            return FileVersionInfo.GetVersionInfo(typeof(Helps).Assembly.Location).ProductVersion;
        }

        /// <summary>
        /// 文件的MD5（大写十六进制），文件不存在时返回空串
        /// </summary>
        public static string GetMD5FromFile(string path)
        {
            if (!File.Exists(path))
                return string.Empty;
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
        #endregion

        #region 文件与目录
        public static bool CreateDirectory(string dir)
        {
            try
            {
                Directory.CreateDirectory(dir);
                return true;
            }
            catch (Exception ex)
            {
                OutPut("创建目录失败:" + dir + "," + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 删除文件，文件不存在也算成功
        /// </summary>
        public static bool Delete(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
                return true;
            }
            catch (Exception ex)
            {
                OutPut("删除文件失败:" + filePath + "," + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 复制文件，覆盖已有的目标文件
        /// </summary>
        public static bool CopyFile(string sourceFile, string targetFile)
        {
            try
            {
                File.Copy(sourceFile, targetFile, true);
                return true;
            }
            catch (Exception ex)
            {
                OutPut("复制文件失败:" + sourceFile + "->" + targetFile + "," + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 复制整个目录（含子目录），覆盖已有的同名文件；源目录不存在时返回 false
        /// </summary>
        public static bool CopyDirectory(string sourceDir, string targetDir)
        {
            return CopyTree(sourceDir, targetDir, true);
        }

        /// <summary>
        /// 复制整个目录（含子目录），目标中已有的文件保留不覆盖
        /// </summary>
        public static bool DirctoryCopyOverWrite_False(string sourceDirName, string destDirName)
        {
            return CopyTree(sourceDirName, destDirName, false);
        }

        private static bool CopyTree(string sourceDir, string targetDir, bool overwrite)
        {
            try
            {
                if (!Directory.Exists(sourceDir))
                    return false;
                Directory.CreateDirectory(targetDir);
                foreach (var file in Directory.GetFiles(sourceDir))
                {
                    var dest = Path.Combine(targetDir, Path.GetFileName(file));
                    if (overwrite || !File.Exists(dest))
                        File.Copy(file, dest, true);
                }
                return Directory.GetDirectories(sourceDir)
                    .All(dir => CopyTree(dir, Path.Combine(targetDir, Path.GetFileName(dir)), overwrite));
            }
            catch (Exception ex)
            {
                OutPut("复制目录失败:" + sourceDir + "->" + targetDir + "," + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 把源目录移动到目标目录：目标不存在时整体移动；已存在时逐个文件移入并替换同名文件，
        /// 目标中其余文件保留，最后删除源目录。失败时抛出异常。
        /// </summary>
        public static void MoveDirectory(string sourceDir, string targetDir)
        {
            if (!Directory.Exists(targetDir))
            {
                Directory.Move(sourceDir, targetDir);
                return;
            }
            foreach (var file in Directory.GetFiles(sourceDir))
            {
                var dest = Path.Combine(targetDir, Path.GetFileName(file));
                if (File.Exists(dest))
                    File.Delete(dest);
                File.Move(file, dest);
            }
            foreach (var dir in Directory.GetDirectories(sourceDir))
            {
                MoveDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
            }
            Directory.Delete(sourceDir, true);
        }

        /// <summary>
        /// 把文件夹权限设为 Everyone 完全控制，使不同用户都能写缓存目录
        /// </summary>
        public static void SetFileSecurity(string foldPath)
        {
            try
            {
                var directorySecurity = new DirectorySecurity();
                directorySecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                Directory.SetAccessControl(foldPath, directorySecurity);
            }
            catch (Exception ex)
            {
                OutPut("设置目录权限失败:" + foldPath + "," + ex.Message);
            }
        }

        /// <summary>
        /// 把本程序所在目录（升级程序及其配置）复制到 bin\PluginUpdater，客户端之后用
        /// --RunMode RunPluginUpdate 启动它更新插件
        /// </summary>
        public static bool DeployPluginUpdater(string userBinDir)
        {
            var target = Path.Combine(userBinDir, "PluginUpdater");
            var result = CopyDirectory(AppDomain.CurrentDomain.BaseDirectory, target);
            OutPut($"部署插件升级程序到 {target}, result={result}");
            return result;
        }
        #endregion

        #region Shell 文件操作
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FO_Func wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);

        // FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOCONFIRMMKDIR | FOF_NOERRORUI
        private const ushort SilentFlags = 0x0004 | 0x0010 | 0x0200 | 0x0400;

        /// <summary>
        /// 用 Windows Shell 移动/复制/删除文件或目录（不弹确认框），成功且未被中止时返回 true
        /// </summary>
        public static bool ShellExecute(string from, string to, FO_Func func)
        {
            try
            {
                // 路径串以两个 \0 结尾：一个在这里，另一个由封送加上
                var op = new SHFILEOPSTRUCT
                {
                    wFunc = func,
                    pFrom = from + "\0",
                    pTo = string.IsNullOrEmpty(to) ? null : to + "\0",
                    fFlags = SilentFlags
                };
                int result = SHFileOperation(ref op);
                if (result != 0)
                    OutPut($"SHFileOperation {func} {from} -> {to} 返回 {result}");
                return result == 0 && !op.fAnyOperationsAborted;
            }
            catch (Exception ex)
            {
                OutPut($"SHFileOperation {func} {from} -> {to} 异常:{ex.Message}");
                return false;
            }
        }
        #endregion

        #region 外部命令
        /// <summary>
        /// 用 cmd /c 执行一条命令（如 "start 网址"），退出码为0时返回 true
        /// </summary>
        public static bool ExecuteCommand(string command)
        {
            return ExecuteCommand("cmd.exe", null, new List<string> { "/c", command });
        }

        /// <summary>
        /// 运行程序并等待它结束，退出码为0时返回 true
        /// </summary>
        public static bool ExecuteCommand(string fileName, string workingDirectory, List<string> arguments)
        {
            try
            {
                var startInfo = new ProcessStartInfo(fileName, string.Join(" ", arguments.Select(QuoteArgument)))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                if (!string.IsNullOrEmpty(workingDirectory))
                    startInfo.WorkingDirectory = workingDirectory;
                OutPut($"执行命令: {startInfo.FileName} {startInfo.Arguments}");
                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    OutPut($"命令退出码: {process.ExitCode}");
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                OutPut($"执行命令失败: {fileName}, {ex.Message}");
                return false;
            }
        }

        private static string QuoteArgument(string argument)
        {
            if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return argument;
            return "\"" + argument.Replace("\"", "\\\"") + "\"";
        }
        #endregion

        #region 开机自启动
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static bool IsAutoStart(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                return key?.GetValue(name) != null;
            }
        }

        public static void SetAutostart(string name, string command)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(name, command);
            }
        }
        #endregion

        #region 上报
        private const string ElkUrl = "http://apm.tracing.example/trace";
        private static readonly SmtpClient SmtpClient = new SmtpClient("mail.example") { Timeout = 5000 };
        private const string ReportAddress = "reports@mail.example";

        /// <summary>
        /// 把安装/升级结果和本次日志上报到 ELK
        /// </summary>
        public static Task SendLoggerToElk(string elkId, int codeResult, string runMode, string errorCode, string userId)
        {
            return PostToElk(elkId, codeResult.ToString(), runMode, errorCode, LoggerStr.ToString(), userId);
        }

        /// <summary>
        /// 上报单个插件的下载/安装结果
        /// </summary>
        public static Task SendAddonElk(string elkId, int codeResult, string runMode, string stepDesc)
        {
            return PostToElk(elkId, codeResult.ToString(), runMode, stepDesc, stepDesc, CurrentUserId);
        }

        /// <summary>
        /// 一行 TRACE 日志，gzip 压缩后 POST 到 ELK；失败只记日志
        /// </summary>
        internal static async Task PostToElk(string elkId, string code, string moduleName, string subName, string output, string userId)
        {
            try
            {
                var fields = new Dictionary<string, object>
                {
                    ["code"] = code, ["filever"] = GetExeVersion(), ["flags"] = "1", ["kind"] = "CLIENT",
                    ["output_0"] = new[] { output }, ["subname"] = subName, ["user_id"] = userId, ["ver"] = "1.1"
                };
                string line = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss.fff]") + " [TRACE] [" + elkId + "] [ixlera-weldalio-client] ["
                    + moduleName + "] [" + System.Text.Json.JsonSerializer.Serialize(fields) + "]\n";
                var body = new MemoryStream();
                using (var gzip = new GZipStream(body, CompressionMode.Compress, true))
                {
                    var bytes = Encoding.UTF8.GetBytes(line);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                body.Position = 0;
                var content = new StreamContent(body);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                content.Headers.ContentEncoding.Add("gzip");
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var response = await client.PostAsync(ElkUrl + "?appId=4&isZip=1", content);
                    OutPut($"ELK上报[{elkId}] {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                OutPut("ELK上报失败:" + ex.Message);
            }
        }

        /// <summary>
        /// 用邮件发送错误报告（5秒内发不出就放弃）
        /// </summary>
        public static async Task TrySend(string subject, string body)
        {
            try
            {
                var message = new MailMessage(ReportAddress, ReportAddress)
                {
                    Subject = $"[{subject}][{GetExeVersion()}]",
                    Body = $"UserID:{CurrentUserId}\r\nComputerName:{Environment.MachineName}\r\n{body}",
                    BodyEncoding = Encoding.UTF8
                };
                OutPut("开始上传日志");
                await Task.WhenAny(SmtpClient.SendMailAsync(message), Task.Delay(SmtpClient.Timeout));
                OutPut("结束上传日志");
            }
            catch (Exception ex)
            {
                OutPut("发送错误报告异常:" + ex);
            }
        }
        #endregion
    }
}
