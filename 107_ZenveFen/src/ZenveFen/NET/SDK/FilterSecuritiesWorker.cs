/*
 * Filters a list of requested securities by market and by block membership, and returns the ones
 * that pass as a serialized FilterSecuritiesResponse. DoWork decodes the request into securities,
 * block ids and market names. RequestFilterSecuritiesData drops each security that fails either
 * filter, and ParseFilterSecuritiesData wraps the rest in a QuotationResponse. All work runs
 * synchronously, and the returned Task is already completed.
 */
using Base;
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Quotation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 市场过滤股票
    /// </summary>
    internal class FilterSecuritiesWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.FilterSecurities;
            }
        }

        public Task<QuotationResponse> DoWork(ByteString byteString)
        {
            // A request that fails to decode gets a QuotationResponse with no ResponseData, not an
            // error.
            if(!ParseByteString.ParseFilterSecuritiesRequest(byteString, out var quotationSecurities, out var blocks, out var markets))
                return Task.FromResult(new QuotationResponse());

            return Task.FromResult(ParseFilterSecuritiesData(RequestFilterSecuritiesData(quotationSecurities, blocks, markets)));
        }
        /// <summary>
        /// 请求过滤证券
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Base.Security> RequestFilterSecuritiesData(IEnumerable<Base.Security> quotationSecurities, IEnumerable<int> blocks, IEnumerable<string> markets)
        {
            var securities = new List<Base.Security>();
            foreach (Base.Security security in quotationSecurities)
            {
                var sec = new Weldalio.Core.Security(security.Market, security.Code);
                // A null or empty market list turns this filter off; otherwise the security's
                // parent market name must appear in the list.
                if (markets != null && markets.Any() && !markets.Contains(sec.Market.ParentMarket.ToString()))
                    continue;

                if (blocks != null && blocks.Any())
                {
                    // When no FilterBlocks delegate is set, the result is null and the security is
                    // kept; only an explicit false excludes it.
                    bool? filterResult = BlazerService.Instance.FilterBlocks?.Invoke(sec, blocks);

                    if (filterResult is bool && !(bool)filterResult)
                    {
                        continue;
                    }
                }

                // The request's own object is added, not the converted one, so the reply echoes
                // the caller's market and code strings.
                securities.Add(security);
            }

            // Failures while building or writing the log line are caught, so they never stop the
            // filtered list from being returned.
            try
            {
                var codes = securities.Select(item =>
                {
                    return item.Code.ToString();
                }).ToArray();
                Weldalio.Core.Protocols.Logger.Info("H5交易过滤股票回值：" + string.Join(",", codes), true);
            }
            catch (System.Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("FilterSecurity Exception: " + e.Message, true);
            }

            return securities;
        }

        private static QuotationResponse ParseFilterSecuritiesData(IEnumerable<Base.Security> quotationSecurities)
        {
            var qr = new QuotationResponse();
            var fsr = new FilterSecuritiesResponse();
            fsr.Securities.AddRange(quotationSecurities);
            qr.ResponseData = fsr.ToByteString();
            return qr;
        }
    }
}
