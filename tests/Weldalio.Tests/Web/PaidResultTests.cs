using System.Collections.Generic;
using Weldalio.CompositeControl.WebIntegration;
using Xunit;

namespace Weldalio.Tests.Web
{
    /// <summary>
    /// What 016's page objects hand on: the order a payment page reports reaches its result once,
    /// when the page's window closes (016's dispatchers themselves take the WPF browser, which does
    /// not load under Mono).
    /// </summary>
    public class PaidResultTests
    {
        [Fact]
        public void Payment_page_order_is_handed_on_once_its_window_closes()
        {
            var manager = new WebCallBackBusinessManager();
            var opened = new List<string>();
            manager.PaidResultOpening += (key, order) => opened.Add(key + ":" + order);

            manager.OpenPaidResult(WebCallBackBusinessKey.L2PaidResultWindow);
            manager.SetOrderId("A1", WebCallBackBusinessKey.L2PaidResultWindow);
            manager.SetOrderId("A2", WebCallBackBusinessKey.L2PaidResultWindow);
            manager.SetOrderId("C1", WebCallBackBusinessKey.CMERealtimePaidResultWindow);
            manager.OpenPaidResult(WebCallBackBusinessKey.L2PaidResultWindow);
            manager.OpenPaidResult(WebCallBackBusinessKey.L2PaidResultWindow);

            Assert.Equal(new[] { "L2PaidResultWindow:A2" }, opened);
        }
    }
}
