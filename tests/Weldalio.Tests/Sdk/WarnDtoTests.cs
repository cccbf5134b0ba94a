using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk.Warn;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class WarnDtoTests
    {
        [Fact]
        public void AnAlertCrossesTheServiceBoundaryAndComesBackWhole()
        {
            var alert = new WarnDataModel
            {
                security = new Security("USHA600000"),
                warn_type = WarnCondType.GJSZ,
                value = "10.5",
                WarnId = "w1",
                Frequency = WarnFrequency.OncePerDay,
                WarnModedic = new Dictionary<WarnMode, bool> { { WarnMode.Voice, true } },
            };

            var dto = alert.ToDto();
            var back = dto.ToModel();

            Assert.Equal("600000", dto.Security.Code);
            Assert.Equal(alert.security, back.security);
            Assert.Equal("10.5", back.value);
            Assert.Equal(WarnCondType.GJSZ, back.warn_type);
            Assert.Equal(WarnFrequency.OncePerDay, back.Frequency);
            Assert.True(back.WarnModedic[WarnMode.Voice]);
            Assert.NotSame(alert.WarnModedic, back.WarnModedic);
        }

        [Fact]
        public void ASecurityWithoutCodeComesBackAsTheBadSecurity()
        {
            Assert.Same(Security.BadSecurity, new SecurityDto { Market = "USHA" }.ToModel());
            Assert.Null(((Security)null).ToDto());
        }

        [Fact]
        public void ResultsWithoutAlertAreDroppedFromTheModelList()
        {
            var dtos = new List<ResultDataDto>
            {
                new ResultDataDto { StockCode = "600000", StrTime = "x" },
            };

            Assert.Empty(dtos.ToModelList());
        }

        [Fact]
        public void AResultJsonCarriesTheLastChosenModesAndEachResult()
        {
            var result = new ResultData(new ResultJsonData { ReusltName = "600000 PF Bank", StockCode = "600000", StrTime = "2026-01-02 10:00:00" });

            var json = new ResultJson(new List<ResultData> { result });

            Assert.Equal("0,1,1,1,alert,0", json.mode);
            Assert.Equal("600000 PF Bank", json.data[0].ReusltName);
        }
    }
}
