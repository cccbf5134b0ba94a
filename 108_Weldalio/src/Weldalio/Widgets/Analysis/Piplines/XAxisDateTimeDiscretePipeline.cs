/*
 * Builds the time layout of a chart's date-time X axis. Each DiscreteTimeOffsetModel becomes a
 * concrete time in one of two ways: from a fixed DateTime, or from hour, minute and second offsets
 * added to a base day. That base day can be the last trading day, looked up from daily candles. On
 * a request-response pass, XAxisDateTimeDiscretePipeline takes the date of the series associated
 * with its axis and resolves every split model and every excluded interval against it. It then
 * passes them to a replot action that writes split values, excluded sections and even ratios onto
 * the axis. AddExceptTime and AddTimeOffsetSplits insert at a sorted position so the resolved
 * times come out in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.SeriesPacks;
using Jalsavan.Sdk;
using static GalvoLin.DataExtension;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// Describes one axis time either as a fixed DateTime or as offsets from a day; a non-default
    /// DateTime wins over the offsets both in GetTime and in the pipeline's ordering.
    /// </summary>
    public class DiscreteTimeOffsetModel
    {
        /// <summary>
        /// Chains to the full constructor with zero seconds, so (11, 30) means 11:30:00 after the
        /// base day.
        /// </summary>
        public DiscreteTimeOffsetModel(double hours, double minutes, bool isLastDay = false, bool isLastNextDay = false) : this(hours, minutes, 0, isLastDay, isLastNextDay)
        {

        }
        public DiscreteTimeOffsetModel(double hours, double minutes, double seconds, bool isLastDay = false, bool isLastNextDay = false)
        {
            this.Hours = hours;
            this.Minutes = minutes;
            this.Seconds = seconds;
            this.IsLastDay = isLastDay;
            this.IsLastNextDay = isLastNextDay;
        }
        /// <summary>
        /// 时间，会优先用比较时间
        /// </summary>
        public DateTime DateTime;


        /// <summary>
        /// Fixed-time form: the offsets stay zero and both flags false, and GetTime returns this
        /// value unchanged.
        /// </summary>
        public DiscreteTimeOffsetModel(DateTime dateTime)
        {
            this.DateTime = dateTime;
        }
        public double Hours { get; set; }
        public double Minutes { get; set; }
        public double Seconds { get; set; }

        public bool IsLastDay { get; set; }

        /// <summary>
        /// 隔夜美股使用，开市时间在第二天，但是算在前一天的K线上，所以要额外往后去一天
        /// </summary>
        public bool IsLastNextDay { get; set; }
        /// <summary>
        /// Resolves the model against current, which the pipeline passes as a midnight value. The
        /// offsets are added to current, or, for IsLastDay, to the last trading day. Each IsLastDay
        /// call issues its own candle request.
        /// </summary>
        public async Task<DateTime> GetTime(DateTime current)
        {
            if (DateTime != default(DateTime))
            {
                return DateTime;
            }
            if (IsLastDay)
            {
                //取最后一个交易日
                var lastDayReplyWithV2 = new CandleReplyDataV2(await DataCenterWrap.RequestCandleV2(new Security(Markets.CommodityIndex, "850001"), Periods.day, 1, "0", new List<QuoteField>() { QuoteFields.date_time, QuoteFields.open }, new RightArgs() { Status = RightStatus.negative, IsVolumeExclude = false }), Periods.day);

                // Fallback used when the candle reply has no data: the day before current plus the
                // offsets, without the IsLastNextDay shift.
                var dayTime = current.AddHours(Hours).AddMinutes(Minutes).AddSeconds(Seconds).AddDays(-1);
                if (lastDayReplyWithV2.data.Count > 0)
                {
                    // The first key's value is read as yyyyMMdd text and the offsets are then
                    // added to that midnight; DateTime.ParseExact throws FormatException if the
                    // text does not match.
                    var 最后交易日 = lastDayReplyWithV2.TimeToDictionary.Select(p => p.Key.value.ToString()).First();
                    //构造一样的逻辑
                    dayTime = DateTime.ParseExact(最后交易日, "yyyyMMdd", CultureInfo.CurrentCulture);
                    dayTime = dayTime.AddHours(Hours).AddMinutes(Minutes).AddSeconds(Seconds);
                    if (IsLastNextDay)
                    {
                        // Only applied when a trading day was found; with offsets 21:30 the result
                        // is 21:30 on the day after the last trading day.
                        dayTime = dayTime.AddDays(1);
                    }

                }
                return dayTime;

            }
            else
            {

                // Plain case: offsets on top of current, so (9, 30) on a midnight value gives
                // 09:30 that day.
                return current.AddHours(Hours).AddMinutes(Minutes).AddSeconds(Seconds);
            }
        }
    }
    /// <summary>
    /// Both lists are public and settable; their order matters because the resolved split points
    /// are handed to the axis in list order.
    /// </summary>
    public class XAxisDateTimeDiscretePipeline : Pipeline
    {
        public DateTimeAxis AxisX { get; private set; }
        /// <summary>
        /// Default excluded interval 11:30 to 13:00; each pair is start then end, resolved
        /// separately against the same day.
        /// </summary>
        public List<Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>> ExceptTime { get; set; } = new List<Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>>()
        {
            new Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel>(new DiscreteTimeOffsetModel(11,30), new DiscreteTimeOffsetModel(13,0)),
        };
        /// <summary>
        /// Default split points 09:30, 10:30, 11:30, 14:00 and 15:00: five points, so four equal
        /// ratio intervals are requested.
        /// </summary>
        public List<DiscreteTimeOffsetModel> TimeOffsetSplits { get; set; } = new List<DiscreteTimeOffsetModel>()
        {
            new DiscreteTimeOffsetModel(9, 30), new DiscreteTimeOffsetModel(10, 30), new DiscreteTimeOffsetModel(11, 30),
            new DiscreteTimeOffsetModel(14, 0), new DiscreteTimeOffsetModel(15, 00)
        };
        public XAxisDateTimeDiscretePipeline(DateTimeAxis dateTimeAxis)
        {
            // Throws ArgumentNullException when no axis is given; AxisX is only set here.
            this.AxisX = dateTimeAxis ?? throw new ArgumentNullException();
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            // Outside a request-response pass the axis is left untouched and control goes straight
            // to the next step.
            if (context.IsRequestResponse)
            {

                var axisX = this.AxisX;
                // When no associated series supplies a date, this step is skipped and the
                // pipeline continues with the next step.
                var seriesPack = Chart.GetOneAssociateSeries(axisX) as IDatetimeSettable;
                if (seriesPack == null)
                {
                    await next(context);
                    return;
                }
                // Only the date part is kept so every offset counts from midnight of the series'
                // day.
                var dateNotTime = seriesPack.Datetime.Date;

                List<DateTime> axes = new List<DateTime>();
                foreach (var time in TimeOffsetSplits)
                {
                    // Awaited one at a time, so axes keeps the order of TimeOffsetSplits.
                    axes.Add(await time.GetTime(dateNotTime));
                }
                //取交易时间内异常中断的部分
                var exceptTimes = new List<Tuple<DateTime, DateTime>>();
                for (int i = 0; i < ExceptTime.Count; i++)
                {
                    var leftTime = await ExceptTime[i].Item1.GetTime(dateNotTime);
                    var rightTime = await ExceptTime[i].Item2.GetTime(dateNotTime);
                    exceptTimes.Add(new Tuple<DateTime, DateTime>(leftTime, rightTime));
                }

                // The axis is not modified here. The action and its values are passed to OnReplot:
                // the axis, the split values, the excluded sections and the ratios, in that order.
                // GetAverageRatiosWithZero gets axes.Count - 1, the number of gaps between split
                // points.
                context.OnReplot(new Action<DateTimeAxis, List<IVariable>, List<ValueSection>, List<double>>((axis, splitValue, exceptSections, ratios) =>
                {

                    axis.SplitValues = splitValue;
                    axis.ExceptSections = exceptSections;
                    axis.Ratios = ratios;
                }), axisX, axes.Select(it => it.ToFormatVisualData()).ToList(),
                exceptTimes.Select(it => new ValueSection(it.Item1.ToFormatVisualData(), it.Item2.ToFormatVisualData())).ToList(),
                GalvoLin.Tools.GetAverageRatiosWithZero(axes.Count - 1));
            }
            // Reached on every path except the early return above, so next runs exactly once per
            // call.
            await next(context);
        }

        public override void Clear()
        {

        }

        /// <summary>
        /// Keeps ExceptTime ordered by inserting before the first entry that starts at or after the
        /// new one's end. Models with a DateTime compare by it; offset-only models compare by their
        /// day (IsLastDay) and their hour, minute and second offsets.
        /// </summary>
        public void AddExceptTime(Tuple<DiscreteTimeOffsetModel, DiscreteTimeOffsetModel> tuple)
        {
            var index = 0;
            foreach (var member in ExceptTime)
            {
                // Example with the default list: adding (08:00, 09:00) stops at once, since 09:00
                // is at or before 11:30, and goes to index 0. Adding (15:00, 15:30) never stops
                // and is appended.
                if (IsAtOrBefore(tuple.Item2, member.Item1))
                {
                    break;
                }
                index++;
            }
            ExceptTime.Insert(index, tuple);
        }

        /// <summary>
        /// Ordered insert by DateTime, or by day and offsets for offset-only models.
        /// </summary>
        public void AddTimeOffsetSplits(DiscreteTimeOffsetModel model)
        {
            var index = 0;
            foreach (var member in TimeOffsetSplits)
            {
                // Equal times insert before the existing member. Adding 13:00 to the defaults
                // passes 09:30, 10:30 and 11:30 and stops at 14:00, giving index 3.
                if (IsAtOrBefore(model, member))
                {
                    break;
                }
                index++;
            }
            TimeOffsetSplits.Insert(index, model);
        }

        private static bool IsAtOrBefore(DiscreteTimeOffsetModel a, DiscreteTimeOffsetModel b)
        {
            // If either side has a fixed DateTime, both compare by the DateTime field. An
            // offset-only model's field is default(DateTime), the minimum value, so it counts as
            // before any fixed model.
            if (a.DateTime != default(DateTime) || b.DateTime != default(DateTime))
            {
                return a.DateTime <= b.DateTime;
            }
            return OffsetSeconds(a) <= OffsetSeconds(b);
        }

        /// <summary>
        /// A model on the last trading day that does not roll over to the next day lies a day
        /// before the others.
        /// </summary>
        private static double OffsetSeconds(DiscreteTimeOffsetModel m)
        {
            // Example: IsLastDay at 21:30 without IsLastNextDay gives -86400 + 77400 = -9000,
            // which sorts before a plain 09:30 at 34200.
            return (m.IsLastDay && !m.IsLastNextDay ? -86400 : 0) + m.Hours * 3600 + m.Minutes * 60 + m.Seconds;
        }
    }
}
