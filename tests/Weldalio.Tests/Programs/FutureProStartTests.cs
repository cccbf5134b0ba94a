using System;
using System.IO;
using System.Reflection;
using Product.FuturePro;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.MultiScreen;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// The FuturePro start without its windows: the product that FutureProApplication names, found
    /// in the product assembly, and the primary window's layout config, read from the signed-in
    /// user's current scheme.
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
        public void ThePrimaryWindowsChartLayoutIsRead()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "futurepro" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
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
    }
}
