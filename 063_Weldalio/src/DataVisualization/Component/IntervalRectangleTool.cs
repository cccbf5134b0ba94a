/*
 * Draws the interval rectangle. A right-button drag creates one zero-size rectangle when none
 * exists and stretches it through handle 5, and ResizeSelectedArea sets its span from two points
 * across the full plot height. The shape list, plot area and drawing state come from the inherited
 * ChartFunction.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using Weldalio.Util;
using Weldalio.Resource.Cursors;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    public class IntervalRectangleTool : IntervalTool
    {
        public IntervalRectangleTool() : base()
        {
            ToolCursor = CursorManager.Cursors.Rectangle;
        }
        public override void OnMouseMove(ChartEventArgs arg, double firstPoint, double lastPoint)
        {
            var e = arg.RealEventArgs as MouseEventArgs;
            var point = e.GetPosition(ChartFunction.Containers.GetElementMask().AsCanvas());
            if (point.Equals(Last_Point)) return;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                IntervalGraphicsBase objSelected;

                // A shape is created only on a right-drag with an empty list. Its X is snapped by
                // FixPointX, and it is selected, raised to the selected-rectangle Z layer and
                // added to the containers before it goes into the list.
                if (ChartFunction.GraphicsList.Count == 0)
                {
                    point.X = ChartFunction.FixPointX(point.X);
                    IntervalGraphicsBase newg = CreateGraphics(point);
                    newg.chartFunction = ChartFunction;
                    newg.IsSelected = true;
                    Interface.CanvasLayered.SetZIndex(newg.AsDrawingVisual(), Interface.TrendCandleZIndexValue.SelectedIntervalRect);
                    ChartFunction.Containers.AdjustVisuals(newg, Interface.VisualType.IntervalStatitistic);
                    ChartFunction.GraphicsList.TryAddWithoutDuplicates(newg);
                }

                objSelected = ChartFunction.GraphicsList.Find(item => item.IsSelected == true);
                if (objSelected == null) return;
                
                // Handle 5 follows the cursor on every right-button move; the return keeps the
                // state-based branch below from running as well.
                objSelected.MoveHandleTo(point, 5);
                return;
            }
            
            if ( ChartFunction.CurrentState ==  DrawLineState.AfterOneClicked)
            {
                var objSelected = ChartFunction.GraphicsList.Find(item => item.IsSelected == true);
                if (objSelected == null) return;

                objSelected.MoveHandleTo(point, 5);
            }
        }

        /// <summary>
        /// Acts on the first shape only and does nothing when the list is empty. Handle 1 goes to
        /// begin.X at the plot's top and handle 5 to end.X at its bottom, then the state is set to
        /// StartOneCreate.
        /// </summary>
        public void ResizeSelectedArea(Point begin, Point end)
        {
            var g = ChartFunction.GraphicsList.FirstOrDefault();
            if (g == null) return;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            var p1 = new Point(begin.X, plotArea.TopLeft.Y);
            g.MoveHandleTo(p1, 1);
            var p2 = new Point(end.X, plotArea.BottomRight.Y);
            g.MoveHandleTo(p2, 5);
            ChartFunction.CurrentState = DrawLineState.StartOneCreate;
        }

        /// <summary>
        /// Starts as a zero-size rectangle at the point, which handle 5 later expands.
        /// </summary>
        public override IntervalGraphicsBase CreateGraphics(Point point)
        {
            return new IntervalGraphicsRectangle(point.X, point.Y, point.X, point.Y, Weldalio.UI.BrushKeys.Blue4);
        }
    }
}
