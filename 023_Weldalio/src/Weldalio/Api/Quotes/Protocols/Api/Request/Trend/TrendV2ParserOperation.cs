/*
 * Converts a minute-trend response into trend reply data. Parse acts only on a good response
 * wrapped in UsStockResponseWrapper. It replaces data with a newly built reply rather than merging
 * into it. ParseFromResponse moves the latest value of each negative-time row into DataEx as
 * prev_close. Every other row's time is converted from GarvitiaMinuteTime to a local DateTime
 * before the row is stored in Data and TimeToDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.V2;
using Weldalio.DataModel.Business;
using Weldalio.Core.Common;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    class TrendV2ParserOperation : ITrendParser
    {
        public ITrendReplyData CreateReplyData(Security security, int count)
        {
            return new TrendReplyData(security, count);
        }

        public void Parse(IResponse response, ref ITrendReplyData data)
        {
			if (response.IsBad)
				return;

            if (response is UsStockResponseWrapper wrapper)
                data = ParseFromResponse(wrapper.Response, wrapper.Security);
        }

        private ITrendReplyData ParseFromResponse(DataResponseV2 responseV2, Security requestSecurity = null)
        {
            var response = responseV2;
            var extDic = response.GetExtraDic();
            var security = Security.BadSecurity;

            if (extDic != null && extDic.ContainsKey(QuoteFields.full_code))
            {
                security = new Security(extDic[QuoteFields.full_code].ValueAsString());
            }
            else
            {
                security = requestSecurity;
            }
            
            // The time-zone conversion uses the security from the response's full_code when
            // present and the requested one otherwise. The reply itself and its full_code entry
            // always use requestSecurity.
            var convert = ConvertTimeArgBuilder.ToUTC(ConvertTimeArgBuilder.From(new ConvertTimeArg(), security));
            var aimData = response.ToListDictionary();
            var data = CreateReplyData(requestSecurity, aimData.Count);
            data.DataEx[QuoteFields.full_code] = requestSecurity.ToString();
            var dataList = new List<TrendReplyDataItem>();

            foreach (var pair in aimData)
            {
                var dicObject = pair.ToDictionary(p => (QuoteField)p.Key, p => p.Value);

                var time = dicObject[QuoteFields.date_time].ValueAsInt32();

				// A negative time gives no trend point: its latest value, if any, becomes
				// prev_close and the row is skipped.
				if (time < 0)
				{
					if (dicObject.TryGetValue(QuoteFields.latest, out var latest))
					{
						data.DataEx[QuoteFields.prev_close] = latest;
					}

					continue;
				}

                var hxTime = GarvitiaMinuteTime.GarvitiaTimeToUnixDateTime(time);

                convert.Time = hxTime;
                System.DateTime localtime = WeldalioHelper.DateTimeToOtherDateTime(convert);

                // The row's date_time is overwritten with the converted local time, the same value
                // used as its map key.
                dicObject[QuoteFields.date_time] = localtime;
                data.TimeToDictionary[localtime] = dicObject;
                data.Data.Add(dicObject);
            }

            return data;
        }
    }
}
