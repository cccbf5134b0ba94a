using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk.Warn;
using Xunit;

namespace Weldalio.Tests.Controls
{
    public class WarnPayloadTests
    {
        [Fact]
        public void EachAlertBecomesOneEntryWithItsModesStatusAndVoice()
        {
            var open = new WarnDataModel
            {
                security = new Security("USHA600000"),
                CodeName = "PF Bank",
                value = "10.5",
                WarnId = "w1",
                WarnStatus = WarnStatus.Open,
                AlertVoice = "bell",
                WarnModedic = new Dictionary<WarnMode, bool>
                {
                    { WarnMode.Always, false }, { WarnMode.MessageTip, true }, { WarnMode.Voice, true }, { WarnMode.Phone, false },
                },
            };
            var closed = new WarnDataModel
            {
                security = new Security("USZA000001"),
                WarnStatus = WarnStatus.Close,
                WarnModedic = new Dictionary<WarnMode, bool>
                {
                    { WarnMode.Always, true }, { WarnMode.MessageTip, false }, { WarnMode.Voice, false }, { WarnMode.Phone, true },
                },
            };

            var payload = new WarnJson(new List<WarnDataModel> { open, closed });

            Assert.Equal(2, payload.data.Count);
            Assert.Equal("0,1,1,1,bell,0", payload.data[0].datainfo.mode);
            Assert.Equal("600000", payload.data[0].datainfo.stockcode);
            Assert.Equal("w1", payload.data[0].datainfo.warnId);
            Assert.Equal("10.5", payload.data[0].datainfo.value);
            Assert.Equal("1,0,0,0,alert,1", payload.data[1].datainfo.mode);
        }
    }
}
