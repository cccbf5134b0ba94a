using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CynoLix;
using Xunit;

namespace Weldalio.Tests.Programs
{
    public class CynoLixTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "CynoLixTests_" + Guid.NewGuid().ToString("N"));

        public CynoLixTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string WriteFile(string relativePath, string text)
        {
            var path = Path.Combine(_dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void EachSwitchTakesThePlainArgumentAfterIt()
        {
            var cmd = new CommandLineArgs(new[] { "--RunMode", "RunUpdate", "--UserBinDir", @"C:\app\bin\""", "---UserId", "7",
                "--SilentUpdate", "--HistoryVersion", "1.0", "--UserId", "8" });
            Assert.Equal("RunUpdate", cmd["RunMode"]);
            Assert.Equal(@"C:\app\bin\""", cmd["UserBinDir"]);
            Assert.Equal("8", cmd["UserId"]);
            Assert.Equal("1.0", cmd["HistoryVersion"]);
            Assert.False(cmd.ContainsKey("SilentUpdate"));

            Assert.Empty(new CommandLineArgs(null));
            var broken = new CommandLineArgs(new[] { "--RunMode", "RunInstall", null, "--UserId", "8" });
            Assert.Equal("RunInstall", Assert.Single(broken).Value);
        }

        [Theory]
        [InlineData("--RunMode RunUpdate --UserBinDir bin", "Update", false)]
        [InlineData("--RunMode RunUpdate --SilentUpdate 1", "AutoUpdate", true)]
        [InlineData("--RunMode RunUpdate --SilentUpdate --UserId 1", "Update", false)]
        [InlineData("--RunMode RunPluginUpdate --UserBinDir bin", "PluginUpdate", false)]
        [InlineData("--RunMode RunInstall", "Install", false)]
        [InlineData("--RunMode runupdate --SilentInstall 1", "Install", true)]
        [InlineData("--AddonOnly 1", "ArgumentError", true)]
        [InlineData("RunUpdate", "ArgumentError", false)]
        public void RunModeChoosesTheLayoutAndSilentFlagsHideTheWindow(string commandLine, string layout, bool hidden)
        {
            var cmd = new CommandLineArgs(commandLine.Split(' '));
            Assert.Equal(layout, CynoLix.Program.ChooseLayout(cmd).ToString());
            Assert.Equal(hidden, CynoLix.Program.HidesWindow(cmd));
        }

        [Fact]
        public void UpdateReplyIsReadAndAnUnreadableOneMeansNoUpdate()
        {
            const string reply = "<Reply><WeldalioUpdate><UpdateUrl>u</UpdateUrl><UpdateDescription>d</UpdateDescription><IsUpdate>True</IsUpdate>"
                + "<ForceUpdate>false</ForceUpdate><UpdateSize>12.5</UpdateSize><MD5Value>M</MD5Value><TargetVersion>2.0</TargetVersion></WeldalioUpdate></Reply>";
            var info = new CynoLix.UpdateInfo(reply);
            Assert.True(info.IsUpdate);
            Assert.False(info.ForceUpdate);
            Assert.Equal(12.5, info.UpdateSize);
            Assert.Equal("2.0", info.TargetVersion);

            var unreadable = new CynoLix.UpdateInfo(reply.Replace("<ForceUpdate>false", "<ForceUpdate>1"));
            Assert.False(unreadable.IsUpdate);
            Assert.Equal("2.0", unreadable.TargetVersion);
        }

        [Fact]
        public void UpdateSizeIsReadAlikeWhereTheDecimalSeparatorIsAComma()
        {
            const string reply = "<Reply><WeldalioUpdate><UpdateUrl>u</UpdateUrl><UpdateDescription>d</UpdateDescription><IsUpdate>true</IsUpdate>"
                + "<ForceUpdate>false</ForceUpdate><UpdateSize>12.5</UpdateSize><MD5Value>M</MD5Value><TargetVersion>2.0</TargetVersion></WeldalioUpdate></Reply>";
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                var info = new CynoLix.UpdateInfo(reply);
                Assert.True(info.IsUpdate);
                Assert.Equal(12.5, info.UpdateSize);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static List<string> NeedUpdate(List<InstalledAddon> local, List<AddonResource> remote, bool forceRepair = false)
        {
            // The constructor runs the whole plug-in update and exits the process, so the comparison is taken alone.
            var layout = (PluginUpdateLayout)FormatterServices.GetUninitializedObject(typeof(PluginUpdateLayout));
            typeof(PluginUpdateLayout).GetField("_forceLumiRepair", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(layout, forceRepair);
            return layout.GetNeedUpdateAddons(local, remote).Select(a => a.Key).ToList();
        }

        private static AddonResource Remote(string key, string version, string md5, int priority = 0)
            => new AddonResource { Key = key, Name = key, Version = version, MD5 = md5, Priority = priority };

        private static List<InstalledAddon> Local(string key, string version, string md5)
            => new List<InstalledAddon> { new InstalledAddon { Key = key, Version = version, MD5 = md5 } };

        [Fact]
        public void PluginUpdateTakesLumiOnlyWhenNewerOrARebuildOfTheSameVersion()
        {
            var remote = new List<AddonResource> { Remote("lumi", "v2.10", "B") };
            Assert.Equal(new[] { "lumi" }, NeedUpdate(Local("lumi", "2.9.5", "A"), remote));
            Assert.Empty(NeedUpdate(Local("LUMI", "2.11", "A"), remote));
            Assert.Equal(new[] { "lumi" }, NeedUpdate(Local("lumi", "2.10.0.0", "a"), remote));
            Assert.Empty(NeedUpdate(Local("lumi", "2.10.0", "b"), remote));
            Assert.Empty(NeedUpdate(Local("lumi", "2.10", ""), remote));
            Assert.Empty(NeedUpdate(Local("lumi", "beta", "A"), remote));
        }

        [Fact]
        public void PluginUpdateTakesOtherInstalledAddonsOnAnyDifferenceByPriority()
        {
            var remote = new List<AddonResource> { Remote("b", "1.0", "X", 2), Remote("a", "0.9", "Y", 1), Remote("c", "1.0", "Z"), Remote("lumi", "3.0", "L") };
            var local = Local("b", "1.1", "X").Concat(Local("a", "0.9", "Y2")).Concat(Local("c", "1.0", "z")).Concat(Local("gone", "1", "1")).ToList();
            Assert.Equal(new[] { "a", "b" }, NeedUpdate(local, remote));
            Assert.Equal(4, NeedUpdate(new List<InstalledAddon>(), remote).Count);
            Assert.Equal(new[] { "lumi" }, NeedUpdate(local, remote, forceRepair: true));
        }

        [Fact]
        public void BundledLumiManifestNeedsARealVersionAndItsZip()
        {
            var zip = WriteFile("2.3.1.zip", "zip");
            string Md5Of(string manifest)
            {
                WriteFile("lumi_package.json", manifest);
                return AddonConfigService.ReadBundledLumiConfig(_dir, _dir)?.MD5;
            }
            Assert.Equal(Helps.GetMD5FromFile(zip), Md5Of("{\"version\":\"2.3.1\",\"file\":\"2.3.1.zip\"}"));
            Assert.Null(Md5Of("{\"version\":\"0\",\"file\":\"0.zip\"}"));
            Assert.Null(Md5Of("{\"version\":\"2.3.1\",\"file\":\"lumi.zip\"}"));
            Assert.Null(Md5Of("{\"version\":\"2.4\",\"file\":\"2.4.zip\"}"));
        }

        private static byte[] Zip(params string[] entryNames)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var name in entryNames)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write("new " + name);
                }
            }
            return stream.ToArray();
        }

        private static string Md5(byte[] bytes) => BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", "");

        /// <summary>
        /// The listener stands where the add-on configuration would point the download: it answers
        /// each path under url with its package until it is closed.
        /// </summary>
        private static HttpListener Serve(Dictionary<string, byte[]> packages, out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var body = packages[context.Request.Url.AbsolutePath];
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public async Task AddonsAreDownloadedCheckedAndSwappedIntoTheirFolders()
        {
            var packages = new Dictionary<string, byte[]>
            {
                ["/tool.zip"] = Zip("tool.exe", "data/readme.txt"),
                ["/other.zip"] = Zip("other.exe"),
                ["/slip.zip"] = Zip("../evil.txt"),
            };
            var installDir = Path.Combine(_dir, "install");
            WriteFile("install/tool/old.txt", "old");

            var listener = Serve(packages, out var url);

            var tool = new AddonResource { Key = "tool", Name = "Tool", TargetFolder = "tool", DownloadUrl = url + "tool.zip", MD5 = Md5(packages["/tool.zip"]).ToLower() };
            var other = new AddonResource { Key = "other", Name = "Other", TargetFolder = "other", DownloadUrl = url + "other.zip", MD5 = Md5(packages["/tool.zip"]) };
            var slip = new AddonResource { Key = "slip", Name = "Slip", TargetFolder = "slip", DownloadUrl = url + "slip.zip", MD5 = Md5(packages["/slip.zip"]) };
            var results = new List<string>();
            AddonInstallResult result;
            try
            {
                result = await new AddonInstallService().InstallAddonsAsync(new List<AddonResource> { tool, other, slip }, installDir, null,
                    (key, phase, ok) => { results.Add($"{key}:{phase}:{ok}"); return Task.CompletedTask; });
            }
            finally
            {
                listener.Close();
            }

            Assert.Equal(new[] { tool }, result.SuccessResources);
            Assert.Equal(new[] { other, slip }, result.FailedResources);
            Assert.Equal(new[] { "tool:Install:True", "other:Download:False", "slip:Install:False" }, results);
            Assert.Equal("new tool.exe", File.ReadAllText(Path.Combine(installDir, "tool", "tool.exe")));
            Assert.True(File.Exists(Path.Combine(installDir, "tool", "data", "readme.txt")));
            Assert.False(File.Exists(Path.Combine(installDir, "tool", "old.txt")));
            Assert.Equal(new[] { "tool" }, Directory.GetDirectories(installDir).Select(Path.GetFileName));
            Assert.False(File.Exists(Path.Combine(installDir, "evil.txt")));
        }

        [Fact]
        public async Task PluginUpdateMovesTheUnpackedFilesButNotItsDownloadIntoTheAddonFolder()
        {
            var package = Zip("tool.exe");
            var installDir = Path.Combine(_dir, "install");
            WriteFile("install/tool/tool.exe", "old");

            var listener = Serve(new Dictionary<string, byte[]> { ["/tool.zip"] = package }, out var url);

            var layout = (PluginUpdateLayout)FormatterServices.GetUninitializedObject(typeof(PluginUpdateLayout));
            typeof(PluginUpdateLayout).GetField("_httpClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(layout, new System.Net.Http.HttpClient());
            var tool = new AddonResource { Key = "tool", Name = "Tool", TargetFolder = "tool", DownloadUrl = url + "tool.zip", MD5 = Md5(package), Version = "2.0" };
            bool updated;
            try
            {
                updated = await (Task<bool>)typeof(PluginUpdateLayout).GetMethod("UpdateAddonAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(layout, new object[] { tool, installDir });
            }
            finally
            {
                listener.Close();
            }

            Assert.True(updated);
            Assert.Equal(new[] { "tool.exe" }, Directory.GetFiles(Path.Combine(installDir, "tool")).Select(Path.GetFileName));
            Assert.Equal("new tool.exe", File.ReadAllText(Path.Combine(installDir, "tool", "tool.exe")));
        }

        [Fact]
        public void NewBinIsMovedOverTheInstalledOneKeepingTheUsersOtherFiles()
        {
            WriteFile("bin/happ.exe", "old");
            WriteFile("bin/users/user.xml", "user");
            WriteFile("cache/bin/happ.exe", "new");
            WriteFile("cache/bin/users/layout.xml", "new");
            WriteFile("cache/bin/lib/x.dll", "new");
            var bin = Path.Combine(_dir, "bin");

            Helps.MoveDirectory(Path.Combine(_dir, "cache", "bin"), bin);

            Assert.Equal("new", File.ReadAllText(Path.Combine(bin, "happ.exe")));
            Assert.Equal("user", File.ReadAllText(Path.Combine(bin, "users", "user.xml")));
            Assert.True(File.Exists(Path.Combine(bin, "users", "layout.xml")));
            Assert.True(File.Exists(Path.Combine(bin, "lib", "x.dll")));
            Assert.False(Directory.Exists(Path.Combine(_dir, "cache", "bin")));

            Helps.MoveDirectory(bin, Path.Combine(_dir, "moved"));
            Assert.True(File.Exists(Path.Combine(_dir, "moved", "users", "user.xml")));
            Assert.False(Directory.Exists(bin));
        }
    }
}
