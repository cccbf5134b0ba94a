/*
 * Fetches today's trading time information for one security and converts DataCenter's key=value
 * text into a TrendTimeLineResponse. DoWork decodes the security, requests the time info, and
 * hands the reply text to ParseTrendTimeLine. That method fills the time index, daylight, time
 * zone, new minute, trade date and auction time fields. Packed minute times in timeindex are
 * unpacked by GarvitiaTimeToDateTime and sent as Unix seconds, and the parsed result is logged
 * before it is serialized.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Weldalio.Core;
using Quotation;
using System;
using System.Text;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 请求分时时间轴数据
    /// </summary>
    internal class TrendTimeLineWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.TrendTimeLine;
            }
        }

        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            var s = Base.Security.Parser.ParseFrom(byteString);
            var security = new Weldalio.Core.Security(s.Market, s.Code);
            var response = await DataCenter.Current.RequestTodayTimeInfoV2(security);

            // The reply is read as plain text; null or empty text yields an empty response.
            var timeLine = ParseTrendTimeLine(response.AsString());

            Weldalio.Core.Protocols.Logger.Info($"交易请求时间轴数据返回：AuctionTime = {timeLine.AuctionTime}, TimeIndex = {timeLine.TimeIndex}," +
                                            $"DayLight = {timeLine.Daylight}," +
                                            $"MarketTimeZone = {timeLine.MarketTimezone}," +
                                            $"TradeDate = {timeLine.TradeDate}," +
                                            $"NewMinute = {timeLine.NewMinute}", true
                                            );
            return new QuotationResponse()
            {
                ResponseData = timeLine.ToByteString()
            };
        }

        private static TrendTimeLineResponse ParseTrendTimeLine(string data)
        {
            var tl = new TrendTimeLineResponse();

            if (string.IsNullOrEmpty(data))
            {
                return tl;
            }

            // Lines are split on '\n' only. A line is used only when it holds exactly one '=', so
            // lines with no '=' or several are skipped, as are unknown keys.
            var fields = data.Split('\n');
            foreach (var str in fields)
            {
                var split = str.Split('=');
                if (split.Length != 2)
                {
                    continue;
                }
                if (split[0] == "peraft")
                {
                    var timeStr = string.Empty;
                    foreach (var timeItem in split[1].Split(';'))
                    {
                        foreach (var timeItemValue in timeItem.Split('-'))
                        {
                            if (long.TryParse(timeItemValue, out var timeItemValueLong))
                            {
                                timeStr = timeStr + timeItemValue + ",";
                            }
                        }
                    }
                }
                else if (split[0] == "timeindex")
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    // Each comma-separated packed time becomes Unix seconds followed by a comma,
                    // so two entries give "s1,s2," with a trailing comma; entries that are not
                    // integers are skipped.
                    foreach (var timeStr in split[1].Split(','))
                    {
                        if (long.TryParse(timeStr, out var timeIntStr))
                        {
                            // GarvitiaTimeToDateTime returns an Unspecified DateTime, which the
                            // DateTimeOffset constructor treats as local time, so these seconds
                            // depend on the machine's time zone.
                            var npc = new DateTimeOffset(GarvitiaTimeToDateTime(timeIntStr)).ToUnixTimeSeconds();
                            stringBuilder.Append(npc);
                            stringBuilder.Append(',');
                        }
                    }
                    tl.TimeIndex = stringBuilder.ToString();
                }
                else if (split[0] == "daylight" && int.TryParse(split[1], out var daylightInt))
                {
                    tl.Daylight = daylightInt;
                }
                else if (split[0] == "markettimezone")
                {
                    var marketTimeZone = 0;
                    if (int.TryParse(split[1], out marketTimeZone))
                    {
                        tl.MarketTimezone = marketTimeZone;
                    }
                }
                else if (split[0] == "newminute" && int.TryParse(split[1], out var newMinute))
                {
                    tl.NewMinute = newMinute;
                }
                else if (split[0] == "tradedate")
                {
                    // tradedate and auctiontime are copied as raw text without validation.
                    tl.TradeDate = split[1];
                }
                else if (split[0] == "auctiontime")
                {
                    tl.AuctionTime = split[1];
                }
            }
            return tl;
        }

        /// <summary>
        /// Unpacks the bit layout written by ToGarvitiaTime in KLineDataWorker, with seconds always
        /// 0. A zero day or month, or an hour above 23, makes the DateTime constructor throw
        /// ArgumentOutOfRangeException, and ParseTrendTimeLine does not catch it.
        /// </summary>
        private static DateTime GarvitiaTimeToDateTime(long time)
        {
            var minute = (time) & 0x3f;
            var hour = (time >> 6) & 0x1f;
            var day = (time >> 11) & 0x1f;
            var month = (time >> 16) & 0xf;
            var year = ((time >> 20) & 0xff) + 1900;

            return new DateTime((int)year, (int)month, (int)day, (int)hour, (int)minute, 0);
        }
    }
}
