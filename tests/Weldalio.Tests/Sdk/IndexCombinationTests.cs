using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    [Collection("SignedInUser")]
    public class IndexCombinationTests
    {
        [Fact]
        public void APagesCombinationsAreSeededSavedAndReadBack()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            string folder = null;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            var account = "combination" + Guid.NewGuid().ToString("N");
            ((HotKeyManagerTests.Signed)(object)token).Account = account;
            NewProtocol.CurrentToken = token;
            try
            {
                var manager = new IndexCombinationManager();
                folder = Path.GetDirectoryName(manager.LocalPath);
                var page = manager.GetPageIndexCombinations("SHSZ");
                Assert.Equal(new[] { "基础组合", "主力操盘", "量价寻龙" }, page.Combinations.Select(c => c.Name));

                var mine = new IndicatorCombinationDataItem { Name = "我的", MainIndicatorList = new List<string> { "CandleMaPack" } };
                manager.SavePageIndexCombination("SHSZ", mine);
                // The save runs in the background (after the seeding's own save): wait until the file holds it.
                IndexCombinationPageData read = null;
                for (int i = 0; i < 500 && read?.Combinations.FirstOrDefault()?.Name != "我的"; i++)
                {
                    Thread.Sleep(20);
                    lock (IndexCombinationManager._sync)
                    {
                        read = File.Exists(manager.LocalPath) ? new IndexCombinationManager().CombinationData.GetPageData("SHSZ") : null;
                    }
                }

                Assert.Equal(new[] { "我的", "基础组合", "主力操盘", "量价寻龙" }, read.Combinations.Select(c => c.Name));
                Assert.Equal(mine.ID, read.Combinations[0].ID);
                Assert.Null(new IndexCombinationManager().CombinationData.GetPageData("KLINE"));
            }
            finally
            {
                NewProtocol.CurrentToken = before;
                if (folder != null && Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
