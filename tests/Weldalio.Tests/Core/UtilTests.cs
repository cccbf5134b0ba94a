using System.Collections.Generic;
using System.IO;
using System.Text;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Core
{
    [Collection("SignedInUser")]
    public class UtilTests
    {
        [Fact]
        public void IniValuesAreWrittenIntoTheirSectionAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            try
            {
                Assert.Equal("fallback", IniCfgHelper.ReadValue(path, "net", "proxy", "fallback"));
                IniCfgHelper.WriteValue(path, "net", "proxy", "socks");
                IniCfgHelper.WriteValue(path, "ui", "theme", "dark");
                IniCfgHelper.WriteValue(path, "net", "timeout", "30");
                IniCfgHelper.WriteValue(path, "net", "proxy", "http=1");

                Assert.Equal(new[] { "[net]", "timeout=30", "proxy=http=1", "[ui]", "theme=dark" }, File.ReadAllLines(path));
                Assert.Equal("http=1", IniCfgHelper.ReadValue(path, "net", "proxy", null));
                Assert.Equal("dark", IniCfgHelper.ReadValue(path, "ui", "theme", null));
                Assert.Null(IniCfgHelper.ReadValue(path, "ui", "proxy", null));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void UsAmountsAndPricesAreScaledAndRounded()
        {
            Assert.Equal("999.90", UnitHelper.GetUsUnit(999.9));
            Assert.Equal("1000.00", UnitHelper.GetUsUnit(1000));
            Assert.Equal("-2.50 千", UnitHelper.GetUsUnit(-2500));
            Assert.Equal("3.00 亿", UnitHelper.GetUsUnit(3e9));
            Assert.Equal("--", UnitHelper.GetUsUnit(double.NaN));
            Assert.Equal("2500000", UnitHelper.GetValWithoutUnit("2.5万"));
            Assert.Equal("2.5M", UnitHelper.GetValWithoutUnit("2.5M"));

            Assert.Equal("0.1235", UnitHelper.UsPriceRule(-0.12345));
            Assert.Equal("4.500", UnitHelper.UsPriceRule(4.5));
            Assert.Equal("-4.500", UnitHelper.UsPriceRule("-4.5"));
            Assert.Equal("--", UnitHelper.UsPriceRule("n/a"));
            Assert.Equal(3, UnitHelper.UsTradePrecision(-20));
        }

        [Fact]
        public void PushedValuesThatMeanNoUpdateAreRecognised()
        {
            Assert.True(double.MinValue.IsPushNoUpdate());
            Assert.True(0.0.IsPushNoUpdate(QuoteFields.latest));
            Assert.False(0.0.IsPushNoUpdate(QuoteFields.transaction_volume));
            Assert.True(0.0.IsPushNoUpdate($"Field_{QuoteFields.high.FieldID}"));
            Assert.False(0.0.IsPushNoUpdate("field_" + QuoteFields.high.FieldID));
            Assert.True(string.Empty.IsPushNoUpdate());
        }

        [Fact]
        public void ConfiguredAddressesReplaceTheBuiltInOnes()
        {
            try
            {
                var saved = new List<ReplaceConfig>();
                HttpManager.HttpReplaceConfig = saved;
                string builtIn = WeldalioHttpReplaceUrl.ReplaceUrls[UrlType.FeedBackUrl];
                Assert.Equal(builtIn, HttpManager.GetReplaceUrl(UrlType.FeedBackUrl));

                saved.Add(new ReplaceConfig { MatchKeyString = UrlType.FeedBackUrl, NewUrlString = "https://mirror.example/feedback" });
                saved.Add(new ReplaceConfig { MatchKeyString = UrlType.FeedBackUrl, NewUrlString = "https://second.example/feedback" });
                Assert.Equal("https://mirror.example/feedback", HttpManager.GetReplaceUrl(UrlType.FeedBackUrl));
                Assert.Equal(WeldalioHttpReplaceUrl.ReplaceUrls[UrlType.CircleUrl], HttpManager.GetReplaceUrl(UrlType.CircleUrl));
            }
            finally
            {
                // back to unloaded, so the next reader loads the configuration file again
                HttpManager.HttpReplaceConfig = null;
            }
        }

        [Fact]
        public void TextEncodingIsDetectedFromTheMarkOrTheBytes()
        {
            Encoding Detect(byte[] bytes)
            {
                using (var stream = new MemoryStream(bytes))
                {
                    Encoding found = EncodeHelper.DetectEncoding(stream);
                    Assert.Equal(0, stream.Position);
                    return found;
                }
            }

            Assert.Same(Encoding.UTF8, Detect(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }));
            Assert.Same(Encoding.Unicode, Detect(new byte[] { 0xFF, 0xFE, 0x41, 0x00 }));
            Assert.Same(Encoding.BigEndianUnicode, Detect(new byte[] { 0xFE, 0xFF, 0x00, 0x41 }));
            Encoding plain = Detect(Encoding.UTF8.GetBytes("浦发银行"));
            Assert.Equal(65001, plain.CodePage);
            Assert.Empty(plain.GetPreamble());
            Assert.Equal(65001, Detect(new byte[0]).CodePage);
            // 0xC6 0xD6 is not UTF-8, so the text is read as GBK
            Assert.Equal(936, Detect(new byte[] { 0xC6, 0xD6, 0xB7, 0xA2 }).CodePage);
        }

        [Fact]
        public void GbkIniFilesKeepTheFirstSectionAndKeyAndTrimValuesOnRequest()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            try
            {
                File.WriteAllText(path, "orphan=1\r\n[快捷键]\r\n  buy = F1 \r\nbuy=F9\r\nformula=a=b\r\n[快捷键]\r\nsell=F2\r\n", IniHelpers.GbkEncoding);

                Assert.Equal("F1", IniHelpers.GetPrivateProfileString("快捷键", "buy ", "none", path));
                Assert.Equal("a=b", IniHelpers.GetPrivateProfileString("快捷键", "formula", "none", path));
                Assert.Equal("none", IniHelpers.GetPrivateProfileString("快捷键", "sell", "none", path));
                Assert.Equal(" F1 ", IniHelpers.ParseIniFile(path)["快捷键"]["buy "]);
                Assert.Single(IniHelpers.ParseIniFile(path));
                Assert.Empty(IniHelpers.ParseIniFile(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConnectRecordsKeepTheLatestPerServerAndAreDrainedAsJsonLines()
        {
            var addresses = new List<System.Net.IPAddress> { System.Net.IPAddress.Parse("10.0.0.1"), System.Net.IPAddress.Parse("10.0.0.2") };
            Weldalio.Core.Trace.DnsParsingService.AddConnectInfoLog(Weldalio.Core.Trace.DnsParsingService.GetDnsOrConnectInfo(Weldalio.Core.DataModel.Enum.BusinessType.DNS, "hq.test", 5, addresses, false, "0", "", 0, "sh", true));
            Weldalio.Core.Trace.DnsParsingService.AddConnectInfoLog(Weldalio.Core.Trace.DnsParsingService.GetDnsOrConnectInfo(Weldalio.Core.DataModel.Enum.BusinessType.ConServerInfo, "hq.test", 9, addresses, true, "7", "refused", 3, "sh", false));
            Weldalio.Core.Trace.DnsParsingService.AddConnectInfoLog(Weldalio.Core.Trace.DnsParsingService.GetDnsOrConnectInfo(Weldalio.Core.DataModel.Enum.BusinessType.DNS, "", 1, addresses, false, "0", "", 0, "sz", true));

            string lines = Weldalio.Core.Trace.DnsParsingService.GetStatisticInfos("1.2.3.4", "9.1", "u1", true);

            string line = Assert.Single(lines.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains("\"type\":\"ConServerInfo\"", line);
            Assert.Contains("\"ipList\":\"10.0.0.1|10.0.0.2\"", line);
            Assert.Contains("\"cip\":\"1.2.3.4\"", line);
            Assert.Contains("\"isLevel2\":1", line);
            Assert.Equal("", Weldalio.Core.Trace.DnsParsingService.GetStatisticInfos("1.2.3.4", "9.1", "u1", true));
            Assert.Equal(0, Weldalio.Core.Trace.DnsParsingService.GetDnsOrConnectInfo(Weldalio.Core.DataModel.Enum.BusinessType.DNS, "x", 1, null, true, "", "", 0, "", false).CanNotUse);
        }

        [Fact]
        public void GzippedTarsUnpackInTwoStepsAndBrokenArchivesAreReported()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string archive = Path.Combine(dir, "data.tar.gz");
                byte[] content = Encoding.UTF8.GetBytes("600000,浦发银行");
                using (var gzip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(File.Create(archive)))
                using (var tar = new ICSharpCode.SharpZipLib.Tar.TarOutputStream(gzip, Encoding.UTF8))
                {
                    var entry = ICSharpCode.SharpZipLib.Tar.TarEntry.CreateTarEntry("codes/sh.csv");
                    entry.Size = content.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(content, 0, content.Length);
                    tar.CloseEntry();
                }

                string tarFile = ZipHelper.ExtractGZip(archive, dir);
                Assert.Equal(Path.Combine(dir, "data.tar"), tarFile);
                ZipHelper.ExtractTar(tarFile, Path.Combine(dir, "out"));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "out", "codes", "sh.csv")));

                Assert.Null(ZipHelper.ExtractGZip(Path.Combine(dir, "missing.gz"), dir));
                File.WriteAllText(Path.Combine(dir, "broken.gz"), "not a gzip");
                Assert.Null(ZipHelper.ExtractGZip(Path.Combine(dir, "broken.gz"), dir));
                Assert.False(ZipHelper.Unzip7zFile(Path.Combine(dir, "broken.gz"), Path.Combine(dir, "7z")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void XmlSettingsAreStoredPerKeyAndABrokenFileIsRebuilt()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var settings = new XmlFileBase { Directory = dir, FilePath = Path.Combine(dir, "config.xml") };
                Assert.True(settings.SetValue("Theme", "Dark"));
                Assert.False(settings.SetValue("Theme", "Dark"));
                Assert.Equal("", settings.GetValue("Layout"));
                var reread = new XmlFileBase { Directory = dir, FilePath = settings.FilePath };
                Assert.Equal("Dark", reread.GetValue("Theme"));
                Assert.Contains("<Layout value=\"\" />", File.ReadAllText(settings.FilePath));

                File.WriteAllText(settings.FilePath, "garbled");
                var broken = new XmlFileBase { Directory = dir, FilePath = settings.FilePath };
                Assert.Equal("", broken.GetValue("Theme"));
                Assert.True(broken.SetValue("Theme", "Light"));
                Assert.Equal("Light", new XmlFileBase { Directory = dir, FilePath = settings.FilePath }.GetValue("Theme"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NativeStringsCrossAsUtf8BytesAndUnknownEnumTextGivesTheDefault()
        {
            var handle = StringHelperClass.GetStrGCHandleWithLenInt("浦发A", out int length);
            try
            {
                Assert.Equal(7, length);
                Assert.Equal("浦发A", StringHelperClass.GetStrFromHandle(handle.AddrOfPinnedObject(), length));
                Assert.Equal(string.Empty, StringHelperClass.GetStrFromHandle(System.IntPtr.Zero, 0));
            }
            finally
            {
                handle.Free();
            }
            Assert.Equal(System.DayOfWeek.Friday, "Friday".ToEnum<System.DayOfWeek>());
            Assert.Equal(default(System.DayOfWeek), "friday".ToEnum<System.DayOfWeek>());
            Assert.Equal(default(System.DayOfWeek), "".ToEnum<System.DayOfWeek>());
        }

        [Fact]
        public void AnUpdateCopiesTheUserFolderTreeOverTheNewVersionAndChecksTheDownloadsMd5()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Directory.CreateDirectory(Path.Combine(dir, "1.0", "users", "u1"));
                File.WriteAllText(Path.Combine(dir, "1.0", "users", "u1", "config.xml"), "abc");
                Directory.CreateDirectory(Path.Combine(dir, "2.0", "users", "u1"));
                File.WriteAllText(Path.Combine(dir, "2.0", "users", "u1", "config.xml"), "old");

                misc_helper.FileCopy(Path.Combine(dir, "1.0", "users"), Path.Combine(dir, "2.0", "users"));
                misc_helper.FileCopy(Path.Combine(dir, "1.0", "users", "u1", "config.xml"), Path.Combine(dir, "3.0", "users.xml"));

                Assert.Equal("abc", File.ReadAllText(Path.Combine(dir, "2.0", "users", "u1", "config.xml")));
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", misc_helper.CalcMD5(Path.Combine(dir, "3.0", "users.xml")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void A_deep_copy_leaves_the_types_static_fields_alone()
        {
            var shared = CopiedWithStatic.Shared;

            var copy = Weldalio.Sdk.Helpers.DeepCopy(new CopiedWithStatic { Name = "a" });

            Assert.Equal("a", copy.Name);
            Assert.Same(shared, CopiedWithStatic.Shared);
        }

        public class CopiedWithStatic
        {
            public static SharedPart Shared = new SharedPart();
            public string Name;
        }

        public class SharedPart
        {
            public int Value;
        }
    }
}
