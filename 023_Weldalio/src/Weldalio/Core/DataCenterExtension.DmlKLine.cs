/*
 * Builds request strings for several query kinds and sends them through a DataCenter. Most methods
 * validate their input first and return an empty response object, sending nothing, when the
 * security or market is unusable. Each then assembles StringTable pieces into a content string and
 * wraps it with ToTraceInfo, together with a source and a start time that defaults to the current
 * local time. It then awaits RequestDataV2Async, RequestDataV3Async or a RequestKLine call. The
 * collection overload of RequestDML1DayAsync groups securities by market and runs one market-level
 * request per group concurrently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Sends one request for a single security, built from two fixed flags plus the security's
        /// market and code, each formatted through a StringTable pattern.
        /// </summary>
        public static async Task<DataResponseV2> RequestDML1DayAsync(
            this DataCenter dataCenter
            , Security inSecurity
            , string inSource
            , DateTime? inBeginOperTime = null
            )
        {
            // A null or invalid security yields an empty DataResponseV2 without contacting the
            // data center, so callers must handle an empty response rather than an exception.
            if (Security.IsNullOrBad(inSecurity))
            {
                return new DataResponseV2();
            }
            // When no start time is supplied, the local time at entry is recorded in the trace
            // info.
            var beginOperTime = inBeginOperTime ?? DateTime.Now;

            string bizFlag       = StringTable.CachedString1012();
            string conditionFlag = StringTable.CachedString1013();
            string keyMarket = string.Format(StringTable.GetString437(), inSecurity.Market);
            string keyCode   = string.Format(StringTable.GetString793(), inSecurity.Code);
            string content   = JoinAll(bizFlag,conditionFlag, keyMarket, keyCode);
            // The trace info receives the exact content being sent, plus the caller's source and
            // the start time.
            var    wayBill   = ToTraceInfo(content, inSource, beginOperTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(content, wayBill);
        }

        /// <summary>
        /// Multi-security variant: only the distinct markets of the valid securities reach the
        /// content string.
        /// </summary>
        public static async Task<DataResponseV2> RequestDML5DayAsync(
            this DataCenter dataCenter
            , IEnumerable<Security> inSecurities
            , string inSource
            , DateTime? inBeginOperTime = null
            )
        {
            var beginOperTime = inBeginOperTime ?? DateTime.Now;
            string bizFlag = StringTable.CachedString1012();
            string conditionFlag = StringTable.CachedString1014();

            // Invalid securities are dropped first, then grouped so each market appears once; for
            // example, securities in markets A, A and B give two keys, A and B.
            var marketGroup = inSecurities.Where(x=>Security.GoodSecurity(x)).GroupBy(x => x.Market).ToDictionary(x => x.Key, y => y.Select(z=>z.Code));

            // An empty or all-invalid input returns an empty response with no request sent; a null
            // sequence throws at Where.
            if (marketGroup.Count == 0)
            {
                return new DataResponseV2();
            }

            // Market keys are joined with a StringTable separator in dictionary enumeration order.
            string keyMarket = string.Join(StringTable.GetString587(), marketGroup.Select(x => x.Key));
            string keyCode = StringTable.GetString438() + keyMarket;

            string keyPeriod = StringTable.CachedString1015();
            string content = JoinAll(bizFlag, conditionFlag, keyCode, keyPeriod);
            var wayBill = ToTraceInfo(content, inSource, beginOperTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(content, wayBill);
        }

        /// <summary>
        /// The week variant uses its own business flag and no condition flag.
        /// </summary>
        public static async Task<DataResponseV2> RequestDMLWeekAsync(
            this DataCenter            dataCenter
            , Security                 inSecurity
            , string                   inSource
            , DateTime?                inBeginOperTime = null
        )
        {
            // Here the start time is taken before validation and goes unused when the security is
            // rejected.
            var beginOperTime = inBeginOperTime ?? DateTime.Now;
            if (Security.IsNullOrBad(inSecurity))
            {
                return new DataResponseV2();
            }

            string bizFlag    = StringTable.CachedString1016();
            string keyMarket  = string.Format(StringTable.GetString437(), inSecurity.Market);
            string keyCode    = string.Format(StringTable.GetString793(), inSecurity.Code);

            string content    = JoinAll(bizFlag, keyMarket, keyCode);
            HqStatisticTraceInfo wayBill    = ToTraceInfo(content, inSource, beginOperTime, StringTable.Text64());

            return await dataCenter.RequestDataV2Async(content, wayBill);
        }

        /// <summary>
        /// Takes no security; the request is keyed only by an unsigned offset.
        /// </summary>
        public static async Task<DataResponseV2> RequestDMLMonthAsync(
            this DataCenter            dataCenter, 
            uint                       inOffset, 
            string                     inSource, 
            DateTime?                  inBeginOperTime = null
        )
        {
            var beginOperTime = inBeginOperTime ?? DateTime.Now;

            string bizFlag    = StringTable.CachedString1012();
            string conditionFlag    = StringTable.CachedString1017();

            // The offset is formatted with a StringTable format string and appended to a fixed
            // prefix; as a uint it can never be negative.
            string keyPeriod = StringTable.CachedString1018() + inOffset.ToString(StringTable.Text76());
            string content   = JoinAll(bizFlag, conditionFlag, keyPeriod);
            var  wayBill    = ToTraceInfo(content, inSource, beginOperTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(content, wayBill);
        }

        /// <summary>
        /// The block id is appended as given with no validation; a null id leaves only the prefix,
        /// since string concatenation treats null as empty.
        /// </summary>
        public static async Task<DataResponseV2> RequestDMLQuarterAsync(
            this DataCenter          dataCenter,
            string                     inBlockId, 
            string                     inSource, 
            DateTime?                  inBeginOperTime = null
        )
        {
            var beginOperTime = inBeginOperTime ?? DateTime.Now;

            string bizFlag    = StringTable.CachedString1012();
            string conditionFlag    = StringTable.CachedString1019();
            string keyPeriod = StringTable.CachedString1020() + inBlockId;

            string content   = JoinAll(bizFlag, conditionFlag, keyPeriod);
            var  wayBill    = ToTraceInfo(content, inSource, beginOperTime, StringTable.Text64());

            return await dataCenter.RequestDataV2Async(content, wayBill);
        }

        /// <summary>
        /// This market-level overload has no source or start-time parameters, so the start time is
        /// always now and Text64 fills both the source and the last trace argument.
        /// </summary>
        public static async Task<DataResponseV3> RequestDML1DayAsync(
            this DataCenter dataCenter
            , Market        inMarket
            , IEnumerable<string>        inCodes
        )
        {
            if (Market.IsNullOrBad(inMarket))
            {
                return new DataResponseV3();
            }
            var beginOperTime       = DateTime.Now;
            // Each call asks InstanceIDProvider for its next id and formats it into the business
            // flag.
            var instanceID = InstanceIDProvider.GetNext();
            string bizFlag          = string.Format(StringTable.GetString447(), instanceID);
            string dataType         = StringTable.CachedString1021();
            string conditionFlag    = StringTable.CachedString1022();
            string conditionFlag2    = StringTable.CachedString1023();
            string keyMarket        = StringTable.GetString810() + inMarket.OldIdOrNewMarket;
            string keyCode          = StringTable.CachedString1024();
            // Every code is followed by the Text345 separator, the last one included; codes "1"
            // and "2" give prefix, "1", separator, "2", separator. An empty sequence leaves just
            // the prefix, and a null one throws.
            foreach(var code in inCodes)
            {
                keyCode += code + StringTable.Text345();
            }
            string keyPeriod        = StringTable.GetString802();

            // Unlike the V2 requests, the parts are combined with JoinWithSeparator.
            string content          = JoinWithSeparator(bizFlag, dataType, conditionFlag, conditionFlag2, keyMarket, keyCode, keyPeriod);
            var  wayBill           = ToTraceInfo(content, StringTable.Text64(), beginOperTime, StringTable.Text64());
            return await dataCenter.RequestDataV3Async(content, wayBill);
        }

        /// <summary>
        /// Takes pairs of security and code string, grouped by the security's market; the pair's
        /// Value, not Security.Code, is the code that gets sent.
        /// </summary>
        public static async Task<DataResponseV3[]> RequestDML1DayAsync(this DataCenter    inDataCenter
            , IEnumerable<KeyValuePair<Security, string>> inSecurities
        )
        {
            var dictList = new Dictionary<Market, List<string>>();
            foreach(var item in inSecurities)
            {
                // TryGetValue leaves list null for an unseen market, which triggers creating and
                // storing a new list; a null Key throws here.
                dictList.TryGetValue(item.Key.Market, out var list);
                if (list is null)
                {
                    list = new List<string>();
                    dictList[item.Key.Market] = list;
                }

                // Duplicates are kept, and codes within a market stay in input order.
                list.Add(item.Value);
            }
            var arrTasks = new List<Task<DataResponseV3>>();
            foreach (var item in dictList)
            {
                // One request per distinct market; each task starts on creation, so they run
                // concurrently, and market validity is checked inside each call.
                arrTasks.Add(DataCenterExtension.RequestDML1DayAsync(inDataCenter, item.Key, item.Value));
            }

            // Results follow the dictionary's market enumeration order; an empty input gives an
            // empty array, and a fault in any request is rethrown here.
            return await Task.WhenAll(arrTasks);
        }
        public static async Task<DataResponseV1> RequestKLineAsync(
            this DataCenter dataCenter
            , Security      inSecurity
            , IEnumerable<QuoteField> inQuoteFields
            , Period        inPeriod
            , long          inSize
            , long          inEndTime
            , RightArgs     inAdjust
            , string        inSource
            , DateTime?     inBeginOperTime = null
        )
        {
            if (Security.IsNullOrBad(inSecurity))
            {
                return new DataResponseV1();
            }

            var beginOperTime = inBeginOperTime ?? DateTime.Now;
            // RightConverter turns the adjustment status and the volume-exclusion flag into
            // protocol strings before they go into the query.
            string rightStatus = RightConverter.ToProtocolString(inAdjust.Status);
            string exVolume = RightConverter.VolumeToProtocolString(inAdjust.IsVolumeExclude);
            var args = new BookQuery();
            // The period is mapped to a V1 id through PeriodV1, then size, end time and the two
            // adjustment strings are stored through the BookQuery setters.
            args.SetMinDepth(PeriodV1.Period2V1Id(inPeriod));
            args.SetTimestamp(inSize);
            args.SetDeadline(inEndTime);
            args.SetSymbol(rightStatus);
            args.SetExchange(exVolume);
            // Delegates to the market-plus-list overload with a one-element list, the resolved
            // start time and Text64 as the trailing argument.
            var request = DataCenterExtension.RequestKLineAsync(dataCenter, inSecurity.Market, new List<Security>() { inSecurity }, inQuoteFields, args, inSource, beginOperTime, StringTable.Text64());
            return await request;
        }

        /// <summary>
        /// Private batch form of the same query; it does not validate inSecurity, so a null one
        /// throws at inSecurity.Market, and it sets no deadline on the query.
        /// </summary>
        private static async Task<IEnumerable<DataResponseV2>> RequestKLineBatchAsync(
            this DataCenter dataCenter
            , Security      inSecurity
            , Period        inPeriod
            , long          inSize
            , string        inSource
            , IEnumerable<QuoteField> inQuoteFields
            , RightArgs     inAdjust
            , string        inTag
            , DateTime?     inBeginOperTime = null
        )
        {
            var beginOperTime = inBeginOperTime ?? DateTime.Now;

            string keyRightStatus = RightConverter.ToProtocolString(inAdjust.Status);
            string keyExVolume = RightConverter.VolumeToProtocolString(inAdjust.IsVolumeExclude);
            var args = new BookQuery();
            args.SetMinDepth(PeriodV1.Period2V1Id(inPeriod));
            args.SetTimestamp(inSize);
            args.SetSymbol(keyRightStatus);
            args.SetExchange(keyExVolume);
            // The caller's nullable start time is passed on as given.
            return await dataCenter.RequestKLineBatchAsync(inSecurity.Market, new List<Security>() { inSecurity }, inQuoteFields, args, inSource, inBeginOperTime);
        }
    }
}
