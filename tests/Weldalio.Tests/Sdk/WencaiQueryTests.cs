using System.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The iwencai query service's replies read into securities (WenCaiHttpQuery).</summary>
    public class WencaiQueryTests
    {
        [Fact]
        public void ReplyListsTheSecuritiesInOrderAndSkipsItemsWithoutMarket()
        {
            var securities = WenCaiHttpQuery.ParseSecurities(
                "{\"errorcode\":0,\"result\":{\"data\":[\"600000.17\",\"000001.33\",\"bad\"]}}");

            Assert.Equal(new[] { "600000", "000001" }, securities.Select(s => s.Code.ToString()));
        }

        [Fact]
        public void FailedReplyListsNothing()
        {
            Assert.Empty(WenCaiHttpQuery.ParseSecurities("{\"errorcode\":-1,\"result\":{\"data\":[\"600000.17\"]}}"));
            Assert.Empty(WenCaiHttpQuery.ParseSecurities("{\"result\":{\"data\":[\"600000.17\"]}}"));
        }
    }
}
