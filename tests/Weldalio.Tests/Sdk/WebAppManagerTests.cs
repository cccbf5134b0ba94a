using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalsavan.Sdk;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    // Replaces the shared configuration store while it runs, as DiyArbitrageTests does: not beside it.
    [Collection("SignedInUser")]
    public class WebAppManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-webapps-" + Guid.NewGuid().ToString("N"));
        private readonly UserConfigStore saved = AppService.ConfigAccessor;

        public WebAppManagerTests()
        {
            AppService.ConfigAccessor = new UserConfigStore(dir);
            WebAppsData.appList = new List<WebAppItem>();
            WebAppsData.sysAppList = new List<WebAppItem>();
        }

        public void Dispose()
        {
            AppService.ConfigAccessor = saved;
            WebAppsData.appList = new List<WebAppItem>();
            WebAppsData.sysAppList = new List<WebAppItem>();
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TheUsersAppsAreEditedKeptAndReadAgain()
        {
            var news = new WebAppItem { id = Guid.NewGuid(), name = "news", apptype = 1 };
            WebAppsData.sysAppList = new List<WebAppItem> { news, new WebAppItem { id = Guid.NewGuid(), name = "hidden", IsDefault = false } };

            // Nothing saved yet: the default system apps are the first list.
            WebAppManager.instance.InitWebItems();
            Assert.Equal(new[] { "news" }, WebAppsData.appList.Select(it => it.name));

            var own = new WebAppItem { name = "mine", Url = "example.org", apptype = -1 };
            Assert.True(WebAppManager.instance.Add(own));
            Assert.NotEqual(Guid.Empty, own.id);
            Assert.False(WebAppManager.instance.Add(news));
            Assert.Equal(1, own.index);

            Assert.True(WebAppManager.instance.Remove(news));
            Assert.False(WebAppManager.instance.Remove(news));
            Assert.Equal(0, own.index);
            own.name = "renamed";
            Assert.True(WebAppManager.instance.Update(own));
            Assert.False(WebAppManager.instance.Update(new WebAppItem { id = Guid.NewGuid() }));

            // The next start reads the kept list, not the defaults.
            AppService.ConfigAccessor = new UserConfigStore(dir);
            WebAppsData.appList = new List<WebAppItem>();
            WebAppManager.instance.InitWebItems();
            Assert.Equal(new[] { "renamed" }, WebAppsData.appList.Select(it => it.name));
            Assert.Equal(own.id, WebAppsData.appList[0].id);
        }
    }
}
