/*
 * Base for the interval drawing tools: subclasses override the mouse handlers, and ChartFunction
 * must be set before any event because every handler reads its containers, shape list or state.
 * Last_Point is shared with subclasses so they can compute drag deltas.
 */
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Weldalio.DataVisualization.Component
{
    public abstract class IntervalTool
    {
        public Point Last_Point;
        public IntervalStatisticsFunction ChartFunction { get; set; }
        public System.Windows.Input.Cursor ToolCursor { get; set; }
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            var p = e.GetPosition(ChartFunction.Containers.GetElementMask().AsCanvas());
            double plotAreaWidth = ChartFunction.Containers.GetPlotAreaData().PlotAreaWidth;
            if (p.X > plotAreaWidth)
            {
                p.X = plotAreaWidth;
            }
            // A press only advances the drawing state here; the clamped point above is not passed
            // on.
            MouseDownStateChanged();
        }

        public virtual IntervalGraphicsBase CreateGraphics(Point point)
        {
            return null;
        }

        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {
        }
        public virtual void OnMouseMove(ChartEventArgs e, double firstPoint, double lastestPoint)
        {
            var ev = e.RealEventArgs as MouseEventArgs;
            var point = ev.GetPosition(ChartFunction.Containers.GetElementMask().AsCanvas());
            // While the left button is down, handle 2 of the first selected shape follows the
            // cursor; the method returns if nothing is selected.
            if (ev.LeftButton == MouseButtonState.Pressed)
            {
                IntervalGraphicsBase objSelected;
                objSelected = ChartFunction.GraphicsList.Find(item => item.IsSelected == true);
                if (objSelected == null) return;
                objSelected.MoveHandleTo(point, 2);
            }

            if (ChartFunction.CurrentState == DrawLineState.AfterOneClicked || ChartFunction.CurrentState == DrawLineState.StartTwoCreate)
            {
                var objSelected = ChartFunction.GraphicsList.Find(item => item.IsSelected == true);
                if (objSelected == null) return;
                // Handle 2 follows the cursor after the first click, and handle 3 follows it
                // during StartTwoCreate.
                int ind = ChartFunction.CurrentState == DrawLineState.AfterOneClicked ? 2 : 3;
                objSelected.MoveHandleTo(point, ind);
            }
        }

        /// <summary>
        /// Each call moves the state one step: StartOneCreate to AfterOneClicked, then to
        /// AfterOneCreated (which also switches the tool type to Point), then to NotCreate. Other
        /// states are left as they are.
        /// </summary>
        public virtual void MouseDownStateChanged()
        {
            if (ChartFunction.CurrentState == DrawLineState.StartOneCreate)
                ChartFunction.CurrentState = DrawLineState.AfterOneClicked;
            else if (ChartFunction.CurrentState == DrawLineState.AfterOneClicked)
            {
                ChartFunction.CurrentState = DrawLineState.AfterOneCreated;
                ChartFunction.ToolType = ToolType.Point;
            }
            else if (ChartFunction.CurrentState == DrawLineState.AfterOneCreated)
            {
                ChartFunction.CurrentState = DrawLineState.NotCreate;
            }
        }
    }
}
