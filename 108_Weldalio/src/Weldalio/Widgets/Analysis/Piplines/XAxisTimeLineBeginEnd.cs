using System;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Charting;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// A time line from the data's first time to its last: those two values on the axis' ends,
    /// and the only labels.
    /// </summary>
    public class XAxisTimeLineBeginEnd : Pipeline
    {
        public DateTimeAxis AxisX { get; private set; }

        public XAxisTimeLineBeginEnd(DateTimeAxis dateTimeAxis)
        {
            AxisX = dateTimeAxis ?? throw new ArgumentNullException();
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if (context.IsRequestResponse)
            {
                context.OnReplot(axis =>
                {
                    axis.IsInterregional = false;
                    axis.SplitNum = 1;
                    axis.SplitValues = null;
                    axis.ExceptSections = null;
                    axis.Ratios = null;
                }, AxisX);
            }
            await next(context);
        }

        public override void Clear()
        {
        }
    }
}
