/*
 * Extension methods that copy a code-status JSON element and a trading-time JSON element into
 * their reply models, reading each value through the shared JSON helpers under ResponseDefinition
 * keys.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.Dto.CodeStatus;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot.GMS;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    static class CodeStatusRules
    {

        internal static ICodeStatusInfo ParseCodeStatusV4Data(this ICodeStatusReplyData replyData, System.Text.Json.JsonElement jsonELement)
        {
            var codeStatusInfo = new CodeStatusInfo();
            // The entry joins the reply's list before its fields are set, and the same object is
            // returned to the caller.
            replyData.CodeStatusList.Add(codeStatusInfo);
            codeStatusInfo.Security = jsonELement.GetSecurity();
            codeStatusInfo.TimeIndex = jsonELement.GetInt32Value(ResponseDefinition.TimeIndex);
            codeStatusInfo.TradeDate = jsonELement.GetInt64Value(ResponseDefinition.TradeDate);
            codeStatusInfo.TradePeriod = jsonELement.GetStringValue(ResponseDefinition.TradePeriod);
            codeStatusInfo.TradeStatus = jsonELement.GetStringValue(ResponseDefinition.TradeStatus);
            return codeStatusInfo;
        }

        internal static void ParseCodeTimeInfoStatusV4Data(this ICodeTimeInfo timeInfo, System.Text.Json.JsonElement jsonElement)
        {
            timeInfo.TimeIndex = jsonElement.GetInt32Value(ResponseDefinition.TimeIndex);
            timeInfo.TimeZone = jsonElement.GetStringValue(ResponseDefinition.TimeZone);
            timeInfo.TradeDate = jsonElement.GetInt32Value(ResponseDefinition.TradeDate);
            //解析相关范围内容
            if (jsonElement.TryGetProperty(ResponseDefinition.TradeStages, out var valueRoot) && valueRoot.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                timeInfo.Ranges = new Dictionary<string, IList<ICodeTimeRange>>();
                foreach (var item in valueRoot.EnumerateArray())
                {
                    // A stage without a trade_ranges array is logged and skipped, so its period
                    // gets no entry in Ranges.
                    if (!item.TryGetProperty(ResponseDefinition.TradeRanges, out var timeRangeValue) || timeRangeValue.ValueKind != System.Text.Json.JsonValueKind.Array)
                    {
                        Logger.Error("ParseCodeTimeInfoStatusV4Data:'trade_ranges' element is lost or is not array");
                        continue;
                    }
                    var period = item.GetStringValue(ResponseDefinition.TradePeriod);
                    var rangeList = new List<ICodeTimeRange>();
                    // Ranges are keyed by trading period; a later stage with the same period
                    // replaces the earlier stage's list.
                    timeInfo.Ranges[period] = rangeList;
                    foreach (var timeRange in timeRangeValue.EnumerateArray())
                    {
                        // Each range gets begin and end times read as 64-bit numbers, kept in
                        // array order.
                        var codeTineInfo = new CodeTimeRange();
                        rangeList.Add(codeTineInfo);
                        codeTineInfo.BeginTime = timeRange.GetInt64Value(ResponseDefinition.BeginTime);
                        codeTineInfo.EndTime = timeRange.GetInt64Value(ResponseDefinition.EndTime);
                    }
                }
            }
        }
    }

}
