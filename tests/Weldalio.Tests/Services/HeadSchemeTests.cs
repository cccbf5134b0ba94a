using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Weldalio.Table.BaseModel;
using Weldalio.UGC.Service;
using Xunit;

namespace Weldalio.Tests.Services
{
    public class HeadSchemeTests
    {
        [Fact]
        public void SchemeReplyReadsColumnIdsAndSourcesByTheirWireRules()
        {
            var reply = JsonConvert.DeserializeObject<HeadGroupDto>("{\"status_code\":0,\"data\":{\"version\":7,\"used_id\":\"s1\",\"list\":[{\"id\":\"s1\",\"name\":\"mine\",\"ids\":["
                + "{\"id\":\"20490\",\"type\":\"hq\"},{\"id\":55,\"type\":\"Hq\"},{\"id\":\"x\",\"type\":\"3\"},"
                + "{\"id\":\"1\",\"type\":\"telsatix\",\"data\":{\"data_id\":\"d9\",\"show_name\":\"PE\"}}]}]}}");

            Assert.False(SchemeDataDto.IsNullOrEmpty(reply.DataDto));
            var ids = reply.DataDto.Schemes[0].IDDtos;
            // a quoted number is the id, anything else -1; type names are case-sensitive, numbers parse
            Assert.Equal((20490, IDDtosTypes.hq, "10"), (ids[0].ID, ids[0].Type, ids[0].Key));
            Assert.Equal((-1, IDDtosTypes.unknow), (ids[1].ID, ids[1].Type));
            Assert.Equal((-1, IDDtosTypes.telsatix), (ids[2].ID, ids[2].Type));
            Assert.Equal("d9", ids[3].Key);

            var written = JsonConvert.SerializeObject(ids[0]);
            Assert.Contains("\"id\":\"20490\"", written);
            Assert.Contains("\"type\":\"hq\"", written);
            Assert.True(SchemeDataDto.IsNullOrEmpty(new SchemeDataDto()));
        }

        [Fact]
        public async Task WriteCallWithoutCookiesIsRefusedBeforeAnyRequest()
        {
            var reply = await new WeldalioUGCService().DeleteHeadGroupAsync(new DeleteHeadNameParams
            {
                ID = "s1",
                Head = new UGCRequestHeader { ContentType = "application/json", AppPlatform = "pc" },
            });

            Assert.Equal(-1d, reply.StateCode);
            Assert.IsType<InvalidOperationException>(reply.Exception);
        }
    }
}
