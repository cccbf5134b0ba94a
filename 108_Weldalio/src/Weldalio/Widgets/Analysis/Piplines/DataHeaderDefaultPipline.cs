/*
 * Fills the chart's default data header, used by the crosshair, with the last point of each series
 * once the rest of the pipeline has run. PipeAsync awaits the next step first, so the header sees
 * the data that later steps leave in the context. It returns quietly unless the chart template
 * exposes a DefaultDataHeaderTemplate. InitHeader then runs either directly, when the context is
 * already on the UI thread, or through the chart's dispatcher. It builds one SeriesData per series
 * from the aggregated reply, hands the set to the header template and resets the header.
 */
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Context;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using System;
using Weldalio.Widgets.Templates;
using System.Windows;
using System.Windows.Threading;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// 为十字线设置dataheader的数据
    /// </summary>
    public class DataHeaderDefaultPipline : Pipeline
    {
        
        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            // Calling next before building the header means the header reflects the final data of
            // this pass, not the data as it entered this step.
            await next(context);
            if(!(Chart.ChartTemplate is IDataHeaderTemplate template))
            {
                return;
            }
            if(!(template.HeaderTemplate is DefaultDataHeaderTemplate headerTemplate))
            {
                return;
            }
            if (context.IsUi)
            {
                InitHeader(context, headerTemplate);
                return;
            }
            // Off the UI thread, the header work is queued on the chart's dispatcher and awaited,
            // so InitHeader always runs on the dispatcher's thread.
            await Chart.Dispatcher?.InvokeAsync(() =>
            {
                InitHeader(context, headerTemplate);
            });
        }

        private void InitHeader(ChartContext context, DefaultDataHeaderTemplate headerTemplate)
        {
            Dictionary<string,SeriesData> data = new Dictionary<string, SeriesData>();
            // These two values are shared across all series and refilled by reference for each one
            // by the lookup below.
            IVariable dVar = default;
            Value<double> dValue = default;
            var aggrateReplyData = (context.Data as AggrateReplyData);
            foreach (var item in aggrateReplyData.TotalData)
            {
                // Replies marked bad contribute no header entries.
                if(item.Value.IsBad)
                {
                    continue;
                }
                foreach (var series in item.Key.SeriesVisuals)
                {
                    DiscreteAxis dAxis = Chart.GetAssociateX(series);
                    ContinuousAxis cAxis = Chart.GetAssociateY(series);
                    if (series.VisualData.Current is TwoDimensionalContextData current)
                    {
                        GalvoLin.Tools.TryGetAxisLastFormattableValue(current, ref dVar, ref dValue);
                        // Entries are keyed by series name, so a later series with the same name
                        // replaces an earlier one. The colour is taken from the group that this
                        // last x/y value belongs to.
                        data[series.Name] = new SeriesData
                        {
                            AxisY = cAxis,
                            AxisX = dAxis,
                            Color = series.Color(series.GetGroups(dVar, dValue)),
                            XValue = dVar,
                            YValue = dValue,
                            Name = series.Name
                        }; 
                    }
                       
                }
            }
            // New data is set before the reset, so the header is reset onto this pass's values.
            headerTemplate.SetDefaultHeaderData(data);
            headerTemplate.ResetHeaderData();
        }
        public override void Clear()
        {
        }
    }
}
