using System;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The user's strategy blocks: edited, ordered and read back from the user's file.</summary>
    public class LocalStrategyManagerTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "test-strategy-" + Guid.NewGuid() + ".json");

        public void Dispose()
        {
            File.Delete(file);
        }

        private static Security S(string code) => new Security("USHA" + code);

        [Fact]
        public void A_block_is_edited_saved_and_read_back()
        {
            var manager = new LocalStrategyManager(() => file);
            var group = manager.AddNewGroup();
            manager.RenameGroup(group.GroupId, "mine");
            manager.AddNewBlock(group.GroupId, "breakouts", new[] { S("600000"), S("600001"), S("600000") });
            var blockId = manager.GetGroupBlocks(group.GroupId).Single().BlockId;

            Assert.True(manager.AddSecurityToBlock(blockId, new[] { S("600002"), S("600001") }));
            Assert.False(manager.AddSecurityToBlock(blockId, new[] { S("600002") }));
            manager.CurrentBlockId = blockId;
            manager.MoveSecurityBefore(S("600000"), S("600002"));
            manager.MoveSecurityToEnd(new[] { S("600000") });
            Assert.True(manager.RemoveSecuritiesFromBlock(blockId, new[] { S("600001") }));

            var again = new LocalStrategyManager(() => file);
            Assert.Equal("mine", again.GetGroup(group.GroupId).Name);
            Assert.Equal(new[] { "USHA600002", "USHA600000" }, again.GetSecurities(blockId).Select(s => s.ToString()));
            Assert.True(again.IsInBlock(blockId, S("600000")));
            Assert.Same(again.GetParentGroup(blockId), again.GetGroup(group.GroupId));
        }

        [Fact]
        public void Next_block_and_drags_follow_the_list_order()
        {
            var manager = new LocalStrategyManager(() => file);
            var first = manager.AddNewGroup();
            var second = manager.AddNewGroup(1);
            manager.AddNewBlock(first.GroupId, "a");
            manager.AddNewBlock(first.GroupId, "b");
            var a = manager.GetGroupBlocks(first.GroupId).First().BlockId;
            var b = manager.GetGroupBlocks(first.GroupId).Last().BlockId;

            Assert.Equal(a, manager.GetNextBlock());
            Assert.Equal(b, manager.GetNextBlock(a));
            Assert.Equal(a, manager.GetNextBlock(b));

            manager.DragBlockToIndex(second.GroupId, b, 0);
            manager.DragGroupToIndex(second.GroupId, 0);
            Assert.Equal(new[] { second.GroupId, first.GroupId }, manager.GetAllGroups().Select(g => g.GroupId));
            Assert.Equal(second.GroupId, manager.GetParentGroup(b).GroupId);
            Assert.Equal(1, manager.GetGroupIndex(first.GroupId));

            manager.AddNewBlock(Guid.NewGuid(), "nowhere");
            Assert.Equal(2, manager.GetAllGroups().Sum(g => g.Blocks.Count));
        }

        [Fact]
        public void The_strategy_grid_hears_of_the_chosen_block_and_of_its_securities()
        {
            var manager = new LocalStrategyManager(() => file);
            var group = manager.AddNewGroup();
            manager.AddNewBlock(group.GroupId, "a");
            var blockId = manager.GetGroupBlocks(group.GroupId).Single().BlockId;
            var heard = new System.Collections.Generic.List<string>();
            Action<Guid> chosen = id => { if (id == blockId) heard.Add("chosen"); };
            Action<Guid> securities = id => { if (id == blockId) heard.Add("securities"); };
            LocalStrategyEvent.Instanse.SelectedBlockChanged += chosen;
            LocalStrategyEvent.Instanse.BlockSecuritiesChanged += securities;
            try
            {
                manager.CurrentBlockId = blockId;
                manager.CurrentBlockId = blockId;
                manager.AddSecurityToBlock(blockId, new[] { S("600000") });
                manager.AddSecurityToBlock(blockId, new[] { S("600000") });
                manager.RemoveSecuritiesFromBlock(blockId, new[] { S("600000") });
            }
            finally
            {
                LocalStrategyEvent.Instanse.SelectedBlockChanged -= chosen;
                LocalStrategyEvent.Instanse.BlockSecuritiesChanged -= securities;
            }

            Assert.Equal(new[] { "chosen", "securities", "securities" }, heard);
        }
    

        [Fact]
        public void The_helper_bar_deletes_a_block_or_group_and_the_next_block_is_chosen()
        {
            var manager = new LocalStrategyManager(() => file);
            var first = manager.AddNewGroup();
            var second = manager.AddNewGroup(1);
            manager.AddNewBlock(first.GroupId, "a");
            manager.AddNewBlock(first.GroupId, "b");
            manager.AddNewBlock(second.GroupId, "c");
            var ids = manager.GetAllGroups().SelectMany(g => g.Blocks).Select(b => b.BlockId).ToArray();
            var touched = new System.Collections.Generic.List<Guid>();
            LocalStrategyBlockItemsChangedDelegate items = groupIds => touched.AddRange(groupIds);
            LocalStrategyEvent.Instanse.BlockItemsChanged += items;
            try
            {
                manager.CurrentBlockId = ids[0];
                manager.DeleteBlock(ids[0]);
                Assert.Equal(ids[1], manager.CurrentBlockId);
                manager.DeleteGroup(first.GroupId);
                Assert.Equal(ids[2], manager.CurrentBlockId);
                manager.DeleteBlock(ids[2]);
                Assert.Equal(LocalStrategyManager.EmptyId, manager.CurrentBlockId);
            }
            finally
            {
                LocalStrategyEvent.Instanse.BlockItemsChanged -= items;
            }

            Assert.Equal(new[] { first.GroupId, first.GroupId, second.GroupId }, touched);
            Assert.Equal(new[] { second.GroupId }, new LocalStrategyManager(() => file).GetAllGroups().Select(g => g.GroupId));
            Assert.Empty(manager.GetGroupBlocks(second.GroupId));
        }
    }
}
