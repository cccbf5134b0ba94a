/*
 * Gives a date-time X axis fixed split points and excluded time ranges, taken as offsets from the
 * date of its associated series. On a request-response pass, PipeAsync turns TimeOffsetSplits into
 * split times and consecutive pairs of ExceptTime into sections. It then registers a replot action
 * that writes these, along with ratios, onto the axis. The next step is always awaited.
 */
using Weldalio.Widgets.SeriesPacks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Widgets.Analysis.Piplines
{
    public class XAxisNormalTimeLine : Pipeline
    {
        public DateTimeAxis AxisX { get; private set; }
        /// <summary>
        /// Read as consecutive start/end pairs; the default excludes 11:30 to 13:00.
        /// </summary>
        public List<TimeOffset> ExceptTime { get; set; } = new List<TimeOffset>()
        {
            new TimeOffset(11,30),
            new TimeOffset(13,00)
        };

        public List<TimeOffset> TimeOffsetSplits { get; set; } = new List<TimeOffset>()
        {
            new TimeOffset(9, 30),
            new TimeOffset(10, 30),
            new TimeOffset(11, 30),
            new TimeOffset(14, 0),
            new TimeOffset(15, 0),
        };

        public XAxisNormalTimeLine(DateTimeAxis dateTimeAxis)
        {
            // A null axis is rejected here, so PipeAsync uses AxisX without checks.
            AxisX = dateTimeAxis ?? throw new ArgumentNullException();
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if (context.IsRequestResponse)
            {
                var dateTimeAxis = AxisX;
                // Without an associated series that carries a date there is nothing to anchor the
                // offsets to, so this step is skipped and the pipeline continues with the next step.
                if (Chart.GetOneAssociateSeries(dateTimeAxis) is not IDatetimeSettable datetimeSettableSeries)
                {
                    await next(context);
                    return;
                }
                // Date drops the time part, so every offset counts from midnight of the series'
                // day.
                var date = datetimeSettableSeries.Datetime.Date;
                var splitTimes = new List<DateTime>();
                foreach (var timeOffset in TimeOffsetSplits)
                {
                    splitTimes.Add(timeOffset.GetTime(date));
                }
                var sections = new List<List<DateTime>>();
                for (int i = 0; i < ExceptTime.Count; i++)
                {
                    // Even indexes open a new section and the following odd index closes it, since
                    // index i goes to section i / 2.
                    if (i % 2 == 0)
                    {
                        sections.Add(new List<DateTime>() { });
                    }
                    sections[i / 2].Add(ExceptTime[i].GetTime(date));
                }
                // An unmatched final start time leaves a one-element section, which is dropped
                // here.
                sections = sections.Where(it => it.Count == 2).ToList();
                // The argument array matches the Action's parameter order; the last argument is
                // the number of intervals between splits, 4 for the five default splits.
                context.OnReplot(new Action<DateTimeAxis, List<IVariable>, List<ValueSection>, List<double>>((axis, splitValue, exceptSections, ratios) =>
                    {
                        axis.SplitValues = splitValue;
                        axis.ExceptSections = exceptSections;
                        axis.Ratios = ratios;
                    }),
                    new object[]
                    {
                        dateTimeAxis,
                        splitTimes.Select(it=>it.ToFormatVisualData()).ToList(),
                        sections.Select(it=>new ValueSection(it[0].ToFormatVisualData(),it[1].ToFormatVisualData())).ToList(),
                        GalvoLin.Tools.GetAverageRatiosWithZero(splitTimes.Count-1)
                    });
            }
            await next(context);
        }

        public override void Clear()
        {

        }
    }
}
