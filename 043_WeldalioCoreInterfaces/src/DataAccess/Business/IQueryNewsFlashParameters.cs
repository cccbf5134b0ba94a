/*
 * Input to QueryNewsFlash, created by CreateQueryNewsFlashParameter: business type, tabs, culture,
 * the id of the news item to start from, how many items to list, and an optional trade time. The
 * factory takes tabs as a List<string>, which satisfies the IReadOnlyCollection<string> type of
 * Tabs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
	public interface IQueryNewsFlashParameters
	{
		string BusinessType { get; set; }

		IReadOnlyCollection<string> Tabs { get; set; }

		CultureInfo Culture { get; set; }

		string StartNewsId { get; set; }

		int InfoListCount { get; set; }

		DateTimeOffset? TradeTime { get; set; }
	}
}
