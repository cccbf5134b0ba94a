/*
 * Each Create method turns plain arguments into one parameter interface consumed by a query
 * provider. It covers limit-up, news flash, news config, key-reminders detail and index, volume
 * profile, option block, trade date, order levels and security search.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Models;

namespace Weldalio.Core.Interfaces.Factory.sub
{
	public interface IBusinessParametersFactory
	{
		public IQueryLimitUpperParameters CreateQueryLimitUpperParameter(
			DateTimeOffset? timeOffset, List<string> filter);

		/// <summary>
		/// Tabs arrives as a List&lt;string&gt; and fits the IReadOnlyCollection&lt;string&gt; type
		/// of IQueryNewsFlashParameters.Tabs.
		/// </summary>
		public IQueryNewsFlashParameters CreateQueryNewsFlashParameter(
			string startNewsId, int infoListCount, List<string> tabs, CultureInfo Culture,
			DateTimeOffset? tradeTime);

		public IQueryNewsConfigParameters CreateQueryNewsConfigParameter(
			string business, CultureInfo Culture);

		public IQueryKeyRemindersDetailParameters CreateKeyRemindersDetailParameter(
			Security security);

		public IQueryKeyRemindersIndexParameters CreateKeyRemindersIndexParameter(
			Security security, int page, int size);

		public IQueryVolumeProfileParameters CreateVolumeProfileParameter(
			Security security, string tradeDate, string tradePeriod, int count, int combine);

		public IOptionBlockParameters CreateOptionBlockParameters(
			Security security);

		/// <summary>
		/// tradeDate arrives as a DateTime and next and prev as longs, but
		/// IQueryTradeDateParameters declares TradeDate, Next and Prev as strings.
		/// </summary>
		public IQueryTradeDateParameters CreateTradeDateParameters(
			DateTime tradeDate, long next, long prev);

		/// <summary>
		/// When omitted, minOrdersPerLevel defaults to 200 and allOrders to false.
		/// </summary>
		public IOrdersLevelParameters CreateOrdersLevelParameters(
			Security security, int orderSide, string orderLevels, int minOrdersPerLevel = 200, bool allOrders=false);

		/// <summary>
		/// limit defaults to 20, and Keyword and Limit are get-only through
		/// ISearchSecuritiesParameters, so callers set them only here.
		/// </summary>
		public ISearchSecuritiesParameters CreateSecuritiesSearchParameters(
			string keyword, int limit =20);		
	}
}
