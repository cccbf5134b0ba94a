using System;
using System.IO;
using Weldalio.Sdk;
using Weldalio.Sdk.Managers;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class FloatSettingManagerTests : IDisposable
    {
        public void Dispose()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "personal_center.json");
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheFloatWindowFieldsComeFromTheUsersSettings()
        {
            personal_center.instance.SetValue("FloatSetting/Future", "all");
            personal_center.instance.SetValue("FloatSetting/Stock", "最新,涨跌,,成交量");

            FloatSettingManager.LoadLocalSetting();

            Assert.Equal(FloatSettingManager.AllFutureFloatItems, FloatSettingManager.SelfFutureFloatItems);
            Assert.NotSame(FloatSettingManager.AllFutureFloatItems, FloatSettingManager.SelfFutureFloatItems);
            Assert.Equal(new[] { "最新", "涨跌" }, FloatSettingManager.SelfStockFloatItems);
        }
    }
}
