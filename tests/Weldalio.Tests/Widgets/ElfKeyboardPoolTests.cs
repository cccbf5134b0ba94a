using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Sdk;
using Weldalio.Tests.Sdk;
using Weldalio.Widgets.NewElfKeyBoard;
using Weldalio.Widgets.NewElfKeyBoard.StockPool;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The keyboard elf's pools (NewElfKeyBoard): the manager asks every registered pool for the
    /// typed key and answers in priority order; the shortcut pool matches any key that holds it.
    /// The search history lives in the signed-in user's config, so the class runs with the
    /// other signed-in tests.
    /// </summary>
    [Collection("SignedInUser")]
    public class ElfKeyboardPoolTests
    {
        [Fact]
        public async Task TypedKeyIsAskedOfEveryPoolInPriorityOrder()
        {
            var late = new ShortCutKeyPool(StockFromWhereType.FunctionalPlate, PoolDisplayType.ElfCache) { Priority = 60 };
            var early = new ShortCutKeyPool(StockFromWhereType.F10_By_Finance, PoolDisplayType.AddWatchList) { Priority = 10 };
            var manager = new NormalPoolManager();
            manager.RegistryPoolToManager(new StockPoolBaseInterface[] { late, early });

            var replies = (await manager.QueryKey("61")).ToList();

            Assert.Equal(new[] { PoolDisplayType.AddWatchList, PoolDisplayType.ElfCache }, replies.Select(r => r.DisPlayNames).ToArray());
            var found = replies[0].OrderBy(i => i.code).ToList();
            Assert.Equal(new[] { "61", "610" }, found.Select(i => i.code).ToArray());
            Assert.Equal("上海A股涨幅排名", found[0].name);
            Assert.Empty(await early.QueryKey("999"));
        }

        [Fact]
        public void AFullSearchHistoryDropsItsOldestEntryForANewPick()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            ((HotKeyManagerTests.Signed)(object)token).Account = "elf" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = token;
            try
            {
                XmlManagerObject.Instance.userconfig = new XmlUserConfig();
                var history = XmlManagerObject.Instance.userconfig.dataModelCollection.UserHistory;
                for (int i = 0; i < 200; i++)
                {
                    history.Add(new Weldalio.Sdk.DataModel { Code = i.ToString("D6"), Market = "UNKN", SearchTime = new DateTime(2024, 1, 2).AddMinutes(i) });
                }

                UserRecentlyWatchPool.OnItemCheckedHandler(new CodeListItem("UNKN", "600000", "PF", "600000"));

                Assert.Equal(200, history.Count);
                Assert.DoesNotContain(history, m => m.Code == "000000");
                Assert.Contains(history, m => m.Code == "000199");
                Assert.Contains(history, m => m.Code == "600000");
            }
            finally
            {
                NewProtocol.CurrentToken = before;
            }
        }
    }
}
