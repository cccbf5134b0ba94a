/*
 * Base for drawings defined by three points, kept in _firstPoint, _secondPoint and _thirdPoint and
 * mirrored into the inherited KeyPoints list in that order. Handle moves and whole drags change
 * the fields and then rebuild the list, while ReSetKeyPoints goes the other way and reads a list
 * that may hold only the points placed so far. DrawThreeKeyPointIndex numbers the points 1 to 3
 * while SettingKeyPoints is on.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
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
			_hitTestPen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
		}

		public override void ReloadKeyPointsList()
		{
			KeyPoints.Clear();
			KeyPoints.Add(_firstPoint);
			KeyPoints.Add(_secondPoint);
			KeyPoints.Add(_thirdPoint);
		}

		/// <summary>
		/// One or two entries mean a drawing still being placed: those points are copied in and,
		/// for a cross-period line, each later point whose X and Y are both not -1 passes through
		/// FixMousePoint before the list is refilled to three. Three entries are copied as they
		/// are; any other count returns false.
		/// </summary>
		public override bool ReSetKeyPoints()
		{
			if (KeyPoints.Count == 1)
			{
				_firstPoint = KeyPoints[0];
				// A coordinate of -1 in either axis leaves that point as it is.
				if (IsCrossPeriodLine && _secondPoint.X != -1 && _secondPoint.Y != -1)
				{
					_secondPoint = FixMousePoint(_secondPoint, true);
				}
				if (IsCrossPeriodLine && _thirdPoint.X != -1 && _thirdPoint.Y != -1)
				{
					_thirdPoint = FixMousePoint(_thirdPoint, true);
				}
				ReloadKeyPointsList();
				return true;
			}
			if (KeyPoints.Count == 2)
			{
				_firstPoint = KeyPoints[0];
				_secondPoint = KeyPoints[1];
				if (IsCrossPeriodLine && _thirdPoint.X != -1 && _thirdPoint.Y != -1)
				{
					_thirdPoint = FixMousePoint(_thirdPoint, true);
				}
				ReloadKeyPointsList();
				return true;
			}
			if (KeyPoints.Count == 3)
			{
				_firstPoint = KeyPoints[0];
				_secondPoint = KeyPoints[1];
				_thirdPoint = KeyPoints[2];
				return true;
			}
			return false;
		}

		public override int HandleCount
		{
			get
			{
				return 3;
			}
		}

		public override AnchorPointModel GetHandle(int handleNumber)
		{
			AnchorPointModel anchorPoint = AnchorPoint;
			Point point;
			// Handles 1 and 2 select the first and second points; any other number, including 0 or
			// a negative one, selects the third.
			switch (handleNumber)
			{
			case 2:
				point = _secondPoint;
				break;
			case 1:
				point = _firstPoint;
				break;
			default:
				point = _thirdPoint;
				break;
			}
			anchorPoint.Point = point;
			return AnchorPoint;
		}

		public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
		{
			// Only handle numbers 1 to 3 get the resize cursor.
			if (handleNumber <= 0 || handleNumber > 3)
			{
				return HelperFunctions.DefaultCursor;
			}
			return System.Windows.Input.Cursors.SizeNWSE;
		}

		/// <summary>
		/// As in GetHandle, any handle number other than 1 or 2 moves the third point.
		/// </summary>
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
			// All three X values go to CanMove together, so the drawing moves whole or not at all.
			if (!CanMove(new System.Collections.Generic.List<double>
			{
				_firstPoint.X,
				_secondPoint.X,
				_thirdPoint.X
			}, deltaX, true))
			{
				return;
			}
			_firstPoint.X += deltaX;
			_firstPoint.Y += deltaY;
			_secondPoint.X += deltaX;
			_secondPoint.Y += deltaY;
			_thirdPoint.X += deltaX;
			_thirdPoint.Y += deltaY;
			ReloadKeyPointsList();
		}

		/// <summary>
		/// Labels sit 5 units left of and 6 below their point, drawn in the line's own brush.
		/// </summary>
		public void DrawThreeKeyPointIndex(DrawingContext drawingContext)
		{
			if (SettingKeyPoints)
			{
				Brush drawlineBrush = GetBrush();
				DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5.0, _firstPoint.Y + 6.0), drawlineBrush);
				DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5.0, _secondPoint.Y + 6.0), drawlineBrush);
				DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5.0, _thirdPoint.Y + 6.0), drawlineBrush);
			}
		}
	}
}
