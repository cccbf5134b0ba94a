using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Tools;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// What runs of Product.Voyager's start without PresentationCore: the product that the start
    /// runs, found by the module host, the product's settings from Product.xml and
    /// GlobalSetting.json, and the copy-data records its main window receives.
    /// </summary>
    public class VoyagerStartTests
    {
        [Fact]
        public void TheStartFindsTheProductItRuns()
        {
            // RunInstance hands the module host the product types of its own assembly, and RunProduct
            // creates the one that ProductTypeName names. Under Mono a module type loads no further
            // than its interfaces (its base class names WPF types), so the lookup is followed by hand.
            var type = Assembly.Load("Product.Voyager").GetType(global::Product.Voyager.VoyagerApplication.ProductTypeName, false);

            Assert.NotNull(type);
            Assert.Contains(typeof(IProduct), type.GetInterfaces());
        }

        [Fact]
        public void ProductSettingsComeFromProductXmlBeforeTheLoggerStarts()
        {
            string dir = Path.Combine(Path.GetTempPath(), "voyager" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "Product.xml");
                File.WriteAllText(path, "<Weldalio><Product><ProductName>Voyager</ProductName><AuthCenterItems>" +
                    "<AuthCenterItem Url=\"tcp://auth.example:9000\" Type=\"1,2\"/><AuthCenterItem Url=\"\"/></AuthCenterItems></Product></Weldalio>");
                var info = ProductInfo.Current;
                info.ProductId = "WeldalioB2C";
                string nameSeen = null;

                info.Init(path, () => nameSeen = info.ProductName);

                Assert.Equal("Voyager", nameSeen);
                Assert.Equal("WeldalioB2C", info.ProductId);
                Assert.False(info.IsB2BProduct());
                var authCenter = Assert.Single(info.AuthCenterItems);
                Assert.Equal("tcp://auth.example:9000", authCenter.Url);
                Assert.Equal("1,2", authCenter.Type);

                // No file: the values stand and the start goes on.
                nameSeen = null;
                info.Init(Path.Combine(dir, "missing.xml"), () => nameSeen = info.ProductName);
                Assert.Equal("Voyager", nameSeen);
                info.ProductId = "WeldalioB2BLantaZo";
                Assert.True(info.IsB2BProduct());
            }
            finally
            {
                ProductInfo.Current.ProductId = string.Empty;
                ProductInfo.Current.ProductName = string.Empty;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GlobalSettingFileSwitchesTheTestSettingsAndABrokenFileKeepsTheDefaults()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProductHelpers.GlobalSettingFileName);
            try
            {
                File.WriteAllText(path, "{\"PipeName\":\"\",\"IsEnableAutomationPeer\":true}");
                ProductHelpers.ApplyGlobalSetting();
                ProductHelpers.ApplyTestSetting();
                Assert.True(AutomationPeerHelper.IsEnableAutomationPeer);

                File.WriteAllText(path, "{\"IsEnableAutomationPeer\":");
                ProductHelpers.ApplyGlobalSetting();
                ProductHelpers.ApplyTestSetting();
                Assert.False(AutomationPeerHelper.IsEnableAutomationPeer);
            }
            finally
            {
                File.Delete(path);
                AutomationPeerHelper.IsEnableAutomationPeer = false;
            }
        }

        [Fact]
        public void CopyDataRecordIsReadWithItsTypeAndTextWithoutTheTerminator()
        {
            byte[] text = Encoding.Default.GetBytes("sync_state=2\0");
            IntPtr buffer = Marshal.AllocHGlobal(text.Length);
            IntPtr record = Marshal.AllocHGlobal(IntPtr.Size * 3);
            try
            {
                Marshal.Copy(text, 0, buffer, text.Length);
                Marshal.WriteIntPtr(record, 0, new IntPtr(119));
                Marshal.WriteInt32(record, IntPtr.Size, text.Length);
                Marshal.WriteIntPtr(record, IntPtr.Size * 2, buffer);

                var data = CopyData.Read(record);

                Assert.Equal(119u, data.dwData & 0xff);
                Assert.Equal("sync_state=2", data.lpData);
                Assert.Equal(buffer, data.pre_lpData);

                Marshal.WriteInt32(record, IntPtr.Size, 0);
                Assert.Equal(string.Empty, CopyData.Read(record).lpData);
            }
            finally
            {
                Marshal.FreeHGlobal(record);
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
