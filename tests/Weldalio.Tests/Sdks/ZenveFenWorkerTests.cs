using System;
using System.Threading.Tasks;
using Google.Protobuf;
using Quotation;
using Weldalio.Core;
using Weldalio.Core.Data;
using Xunit;

namespace Weldalio.Tests.Sdks
{
    /// <summary>
    /// A page's quotation request as protobuf bytes handed to the SDK's worker for its request
    /// type (as WorkerFactory does; the workers are internal, so reached by name; the factory's
    /// scan of every type of the assembly needs PresentationFramework, which Mono lacks), and the
    /// response bytes read back.
    /// </summary>
    public class ZenveFenWorkerTests
    {
        private static Task<QuotationResponse> DoWork(string worker, RequestType type, IMessage request)
        {
            var workerType = typeof(QuotationResponse).Assembly.GetType("ZenveFen.NET.SDK." + worker, true);
            object instance = Activator.CreateInstance(workerType, true);
            Assert.Equal(type, (RequestType)workerType.GetProperty("WorkerType").GetValue(instance));
            return (Task<QuotationResponse>)workerType.GetMethod("DoWork").Invoke(instance, new object[] { request.ToByteString() });
        }

        [Fact]
        public async Task MarketInfoRequestAnswersThePriceDecimalsAndLotSizeOfTheMarket()
        {
            var market = new Security("ZFTS", "600000").Market;
            DataModelConstants.MarketDictionary[market] = new MarketInfo { DecimalDigits = 2, ShareCountPerUnit = 200 };

            var response = await DoWork("MarketInfoWorker", RequestType.MarketInfo, new Base.Security { Market = "ZFTS", Code = "600000" });

            var info = MarketInfoResponse.Parser.ParseFrom(response.ResponseData);
            Assert.Equal(2, info.PriceDecimal);
            Assert.Equal(200, info.VolumeUnit);
        }
    }
}
