using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// An indicator's settings edited as a scheme (the indicator and delegate dialogs), written by the manager's
    /// Dispose into the user's index_setting file and read back by the charts' GetParamList/GetLineInfoList.
    /// </summary>
    [Collection("SignedInUser")]
    public class IndicatorSchemeTests
    {
        [Fact]
        public void EditedSchemeIsSavedReadBackAndRestored()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "scheme" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            system_variable_instance.instance.DicKeyToPackName[IndicatorKeys.CandleKdjPack] = "KDJ";
            var manager = IndicatorParamterManager.GetInstance();
            var day = new Weldalio.Core.Period(5, "day");
            try
            {
                manager.ClearCache();
                Assert.False(manager.GetIndicatorConfigParamtersByKey("no such pack", day, out _, false));
                Assert.True(manager.GetIndicatorConfigParamtersByKey(IndicatorKeys.CandleKdjPack, day, out var configs, false));
                var scheme = configs.GetIndicatorConfigParamter(day).CurrentScheme;
                Assert.Equal(new[] { 9, 3, 3 }, scheme.IndicatorParamter.ParamList.Select(it => it.ParamValue));

                scheme.IndicatorParamter.ParamList[0].ParamValue = 14;
                scheme.IndicatorParamter.LineInfoList[1].ColorIndex = "7";
                scheme.IndicatorParamter.LineInfoList[2].IsShow = false;
                configs.IsChanged = true;
                manager.Dispose();

                manager.ClearCache();
                Assert.Equal(new[] { 14, 3, 3 }, manager.GetParamList(IndicatorKeys.CandleKdjPack, day));
                var lines = manager.GetLineInfoList(IndicatorKeys.CandleKdjPack, day);
                Assert.Equal("7", lines[1].ColorIndex);
                Assert.False(lines[2].IsShow);

                manager.RestorSchemeToDefault(IndicatorKeys.CandleKdjPack, day, 0);
                Assert.True(manager.GetIndicatorConfigParamtersByKey(IndicatorKeys.CandleKdjPack, day, out configs, false));
                scheme = configs.GetIndicatorConfigParamter(day).CurrentScheme;
                Assert.Equal(9, scheme.IndicatorParamter.ParamList[0].ParamValue);
                Assert.Equal("10", scheme.IndicatorParamter.LineInfoList[1].ColorIndex);
                Assert.True(scheme.IndicatorParamter.LineInfoList[2].IsShow);
            }
            finally
            {
                manager.ClearCache();
                system_variable_instance.instance.DicKeyToPackName.Remove(IndicatorKeys.CandleKdjPack);
                NewProtocol.CurrentToken = before;
                foreach (var dir in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory, "users*" + account + "*"))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
