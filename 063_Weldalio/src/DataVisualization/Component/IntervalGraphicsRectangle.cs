/*
 * An axis-aligned rectangle stored as four edge coordinates that may be in either order, so
 * CurrentRect normalises them for drawing and hit testing. Handle numbers run 1 to 8 clockwise
 * from the top-left corner; odd numbers are corners and even numbers are edge midpoints.
 * MoveHandleTo and DragWholeObject change the edges, then rebuild KeyPoints and redraw.
 * ReSetKeyPoints copies an edited KeyPoints list back into the edges.
 */
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Models;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
	public class IntervalGraphicsRectangle : IntervalGraphicsBase
	{
		#region private

		/// <summary>
		/// Left can exceed right, and top can exceed bottom, once a handle is dragged past the
		/// opposite side.
		/// </summary>
		private double rectangleLeft;
		private double rectangleTop;
		private double rectangleRight;
		private double rectangleBottom;
		private Point _pointStart;
		private Point _pointEnd;
		#endregion

		public override int ID { get; } = 20;
		public override string Name { get; } = "矩形";
		public IntervalGraphicsRectangle(double left, double top, double right, double bottom, string brushKey)
		{
			rectangleLeft = left;
			rectangleTop = top;
			rectangleRight = right;
			rectangleBottom = bottom;
			PointStart = new Point(left, top);
			PointEnd = new Point(right, bottom);
			ObjectBrushKey = brushKey;
		}

		public Point PointStart
		{
			get { return _pointStart; }
			set { _pointStart = value; }
		}

		public Point PointEnd
		{
			get { return _pointEnd; }
			set { _pointEnd = value; }
		}

		public override void ReloadKeyPointsList()
		{
			KeyPoints.Clear();
			PointStart = new Point(rectangleLeft, rectangleTop);
			PointEnd = new Point(rectangleRight, rectangleBottom);
			KeyPoints.Add(PointStart);
			KeyPoints.Add(PointEnd);
		}

		public override void ReSetKeyPoints()
		{

			// KeyPoints must hold at least two points, the top-left first and the bottom-right
			// second, as ReloadKeyPointsList writes them; otherwise indexing throws.
			PointStart = KeyPoints[0];
			PointEnd = KeyPoints[1];
			rectangleLeft = PointStart.X;
			rectangleTop = PointStart.Y;
			rectangleRight = PointEnd.X;
			rectangleBottom = PointEnd.Y;
		}

		public override bool Contains(Point pt)
		{
			// A point outside the plot area is never a hit, even when it lies on the rectangle.
			if (!InPlotArea(pt))
			{
				return false;
			}

			if (IsSelected)      //如果当前被选中的 矩形
			{
				if (CurrentRect.Contains(pt))		// look inside
				{
					return true;
				}
			}

			else		//look for outline if not selected
			{
				// When unselected, a stroke test with a pen of width LineHitTestWidth also accepts
				// points just outside the outline. When selected, only the interior counts.
				if (new RectangleGeometry(CurrentRect).StrokeContains(Factory.CreateFrozenPen(System.Windows.Media.Brushes.Black, LineHitTestWidth), pt))
				{
					return true;
				}

				if (CurrentRect.Contains(pt))		// look inside
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 画出矩形
		/// </summary>
		/// <param name="drawingContext"></param>
		public override void Draw(DrawingContext drawingContext)
		{
			// The translucent fill and the dash-dot outline are drawn first, and base.Draw then
			// puts the handles on top.
			var brushBg = SolidColorBrushes.MakeOpacityBrush(ObjectBrushKey, OpacityKeys.Opacity6);
			var pen = Pens.MakePen(BrushKeys.Gray8, 1, DashStyles.DashDot);
			drawingContext.DrawRectangle(brushBg, pen, PixelAligned(CurrentRect));
			base.Draw(drawingContext);
		}

		//返回当前矩形区域，并使左坐标比右坐标小，上坐标比下坐标小
		public Rect CurrentRect
		{
			get
			{
				double left, top, width, height;

				//A.如果x轴的两个坐标定的x坐标点小
				if (rectangleLeft <= rectangleRight)	// sides are increasing
				{
					left = rectangleLeft;//x
					width = rectangleRight - rectangleLeft;
				}
				else								// sides are decreasing
				{
					left = rectangleRight;
					width = rectangleLeft - rectangleRight;
				}

				//B.如果y轴的上坐标点小
				if (rectangleTop <= rectangleBottom)	// sides are increasing
				{
					top = rectangleTop;//y
					height = rectangleBottom - rectangleTop;
				}
				else								// sides are decreasing
				{
					top = rectangleBottom;
					height = rectangleTop - rectangleBottom;
				}
				return new Rect(left, top, width, height);
			}
		}

		public override int[] HandleCount
		{
			get
			{
				// Only the four corners get tracker boxes. The edge midpoints 2, 4, 6 and 8 are
				// still accepted by GetHandle and MoveHandleTo.
				return new[] { 1, 3, 5, 7 };
			}
		}

		public override Point GetHandle(int handleNumber)
		{
			var x = rectangleLeft;
			var y = rectangleTop;
			var centerX = (rectangleRight + rectangleLeft) / 2;
			var centerY = (rectangleBottom + rectangleTop) / 2;

			// An unknown handle number falls back to the top-left corner.
			x = rectangleLeft;
			y = rectangleTop; 	// case 1 / default
			switch (handleNumber)
			{
				case 1:
					x = rectangleLeft;
					y = rectangleTop;
					break;

				case 2:
					x = centerX;
					y = rectangleTop;
					break;

				case 3:
					x = rectangleRight;
					y = rectangleTop;
					break;

				case 4:
					x = rectangleRight;
					y = centerY;
					break;

				case 5:
					x = rectangleRight;
					y = rectangleBottom;
					break;

				case 6:
					x = centerX;
					y = rectangleBottom;
					break;

				case 7:
					x = rectangleLeft;
					y = rectangleBottom;
					break;

				case 8:
					x = rectangleLeft;
					y = centerY;
					break;
			}

			return new Point(x, y);
		}

		/// <summary>
		/// Handles take precedence over the body. Within 2 pixels of the left or right edge, at any
		/// height, this returns side handle 8 or 4. Returns 0 for the body and -1 for a miss.
		/// </summary>
		public override int MakeHitTest(Point point)
		{
			// While selected, the left and right edges act as lines of any height, and they are
			// tested before Contains, so no plot-area check applies to them. Left wins on a narrow
			// box: with left 100, right 103 and X 101.5, the result is 8.
			if (IsSelected)
			{
				if (Math.Abs(CurrentRect.Left - point.X) <= 2)
					return 8;
				if (Math.Abs(CurrentRect.Right - point.X) <= 2)
					return 4;
			}

			//没有选择任何手柄返回的值
			if (Contains(point))
			{
				return 0;
			}

			return -1;
		}

		//按照给定的手柄号，返回相应的手柄的mouse形状(如横向箭头、竖向箭头)
		public override Cursor GetHandleCursor(int handleNumber)
		{
			// The cursor is east-west for every corner and for the side midpoints, and north-south
			// only for the top and bottom midpoints.
			switch (handleNumber)
			{
				case 1:
					return Cursors.SizeWE;
				case 2:
					return Cursors.SizeNS;
				case 3:
					return Cursors.SizeWE;
				case 4:
					return Cursors.SizeWE;
				case 5:
					return Cursors.SizeWE;
				case 6:
					return Cursors.SizeNS;
				case 7:
					return Cursors.SizeWE;
				case 8:
					return Cursors.SizeWE;
				default:
					return HelperFunctions.DefaultCursor;
			}
		}

		//移动矩形的相应的一个点，手柄是在矩形上，给定参数point坐标，及控制点编号
		public override void MoveHandleTo(Point point, int handleNumber)
		{
			// Only X is passed through chartFunction.FixPointX; Y is used as given.
			point.X = chartFunction.FixPointX(point.X);
			switch (handleNumber)
			{
				case 1:		  //左上角
					rectangleLeft = point.X;
					rectangleTop = point.Y;
					break;
				case 2:		   //上边的中间
					rectangleTop = point.Y;
					break;
				case 3:      //右上角
					rectangleRight = point.X;
					rectangleTop = point.Y;
					break;
				case 4:    //右边的中间
					rectangleRight = point.X;
					break;
				case 5:		//右下角
					rectangleRight = point.X;
					rectangleBottom = point.Y;
					break;
				case 6:     //下边的中间
					rectangleBottom = point.Y;
					break;
				case 7:		//左下角
					rectangleLeft = point.X;
					rectangleBottom = point.Y;
					break;
				case 8:    //左边的中间
					rectangleLeft = point.X;
					break;
			}
			ReloadKeyPointsList();
			ReDraw();
		}

		//控制鼠标的移动，从而实现矩形的拖动
		public override void DragWholeObject(double deltaX, double deltaY)
		{
			// The move is horizontal only, and deltaY is ignored. It is refused when the shifted
			// stored left value falls outside the plot area's X range; the right edge is not
			// checked.
			if (!IsCanMove(rectangleLeft + deltaX))
			{
				return;
			}

			if (!IsSelected)
			{
				return;
			}
			rectangleLeft += deltaX;
			rectangleRight += deltaX;
			// KeyPoints is rebuilt from the shifted edges before redrawing, so it stays in step
			// with the shape.
			ReloadKeyPointsList();
			ReDraw();
		}
	}
}
