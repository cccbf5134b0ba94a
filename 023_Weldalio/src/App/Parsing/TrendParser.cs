/*
 * Turns a security response that wraps a version-two data response into trend reply data. It
 * replaces any existing reply instead of merging into it. ParseV2 picks the security that sets up
 * time conversion, then converts each row's integer date_time into a converted time that both keys
 * and stores the row. A row with a negative time supplies only a previous close.
 */
using System;
using System.Linq;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Snapshots;

namespace App.Parsing
{
    internal class TrendParser: ITrendParser
    {
        public ITrendReplyData CreateReplyData(Weldalio.Core.Security security, int count)
        {
            return new TrendReply(security, count);
        }
        
        public void Parse(IResponse response, ref ITrendReplyData data)
        {
            // IsBad is checked before the type test, so a bad response of any type returns with
            // data unchanged.
            if (response.IsBad)
            {
                return;
            }
            
            if (!(response is SecurityResponse equityTradeV1))
            {
                return;
            }

            // data is always reassigned here, unlike the candle parsers. If the inner response is
            // not version two, the as cast passes null.
            data = ParseV2(equityTradeV1.GetInnerResponse() as DataResponseV2, equityTradeV1.GetSecurity());
        }

        private ITrendReplyData ParseV2(DataResponseV2 responseV2, Weldalio.Core.Security security = null)
        {
            var table = responseV2;
            var tableDictionary = table.GetExtraDic();

            // tableSecurity feeds only the time-conversion setup: full_code from the extra
            // dictionary when present, otherwise the request's security.
            Weldalio.Core.Security tableSecurity = Weldalio.Core.Security.BadSecurity;
            if (tableDictionary != null && tableDictionary.ContainsKey(QuoteFields.full_code))
            {
                tableSecurity = new Weldalio.Core.Security(tableDictionary[QuoteFields.full_code].ValueAsString());
            }
            else
            {
                tableSecurity = table.requestSecurity;
            }

            // A single conversion argument is built once and reused, with only its Time changed
            // for each row below.
            var time = Weldalio.Core.ConvertTimeArgBuilder.ToUTC(Weldalio.Core.ConvertTimeArgBuilder.From(new Weldalio.Core.ConvertTimeArg(), tableSecurity));

            var dataRespond = QuoteResponseExtensions.AsFieldDictionaries(table);

            // The reply and its full_code entry use the security argument, not tableSecurity.
            var reply = CreateReplyData(security, dataRespond.Count);
            reply.DataEx[QuoteFields.full_code] = security.ToString();
            foreach (var tableDatas in dataRespond)
            {
                var _tabledatas = tableDatas.ToDictionary(x => (QuoteField) x.Key, x => x.Value);
                // A negative value marks a row with no time of its own, which is then never added
                // to Data.
                var arg = _tabledatas[QuoteFields.date_time].ValueAsInt32();
                if (arg<0)
                {
                    if (_tabledatas.TryGetValue(QuoteFields.latest, out var prevClose))
                    {
                        reply.DataEx[QuoteFields.prev_close] = prevClose; //closed+trend 这种情况只有昨收了
                    }
                }
                else
                {
                    //从整型转为UTCUNIX时间戳
                    time.Time = GarvitiaMinuteTime.GarvitiaTimeToUnixDateTime(arg);
                    // The converted time replaces the raw integer in the row, so stored rows and
                    // map keys hold the same value.
                    var tableTime = WeldalioHelper.DateTimeToOtherDateTime(time);
                    _tabledatas[QuoteFields.date_time] = tableTime;
                    // A repeated time overwrites the map entry, while both rows stay in Data.
                    reply.TimeToDictionary[tableTime] = _tabledatas;
                    reply.Data.Add(_tabledatas);
                }
            }

            return reply;
        }
    }
}
