/*
 * Keeps the single anchor point of a one-point drawing tool in step with the KeyPoints list
 * inherited from GraphicsBase. ReloadKeyPointsList copies _lineStart into the list and
 * ReSetKeyPoints copies it back. Handle moves snap the point through FixMousePoint, and whole-tool
 * drags happen only when CanMove accepts the X shift.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public abstract class OnePointGraphicsBase : GraphicsBase
    {
        protected Point _lineStart;
        protected LineGeometry _lineGeometry;
        protected Pen _hitTestPen;

        public OnePointGraphicsBase(Point start)
        {
            _lineStart = start;
            // Reads only _lineStart, so it does not depend on the geometry and pen created below
            // it.
            ReloadKeyPointsList();
            _lineGeometry = new LineGeometry();
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();            
            KeyPoints.Add(_lineStart);
        }

        public override bool ReSetKeyPoints()
        {
            // A list of any size other than one leaves _lineStart unchanged and reports false.
            if (this.KeyPoints.Count == 1)
            {
                _lineStart = this.KeyPoints[0];
                return true;
            }
            return false;
        }
        public override int HandleCount
        {
            get { return 1; }
        }
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Ignores handleNumber and writes into the shared AnchorPoint, so each call overwrites
            // the point a previous caller received.
            AnchorPoint.Point = _lineStart;
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return handleNumber.Equals(1) ? Cursors.SizeNWSE : HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            // Handle numbers are 1-based; any other number only rebuilds the list from the
            // unchanged point.
            if (handleNumber == 1)
            {
                _lineStart = point;
            }
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            if (CanMove(new List<double>() { _lineStart.X }, deltaX, true))
            {
                _lineStart.X += deltaX;
                _lineStart.Y += deltaY;
                ReloadKeyPointsList();
            }
        }
    }
}
