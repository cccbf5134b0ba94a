using Product.B2B;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B plug-in registration, which the B2B start runs once the library's scan has registered its directors:
    /// the B2B directors that share an id with the library's (the mini chart, the favourites) replace them, so the
    /// pages create the B2B plug-ins.
    /// </summary>
    public class B2BPluginDirectorsTests
    {
        [Fact]
        public void TheB2BDirectorsReplaceTheScannedOnesOfTheirIds()
        {
            PluginInfoFactory.RegistPluguin(new PluginDirectorBase[] { new MiniChartGroupMTDirector(), new FavoriteBlockMTDirector() });

            B2BPluginHelps.RegistPluguins();

            Assert.IsType<MiniChartGroupB2BMTDirector>(PluginInfoFactory.GetPlugin("MiniChartGroupMT").Director);
            Assert.IsType<FavoriteBlockB2BMTDirector>(PluginInfoFactory.GetPlugin("FavoriteBlockMT").Director);
            Assert.IsType<ClearanceStockReviewMTDirector>(PluginInfoFactory.GetPlugin(new ClearanceStockReviewMTDirector().PluginID).Director);
        }
    }
}
