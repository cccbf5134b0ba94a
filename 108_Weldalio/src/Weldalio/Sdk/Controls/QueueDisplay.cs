/*
 * Draws the order queue as one horizontal bar. A gray arrow tip and background come first, then
 * red spans for MainForce, yellow for Mark and blue for Trading. Each span is placed by scaling
 * its Range against the model's Total, so later groups paint over earlier ones where they overlap.
 * Any PropertyChanged from the bound QueueDisplayModel invalidates the visual, which makes WPF
 * call OnRender again.
 */
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MdPen = System.Windows.Media.Pen;

namespace Weldalio.Sdk.Controls
{
    public class QueueDisplay: View<QueueDisplayModel>
    {
        public QueueDisplay(double height = 19d)
        {
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
            Height = height;
        }

        
        /// <summary>
        /// The guideline set snaps the rectangle's edges to device pixels so span borders stay
        /// sharp. Every call must be matched by drawingContext.Pop after drawing, which each caller
        /// does.
        /// </summary>
        private static void PushGuideLine(DrawingContext dc, Rect rect)
        {
            GuidelineSet guideLineSetBg = new GuidelineSet();
            guideLineSetBg.GuidelinesX.Add(rect.Left);
            guideLineSetBg.GuidelinesX.Add(rect.Right);
            guideLineSetBg.GuidelinesY.Add(rect.Top);
            guideLineSetBg.GuidelinesY.Add(rect.Bottom);
            dc.PushGuidelineSet(guideLineSetBg);
        }



        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var brushNormal = UI.Theme.SolidColorBrushes[UI.BrushKeys.Gray4];
            var height = ActualHeight;
            var width = ActualWidth;
            // The first 10 units hold the arrow tip, so spans are scaled into the remaining width
            // and shifted right by 10. For example, with width 210, Total 1000 and a Range of
            // Start 500 Offset 100, the ratio is 0.2, giving x 110 and width 20.
            const double depthWidth = 10;
            var extraWidth = width - depthWidth;

            // 绘制左侧三角
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(new Point(depthWidth, 0), true, true);
                context.LineTo(new Point(0, height / 2), true, false);
                context.LineTo(new Point(depthWidth, height), true, false);
            }
            drawingContext.DrawGeometry(brushNormal, null, geometry);

            // 绘制背景
            var rectBg = new Rect(new Point(depthWidth, 0), new Size(extraWidth, height));
            PushGuideLine(drawingContext, rectBg);

            drawingContext.DrawRectangle(brushNormal, null, rectBg);
            drawingContext.Pop();
            var offsetBeg = depthWidth;

            var viewModel = GetViewModel();
            // With a Total of 0 only the empty bar is drawn, which also keeps GetDisplayRatio from
            // dividing by zero.
            if (viewModel.Total == 0)
            {
                return;
            }

            // 绘制大单
            {
                var bigColor = UI.Theme.SolidColorBrushes[UI.BrushKeys.Red4];


                // The stopwatch times only the red-span loop, and the result goes to
                // Logger.PerformanceOutput.
                var sw = new Stopwatch();
                sw.Start();
                var start = sw.ElapsedMilliseconds;

                var bigLines = viewModel.MainForce
                    .Select(it => it.GetDisplayRatio(viewModel.Total, extraWidth));
                foreach (var (beg, offsetBig) in bigLines)
                {
                    var rect = new Rect(beg + offsetBeg, 0d, offsetBig, height);
                    PushGuideLine(drawingContext, rect);
                    drawingContext.DrawRectangle(bigColor, null, rect);
                    drawingContext.Pop();
                }
                var arrangeCost = sw.ElapsedMilliseconds - start;
                Logger.PerformanceOutput($"QueueDisplay OnRender ArrangeCost:{arrangeCost}ms");
            }

            // 绘制标记
            {
                var markColor = UI.Theme.SolidColorBrushes[UI.BrushKeys.Yellow6];
                var markLines = viewModel.Mark
                  .Select(it => it.GetDisplayRatio(viewModel.Total, extraWidth));
                foreach (var (beg, offsetMark) in markLines)
                {
                    var rect = new Rect(beg + offsetBeg, 0d, offsetMark, height);
                    PushGuideLine(drawingContext, rect);
                    drawingContext.DrawRectangle(markColor, null, rect);
                    drawingContext.Pop();
                }
            }

            // 绘制交易
            {
                var tradingColor = UI.Theme.SolidColorBrushes[UI.BrushKeys.Blue6];
                var tradingLines = viewModel.Trading
                    .Select(it => it.GetDisplayRatio(viewModel.Total, extraWidth));
                foreach (var (beg, offsetTrading) in tradingLines)
                {
                    var rect = new Rect(beg + offsetBeg, 0d, offsetTrading, height);
                    PushGuideLine(drawingContext, rect);
                    drawingContext.DrawRectangle(tradingColor, null, rect);
                    drawingContext.Pop();
                }
            }
        }

        /// <summary>
        /// This replaces the base behaviour of scheduling a dispatcher refresh. Each property
        /// change invalidates the visual directly, and WPF then performs a new render pass.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
        }
    }
}
