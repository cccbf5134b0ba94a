using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Sdk.MultiScreen;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// A layout window's custom layouts (DiyLayoutConfig): kept per signed-in user under
    /// users\&lt;account&gt;\MultiScreen\&lt;window&gt;\DiyLayouts, the list in LayoutInfo and each layout in
    /// a file named after it.
    /// </summary>
    [Collection("SignedInUser")]
    public class LayoutConfigTests
    {
        [Fact]
        public void LayoutListAndLayoutsAreWrittenAndReadBack()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "layout" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            try
            {
                var config = new DiyLayoutConfig { ConfigDirectoryName = ProjectType.Current + "/window1/DiyLayouts" };
                Assert.Null(config.GetDiyLayoutInfo());
                Assert.Null(config.GetLayoutJson("Grid"));

                config.SaveDiyLayoutInfo(new List<DiyLayoutModel> { new DiyLayoutModel { Name = "Grid" }, new DiyLayoutModel { Name = "Charts" } });
                config.SaveLayoutJson("Grid", "{\"rows\":2}");
                config.SaveLayoutJson("Empty", "");

                var again = new DiyLayoutConfig { ConfigDirectoryName = ProjectType.Current + "/window1/DiyLayouts" };
                Assert.Equal(new[] { "Grid", "Charts" }, again.GetDiyLayoutInfo().ConvertAll(m => m.Name));
                Assert.Equal("{\"rows\":2}", again.GetLayoutJson("Grid").Trim());
                Assert.Null(again.GetLayoutJson("Empty"));
                Assert.Null(new DiyLayoutConfig { ConfigDirectoryName = ProjectType.Current + "/window2/DiyLayouts" }.GetDiyLayoutInfo());
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                // The folder is named with '\\' separators, one name on Linux.
                foreach (var dir in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory, "users*" + account + "*"))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
