using System.Linq;
using System.Threading.Tasks;
using Weldalio.Widgets.NewElfKeyBoard;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The keyboard elf's pools (NewElfKeyBoard): the manager asks every registered pool for the
    /// typed key and answers in priority order; the shortcut pool matches any key that holds it.
    /// </summary>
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
    }
}
