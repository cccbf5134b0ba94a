using System;
using System.IO;
using System.Reflection;
using Product.FuturePro;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.MultiScreen;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// The FuturePro start without its windows: the product that FutureProApplication names, found
    /// in the product assembly, the primary window's layout config, read from the signed-in user's
    /// current scheme, and the small window's settings, kept per user.
    /// </summary>
    [Collection("SignedInUser")]
    public class FutureProStartTests
    {
        [Fact]
        public void TheStartFindsTheProductItRuns()
        {
            var type = Assembly.Load("Product.FuturePro").GetType(FutureProApplication.ProductTypeName, false);

            // Under Mono a module type cannot be loaded further (its virtual members name WPF types).
            Assert.NotNull(type);
            Assert.Contains(typeof(IProduct), type.GetInterfaces());
        }

        [Fact]
        public void TheWidgetModulesStartFindsTheMarkManagementConfig()
        {
            // WidgetPluginService.Start (the FuturePro, B2B and Voyager starts) hands MarkHelper this
            // embedded config before any window opens; a missing resource would end the start there.
            Assert.NotNull(WeldalioMarkHelper.GetManagementWindowConfig());
        }

        [Fact]
        public void ThePrimaryWindowsChartLayoutIsRead()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var account = "futurepro" + Guid.NewGuid().ToString("N");
            SignIn(account);
            try
            {
                // The primary window's chart layout: the defaults written on first use (a page the
                // new file lacks gets its node then), and one indicator toggled off and on again:
                // it moves to the end. (The readers that map keys to names need PresentationCore.)
                var deputy = new ChartDeputyConfig { ConfigDirectoryName = ProjectType.Current + "/" + FutureProProduct.PrimaryWindowId };
                Assert.Equal("volume,MA", deputy.GetDeputyConfig("SHSZ", "candle_index"));
                Assert.Equal("volume", deputy.GetDeputyConfig("Futures", "trend_index"));
                Assert.True(deputy.SaveDeputyConfig("SHSZ", "candle_index", "成交量", false));
                Assert.Equal("MA,", deputy.GetDeputyConfig("SHSZ", "candle_index"));
                Assert.True(deputy.SaveDeputyConfig("Futures", "trend_index", "MA", true));
                Assert.True(deputy.SaveDeputyConfig("SHSZ", "candle_index", "成交量", true));

                var again = new ChartDeputyConfig { ConfigDirectoryName = ProjectType.Current + "/" + FutureProProduct.PrimaryWindowId };
                Assert.Equal("MA,,volume", again.GetDeputyConfig("SHSZ", "candle_index"));
                Assert.Equal("volume,,MA", again.GetDeputyConfig("Futures", "trend_index"));
                Assert.Equal(string.Empty, again.GetDeputyConfig("", "candle_index"));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SmallWindowSettingsAreKeptPerUser()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var first = "smallwindow" + Guid.NewGuid().ToString("N");
            var second = "smallwindow" + Guid.NewGuid().ToString("N");
            try
            {
                SignIn(null);
                SmallWindowConfig.Instance.SetValue(ConfigureKeys.Speed, "3");
                Assert.Equal("3", SmallWindowConfig.Instance.GetValue(ConfigureKeys.Speed));

                SignIn(first);
                Assert.Equal("true", SmallWindowConfig.Instance.GetValue(ConfigureKeys.Scolling, "true"));
                Assert.Equal("", SmallWindowConfig.Instance.GetValue(ConfigureKeys.Speed));
                SmallWindowConfig.Instance.SetValue(ConfigureKeys.Scolling, bool.FalseString);
                SmallWindowConfig.Instance.SetValue(ConfigureKeys.Opacity, "0.8");

                SignIn(second);
                Assert.Equal("", SmallWindowConfig.Instance.GetValue(ConfigureKeys.Opacity));

                SignIn(first);
                Assert.Equal(bool.FalseString, SmallWindowConfig.Instance.GetValue(ConfigureKeys.Scolling, "true"));
                Assert.Equal("0.8", SmallWindowConfig.Instance.GetValue(ConfigureKeys.Opacity));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                foreach (var account in new[] { first, second })
                {
                    var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
            }
        }

        private static void SignIn(string account)
        {
            if (account == null)
            {
                NewProtocol.CurrentToken = null;
                return;
            }
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
        }
    }
}
