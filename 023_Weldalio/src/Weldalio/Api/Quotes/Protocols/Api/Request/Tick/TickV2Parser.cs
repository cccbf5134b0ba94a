/*
 * Parses tick replies that arrive wrapped in UsStockResponseWrapper into a TickMarketReplyData. It
 * settles which security the ticks belong to and copies each tick row into a field-keyed
 * dictionary, converting date_time to a DateTime. It then records that security under full_code in
 * DataEx. A response of any other type leaves data untouched.
 */
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Tick
{
    internal class TickV2Parser : ITickParser
    {
        public ITickMarketReplyData CreateReplyData(Security security, int count)
        {
            return new TickMarketReplyData(security, count);
        }
        public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
        {
            if(response is UsStockResponseWrapper wrapper)
            {
                var innerRsp = wrapper.Response;
                var actualSecurity = wrapper.Security;
                var extraDic = innerRsp.GetExtraDic();
                // When the wrapper has no usable security, the full_code extra field is used, but
                // only if the response is good; otherwise the null or bad security is kept and
                // still stored in DataEx.
                if (Security.IsNullOrBad(actualSecurity))
                {
                    if (!innerRsp.IsBad && extraDic.TryGetValue(QuoteFields.full_code, out var value))
                    {
                        actualSecurity = new Security((string)value.value);
                    }
                };

                var tickItems = innerRsp.AsListDictionary();
                // data is replaced rather than filled, so whatever the caller passed in by ref is
                // discarded.
                data = CreateReplyData(actualSecurity, tickItems.Count);
                foreach (var item in tickItems)
                {
                    var newItem = item.ToDictionary(p => (QuoteField)p.Key, p => p.Value.value);
                    //解析时间
                    var time = GarvitiaMinuteTime.GarvitiaToUnixTimestamp(newItem[QuoteFields.date_time].ValueAsInt32());
                    newItem[QuoteFields.date_time] = WeldalioHelper.UnixTimeStampToDateTime(time);

                    data.Data.Add(newItem);
                }

                data.DataEx[QuoteFields.full_code] = actualSecurity;
            }
        }
    }
}
