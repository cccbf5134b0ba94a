using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The AI stock selector's view model, as StockSelectorMTPlugin joins it: a focused row is
    /// handed to the plugin's broadcast callback, and a question set while the feed is stopped is
    /// kept without asking the service.
    /// </summary>
    public class StockSelectorViewModelTests
    {
        [Fact]
        public void FocusedRowIsBroadcastAndStoppedQueryIsOnlyKept()
        {
            var focused = new List<Security>();
            var viewModel = new StockSelectorViewModel(new StockSelectorMTGeneralSettings()) { OnFocusSecurityChanged = focused.Add };
            var security = new Security("USHA", "600000");

            viewModel.FocusResult = new StockSelectorResult(security, "浦发银行");
            viewModel.FocusResult = null;
            Assert.Equal(new[] { security }, focused);

            var task = viewModel.SetQueryAsync("市盈率小于10", false);
            Assert.True(task.IsCompleted);
            Assert.Equal("市盈率小于10", viewModel.QueryText);
            Assert.Empty(viewModel.Results);
        }
    }
}
