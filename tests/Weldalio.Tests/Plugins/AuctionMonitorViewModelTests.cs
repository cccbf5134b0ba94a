using System.Collections.Generic;
using Jalsavan.Sdk;
using Newtonsoft.Json;
using PrefabComponent.Business;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Table;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The auction monitor plug-in's table (AuctionMonitorViewModel): the blocks chosen in the block editor are kept
    /// in the plug-in's settings, and a start shows their securities (the watch assistant's block rule).
    /// </summary>
    [Collection("BlockService")] // both register the block service (AppService) and edit its blocks
    public class AuctionMonitorViewModelTests
    {
        [Fact]
        public void StartShowsTheChosenBlocksSecurities()
        {
            IBlockStockFun service = new BlockStockB2B();
            AppService.RegisterService(service);
            var block = service.GetNewBlock(SelfAndStrategyBlockId.PartOneStartId);
            service.AddBlock(block.name, block.id);
            var a = new Security("USHA600000");
            var b = new Security("USZA000001");
            service.AddSecuritiesToBlock(block.id, new List<Security> { a, b });
            try
            {
                var settings = new AuctionMonitorMTGeneralSettings();
                var vm = new AuctionMonitorViewModel(settings, new TableGridIdentity { BoardTypeName = GridBoardTypes.最简竞价.ToString(), BoardType = (int)GridBoardTypes.最简竞价 });
                var setting = JsonConvert.SerializeObject(new List<WatchAssistBlockConfig> { new WatchAssistBlockConfig { BlockId = block.id.ToString(), Type = "0" } });

                vm.UpdateBlockConfig(setting);
                Assert.Empty(vm.QuotationTableViewModel.ConfigurationProperties.LocalSecurities);
                vm.Start();

                Assert.Equal(setting, settings.BlockSetting);
                Assert.Equal(new HashSet<Security> { a, b }, new HashSet<Security>(vm.QuotationTableViewModel.ConfigurationProperties.LocalSecurities));
            }
            finally
            {
                service.RemoveBlock(block.id);
            }
        }
    }
}
