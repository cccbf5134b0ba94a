/*
 * Holds the three points of a three-point drawing tool and keeps them in step with the inherited
 * KeyPoints list. ReloadKeyPointsList writes the fields into the list, and ReSetKeyPoints reads
 * them back, accepting a partly built list while the tool is being placed. In GetHandle and
 * MoveHandleTo, handles are numbered 1 to 3, and any other number falls through to the third
 * point. Every handle move and every accepted drag passes through FixMousePoint or CanMove and
 * ends by rebuilding KeyPoints.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public abstract class ThreePointGraphicsBase : GraphicsBase
    {
        protected Point _firstPoint;
        protected Point _secondPoint;
        protected Point _thirdPoint;
        protected LineGeometry _lineGeometry;
        protected Pen _hitTestPen;

        public ThreePointGraphicsBase(Point first, Point second, Point third)
        {
            _firstPoint = first;
            _secondPoint = second;
            _thirdPoint = third;
            _lineGeometry = new LineGeometry();
            ReloadKeyPointsList();
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(_firstPoint);
            KeyPoints.Add(_secondPoint);
            KeyPoints.Add(_thirdPoint);
        }

        /// <summary>
        /// When fewer than three points are listed, the missing fields keep their previous values
        /// and ReloadKeyPointsList refills the list to three entries. A count of 0 or more than 3
        /// returns false and changes nothing.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1) //只有第一个点
            {
                _firstPoint = KeyPoints[0];
                //周期线
                if (IsCrossPeriodLine && _secondPoint.X != -1 && _secondPoint.Y != -1)
                {
                    // For cross-period lines, the next point is re-snapped through FixMousePoint
                    // unless either of its coordinates is -1, which marks it as not yet placed.
                    _secondPoint = FixMousePoint(_secondPoint, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];

                //周期线
                if (IsCrossPeriodLine && _thirdPoint.X != -1 && _thirdPoint.Y != -1)
                {
                    _thirdPoint = FixMousePoint(_thirdPoint, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 3)
            {
                // A full list is copied as is, with no snapping and no rebuild.
                _firstPoint = KeyPoints[0];
                _secondPoint = KeyPoints[1];
                _thirdPoint = KeyPoints[2];
                return true;
            }
            return false;
        }

        public override int HandleCount
        {
            get { return 3; }
        }
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Writes into the shared AnchorPoint, so the returned object changes on the next call.
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _firstPoint;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _secondPoint;
            }
            else
            {
                AnchorPoint.Point = _thirdPoint;
            }
            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            if (handleNumber == 1 || handleNumber == 2 || handleNumber == 3)
            {
                return Cursors.SizeNWSE;
            }
            return HelperFunctions.DefaultCursor;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);

            if (handleNumber == 1)
            {
                _firstPoint = point;
            }
            else if (handleNumber == 2)
            {
                _secondPoint = point;
            }
            else
            {
                _thirdPoint = point;
            }
            ReloadKeyPointsList();
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // All three X values go to CanMove, so the tool moves as a whole or not at all.
            bool canMove = CanMove(new List<double>() { _firstPoint.X, _secondPoint.X, _thirdPoint.X }, deltaX, true);
            if (canMove)
            {
                _firstPoint.X += deltaX;
                _firstPoint.Y += deltaY;
                _secondPoint.X += deltaX;
                _secondPoint.Y += deltaY;
                _thirdPoint.X += deltaX;
                _thirdPoint.Y += deltaY;
                ReloadKeyPointsList();
            }
        }

        public void DrawThreeKeyPointIndex(DrawingContext drawingContext)
        {
            if (SettingKeyPoints)
            {
                var brush = GetBrush();
                // Index labels sit 5 px left of and 6 px below each point, and appear only while
                // key points are being set.
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y + 6), brush);
            }
        }

    }
}
