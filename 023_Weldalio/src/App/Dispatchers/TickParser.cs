/*
 * Builds a tick table reply from a security response, replacing the reply passed in with a new one
 * sized to the number of rows. Each row becomes a field-to-value dictionary whose trade time is
 * converted from a Unix timestamp to a date. The security is stored in the reply's extra data
 * under the full-code field.
 */
using System.Linq;
using Api.Quotes.OrdersLevel;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Snapshots;

namespace App.Dispatchers
{
	internal class TickParser : ITickParser
	{
		public ITickMarketReplyData CreateReplyData(Security security, int count)
		{
			return new TickTableReplyData(security, count);
		}

		public void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data)
		{
			if (response is not SecurityResponse securityResponse)
			{
				return;
			}

			var dataResponse = securityResponse.GetInnerResponse() as DataResponseV2;
			var security = securityResponse.GetSecurity();
			var source = dataResponse!.GetExtraDic();
			// When the response carries no usable security and the inner response is not bad, a
			// security is built from the full code found in its extra fields.
			if (Security.IsNullOrBad(security) && dataResponse.IsBad==false && source.TryGetValue(QuoteFields.full_code, out var fieldValue))
			{
				security = new Security((string?)fieldValue.@value);
			}
			var list = dataResponse.AsListDictionary();
			data = CreateReplyData(security, list.Count);
			foreach (var item in list)
			{
				var dictionary = item.ToDictionary(s => (QuoteField)s.Key!, s => s.Value.value);
				dictionary[QuoteFields.trade_time] = WeldalioHelper.UnixTimeStampToDateTime((long)dictionary[QuoteFields.trade_time].ValueAsInt32());
				data.Data.Add(dictionary);
			}
			data.DataEx[QuoteFields.full_code] = security;
		}
	}
}
