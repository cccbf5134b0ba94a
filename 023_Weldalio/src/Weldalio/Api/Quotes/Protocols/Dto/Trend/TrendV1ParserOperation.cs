/*
 * Turns a DataResponseV1 into a trend reply by pairing each data row, in order, with one minute of
 * the security's trading day. Parse reads the security from full_code, looks up the market's
 * trading periods and expands each period into a minute list through GetDateTimeByTimeSection.
 * GetDateTimeByTimeSection caches these lists in a static table shared by all instances and
 * threads. FillMarketInRealtime and GetMarketPrefix derive the parent market id, which both
 * selects the minute rule and forms part of the cache key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.Dispatchers;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Dto.Trend;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Weldalio.MarketData.Models;

namespace Weldalio.Api.Quotes.Protocols.Dto.Trend
{
    /// <summary>
    /// Trend数据格式解析操作
    /// </summary>
    public class TrendV1ParserOperation : ITrendParser
    {
        public ITrendReplyData CreateReplyData(Security security, int count)
           => new TrendReply(security, count);
        public void Parse(IResponse response, ref ITrendReplyData data)
        {
            if (response.IsBad) return;
            // The incoming reply is ignored and replaced by a new one for every DataResponseV1.
            if (response is DataResponseV1 dataResponse) data = this.Parse(dataResponse, null);
        }

        private readonly static ConcurrentDictionary<string, IList<DateTime>> s_TrendTimeTable = new ConcurrentDictionary<string, IList<DateTime>>();

        private bool FillMarketInRealtime(Security security, out string parentId)
        {
            parentId = null;
            if (security?.Market?.ParentMarket == null)
                return false;
            // A market whose OldID is 0 uses the first three characters of its name. Otherwise the
            // parent market's OldIdOrNewMarket is used, and an empty result yields false.
            parentId = security.Market.Info.OldID == 0 ? GetMarketPrefix(security.Market.ToString()) : security.Market.ParentMarket.OldIdOrNewMarket;
            return !string.IsNullOrEmpty(parentId);
        }
        private ITrendReplyData Parse(DataResponseV1 dataResponse, Security security = null)
        {
            var fieldList = dataResponse.AsListDictionary();
            var dictDataFields = fieldList.FirstOrDefault(d => d.ContainsKey(QuoteFields.full_code));
            if (dictDataFields == null || dictDataFields.TryGetValue(QuoteFields.full_code, out object securityCode) == false)
                return new TrendReply();
            var securityCodeString = securityCode.ValueAsString();
            var fieldSecurity = Security.FromString(securityCodeString);
            var replyData = CreateReplyData(fieldSecurity, fieldList.Count);
            //确保 full_code 覆盖
            replyData.DataEx[QuoteFields.full_code] = fieldSecurity.ToString();
            var marketTime = MarketDataService.Instance.GetMarketTime(fieldSecurity);
            var isNewMinute = false;
            if (FillMarketInRealtime(fieldSecurity, out var parentId))
            {
                var marketCategory = MarketDataService.Instance.GetMarketCategory(parentId);
                // isNewMinute stays false when no parent id can be found.
                isNewMinute = marketCategory.NewMinute == StringTable.Text133();
            }
            if (marketTime != null)
            {
                var tradingPeriods = marketTime.TradingPeriods;
                List<DateTime> timeReplyDatas = new List<DateTime>();
                for (int i = 0; i < tradingPeriods.Length; i++)
                {
                    var stockTimeSection = tradingPeriods[i];
                    var dateTimeList = GetDateTimeByTimeSection(stockTimeSection, parentId, i == 0, isNewMinute);
                    timeReplyDatas.AddRange(dateTimeList);
                }
                // Rows and minutes are paired by position, and the loop stops at the shorter list.
                // For example, 150 rows against a 240-minute day stamps all 150 rows, while 300
                // rows leaves the last 60 out of Data. Without market time, the reply carries only
                // DataEx.
                for (int i = 0; i < fieldList.Count && i < timeReplyDatas.Count; i++)
                {
                    var dict = fieldList[i];
                    var item = timeReplyDatas[i];
                    dict[QuoteFields.date_time] = item;
                    (replyData.TimeToDictionary)[item] = dict;
                    replyData.Data.Add(dict);
                }
            }
            return replyData;
        }
        private static IList<DateTime> GetDateTimeByTimeSection(StockTimeSection stockTimeSection, string parentId, bool isFirst, bool isNewMinute)
        {
            // The key holds only the parent id and the section bounds, so the list first built for
            // a key is returned for every later call with that key.
            var key = string.Format(StringTable.Text134(), parentId, stockTimeSection.Start, stockTimeSection.End);
            if (s_TrendTimeTable.TryGetValue(key, out var trendItem))
                return trendItem;
            var dateTimeList = new List<DateTime>();
            DateTime dateTimeStart = stockTimeSection.Start;
            DateTime dateTimeEnd = stockTimeSection.End;
            // The end minute is always excluded. Under the new-minute rule, sections after the
            // first also drop their start minute: 13:00 to 15:00 gives 13:00 to 14:59 (120
            // minutes) normally, but 13:01 to 14:59 (119 minutes) for a later section.
            if (isNewMinute)
            {
                if (isFirst)
                    dateTimeEnd = dateTimeEnd.AddMinutes(-1);
                else
                {
                    dateTimeStart = dateTimeStart.AddMinutes(1);
                    dateTimeEnd = dateTimeEnd.AddMinutes(-1);
                }
            }
            else
            {
                dateTimeEnd = dateTimeEnd.AddMinutes(-1);
            }
            for (DateTime dateTime = dateTimeStart; dateTime <= dateTimeEnd; dateTime = dateTime.AddMinutes(1))
                dateTimeList.Add(dateTime);
            s_TrendTimeTable[key] = dateTimeList;
            return dateTimeList;
        }

        internal static string GetMarketPrefix(string marketName)
        {
            // For example, a five-character name keeps its first three characters, while a name of
            // three or fewer characters is returned whole.
            if (marketName.Length <= 3)
                return marketName;
            return marketName.Substring(0, 3);
        }
    }
}
