/*
 * Reports trading parameters for a single security. DoWork decodes a Base.Security, converts it to
 * a Weldalio security, and returns a MarketInfoResponse holding the price decimals and the share
 * count per trading unit of its market. Both steps run synchronously, and the returned Task is
 * already completed.
 */
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Quotation;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 实现市场信息 Worker
    /// </summary>
    internal class MarketInfoWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.MarketInfo;
            }
        }

        public Task<QuotationResponse> DoWork(ByteString byteString)
        {
            return Task.FromResult(ResponseMarketInfoData(RequestMarketInfoData(byteString)));
        }

        /// <summary>
        /// 请求市场信息数据
        /// </summary>
        /// <returns>证券 <see cref="Weldalio.Core.Security"/></returns>
        private static Weldalio.Core.Security RequestMarketInfoData(ByteString byteString)
        {
            Base.Security security = Base.Security.Parser.ParseFrom(byteString);
            return new Weldalio.Core.Security(security.Market, security.Code);
        }

        /// <summary>
        /// 解析市场信息
        /// </summary>
        /// <returns>市场数据 <see cref="QuotationResponse"/></returns>
        private static QuotationResponse ResponseMarketInfoData(Weldalio.Core.Security security)
        {
            // The lot size comes from the security's market information, not from the individual
            // security.
            var shareCountPerUnit = security.Market.Info.ShareCountPerUnit;
            var priceDecimal = (int)Weldalio.Core.collection_profile.GetCodeDecimal(security);

            QuotationResponse qr = new QuotationResponse();
            MarketInfoResponse mir = new MarketInfoResponse();
            mir.PriceDecimal = priceDecimal;
            try
            {
                // Convert.ToInt32 throws OverflowException for values outside the int range;
                // VolumeUnit then keeps its default and the reply is still sent.
                mir.VolumeUnit = System.Convert.ToInt32(shareCountPerUnit);
            }
            catch (System.OverflowException)
            {
                Weldalio.Core.Protocols.Logger.Error("VolumeUnit Convert OverflowException at MarketInfoWorker.RequestMarketInfoData", true);
            }

            qr.ResponseData = mir.ToByteString();
            // The log shows the raw share count, which can differ from VolumeUnit when the
            // conversion failed.
            Weldalio.Core.Protocols.Logger.Info("H5交易请求市场信息：" + security.ToString() + ", PriceDecimal:" + priceDecimal.ToString() + ", VolumeUnit:" + shareCountPerUnit.ToString(), true);
            return qr;
        }
    }
}
