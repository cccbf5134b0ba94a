using System;
using System.Collections.Generic;
using System.IO;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    [Collection("SignedInUser")]
    public class DiyArbitrageTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "weldalio-diyarb-" + Guid.NewGuid().ToString("N"));
        private readonly UserConfigStore saved = AppService.ConfigAccessor;

        public DiyArbitrageTests()
        {
            AppService.ConfigAccessor = new UserConfigStore(dir);
        }

        public void Dispose()
        {
            AppService.ConfigAccessor = saved;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task ACombinationIsMadeShownChangedAndDeleted()
        {
            var events = new List<string>();
            Action<Security, double> calculating = (s, p) => events.Add("calc " + s.Code + " " + p);
            Action<Security> ready = s => events.Add("ready " + s.Code);
            DiyArbitrageContractManager.DiyArbitrageDataCalculating += calculating;
            DiyArbitrageContractManager.DiyArbitrageDataReady += ready;
            try
            {
                var first = await DiyArbitrageContractManager.SaveDiyArbitrage(null, " 螺纹热卷 ", "rb2405 - hc2405");
                var second = await DiyArbitrageContractManager.SaveDiyArbitrage(null, "铁矿双焦", "2*i2405-(j2405+jm2405)/2");
                Assert.True(first.Market.IsDiyArbitrageMarket());
                Assert.Equal(new[] { "1", "2" }, new[] { first.Code.ToString(), second.Code.ToString() });
                Assert.Equal(new[] { "calc 1 0", "ready 1", "calc 2 0", "ready 2" }, events);
                Assert.Equal(CalculateStatus.Completed, DiyArbitrageContractManager.GetDiyArbitrageCalculateResult(first).Status);

                Assert.Equal("螺纹热卷", DiyArbitrageContractManager.TryGetDiyArbitrageContract(first).Name);
                Assert.Equal("rb2405-hc2405", await DiyArbitrageContractManager.GetInFixShowTip(first));
                Assert.Equal(new List<Security> { first, second }, await DiyArbitrageContractManager.GetDiyArbitrageSecurityList());

                // A change keeps the code; the list is read again from the user's file.
                await DiyArbitrageContractManager.SaveDiyArbitrage("1", "螺纹热卷2", "rb2410-hc2410");
                AppService.ConfigAccessor = new UserConfigStore(dir);
                Assert.Equal("rb2410-hc2410", DiyArbitrageContractManager.TryGetInFixShowTip(first));

                await DiyArbitrageContractManager.DeleteDiyArbitrageRange(new[] { first, new Security(Markets.UDFM, "2") });
                Assert.False(await DiyArbitrageContractManager.Contains(first));
                Assert.True(await DiyArbitrageContractManager.Contains(second));
                Assert.Null(DiyArbitrageContractManager.TryGetDiyArbitrageContract(first).Name);
                Assert.Equal(CalculateStatus.None, DiyArbitrageContractManager.GetDiyArbitrageCalculateResult(first).Status);
                Assert.Equal(3, int.Parse((await DiyArbitrageContractManager.SaveDiyArbitrage(null, "新", "a1-b1")).Code.ToString()));
            }
            finally
            {
                DiyArbitrageContractManager.DiyArbitrageDataCalculating -= calculating;
                DiyArbitrageContractManager.DiyArbitrageDataReady -= ready;
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task AnUnfitCombinationIsRefusedWithItsReason()
        {
            await DiyArbitrageContractManager.SaveDiyArbitrage(null, "价差", "rb2405-hc2405");
            Assert.Equal("请输入组合名称", DiyArbitrageContractManager.CheckDiyArbitrage(" ", "a-b"));
            Assert.Equal("组合名称已存在", DiyArbitrageContractManager.CheckDiyArbitrage("价差", "a-b"));
            Assert.Null(DiyArbitrageContractManager.CheckDiyArbitrage("价差", "a-b", "1"));
            Assert.Equal("组合至少需要两个合约", DiyArbitrageContractManager.CheckDiyArbitrage("x", "2*rb2405+rb2405"));
            foreach (var bad in new[] { "rb2405-", "(rb2405-hc2405", "rb2405--hc2405)", "rb2405%hc2405", "" })
            {
                Assert.Equal("组合公式有误", DiyArbitrageContractManager.CheckDiyArbitrage("x", bad));
            }
            await Assert.ThrowsAsync<ArgumentException>(() => DiyArbitrageContractManager.SaveDiyArbitrage(null, "x", "rb2405"));
            Assert.False(Markets.UDFM.IsDiyArbitrageMarket());
        }
    }
}
