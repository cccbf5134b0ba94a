using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// 063's overlay picker and menu keep a chart's overlaid securities with the overlap manager under their own
    /// operation names (OverlapOperation.Delete, LineHide, Reset, ClearOverlap, OverlapKind.Common): an overlay added
    /// for the shown security, its line hidden, deleted, the shown security's list reset, the menu's clear.
    /// </summary>
    [Collection("SignedInUser")]
    public class OverlayPickerOperationsTests
    {
        [Fact]
        public void PickerOperationsKeepTheShownSecuritysOverlays()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "overlap" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            // The signed-in user's folder, which the program has made by then.
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account);
            Directory.CreateDirectory(folder);
            try
            {
                var manager = OverlapManager.Instance;
                var shown = new Security(Markets.ShanghaiStockA, "600000");
                Security[] Overlaid() => manager.ConvertToOverlapInfo(false, shown, false).OverlapedSecurities.Select(o => o.Security).ToArray();

                manager.UpdateXmlDocument(false, shown, OverlapOperation.Add, RelatedSecurities.SZIndex, "SZ", OverlapKind.Common);
                manager.UpdateXmlDocument(false, shown, OverlapOperation.Add, RelatedSecurities.SzCybMarket, "CYB", OverlapKind.Common);
                manager.UpdateXmlDocument(false, shown, OverlapOperation.LineHide, RelatedSecurities.SZIndex, "SZ");
                Assert.Equal(new[] { RelatedSecurities.SZIndex, RelatedSecurities.SzCybMarket }, Overlaid());
                Assert.True(manager.ConvertToOverlapInfo(false, shown, false).OverlapedSecurities[0].LineHide);
                // A trend chart keeps its own list.
                Assert.Empty(manager.ConvertToOverlapInfo(true, shown, false).OverlapedSecurities);

                manager.UpdateXmlDocument(false, shown, OverlapOperation.Delete, RelatedSecurities.SZIndex);
                Assert.Equal(new[] { RelatedSecurities.SzCybMarket }, Overlaid());

                manager.UpdateXmlDocument(false, shown, OverlapOperation.Reset, RelatedSecurities.SzCybMarket);
                Assert.Empty(Overlaid());

                // The menu's clear (no overlaid security given) empties every candle chart's list.
                var other = new Security(Markets.ShenzhenStockA, "000001");
                manager.UpdateXmlDocument(false, other, OverlapOperation.Add, RelatedSecurities.ShIndex, "SH", OverlapKind.Common);
                manager.UpdateXmlDocument(false, shown, OverlapOperation.ClearOverlap);
                Assert.Empty(manager.ConvertToOverlapInfo(false, other, false).OverlapedSecurities);
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                Directory.Delete(folder, true);
            }
        }
    }
}
