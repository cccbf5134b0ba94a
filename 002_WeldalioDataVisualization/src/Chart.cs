/*
 * Hosts one chart as a WPF control: a drawing canvas with an element mask stacked over it in a
 * single grid, plus an optional float mask added later on top. Calls that add, remove or replace
 * visuals go straight to the canvas. When the control is resized, the canvas's actual size is
 * written into PlotAreaData and that object is handed to bussinessPack, so the pack and the chart
 * share one plot area. Replot redraws only when the control is visible and the pack's plot area
 * passes ChartHelpers.IsPlotAreaValid. An interval-statistics rectangle can be drawn on the
 * element mask and removed again.
 */
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;
using System.Windows.Shapes;
using GalvoLin.Interface;
using System.Collections.Generic;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization
{
    public class Chart : UserControl, IChart, ISecurSettable, IGetContainer, IChartContainer
    {
        /// <summary>
        /// Stays null until IninFloatMask runs, so GetFloatElementMask returns null before that
        /// call.
        /// </summary>
        protected FloatElementMask floatElementMask = null;
        private readonly Grid MainGrid = new Grid() ;

        public FrameworkElement ChartGrid => MainGrid;
        /// <summary>
        /// Hit testing is off, so the canvas never takes mouse input; mouse input reaches whatever
        /// lies under it instead.
        /// </summary>
        protected IChartCanvas chartCanvas = new ChartCanvas() { IsHitTestVisible = false };
        protected ElementMask elementMask = new ElementMask();

        public IPlotArea AuctionAreaData { get; set; } = new PlotAreaDataSet();

        public IPlotArea PlotAreaData { get; set; } = new PlotAreaDataSet();

        public Chart()
        {
            this.SetResourceReference(BackgroundProperty, BrushKeys.F1);
            InitLayout();
            Content = MainGrid;
            SizeChanged += BaseChart_SizeChanged;
            // The chart groups hand their master chart to each chart function as its Containers, and
            // the functions draw on Containers.MasterChart: the chart is its own master chart.
            MasterChart = this;
        }

        /// <summary>
        /// Child order sets z-order: the canvas goes in first and the element mask sits above it.
        /// An override that skips this base method leaves both out of the grid.
        /// </summary>
        public virtual void InitLayout()
        {
            MainGrid.Children.Add(chartCanvas.AsPanel());
            MainGrid.Children.Add(elementMask);
        }

        public IPack bussinessPack { get; set; }

        /// <summary>
        /// bussinessPack has no default value, so it must be assigned before the control is first
        /// resized; otherwise this assignment throws.
        /// </summary>
        public void BaseChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlotAreaData.SetParentSize(new Size(chartCanvas.AsPanel().ActualWidth, chartCanvas.AsPanel().ActualHeight));
            bussinessPack.PlotAreaData = PlotAreaData;
        }

        public IPlotArea GetPlotAreaData()
        {
            return PlotAreaData;
        }


        public IElementMask GetElementMask()
        {
            return elementMask;
        }

        /// <summary>
        /// Only the first call creates the float mask. It is added last, so it lies above both the
        /// canvas and the element mask.
        /// </summary>
        public void IninFloatMask()
        {
            if (floatElementMask == null)
            {
                floatElementMask = new FloatElementMask();
                MainGrid.Children.Add(floatElementMask);
            }
        }

        public IFloatElementMask GetFloatElementMask()
        {
            return floatElementMask;
        }

        public void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType = VisualType.MainVisual, CurdType curd = CurdType.Add)
        {
            chartCanvas.AdjustVisuals(visual, visualType, curd);
        }



        /// <summary>
        /// The level places the visual in the canvas's drawing order: a background image goes under
        /// every other visual; any other level leaves it where its own z-index puts it.
        /// </summary>
        public void AdjustVisuals(IPaintDrawingVisual visual, VisualType visualType, VisualLevelType visualLevelType, CurdType curd = CurdType.Add)
        {
            chartCanvas.AdjustVisuals(visual, visualType, curd);
            if (curd == CurdType.Add && visualLevelType == VisualLevelType.backgroundImage)
            {
                chartCanvas.AdjustVisualsToButtom(visual);
            }
        }

        public bool IsContainsVisual(IPaintDrawingVisual visual) => chartCanvas.IsContainsVisual(visual);

        public void AdjustVisualsToButtom(IPaintDrawingVisual visual) => chartCanvas.AdjustVisualsToButtom(visual);

        /// <summary>
        /// The old visual is removed before the new one is added, and both use the same visualType.
        /// </summary>
        public void ReplaceVisuals(IPaintDrawingVisual oldVisual, IPaintDrawingVisual newVisual, VisualType visualType)
        {
            chartCanvas.AdjustVisuals(oldVisual, visualType, CurdType.Remove);
            chartCanvas.AdjustVisuals(newVisual, visualType, CurdType.Add);
        }

        public FrameworkElement AsFrameworkElement() => this;
        public IGetContainer AsIGetVisual() => this;

        /// <summary>
        /// Validates bussinessPack.PlotAreaData rather than PlotAreaData; after the size handler
        /// has run, both refer to the same object.
        /// </summary>
        public void Replot()
        {
            if (IsVisible && ChartHelpers.IsPlotAreaValid(bussinessPack.PlotAreaData)) { chartCanvas.ReplotMainVisual(); }
        }


        public Security security { get; set; }

        public IChartContainer MasterChart { get; set; }

        public ICrossLineController CrossLineController { get; set; }

        public bool IsMini { get; set; }

        public void TitleInfoReplot() { if (IsVisible) chartCanvas.ReplotTitleInfoVisual(); }

        public IChartCanvas GetChartCanvas() => chartCanvas;

        Rectangle IntervalStatiBorder;

        /// <summary>
        /// A NaN edge or a negative width leaves the rectangle untouched, while a zero width is
        /// drawn. Height is read from PlotAreaData only when the rectangle is first created. For
        /// example, left 40 and right 100 give a rectangle 60 wide at Canvas.Left 40, with its top
        /// at TopInterval + TitleBarHeight.
        /// </summary>
        public void PlotIndicatorISArea(double left, double right)
        {
            if (double.IsNaN(left) || double.IsNaN(right) || right - left < 0) { return; }

            if (IntervalStatiBorder == null)
            {
                IntervalStatiBorder = new Rectangle
                {
                    Height = PlotAreaData.PlotAreaHeight,
                    Opacity = 0.3,
                    StrokeThickness = 1,
                    StrokeDashArray = new DoubleCollection { 1, 0 }
                };
                IntervalStatiBorder.Fill = Theme.Brushes[BrushKeys.Blue4];
                elementMask.Children.Add(IntervalStatiBorder);
            }

            IntervalStatiBorder.Width = (right - left);
            Canvas.SetLeft(IntervalStatiBorder, left);
            Canvas.SetTop(IntervalStatiBorder, PlotAreaData.TopInterval + PlotAreaData.TitleBarHeight);
        }

        public void RemoveIndicatorISArea()
        {
            if (IntervalStatiBorder == null ||
                !elementMask.Children.Contains(IntervalStatiBorder))
            {
                return;
            }
            elementMask.Children.Remove(IntervalStatiBorder);
            // Clearing the field makes the next PlotIndicatorISArea build a new rectangle that
            // takes the plot height current at that time.
            IntervalStatiBorder = null;
        }
        /// <summary>
        /// Maps IChart.IsVisible to the control's own UIElement.IsVisible.
        /// </summary>
        bool IChart.IsVisible => IsVisible;
    }
}
