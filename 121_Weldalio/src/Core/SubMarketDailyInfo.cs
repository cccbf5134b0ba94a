/*
 * Holds per-day settings for a sub-market: its code set, type name, price decimals (default 2) and
 * volume unit (default 100).
 */
using System.Collections.Generic;

namespace Weldalio.Core
{
	public class SubMarketDailyInfo
	{
		public Market Market { get; internal set; }

		public string TypeName { get; internal set; } = string.Empty;

		public HashSet<string> CodeSet { get; internal set; } = new HashSet<string>();

		public int PriceDecimal { get; internal set; } = 2;


        public int VolumnUnit { get; internal set; } = 100;
    }
}
