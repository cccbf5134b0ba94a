using System;
using System.IO;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The favourites grid (108 FavoriteStockWidget) shows a self block under its own board with the header
    /// group list_head_scheme_manager.get_block_type names: the scheme the block uses, else the favourites' one.
    /// </summary>
    public class FavoriteStockSchemeTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "test_fav_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private static IDDtos Column(int id) => new IDDtos { ID = id, FieldName = "f" + id, Type = IDDtosTypes.hq };

        [Fact]
        public void SelfBlockShowsTheSchemeItUsesElseTheFavouritesSchemeInUse()
        {
            var manager = new list_head_scheme_manager(Path.Combine(dir, "users", "head_scheme.json"), Path.Combine(dir, "head_scheme.json"));
            manager.GetUserComm().Schemes.Add(SchemeDto.CreateNewSchemeDto("fav", "fav", "-1", "user", new[] { Column(1) }.ToList()));
            manager.GetUserComm().Schemes.Add(SchemeDto.CreateNewSchemeDto("g2", "g2", "-1", "user", new[] { Column(2) }.ToList()));
            manager.SetInUsed("fav");

            int[] Shown(int blockId) => manager.GetItemsDefs(GridIdentity.CreateGridIdentity(GridBoardTypes.StockCenter, manager.get_block_type(blockId))).Select(it => it.ID).ToArray();

            Assert.Equal(new[] { 1 }, Shown(7));
            manager.SetBlockSchemeId(7, "g2", false);
            Assert.Equal(new[] { 2 }, Shown(7));
            Assert.Equal(new[] { 1 }, Shown(8));
        }
    }
}
