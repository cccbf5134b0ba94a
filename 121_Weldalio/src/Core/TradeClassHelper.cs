/*
 * Converts between trade-class key strings and the TradeClass enum through extension methods, one
 * for each direction.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;

namespace Weldalio.Core
{
	public static class TradeClassHelper
	{
		public static TradeClass GetTradeClassFromKey(this string tradeClassKey)
		{

			TradeClass result;

			switch (tradeClassKey)
			{
				case "pre_market":
					result = TradeClass.pre_market;
					break;
				case "intraday":
					result = TradeClass.intraday;
					break;
				case "post_market":
					result = TradeClass.post_market;
					break;
				case "current":
					result = TradeClass.current;
					break;
				case "closed":
					result = TradeClass.closed;
					break;
				// Any other key, null included, maps to unknown.
				default:
					result = TradeClass.unknown;
					break;
			}

			return result;
		}

		public static string GetTradeClassKey(this TradeClass tradeClass)
		{
			string result;

			switch (tradeClass)
			{
				case TradeClass.pre_market:
					result = TradeClassDefinition.PreMarket;
					break;
				case TradeClass.post_market:
					result = TradeClassDefinition.PostMarket;
					break;
				case TradeClass.closed:
					result = TradeClassDefinition.Closed;
					break;
				case TradeClass.current:
					result = TradeClassDefinition.Current;
					break;
				// Intraday and any unlisted value, unknown included, map to the intraday key. As a
				// result, unknown converted to a key and back comes out as intraday, not unknown.
				case TradeClass.intraday:
				default:
					result = TradeClassDefinition.Intraday;
					break;
			}

			return result;
		}
	}
}
