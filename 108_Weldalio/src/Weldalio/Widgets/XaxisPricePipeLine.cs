/*
 * Pipeline stage that lays out a price X axis from a list of split values. On request-response
 * passes, it snapshots DoubleOffsetSplits and registers a replot callback with the context. That
 * callback writes split values, excluded sections and evenly spaced ratios onto the axis. Every
 * pass then continues to the next stage.
 */
using GalvoLin;
using System;
using System.Linq;
using System.Collections.Generic;
using GalvoLin.Charting;
using GalvoLin.Abstractions;
using System.Threading.Tasks;

namespace Weldalio.Widgets
{
    public class XaxisPricePipeLine : GalvoLin.Charting.Pipeline
    {
        public List<double> DoubleOffsetSplits { get; set; } = new List<double>();
        public PriceXAxis AxisX { get; private set; }
        public XaxisPricePipeLine(PriceXAxis priceAxis) {
            // A null axis is rejected here, so AxisX is non-null in PipeAsync.
            AxisX = priceAxis ?? throw new System.ArgumentNullException();
        }

        public override void Clear() {         
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next) {
            if (context.IsRequestResponse) {
                var priceAxis = this.AxisX;
                var serie = Chart.GetOneAssociateSeries(priceAxis);                 
                // This snapshot supplies both the visual split values and the interval count for
                // the ratios.
                var beforeSplits = new List<double>(this.DoubleOffsetSplits);
                var calcedFragments = new List<List<double>>();
                // The ratio helper is called with the interval count: five splits give four
                // intervals, so it receives 4.
                context.OnReplot(
                    (PriceXAxis axis, List<IVariable> splitValue, List<ValueSection> exceptSections, List<double> ratios) => {
                        axis.SplitValues = splitValue;
                        axis.ExceptSections = exceptSections;
                        axis.Ratios = ratios;
                    }, priceAxis, beforeSplits.Select(it => it.ToFormatVisualData()).ToList(),
                    calcedFragments.Select(it => new ValueSection(it[0].ToFormatVisualData(), it[1].ToFormatVisualData())).ToList(),
                    GalvoLin.Tools.GetAverageRatiosWithZero(beforeSplits.Count - 1));
            }

            // Runs for every context, whether or not a replot was registered, so later stages
            // always execute.
            await next(context);
        }
    }
}
