/*
 * Serves candlestick requests. It decodes a KlineDataRequest, maps its period id, end time, field
 * ids and adjustment type onto DataCenter's candle query, and serializes the returned rows into a
 * KlineDataResponse. DoWork looks up the period by real id in a table that the constructor fills.
 * ParseCandleReplyData turns each row into a timestamp plus formatted field values, reading the
 * date_time field that DoWork makes sure is requested. GetEndTime and ToGarvitiaTime build the
 * outgoing end time, and UnixTimeStampToDateTime or a yyyyMMdd split reads the incoming row times.
 */
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Common.Math;
using Weldalio.Core.Protocols;
using Quotation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 请求K线数据
    /// </summary>
    internal class KLineDataWorker : IWorker
    {
        /// <summary>
        /// Known periods searched by DoWork; filled once in the constructor and only read
        /// afterwards.
        /// </summary>
        private List<Weldalio.Core.Period> _defaultPeriods;

        public RequestType WorkerType
        {
            get
            {
                return RequestType.KlineData;
            }
        }

        public KLineDataWorker()
        {
            _defaultPeriods = new List<Weldalio.Core.Period>();
            _defaultPeriods.Add(Periods.day);
            _defaultPeriods.Add(Periods.trend);
            _defaultPeriods.Add(Periods.week);
            _defaultPeriods.Add(Periods.month);
            _defaultPeriods.Add(Periods.season);
            _defaultPeriods.Add(Periods.year);
            _defaultPeriods.Add(Periods.one_min);
            _defaultPeriods.Add(Periods.three_min);
            _defaultPeriods.Add(Periods.five_min);
            _defaultPeriods.Add(Periods.fifteen_min);
            _defaultPeriods.Add(Periods.thirty_min);
            _defaultPeriods.Add(Periods.sixty_min);
            _defaultPeriods.Add(Periods.candle_financial);
            _defaultPeriods.Add(Periods.tick);
            _defaultPeriods.Add(Periods.five_sec);
            _defaultPeriods.Add(Periods.ten_sec);
            _defaultPeriods.Add(Periods.fifteen_sec);
            _defaultPeriods.Add(Periods.thirty_sec);
        }


        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            var kLineRequest = KlineDataRequest.Parser.ParseFrom(byteString);
            var security = new Weldalio.Core.Security(kLineRequest.Security.Market, kLineRequest.Security.Code);

            // An id missing from the table still works: a Period is built from the raw id with an
            // empty name, and the request is forwarded rather than rejected.
            var period = _defaultPeriods.FirstOrDefault(item => item.GetRealId() == kLineRequest.Period);
            if (period == null)
            {
                period = new Period(kLineRequest.Period, string.Empty);
            }

            var getCount = kLineRequest.KlineCount;
            // "0" is sent when EndTime is missing or not exactly in the yyyy-MM-ddTHH:mm:ss form,
            // for example a value with fractional seconds or a zone suffix.
            var endTime = "0";

            if (DateTime.TryParseExact(kLineRequest.EndTime, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var dateTime))
            {
                endTime = GetEndTime(period, dateTime);
            }
            // Each requested id becomes a QuoteField with an empty name and a placeholder type and
            // trade class.
            var fields = kLineRequest.Fields.Select(item => new QuoteField(item, "", Weldalio.Core.FieldDataType.unknown, Weldalio.Core.TradeClass.open)).ToList();

            var hasDateTime = fields.Contains(QuoteFields.date_time);
            // ParseCandleReplyData indexes every row by date_time, so the field is added when the
            // caller left it out; it is then also sent back as an ordinary field.
            if (!hasDateTime)
            {
                fields.Add(QuoteFields.date_time);
            }

            RightStatus rightStatus = RightStatus.no_right;

            // Any ReversalType not listed here keeps the no_right default.
            switch (kLineRequest.ReversalType)
            {
                case ReversalType.NoReversal:
                    rightStatus = RightStatus.no_right;
                    break;
                case ReversalType.PreReversal:
                    rightStatus = RightStatus.forward_right;
                    break;
                case ReversalType.PostReversal:
                    rightStatus = RightStatus.back_right;
                    break;
            }
            Weldalio.Core.Protocols.Logger.Info($"交易日志：KLine请求数据: security:{security}, period:{period}, requestCount:{getCount}, endTime:{endTime}, fields:{string.Join(",", fields.Select(item => item.ToString()))}", true);

            var kLineDataResponse = new KlineDataResponse();

            var right = new RightArgs() { Status = rightStatus, IsVolumeExclude = false };

            var response = await DataCenter.Current.RequestCandleV2(security, period, getCount, endTime, fields, right);

            var responseData = response.FirstOrDefault();
            // A missing or bad reply is only logged; parsing still runs on whatever
            // CandleReplyDataV2 extracts.
            if (responseData == null || responseData.IsBad)
            {
                Weldalio.Core.Protocols.Logger.Warning($"FetchTradingKLineData response is bad", true);
            }

            var candleReplyData = new CandleReplyDataV2(response, period, null);

            var quotationList = ParseCandleReplyData(security, period, fields, candleReplyData);

            kLineDataResponse.List.Add(quotationList);
            Weldalio.Core.Protocols.Logger.Info("交易日志：KLine返回数据: " + kLineDataResponse.ToByteString().ToStringUtf8(), true);

            return new QuotationResponse
            {
                ResponseData = kLineDataResponse.ToByteString()
            };
        }

        /// <summary>
        /// Builds one QuotationList for the security, with one RealtimeData per reply row in reply
        /// order. Each row's time comes from date_time, and only requested fields present in that
        /// row are copied. A numeric value gets Value plus StrValue rounded to the security's price
        /// decimals, so 12.3456 with 2 decimals gives "12.35". NaN values are skipped, and anything
        /// non-numeric is sent as StrValue only.
        /// </summary>
        private static QuotationList ParseCandleReplyData(Weldalio.Core.Security security, Period period, IEnumerable<QuoteField> fields, CandleReplyDataV2 candleReplyData)
        {
            var quotationList = new QuotationList();
            var codeDecimal = collection_profile.GetCodeDecimal(security);
            quotationList.Security = new Base.Security() { Market = security.Market.ToString(), Code = security.Code.ToString() };

            foreach (var data in candleReplyData.data)
            {
                var realtimeData = new RealtimeData();
                var dataTime = DateTime.MinValue;

                // Intraday periods carry Unix seconds, converted with the 8-hour shift in
                // UnixTimeStampToDateTime; over-day periods carry a yyyyMMdd integer.
                if (!period.IsOverDay)
                {
                    dataTime = UnixTimeStampToDateTime(data[QuoteFields.date_time].ValueAsInt64(), true);
                }
                else
                {
                    var dateTimeInt = data[QuoteFields.date_time].ValueAsInt32();
                    // For example, 20240315 gives year 20240315/10000 = 2024, month 315/100 = 3
                    // and day 15.
                    dataTime = new DateTime(dateTimeInt / 10000, (dateTimeInt % 10000) / 100, dateTimeInt % 100);
                }

                realtimeData.Time = dataTime.ToString("yyyy-MM-ddTHH:mm:ss");

                foreach (var field in fields)
                {
                    if (data.ContainsKey(field))
                    {
                        FieldData f = new FieldData();
                        f.Id = field.FieldID;

                        var fieldValue = data[field].ToString();

                        if (Double.TryParse(fieldValue, out var doubleValue))
                        {
                            if (Double.IsNaN(doubleValue))
                            {
                                continue;
                            }
                            f.Value = doubleValue;
                            f.StrValue = doubleValue.ToString($"F{codeDecimal}");
                        }
                        else
                        {
                            f.StrValue = fieldValue;
                        }
                        realtimeData.List.Add(f);
                    }
                }

                quotationList.List.Add(realtimeData);

            }

            return quotationList;
        }

        /// <summary>
        /// Minute periods send the end time as ToGarvitiaTime's packed integer in decimal text. All
        /// other periods send yyyyMMdd, so 2024-03-15T09:30:00 becomes "20240315" and the time of
        /// day is dropped.
        /// </summary>
        private static string GetEndTime(Period period, DateTime time)
        {
            if (period.IsMinute)
            {
                return ToGarvitiaTime(time).ToString();
            }

            return time.ToString("yyyyMMdd");
        }

        /// <summary>
        /// DateTime转hexinTime
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>garvitiaTime</returns>
        private static long ToGarvitiaTime(DateTime dateTime)
        {
            // Packs bits as minute 0-5, hour 6-10, day 11-15, month 16-19, years since 1900 in
            // 20-27; e.g. 2024-03-15 09:30 gives 30 + 9<<6 + 15<<11 + 3<<16 + 124<<20.
            // GarvitiaTimeToDateTime in TrendTimeLineWorker reverses this layout.
            return (long)(dateTime.Minute & 0x3F)
                + ((dateTime.Hour & 0x1F) << 6)
                + ((dateTime.Day & 0x1F) << 11)
                + ((dateTime.Month & 0x0F) << 16)
                + (((dateTime.Year - 1900) & 0xFF) << 20);
        }

        /// <summary>
        /// unix时间戳与C# DateTime转换
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="localtime"></param>
        /// <returns></returns>
        private static DateTime UnixTimeStampToDateTime(long timestamp, bool localtime = false)
        {
            // With localtime the base becomes 1970-01-01 08:00 UTC, so every timestamp comes out 8
            // hours later; timestamp 0 gives 1970-01-01T08:00:00. The result is still marked Utc,
            // but the caller only formats it as text.
            var zoneAdjust = 0;
            if (localtime)
            {
                zoneAdjust = 8;
            }

            DateTime dt = new DateTime(1970, 1, 1, zoneAdjust, 0, 0, DateTimeKind.Utc);
            return dt.AddSeconds(timestamp);
        }
    }
}
