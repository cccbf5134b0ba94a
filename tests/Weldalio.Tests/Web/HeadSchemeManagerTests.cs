using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Web
{
    public class HeadSchemeManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "test_heads_" + Guid.NewGuid().ToString("N"));
        private string UserPath => Path.Combine(dir, "users", "head_scheme.json");
        private string SystemPath => Path.Combine(dir, "head_scheme.json");

        public HeadSchemeManagerTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(SystemPath, JsonConvert.SerializeObject(new
            {
                default_type = new[] { Column(1, "最新"), Column(2, "涨幅") },
                hq_can_add = new[] { Column(1, "最新"), Column(2, "涨幅"), Column(3, "换手") },
            }));
        }

        public void Dispose() => Directory.Delete(dir, true);

        private static IDDtos Column(int id, string name) => new IDDtos { ID = id, FieldName = name, Type = IDDtosTypes.hq };

        private list_head_scheme_manager NewManager() => new list_head_scheme_manager(UserPath, SystemPath);

        [Fact]
        public void BoardColumnsComeFromTheUserSchemeElseTheSystemAndOnlyUnshownOnesAreOffered()
        {
            var manager = NewManager();
            Assert.Equal(new[] { 1, 2 }, manager.GetItemsDefs(GridBoardTypes.default_type.ToString()).Select(it => it.ID));
            Assert.Equal(new[] { 3 }, manager.GetItemsDefs(GridBoardTypes.default_type, GridBoardTypes.hq_can_add).Select(it => it.ID));

            manager.AddOrUpdateScheme(SchemeDto.CreateNewSchemeDto("default_type", "mine", "-1", "user", new[] { Column(3, "换手") }.ToList()), GridBoardTypes.default_type);
            var reloaded = NewManager();
            Assert.True(reloaded.IsContains("default_type"));
            Assert.Equal(new[] { 1, 2 }, reloaded.GetItemsDefs(GridBoardTypes.default_type, GridBoardTypes.hq_can_add).Select(it => it.ID));
            // a self-stock grid without a scheme of its group falls back to the default board's columns
            Assert.Equal(new[] { 1, 2 }, reloaded.GetItemsDefs(GridIdentity.CreateGridIdentity(GridBoardTypes.selfstock_type, "g1")).Select(it => it.ID));

            Assert.True(reloaded.RemoveScheme("default_type"));
            Assert.False(reloaded.RemoveScheme("default_type"));
        }

        [Fact]
        public void BlockShowsTheSchemeItUsesUntilItGetsColumnsOfItsOwn()
        {
            var manager = NewManager();
            Assert.Null(manager.GetBlockItems(7));
            manager.SetDefaultBlockItems(7, new[] { Column(1, "最新"), null }.ToList());
            manager.SetBlockItems(7, new[] { Column(2, "涨幅") }.ToList());
            manager.GetUserComm().Schemes.Add(SchemeDto.CreateNewSchemeDto("g1", "fav", "-1", "user", new[] { Column(3, "换手") }.ToList()));
            manager.SetBlockSchemeId(7, "g1", false);

            var reloaded = NewManager();
            Assert.True(reloaded.IsSelfStockBoardType("g1"));
            Assert.Equal(new[] { 3 }, reloaded.GetBlockItems(7).Select(it => it.ID));
            Assert.Equal(new[] { 1 }, reloaded.GetDefaultBlockItems(7).Select(it => it.ID));
            // a block's own columns are no scheme of a board
            Assert.Null(reloaded.GetSchemeById("block_7"));

            reloaded.SetBlockItems(7, new[] { Column(2, "涨幅") }.ToList());
            Assert.Equal(new[] { 2 }, reloaded.GetBlockItems(7).Select(it => it.ID));
        }

        [Fact]
        public void CloudCopyReplacesTheFavouritesButKeepsSchemesNotYetAddedAndNewIdsFollowEverywhere()
        {
            var manager = NewManager();
            var local = SchemeDto.CreateNewSchemeDto("local1", "mine", "-1", "user", new[] { Column(1, "最新") }.ToList());
            local.SchemePreviewState = SchemePreviewStates.Add;
            manager.AddScheme(local, GridBoardTypes.selfstock_type);
            manager.AddScheme(SchemeDto.CreateNewSchemeDto("old", "old", "-1", "user", new[] { Column(2, "涨幅") }.ToList()), GridBoardTypes.selfstock_type);
            Assert.True(manager.SetInUsed("local1", true));
            Assert.False(manager.SetInUsed("local1", true));
            manager.SetBlockSchemeId(9, "local1", false);

            manager.MergeCloundVersion(new Weldalio.UGC.Service.SchemeDataDto
            {
                Version = 5,
                UsedID = "c1",
                Schemes = { SchemeDto.CreateNewSchemeDto("c1", "cloud", "-1", "user", new[] { Column(3, "换手") }.ToList()) },
            });
            Assert.Equal(new[] { "c1", "local1" }, manager.GetUserComm().Schemes.Select(it => it.ID));
            Assert.Equal((5L, "c1"), (manager.GetLocalFavVersion(), manager.favorite_type));

            manager.ModifiedSchemeId("local1", "s9");
            Assert.True(manager.ChangedOrder("s9", 0));
            var reloaded = NewManager();
            Assert.Equal(new[] { "s9", "c1" }, reloaded.GetUserComm().Schemes.Select(it => it.ID));
            Assert.Equal(new[] { 1 }, reloaded.GetBlockItems(9).Select(it => it.ID));
        }

        [Fact]
        public void SavedSchemeGoesIntoItsTablesViewAndPageCategoriesOnly()
        {
            // the page's saveScheme: GetCategoriesByIdebtity(scheme.Identity), then TableSaveView/TableSavePage
            Directory.CreateDirectory(Path.GetDirectoryName(UserPath));
            File.WriteAllText(UserPath, JsonConvert.SerializeObject(new
            {
                tables = new
                {
                    list = new[] { new { id = "s1", name = "mine", identity = new { name = "grid", category = "hs" }, category = "c1", ids = new object[0] } },
                    categories = new object[]
                    {
                        new { id = "v0", type = "view", identity = new { name = "grid", category = "us" } },
                        new { id = "v1", type = "view", identity = new { name = "grid", category = "hs" } },
                        new { id = "p1", type = "layout", identity = new { name = "grid", category = "hs" } },
                    },
                },
            }));
            var manager = NewManager();
            var scheme = manager.GetSchemeById("s1");
            var (view, layout) = manager.GetCategoriesByIdebtity(scheme.Identity);
            Assert.Equal(("v1", "p1"), (view.ID, layout.ID));
            Assert.Equal((null, null), manager.GetCategoriesByIdebtity(null));

            Assert.True(manager.SaveTableView("grid", "hs", view.ID, scheme.Category));
            Assert.True(manager.SaveTablePage("grid", "hs", scheme.ID, layout.ID));
            Assert.True(manager.SaveTablePage("grid", "hs", scheme.ID, layout.ID));
            // another table's category, or a view id given as a page, takes nothing
            Assert.False(manager.SaveTableView("grid", "hs", "v0", scheme.Category));
            Assert.False(manager.SaveTablePage("grid", "hs", scheme.ID, view.ID));

            var (savedView, savedLayout) = NewManager().GetCategoriesByIdebtity(new SchemeIdentity { Name = "grid", Category = "hs" });
            Assert.Equal(new[] { "c1" }, savedView.Items);
            Assert.Equal(new[] { "s1" }, savedLayout.Items);
        }
    }
}
