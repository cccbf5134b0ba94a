/*
 * Draggable, selectable shapes drawn over a chart's plot area, each rendered into its own
 * DrawingVisual. Subclasses supply the geometry through the handle, hit-test and move members. The
 * base turns handle positions into small square tracker boxes, which are drawn only while the
 * shape is selected. Setting IsSelected calls ReDraw, which opens the visual's render context,
 * runs the overridable Draw and closes it. InPlotArea and IsCanMove read chartFunction, so it must
 * be set before they are called.
 */
using GalvoLin.Interface;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
	public abstract class IntervalGraphicsBase : DrawingVisual, IPaintDrawingVisual
	{
		protected const double HitTestWidth = 8;
		protected const double HandleSize = 3;

		protected bool selected = false;
		public SolidColorBrush handleBrush = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(255, 255, 255, 255));
		protected string _ObjectBrushKey;
		public List<KeyPointData> XmlPointData = new List<KeyPointData>();
		public List<Point> KeyPoints = new List<Point>();

		public abstract int ID { get; }
		public abstract string Name { get; }
		public abstract int[] HandleCount { get; }

		protected double graphicsLineWidth = 1;

		public IntervalStatisticsFunction chartFunction { get; set; }

		public abstract bool Contains(Point point);
		public abstract Point GetHandle(int handleNumber);
		public abstract int MakeHitTest(Point point);
		public abstract void DragWholeObject(double deltaX, double deltaY);
		public abstract void MoveHandleTo(Point point, int handleNumber);

		public abstract Cursor GetHandleCursor(int handleNumber);

		public bool IsSelected
		{
			get { return selected; }

			set
			{
				//if select is incorrect,it return
				//1.not selected & value is false;
				if (!selected && !value)
				{
					return;
				}

				selected = value;
				ReDraw();
			}
		}

		public double LineWidth
		{
			get
			{
				return graphicsLineWidth;
			}
			set { graphicsLineWidth = value; }
		}

		public string ObjectBrushKey
		{
			set
			{
				_ObjectBrushKey = value;
			}
			get { return _ObjectBrushKey; }
		}

		/// <summary>
		/// The line hit tolerance is at least 9 (HitTestWidth + 1) and grows to the line width when
		/// the line is thicker.
		/// </summary>
		protected double LineHitTestWidth => Math.Max(HitTestWidth + 1, LineWidth);

		public bool InPlotArea(Point point)
		{
			Rect fr = chartFunction.PlotAreaData().GetPlotArea();
			return (point.X >= fr.Left && point.X <= fr.Right && point.Y >= fr.Top && point.Y <= fr.Bottom);
		}

		public virtual void Draw(DrawingContext drawingContext)
		{
			if (IsSelected)
			{
				DrawTracker(drawingContext);
			}
		}

		/// <summary>
		/// Moves a coordinate onto a half-pixel. For example, 10.3 rounds to 10, which is not
		/// greater, so the result is 10.5; 10.7 rounds to 11, so the result is 10.5. An exact 10
		/// also gives 10.5.
		/// </summary>
		protected static double PixelAligned(double number)
		{
			var result = Math.Round(number);
			result = result > number ? result - 0.5 : result + 0.5;
			return result;
		}

		protected static Rect PixelAligned(Rect rect)
		{
			// Only the origin is aligned; the width and height are kept as given.
			return new Rect(PixelAligned(rect.X), PixelAligned(rect.Y), rect.Width, rect.Height);
		}

		public virtual void DrawTracker(DrawingContext drawingContext)
		{
			foreach (int handleNum in HandleCount)
			{
				Rect r = GetHandleRectangle(handleNum);
				drawingContext.DrawRectangle(handleBrush, null, PixelAligned(r));
			}
		}

		public void ReDraw()
		{
			// RenderOpen replaces everything previously drawn in this visual, and the new drawing
			// takes effect only once Close runs.
			DrawingContext dc = RenderOpen();
			Draw(dc);
			dc.Close();
		}

		public Rect GetHandleRectangle(int handleNumber)
		{
			Point point = GetHandle(handleNumber);
			// The side is the larger of 3 and 1.1 times the line width, so width 5 gives 5.5. The
			// square is centred on the handle point.
			var size = Math.Max(HandleSize, LineWidth * 1.1);
			return new Rect(point.X - size / 2, point.Y - size / 2, size, size);
		}

		public virtual void DoPlot()
		{
		}

		public bool IsCanMove(double first_point_x)
		{
			// Only the X coordinate is tested, against the plot area's left and right edges.
			Rect fr = chartFunction.PlotAreaData().GetPlotArea();
			if (first_point_x >= fr.Left && first_point_x <= fr.Right)
			{
				return true;
			}

			return false;
		}

		public DrawingVisual AsDrawingVisual()
		{
			return this;
		}

		public virtual void ReSetKeyPoints() { }
		public virtual void ReloadKeyPointsList() { }
	}
}
