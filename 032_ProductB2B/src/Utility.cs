using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using Weldalio.Core.Operations;
using Weldalio.Sdk.SelfBlock;
using Weldalio.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The product's file, text and machine helpers that 032's files reach through
    /// <see cref="Instance"/>; an edition may derive its own (ZalvoVel's <c>UtilitySpecial</c>).
    /// </summary>
    public class Utility
    {
        public static Utility Instance { get; set; } = new Utility();

        /// <summary>
        /// The login mode a sign-in asks the auth centre for: by account and password, the mode the
        /// auth token's session takes when it names none.
        /// </summary>
        public virtual Syleren.Identity.Client.Application.Contracts.Dto.AuthRequestType GetRequestType()
        {
            return Syleren.Identity.Client.Application.Contracts.Dto.AuthRequestType.Login;
        }

        /// <summary>Opens an address in the system's browser.</summary>
        public void StartWebProcess(string url)
        {
            Weldalio.Sdk.ExplorerHelper.OpenHttp(url);
        }

        /// <summary>
        /// Shows a page (an address or a file the product ships) in a window of its own, on a web
        /// browser with the given page dispatchers; closing the window lets go of the browser.
        /// </summary>
        public void ShowNormalCefPopupWindow(string url, DispatchType[] dispatchs, double width = 950, double height = 700)
        {
            var browser = new CefWinformBrowser(dispatchs) { Url = url, Background = Brushes.White };
            var window = new WeldalioWindow(is_need_resize_border: true)
            {
                Content = browser,
                Width = width,
                Height = height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.EnableEscapeQuit();
            window.Closed += (s, e) => browser.CefDisposed();
            window.Show();
        }

        /// <summary>
        /// The programs installed on this computer, by their shown name, with their install folder: the
        /// entries of the system's uninstall lists (the machine's, its 32-bit view's and the user's) that
        /// give both; the first entry of a name is kept.
        /// </summary>
        public Dictionary<string, string> GetComputerAllProgramAndInstallPath()
        {
            const string uninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            var programs = new Dictionary<string, string>();
            foreach (var (root, path) in new[] {
                (Microsoft.Win32.Registry.LocalMachine, uninstallKey),
                (Microsoft.Win32.Registry.LocalMachine, @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"),
                (Microsoft.Win32.Registry.CurrentUser, uninstallKey) })
            {
                try
                {
                    using (var list = root.OpenSubKey(path))
                    {
                        foreach (var name in list?.GetSubKeyNames() ?? new string[0])
                        {
                            using (var entry = list.OpenSubKey(name))
                            {
                                var shownName = entry?.GetValue("DisplayName") as string;
                                var folder = entry?.GetValue("InstallLocation") as string;
                                if (!string.IsNullOrWhiteSpace(shownName) && !string.IsNullOrWhiteSpace(folder) && !programs.ContainsKey(shownName))
                                {
                                    programs[shownName] = folder;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is IOException)
                {
                    Weldalio.Core.Protocols.Logger.Error("GetComputerAllProgramAndInstallPath: " + ex.Message, true);
                }
            }
            return programs;
        }

        /// <summary>A file the product ships beside the program (<c>ProductRes/...</c>).</summary>
        public virtual string GetPath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }

        /// <summary>Writes the value as XML, making the file's folder when it is missing.</summary>
        public void SerializeWithXML(Type type, object value, string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var stream = File.Create(filePath))
            {
                new XmlSerializer(type).Serialize(stream, value);
            }
        }

        /// <summary>The value an XML file holds; null when there is no file.</summary>
        public object DeserializeWithXML(Type type, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            using (var stream = File.OpenRead(filePath))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public void SerializeJsonFile<T>(T value, string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filePath, JsonConvert.SerializeObject(value));
        }

        /// <summary>The value a JSON file holds; the type's default when there is no file.</summary>
        public async Task<T> DeserializeJsonFileAsync<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default(T);
            }
            using (var reader = new StreamReader(filePath))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }

        public string MakeQueryString(IDictionary<string, string> kvs)
        {
            return EncodingHelper.MakeQueryString(kvs);
        }

        /// <summary>The first network adapter's address, its byte pairs joined by <paramref name="separator"/>.</summary>
        public string GetMacAddress(string separator)
        {
            return HardWareHelper.GetMacAddress()?.Replace("-", separator);
        }

        /// <summary>The machine's hardware code, as the hardware library (<see cref="HardInfoApiWrapper"/>) gives it.</summary>
        public string GetHardwareCode()
        {
            return ReadHardInfo(HardInfoApiWrapper.HI_GetHardInfo);
        }

        /// <summary>The processor's serial, as the hardware library gives it.</summary>
        public string GetProcessorId()
        {
            return ReadHardInfo(HardInfoApiWrapper.HI_GetCPUSerial);
        }

        /// <summary>The hard disk's information, as the hardware library gives it.</summary>
        public string HDDInfo => ReadHardInfo(HardInfoApiWrapper.HI_GetHDDInfo);

        /// <summary>This machine's local address, as the hardware library gives it.</summary>
        public string GetLocalIP()
        {
            return ReadHardInfo(HardInfoApiWrapper.HI_GetLocalIP);
        }

        /// <summary>
        /// The text a hardware library call writes into a buffer of <see cref="HardInfoSize"/> bytes (ANSI, ended
        /// by a zero); empty where it writes none.
        /// </summary>
        private static string ReadHardInfo(Func<IntPtr, int, int> read)
        {
            var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(HardInfoSize);
            try
            {
                System.Runtime.InteropServices.Marshal.WriteByte(buffer, 0);
                read(buffer, HardInfoSize);
                return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(buffer) ?? string.Empty;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        private const int HardInfoSize = 1024;

        public string GetHostName()
        {
            return System.Net.Dns.GetHostName();
        }

        /// <summary>
        /// This machine's first IPv4 address that is public (not loopback, private or link-local); empty behind a
        /// router.
        /// </summary>
        public string GetPublicIP()
        {
            foreach (var address in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
            {
                var b = address.GetAddressBytes();
                if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(address)
                    && b[0] != 10 && !(b[0] == 172 && b[1] >= 16 && b[1] < 32) && !(b[0] == 192 && b[1] == 168) && !(b[0] == 169 && b[1] == 254))
                {
                    return address.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The drive the system is installed on ("C:\"); where the runtime names no system folder (Mono), the root of
        /// the runtime's own folder.
        /// </summary>
        public string GetSystemDrive()
        {
            var systemDirectory = Environment.SystemDirectory;
            return Path.GetPathRoot(string.IsNullOrEmpty(systemDirectory) ? System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() : systemDirectory);
        }

        /// <summary>The serial number of the drive's volume, in hexadecimal; empty where the system has no such call.</summary>
        public string GetDiskVolume(string drive)
        {
            try
            {
                GetVolumeInformation(drive, null, 0, out uint serial, out _, out _, null, 0);
                return serial.ToString("X8");
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                return string.Empty;
            }
        }

        /// <summary>The drive's volume label.</summary>
        public string GetVolumeName(string drive)
        {
            return new DriveInfo(drive).VolumeLabel;
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern bool GetVolumeInformation(string rootPathName, System.Text.StringBuilder volumeName, int volumeNameSize,
            out uint serialNumber, out uint maxComponentLength, out uint fileSystemFlags, System.Text.StringBuilder fileSystemName, int fileSystemNameSize);

        /// <summary>The URL-encoded text decoded (a '+' stays, as in the passport's Base64 values).</summary>
        public string DecodeUrl(string text)
        {
            return Uri.UnescapeDataString(text);
        }

        /// <summary>The JSON text of the passport's "M_ServerInfoJson" value (URL-encoded Base64 of UTF-8).</summary>
        public string DecodeServerInfo(string value)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(DecodeUrl(value)));
        }

        /// <summary>
        /// Whether this program's version lies between the two versions, both included; an empty or
        /// unreadable bound does not limit (an announcement for every version gives none); the version is the
        /// program file's product version up to any build suffix.
        /// </summary>
        public bool IsInVersionRange(string startVersion, string endVersion)
        {
            var version = (Weldalio.Sdk.Helpers.GetExeVersion() ?? string.Empty).Split('+', '-', ' ')[0];
            if (!Version.TryParse(version, out var current))
                return true;
            if (Version.TryParse(startVersion ?? string.Empty, out var start) && current < start)
                return false;
            if (Version.TryParse(endVersion ?? string.Empty, out var end) && current > end)
                return false;
            return true;
        }

        /// <summary>
        /// Saves the file at an address to a path (the operation pictures' cache), making its folder and
        /// replacing what was there.
        /// </summary>
        public async Task DownloadImgAsync(string url, string filePath)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var bytes = await client.GetByteArrayAsync(url);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                File.WriteAllBytes(filePath, bytes);
            }
        }

        /// <summary>
        /// Saves each picture (address, file path) in turn; one that fails is logged and the rest
        /// still load.
        /// </summary>
        public async Task donwnloadImgsAsync(List<KeyValuePair<string, string>> imgs)
        {
            foreach (var img in imgs)
            {
                try
                {
                    await DownloadImgAsync(img.Key, img.Value);
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Error("donwnloadImgsAsync " + img.Key + ": " + ex.Message, true);
                }
            }
        }

        /// <summary>The server part of an address, "scheme://host:port/", that relative paths are put on.</summary>
        public string GetIpPortByAddress(string address)
        {
            var uri = new Uri(address);
            return uri.Scheme + "://" + uri.Authority + "/";
        }

        public string CalculateMD5(string text)
        {
            return HealthReport.CaculateMD5(text);
        }

        /// <summary>The MD5 of a file's bytes as lower-case hex (as the operation server's hash codes are compared).</summary>
        public string GetMD5HashFromFile(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = System.IO.File.OpenRead(path))
            {
                return ConvertHexToString(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// "Type.Method: " of the method the given number of frames up the stack (1 is the caller), to
        /// start a log line with; empty where the stack is not that deep.
        /// </summary>
        public string GetStackTopXMethodName(int depth)
        {
            var method = new System.Diagnostics.StackTrace(depth, false).GetFrame(0)?.GetMethod();
            return method == null ? string.Empty : $"{method.DeclaringType?.Name}.{method.Name}: ";
        }

        /// <summary>A modal message with one button that closes it.</summary>
        public void ShowModalOKMessage(string message, string okText, string title, Window owner, bool topmost)
        {
            var window = new Weldalio.Sdk.Controls.LoginMessageWindow(message, string.Empty)
            {
                Title = title,
                Topmost = topmost,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
            };
            if (owner != null)
            {
                window.Owner = owner;
            }
            var ok = new System.Windows.Controls.Button { Content = okText, MinWidth = 60 };
            ok.Click += (sender, e) => window.DialogResult = true;
            window.ButtonDpn.AddChild(ok, System.Windows.Controls.Dock.Right);
            window.ShowDialog();
        }

        /// <summary>The bytes as lower-case hex digits, two a byte.</summary>
        public string ConvertHexToString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// The data encrypted with an RSA public key in PEM form (the library's PEM helper: block by block,
        /// OAEP padding when asked); null when the key or the data cannot be used.
        /// </summary>
        public byte[] EncryptPEM(byte[] data, string publicKeyPem, bool oaepPadding)
        {
            return Weldalio.Sdk.RSAPEMHelper.EncryptPEM(data, publicKeyPem, oaepPadding);
        }

        /// <summary>
        /// The entry <paramref name="name"/> of the passport's server information: its "M_ServerInfoJson" value is
        /// URL-encoded Base64 of UTF-8 JSON (as the sign-in reads it, AuthCenterTcpB2B). Null where the passport has
        /// no such value or entry, or the value is no such JSON.
        /// </summary>
        public Newtonsoft.Json.Linq.JToken ParseServerInfo(Weldalio.Core.Interfaces.Auth.IAuthPassport passport, string name)
        {
            if (passport?.PassportValueDictionary == null || !passport.PassportValueDictionary.TryGetValue("M_ServerInfoJson", out var value))
            {
                return null;
            }
            try
            {
                return (Newtonsoft.Json.Linq.JObject.Parse(DecodeServerInfo(value)))[name];
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The bytes of text in the client's own Base64 variant (<see cref="Weldalio.Util.GarvitiaBase64"/>), as another
        /// program's watch-list file keeps its encoded entry; length receives the decoded length. No text
        /// decodes to no bytes.
        /// </summary>
        public byte[] GarvitiaBase64SpecialDecode(string text, out int length)
        {
            length = 0;
            if (string.IsNullOrEmpty(text))
            {
                return new byte[0];
            }
            var data = Weldalio.Util.GarvitiaBase64.Decode(text, ref length);
            length = data.Length;
            return data;
        }
    }
}
