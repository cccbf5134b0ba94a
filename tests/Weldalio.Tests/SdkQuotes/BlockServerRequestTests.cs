using System.Collections.Generic;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Sdk.Quotes;
using Xunit;

namespace Weldalio.Tests.SdkQuotes
{
    /// <summary>
    /// The old SDK's block-server function call (102's select-stock button, 070's analysis windows, 111's
    /// grid): the request the server reads for each form of the call.
    /// </summary>
    public class BlockServerRequestTests
    {
        private static string Sent(BlockServerRequestReleatedBlockIdArgs args)
        {
            return (string)typeof(BlockServerRequestReleatedBlockIdArgs)
                .GetMethod("RequestString", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(args, null);
        }

        [Fact]
        public void EachFormOfTheCallNamesItsFunctionAndSubject()
        {
            var sh = new Security("USHA600000");
            Assert.Equal("id=102&funcid=23&blockname=E", Sent(new BlockServerRequestReleatedBlockIdArgs("E", BlockServerFuncType.ActiveFetchInitOptional)));
            Assert.Equal("id=102&funcid=18&market=USHA&code=600000", Sent(new BlockServerRequestReleatedBlockIdArgs(sh, BlockServerFuncType.BlockBelongReq)));
            Assert.Equal("id=102&funcid=15&codelist=USHA(600000,601318);USZA(000001)", Sent(new BlockServerRequestReleatedBlockIdArgs(
                new List<Security> { sh, new Security("USZA000001"), new Security("USHA601318") }, BlockServerFuncType.aggzx)));
            Assert.Equal("id=209&market=USHI&code=1A0001", Sent(new BlockServerRequestReleatedBlockIdArgs(new Security("USHI1A0001"), BlockServerFuncType.BLOCK_TIME_INFO)));
        }
    }
}
