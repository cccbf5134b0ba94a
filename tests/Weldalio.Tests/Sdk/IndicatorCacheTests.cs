using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The newer indicator generation's cache by id (IndicatorConfig), which the formula editor saves and moves
    /// indicators through.
    /// </summary>
    public class IndicatorCacheTests
    {
        [Fact]
        public void PeriodEntryIsSetBesideTheOthersAndAnOlderPlainListStandsForAll()
        {
            var stored = IndicatorConfig.GetParamPeriodStr("day", "[{\"Value\":5}]", "[{\"Value\":1}]");
            var byPeriod = JObject.Parse(stored);
            Assert.Equal(1, (int)byPeriod["ALL"][0]["Value"]);
            Assert.Equal(5, (int)byPeriod["day"][0]["Value"]);

            var cleared = JObject.Parse(IndicatorConfig.GetLineStylePeriodStr("day", "", stored));
            Assert.Null(cleared["day"]);
            Assert.NotNull(cleared["ALL"]);
        }

        [Fact]
        public void NewIdMovesTheCachedIndicatorAndItsPlaceOnThePages()
        {
            var tempId = IndicatorConfig.TempIndicatorId + Guid.NewGuid().ToString("N");
            var cloudId = Guid.NewGuid().ToString("N");
            var model = new IndicatorModel { IndicatorId = tempId, Name = "MyMa" + cloudId + IndicatorConfig.SelfIndicatorEndStr, IndicatorType = "MyIndicator" };
            IndicatorConfig.AddIndicatorToCache(model);
            IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic["page" + cloudId] = new HashSet<string> { tempId };

            IndicatorConfig.ChangeIndicatorCacheId(tempId, cloudId);

            Assert.Null(IndicatorConfig.GetIndicatorModelById(tempId));
            Assert.Same(model, IndicatorConfig.GetIndicatorModelById(cloudId));
            Assert.Equal(cloudId, model.IndicatorId);
            Assert.Contains(cloudId, IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic["page" + cloudId]);
            Assert.Equal(cloudId, IndicatorConfig.Instance.ForceReplaceNameIndicatorDic["MyMa" + cloudId]);
            Assert.False(IndicatorConfig.IsSystemIndicator(model.IndicatorType));
        }

        [Fact]
        public void AnIndicatorTheEditorTookOutByIdLeavesItsNameEntryOnRemoval()
        {
            var id = Guid.NewGuid().ToString("N");
            var model = new IndicatorModel { IndicatorId = id, Name = "Del" + id, IndicatorType = "MyIndicator" };
            IndicatorConfig.AddIndicatorToCache(model);
            IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.Remove(id);

            IndicatorConfig.RemoveCacheIndicatorModel(model);

            Assert.Null(IndicatorConfig.GetIndicatorModel("Del" + id, false));
        }
    }
}
