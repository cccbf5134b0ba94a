/*
 * Base for drawings anchored at one point: that point lives in _lineStart and is mirrored into the
 * inherited KeyPoints list, which each change rebuilds through ReloadKeyPointsList. Handle queries
 * and moves all address the one point, and a whole-drawing drag shifts it only when CanMove
 * accepts the X offset. IsContainsPoint gives subclasses a segment hit test with the shared
 * geometry and pen.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
	public abstract class OnePointGraphicsBase : GraphicsBase
	{
		protected Point _lineStart;
		protected LineGeometry _lineGeometry;
		protected Pen _hitTestPen;

		public OnePointGraphicsBase(Point start)
		{
			_lineStart = start;
			ReloadKeyPointsList();
			_lineGeometry = new LineGeometry();
			_hitTestPen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
		}

		protected bool IsContainsPoint(Point point, Point lineStart, Point lineEnd)
		{
			_lineGeometry.StartPoint = lineStart;
			_lineGeometry.EndPoint = lineEnd;
			if (_lineGeometry.StrokeContains(_hitTestPen, point))
			{
				return true;
			}
			return false;
		}

		public override void ReloadKeyPointsList()
		{
			KeyPoints.Clear();
			KeyPoints.Add(_lineStart);
		}

		/// <summary>
		/// Copies the point back after KeyPoints was edited elsewhere; any count other than one
		/// leaves _lineStart unchanged and returns false.
		/// </summary>
		public override bool ReSetKeyPoints()
		{
			if (KeyPoints.Count == 1)
			{
				_lineStart = KeyPoints[0];
				return true;
			}
			return false;
		}

		public override int HandleCount
		{
			get
			{
				return 1;
			}
		}

		public override AnchorPointModel GetHandle(int handleNumber)
		{
			// Every handle number fills and returns the same shared AnchorPoint with the one
			// point.
			AnchorPoint.Point = _lineStart;
			return AnchorPoint;
		}

		public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
		{
			if (!handleNumber.Equals(1))
			{
				return HelperFunctions.DefaultCursor;
			}
			return System.Windows.Input.Cursors.SizeNWSE;
		}

		public override void MoveHandleTo(Point point, int handleNumber)
		{
			// The point goes through FixMousePoint first; a handle number other than 1 moves
			// nothing but still rebuilds KeyPoints.
			point = FixMousePoint(point, true);
			if (handleNumber == 1)
			{
				_lineStart = point;
			}
			ReloadKeyPointsList();
		}

		public override void DragWholeDrawline(double deltaX, double deltaY)
		{
			// CanMove sees only the X position and deltaX; a refused move leaves both the point
			// and KeyPoints untouched.
			if (!CanMove(new System.Collections.Generic.List<double>
			{
				_lineStart.X
			}, deltaX, true))
			{
				return;
			}
			_lineStart.X += deltaX;
			_lineStart.Y += deltaY;
			ReloadKeyPointsList();
		}
	}
}
