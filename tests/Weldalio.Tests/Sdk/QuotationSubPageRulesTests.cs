using System;
using System.IO;
using Newtonsoft.Json;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The rules the quotation sub-pages rest on: which securities the bond and fund pages treat as
    /// convertible bonds or ETFs, and where the related-quote grids find their row-number column.
    /// </summary>
    public class QuotationSubPageRulesTests
    {
        [Fact]
        public void ConvertibleBondsOfEveryBoardCountAndEtfsComeFromTheirBlock()
        {
            var blocks = SecurityToBlock.instance;
            var shenzhen = new Security("USZA123001");
            var beijing = new Security("USZA810001");
            var otc = new Security("USZA400001");
            var etf = new Security("USHA510300");
            blocks.SetBlockSecurities(Blocks.kezhuan_bonds, new[] { shenzhen });
            blocks.SetBlockSecurities(Blocks.beijing_kezhuan_bonds, new[] { beijing });
            blocks.SetBlockSecurities(Blocks.newthreeboard_kezhuan_bonds, new[] { otc });
            blocks.SetBlockSecurities(Blocks.etf_fund, new[] { etf });

            Assert.True(blocks.IsAnyKZZSecurity(shenzhen));
            Assert.True(blocks.IsAnyKZZSecurity(beijing));
            Assert.True(blocks.IsAnyKZZSecurity(otc));
            Assert.False(blocks.IsKZZSecurity(beijing));
            Assert.False(blocks.IsAnyKZZSecurity(etf));
            Assert.False(blocks.IsAnyKZZSecurity(null));
            Assert.True(blocks.IsETFSecurity(etf));
            Assert.False(blocks.IsETFSecurity(shenzhen));
        }

        [Fact]
        public void TheRowNumberColumnIsFoundByItsIdElseMinusOne()
        {
            var dir = Path.Combine(Path.GetTempPath(), "test_order_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var system = Path.Combine(dir, "head_scheme.json");
                File.WriteAllText(system, JsonConvert.SerializeObject(new
                {
                    hot_block_industry_type = new[] { Column(1, "名称"), Column(0, "排序"), Column(2, "涨幅") },
                    default_type = new[] { Column(1, "名称") },
                }));
                var manager = new list_head_scheme_manager(Path.Combine(dir, "user.json"), system);

                Assert.Equal(1, manager.GetOrderIndex(GridIdentity.CreateGridIdentity(GridBoardTypes.hot_block_industry_type)));
                // a board without columns of its own falls back to the default board's, which have none
                Assert.Equal(-1, manager.GetOrderIndex(GridIdentity.CreateGridIdentity(GridBoardTypes.hq_can_add)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static IDDtos Column(int id, string name) => new IDDtos { ID = id, FieldName = name, Type = IDDtosTypes.hq };
    }
}
