using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Jalsavan.Sdk.Ugc;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The security grids' header schemes: a user's columns saved, read back from the file and kept in the cloud copy.</summary>
    [Collection("SignedInUser")]
    public class GridHeaderSchemeTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-grid-" + Guid.NewGuid().ToString("N"));
        private readonly UserConfigStore previousStore = AppService.ConfigAccessor;

        public GridHeaderSchemeTests()
        {
            AppService.ConfigAccessor = new UserConfigStore(Path.Combine(dir, "config"));
            DeleteCloudStore();
            AppService.RegisterService<IConsoleEventService>(new ConsoleEventService());
        }

        public void Dispose()
        {
            AppService.ConfigAccessor = previousStore;
            Directory.Delete(dir, true);
            var userDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "grid_config");
            if (Directory.Exists(userDir))
            {
                Directory.Delete(userDir, true);
            }
            DeleteCloudStore();
        }

        /// <summary>The cloud copy is kept beside the program; each run starts without one.</summary>
        private static void DeleteCloudStore()
        {
            var store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ugc_store");
            if (Directory.Exists(store))
            {
                Directory.Delete(store, true);
            }
        }

        [Fact]
        public async Task AUsersColumnsAreSavedOnceReadBackFromTheFileAndUploaded()
        {
            var manager = GridHeaderSchemeManager.Instance;
            await manager.InitConfigAsync();
            var columns = new List<RelatedQuotationDefinition>
            {
                new RelatedQuotationDefinition("名称", 55, FieldValueColor.custom, FieldValueFormat.text, 80),
                new RelatedQuotationDefinition("现价", 10, FieldValueColor.custom, FieldValueFormat.text, 60),
            };
            manager.InsertData(board_type.watchlist_type, columns);
            columns.RemoveAt(1);
            manager.InsertData(board_type.watchlist_type, new List<RelatedQuotationDefinition>(columns) { new RelatedQuotationDefinition("涨幅", 199112, FieldValueColor.rise_fall_by_preclose, FieldValueFormat.precise, 70) });

            var watch = Stopwatch.StartNew();
            while (UgcVersionConfigManager.Instance.GetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule) == 0 && watch.ElapsedMilliseconds < 10000)
            {
                await Task.Delay(50);
            }

            Assert.Equal(1, UgcVersionConfigManager.Instance.GetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule));
            var read = manager.GetHeaderDefinitionListByType(board_type.watchlist_type);
            Assert.Equal(new[] { 55, 199112 }, read.ConvertAll(c => c.id));
            Assert.Equal("涨幅", read[1].name);
            var cloud = await UgcWebHelper.QueryAsync(UgcBizTypes.SecurityGridHeaderSettingBizType, new List<string> { UgcBizTypes.SecurityGridHeaderDataModule });
            Assert.Contains("199112", cloud.Data[0].JsonString);
            // The colour and format are saved under their own names, not under a later alias of the same value.
            var saved = (string)Newtonsoft.Json.Linq.JArray.Parse(cloud.Data[0].JsonString)[0]["value"];
            Assert.Contains("color=\"rise_fall_by_preclose\" format=\"precise\"", saved);
        }
    }
}
