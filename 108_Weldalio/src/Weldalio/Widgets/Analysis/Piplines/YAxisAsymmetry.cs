/*
 * Pipeline step that gives one continuous Y axis a preset range built from YMin and YMax, plus a
 * split count, when the context replots. It then passes the context on to the next step.
 */
using System.Threading.Tasks;
using Weldalio.Core;
using GalvoLin;
using GalvoLin.Charting;

namespace Weldalio.Widgets.Analysis.Piplines
{
    //不对称Y轴 
    public class YAxisAsymmetry<T>:Pipeline
    {
        public YAxisAsymmetry(ContinuousAxis continuousAxis)
        {
            // The constructor rejects a null axis, so AxisY starts out set.
            AxisY = continuousAxis ?? throw new System.ArgumentNullException(nameof(continuousAxis));
        }

        /// <summary>
        /// Both bounds default to NaN and go into the range unchanged unless they are set.
        /// </summary>
        public double YMin { get; set; } = double.NaN;

        public double YMax { get; set; } = double.NaN;

        public ContinuousAxis AxisY { get; set; }

        public int SplitNum { get; set; } = 4;

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            var series = context.Chart.GetAssociateSeries(AxisY);
            if (AxisY is not { } cAxis)
            {
                await next(context);
                return;
            }
           
            var range = new Range(YMin, YMax);
            // The range and split count are captured now but applied only when the context
            // replots.
            context.OnReplot((axisy, range, num) =>
            {
                axisy.SplitNum = num;
                cAxis.Range = range;
            }, cAxis, range, SplitNum);
            await next(context);
        }

        public override void Clear()
        {
           
        }
    }
}
