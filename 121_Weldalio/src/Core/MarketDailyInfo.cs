/*
 * Parses a market's ini text into its identity, checksum, names and per-sub-market settings. The
 * [Market] section's Market0 value gives the old numeric id, which names the market's own section
 * and, through its StockType list, each sub-market section; a failure partway is logged and leaves
 * the object partly filled.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using static Weldalio.Core.Protocols.WeldalioHelper;

#endregion

namespace Weldalio.Core
{
    public class MarketDailyInfo
    {
        public MarketDailyInfo()
        {
        }

        public Market Market { get; set; }

        public string FullName { get; set; }

        public string ShortName { get; set; }

        public string CheckSum { get; set; }

        public List<SubMarketDailyInfo> SubMarketDailyInfos { get; } = new List<SubMarketDailyInfo>();

        public string StringData { get; set; } = string.Empty;

        public IniDictionary IniDictionary { get; private set; } = new IniDictionary();

        /// <summary>
        ///     从 ini 字符串创建 MarketDailyInfo
        /// </summary>
        /// <param name="market_ini_string_data"></param>
        /// <returns></returns>
        public static MarketDailyInfo LoadFromIniString(string market_ini_string_data)
        {
            var mdi = new MarketDailyInfo();
            mdi.StringData = market_ini_string_data;

            // Null or empty input yields an object with only StringData set and an empty
            // sub-market list.
            if (string.IsNullOrEmpty(market_ini_string_data))
            {
                return mdi;
            }

            try
            {
                mdi.IniDictionary = WeldalioHelper.ParseIniString(market_ini_string_data);
                // Example: Market0=17 gives id 17, so the market's fields come from section
                // Market_17.
                short id = Convert.ToInt16(mdi.IniDictionary["Market"]["Market0"]);
                mdi.Market = Market.ParseFromOldID(id);
                var MarketSegment = mdi.IniDictionary[$"Market_{id}"];
                mdi.CheckSum = MarketSegment["TimeMaa"];
                mdi.FullName = MarketSegment["FullName"];
                mdi.ShortName = MarketSegment["ShortName"];
                // StockType is split on ';' with empty parts dropped, so "1;2;" gives two
                // sub-markets.
                foreach (var SubMarket in mdi.IniDictionary[$"Market_{id}"]["StockType"]
                             .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                             .Select(mstr => Market.ParseFromOldID(Convert.ToInt16(mstr))))
                {
                    // The section name uses the OldID of the parsed market rather than the raw
                    // text, for example Market_17_1.
                    var SubMarketSegment = mdi.IniDictionary[$"Market_{id}_{SubMarket.Info.OldID}"];
                    SubMarketDailyInfo temp = new SubMarketDailyInfo
                    {
                        Market = SubMarket,
                        TypeName = SubMarketSegment["TypeName"],
                        VolumnUnit = Convert.ToInt32(SubMarketSegment["VolumeUnit"]),
                        PriceDecimal = Convert.ToInt32(SubMarketSegment["PriceDecimal"]),
                    };

                    mdi.SubMarketDailyInfos.Add(temp);
                }
            }
            catch (Exception e)
            {
                // Sub-markets added before the failure stay in the list, and Market, names and
                // CheckSum keep whatever was already set.
                Logger.Error("LoadFromIniString：数据解析异常 " + e.Message, true);
            }

            return mdi;
        }
    }
}
