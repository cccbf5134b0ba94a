using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B watch groups' service (BlockStockB2B over WatchListBlockCenter), as the product
    /// registers it for IBlockStockFun: blocks added and inserted, securities added (a repeat
    /// skipped), moved and deleted, read back in the user's order.
    /// </summary>
    [Collection("BlockService")] // both register the block service (AppService) and edit its blocks
    public class B2BWatchGroupServiceTests
    {
        [Fact]
        public void EditedGroupsReadBackThroughTheBlockService()
        {
            IBlockStockFun service = new BlockStockB2B();
            AppService.RegisterService(service);
            var listChanges = 0;
            service.BlockListChanged += reply => listChanges++;
            var a = new Security("USHA600000");
            var b = new Security("USZA000001");
            var c = new Security("USHA600519");

            var first = service.GetNewBlock(SelfAndStrategyBlockId.PartOneStartId);
            service.AddBlock(first.name, first.id);
            var second = service.GetNewBlock(first.id);
            service.InsertBlock("second", second.id, 0);
            service.AddSecuritiesToBlock(first.id, new List<Security> { a, b, c, a });
            service.MoveSecuritiesAfter(first.id, c, new List<Security> { a });
            service.DelSecuritiesToBlock(first.id, new List<Security> { b });
            try
            {
                Assert.NotEqual(first.id, second.id);
                Assert.Equal(new[] { second.id, first.id }, service.Getblocklist().Select(item => item.id));
                Assert.Equal(new[] { c, a }, service.GetBlockSecurities(first.id));
                Assert.Equal("second", service.GetBlockName(second.id));
                Assert.True(service.CheckIsChanged());
                Assert.Equal(2, listChanges);
            }
            finally
            {
                service.RemoveBlock(first.id);
                service.RemoveBlock(second.id);
            }
            Assert.False(service.IsBlockExsis(first.id));
        }
    }
}
