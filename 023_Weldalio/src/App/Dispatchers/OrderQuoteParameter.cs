/*
 * Holds the request for an order quote: a single-security list, the quote fields to fetch, and an
 * optional time range that is created on first write. While no range exists, the begin and end
 * times read as 0 and the trade date as -1.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace App.Dispatchers
{
	internal class OrderQuoteParameter : IOrderQuoteParameter
	{
		public OrderQuoteParameter(Security security, IReadOnlyCollection<QuoteField> fields)
		{
			// Securities always holds exactly one item after construction, even when security is
			// null.
			SetSingleSecurity(security);
			Fields = fields;
		}

		public void SetSingleSecurity(Security item)
		{
			Securities = new List<Security>
			{
				item
			};
		}

		public IReadOnlyCollection<Security> Securities { get; set; }
		public IReadOnlyCollection<QuoteField> Fields { get; set; }

		public long GetBeginTime()
		{
			return TimeRange?.BeginTime ?? 0L;
		}

		public void SetBeginTime(long value)
		{
			// Setting any one of the three values creates the range, after which all three getters
			// read from it instead of returning their fallbacks.
			if (TimeRange == null)
				TimeRange = new TimeRange2();
			TimeRange.BeginTime = value;
		}

		public long GetEndTime()
		{
			return TimeRange?.EndTime ?? 0L;
		}

		public void SetEndTime(long value)
		{
			if (TimeRange == null)
				TimeRange = new TimeRange2();
			TimeRange.EndTime = value;
		}

		public int GetTradeDate()
		{
			return TimeRange?.TradeDate ?? -1;
		}

		public void SetTradeDate(int value)
		{
			if (TimeRange == null)
				TimeRange = new TimeRange2();
			TimeRange.TradeDate = value;
		}

		public IBaseTimeRange TimeRange { get; set; }

		public OrderType OrderType { get; set; }

		public int SuperTrade { get; set; }
	}
}
