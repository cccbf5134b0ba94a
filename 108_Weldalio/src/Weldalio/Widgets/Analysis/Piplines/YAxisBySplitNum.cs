/*
 * Pipeline step that sets SplitNum on every continuous Y axis of the chart, on each
 * request-response pass and again whenever the chart resizes. On a pass it queues the change
 * through the context's replot callbacks. It does this on the UI thread, either directly or
 * through the dispatcher, and then re-attaches the resize handler. Clear detaches that handler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalvoLin;
using GalvoLin.Charting;
using Range = GalvoLin.Range;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// 按Y轴最大-最小值与分段个数 设置 分段间隔
    /// </summary>
    internal class YAxisBySplitNum : Pipeline
    {
        public int SplitNum { get; set; } = 4;

        public override void Clear()
        {
            Chart.OnResize -= ChartEvent_OnResize;
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if (context.IsRequestResponse)
            {
                // Removing the handler before adding it keeps this step from attaching it more
                // than once across repeated passes.
                Chart.OnResize -= ChartEvent_OnResize;
                if (context.IsUi)ResizeChartUI(context);
                else await Chart.Dispatcher.InvokeAsync(() =>
                {
                    ResizeChartUI(context);
                });
                
                Chart.OnResize += ChartEvent_OnResize;
            }

            await next(context);
        }

        private void ResizeChartUI(ChartContext context= null)
        { 
            foreach (var axisBase in Chart._chartAssembly.AxisYCollection)
            {
                // Axes that are not continuous are skipped.
                if(axisBase is not ContinuousAxis axisy)
                    continue;
                // With a context the change is queued for replot; a resize event passes no
                // context, so the axis is changed at once.
                if (context != null)
                {
                    context.OnReplot((axisy, num) =>
                    {
                        axisy.SplitNum = num;
                    }, axisy, SplitNum);
                }
                else
                {
                    axisy.SplitNum = SplitNum;
                }
            }
        }

        private void ChartEvent_OnResize(object sender, System.Windows.RoutedEventArgs e)
        {
            ResizeChartUI(null);
        }
    }
}
