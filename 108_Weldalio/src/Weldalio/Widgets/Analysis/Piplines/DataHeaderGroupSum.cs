/*
 * Fills the crosshair's default data header with one total per data group instead of one point per
 * series. Control flow matches the default header step: run the rest of the pipeline, require a
 * DefaultDataHeaderTemplate, and run InitHeader on the UI thread or through the chart dispatcher.
 * InitHeader goes through every entry of the aggregated reply and every group of every series. It
 * stores the summed Y data under the group's name, with no X value or colour, then sets and resets
 * the header.
 */
using Weldalio.Context;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using System;
using Weldalio.Widgets.Templates;
using System.Windows;
using Microsoft.Xaml.Behaviors.Core;
using System.Windows.Threading;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// 为十字线设置dataheader的数据
    /// 将分类求和显示，标记上分类名即可
    /// 如果是特殊数据需求，自定义
    /// </summary>
    public class DataHeaderGroupSum : Pipeline
    {

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            // The header is built after later steps have run, from the data they leave behind.
            await next(context);
            if (!(Chart.ChartTemplate is IDataHeaderTemplate template))
            {
                return;
            }
            if (!(template.HeaderTemplate is DefaultDataHeaderTemplate headerTemplate))
            {
                return;
            }
            if (context.IsUi)
            {
                InitHeader(context, headerTemplate);
                return;
            }
            // When not on the UI thread, the work is awaited on the chart's dispatcher.
            await Chart.Dispatcher?.InvokeAsync(() =>
            {
                InitHeader(context, headerTemplate);
            });
        }

        private void InitHeader(ChartContext context, DefaultDataHeaderTemplate headerTemplate)
        {
            Dictionary<string, SeriesData> data = new Dictionary<string, SeriesData>();
            var aggrateReplyData = (context.Data as AggrateReplyData);
            foreach (var item in aggrateReplyData.TotalData)
            {
                foreach (var series in item.Key.SeriesVisuals)
                {
                    DiscreteAxis dAxis = Chart.GetAssociateX(series);
                    ContinuousAxis cAxis = Chart.GetAssociateY(series);
                    // 遍历每个分类
                    foreach (var group in series.DataGroups)
                    {
                        // Keys are group names, so groups with the same name in different series
                        // overwrite each other and the last one wins. Example: a group "A" whose
                        // points hold Y data 1, 2 and 3 gets a YValue formatted from 6.
                        data[group.Key] = new SeriesData
                        {
                            AxisY = cAxis,
                            AxisX = dAxis,
                            YValue = group.Value.Select(it => it.Y).Sum(it => it.Data).ToFormatVisualData(),
                            Name = group.Key
                        };
                    }
                }
            }
            // Header data is replaced first and then reset so the display shows these totals.
            headerTemplate.SetDefaultHeaderData(data);
            headerTemplate.ResetHeaderData();
        }
        public override void Clear()
        {
        }
    }
}
