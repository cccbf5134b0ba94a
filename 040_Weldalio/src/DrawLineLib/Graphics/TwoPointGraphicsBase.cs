/*
 * Base for drawings defined by two points, _lineStart and _lineEnd, mirrored into the inherited
 * KeyPoints list: each move rebuilds the list through ReloadKeyPointsList, and ReSetKeyPoints
 * copies an edited list back. Drawing and hit testing follow one scheme for the extension flags:
 * the plot rectangle from ChartFunction and DrawlineUtil.GetSeglineByTwoPoints supply far ends in
 * start and end, and the flags pick which pieces to draw or test. The single _lineGeometry is
 * reused by every hit test with _hitTestPen, so each test leaves its last points in it. Other
 * helpers snap handles under Shift, keep horizontal handles a bar apart, and draw arrowheads and
 * point labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
	public abstract class TwoPointGraphicsBase : GraphicsBase
	{
		protected Point _lineStart;
		protected Point _lineEnd;
		protected LineGeometry _lineGeometry;
		protected Pen _hitTestPen;

		public TwoPointGraphicsBase(Point start, Point end)
		{
			_lineStart = start;
			_lineEnd = end;
			ReloadKeyPointsList();
			_lineGeometry = new LineGeometry();
			_hitTestPen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
		}

		public override int HandleCount
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// Handle 1 maps to _lineStart; any other number maps to _lineEnd.
		/// </summary>
		public override AnchorPointModel GetHandle(int handleNumber)
		{
			AnchorPoint.Point = ((handleNumber == 1) ? _lineStart : _lineEnd);
			return AnchorPoint;
		}

		public override System.Windows.Input.Cursor GetHandleCursor(int handleNumber)
		{
			if (handleNumber > 0 && handleNumber <= 2)
			{
				return System.Windows.Input.Cursors.SizeNWSE;
			}
			return HelperFunctions.DefaultCursor;
		}

		public override void DragWholeDrawline(double deltaX, double deltaY)
		{
			// Both X values go to CanMove together, so a refused move changes neither point nor
			// KeyPoints.
			if (!CanMove(new List<double>
			{
				_lineStart.X,
				_lineEnd.X
			}, deltaX, true))
			{
				return;
			}
			_lineStart.X += deltaX;
			_lineStart.Y += deltaY;
			_lineEnd.X += deltaX;
			_lineEnd.Y += deltaY;
			ReloadKeyPointsList();
		}

		public override void ReloadKeyPointsList()
		{
			KeyPoints.Clear();
			KeyPoints.Add(_lineStart);
			KeyPoints.Add(_lineEnd);
		}

		public override void MoveHandleTo(Point point, int handleNumber)
		{
			// The point goes through FixMousePoint first; any handle number other than 1 moves
			// _lineEnd.
			point = FixMousePoint(point, true);
			if (handleNumber == 1)
			{
				_lineStart = point;
			}
			else
			{
				_lineEnd = point;
			}
			ReloadKeyPointsList();
		}

		/// <summary>
		/// A single entry means only the first point is placed: it is copied in and, for a
		/// cross-period line, _lineEnd passes through FixMousePoint unless either coordinate is -1,
		/// and then the list is refilled to two. Two entries are copied as they are; any other
		/// count returns false.
		/// </summary>
		public override bool ReSetKeyPoints()
		{
			if (KeyPoints.Count == 1)
			{
				_lineStart = KeyPoints[0];
				if (IsCrossPeriodLine && _lineEnd.X != -1 && _lineEnd.Y != -1)
				{
					_lineEnd = FixMousePoint(_lineEnd, true);
				}
				ReloadKeyPointsList();
				return true;
			}
			if (KeyPoints.Count == 2)
			{
				_lineStart = KeyPoints[0];
				_lineEnd = KeyPoints[1];
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tests each checked entry of LineConfigs as a horizontal line at its FirstPoint.Y running
		/// from leftX to rightX, returning on the first hit; unchecked entries are skipped, and an
		/// empty or all-unchecked list yields false.
		/// </summary>
		private bool IsContainLine(Point point, double leftX, double rightX)
		{
			foreach (LinePropertyConfig lpc in LineConfigs)
			{
				if (lpc.IsChecked)
				{
					Point start = new Point(leftX, lpc.FirstPoint.Y);
					Point end = new Point(rightX, lpc.FirstPoint.Y);
					_lineGeometry.StartPoint = start;
					_lineGeometry.EndPoint = end;
					if (_lineGeometry.StrokeContains(_hitTestPen, point))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With Shift as the only modifier, the moved handle snaps level or upright with the other
		/// point: a slope steeper than 1 copies the other X, otherwise the other Y. Example: other
		/// point (100,100), mouse (130,180), |80/30| is about 2.67, so the handle lands at
		/// (100,180). Equal X values make the ratio infinite and snap upright, while two identical
		/// points give NaN, which fails the test and copies Y.
		/// </summary>
		public void EnableShiftMoveHandleTo(Point point, int handleNumber)
		{
			point = FixMousePoint(point, true);
			if (Keyboard.Modifiers == ModifierKeys.Shift)
			{
				if (handleNumber == 1)
				{
					if (Math.Abs((point.Y - _lineEnd.Y) / (point.X - _lineEnd.X)) > 1.0)
					{
						point.X = _lineEnd.X;
					}
					else
					{
						point.Y = _lineEnd.Y;
					}
					_lineStart = point;
				}
				else
				{
					if (Math.Abs((point.Y - _lineStart.Y) / (point.X - _lineStart.X)) > 1.0)
					{
						point.X = _lineStart.X;
					}
					else
					{
						point.Y = _lineStart.Y;
					}
					_lineEnd = point;
				}
			}
			else if (handleNumber == 1)
			{
				_lineStart = point;
			}
			else
			{
				_lineEnd = point;
			}
			ReloadKeyPointsList();
		}

		/// <summary>
		/// Returns false, drawing nothing, when a line with no extension lies outside per
		/// FixedGraphicsIsOutArea, or when the segment misses the plot area; otherwise it draws and
		/// returns true.
		/// </summary>
		public bool DrawLineSegment(DrawingContext drawingContext)
		{
			if (!IsExtendLeftLine && !IsExtendRightLine && !IsExtendStart && !IsExtendEnd && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
			{
				return false;
			}

			if (!IsLineIntersectWithPlotArea(_lineStart, _lineEnd))
			{
				return false;
			}
			Pen linePen = GetPen();
			// With any extension flag set, start and end begin as copies of the points and
			// GetSeglineByTwoPoints rewrites them against the plot rectangle.
			if (IsExtendLeftLine || IsExtendRightLine || IsExtendStart || IsExtendEnd)
			{
				Rect rect = ChartFunction.GetPlotArea();

				Point _lineStart_Temp = _lineStart;
				Point _lineEnd_Temp = _lineEnd;
				Point start = _lineStart_Temp;
				Point end = _lineEnd_Temp;
				DrawlineUtil.GetSeglineByTwoPoints(rect, _lineStart_Temp, _lineEnd_Temp, ref start, ref end);

				// Both left and right, or both start and end, draw the full span from start to
				// end; otherwise each set flag draws its own piece below, so two unpaired flags
				// draw two pieces.
				if (IsExtendLeftLine && IsExtendRightLine || IsExtendStart && IsExtendEnd)
				{
					DrawTwoPointLine(drawingContext, linePen, start, end);
				}
				else
				{
					// The branches read start as the left-side far end and end as the right-side
					// one. Example: _lineStart (300,50) right of _lineEnd (100,80) makes the ray
					// past _lineStart run from _lineEnd to end; with equal X values the Y order
					// picks the piece.
					if (IsExtendStart)
					{
						if (_lineStart.X < _lineEnd.X)
						{
							DrawTwoPointLine(drawingContext, linePen, start, _lineEnd);
						}
						else
						{
							if (_lineStart.X > _lineEnd.X)
							{
								DrawTwoPointLine(drawingContext, linePen, _lineEnd, end);
							}
							else if (_lineStart.Y >= _lineEnd.Y)
							{
								DrawTwoPointLine(drawingContext, linePen, start, _lineEnd);
							}
							else
							{
								DrawTwoPointLine(drawingContext, linePen, _lineEnd, start);
							}
						}
					}
					if (IsExtendEnd)
					{
						if (_lineStart.X < _lineEnd.X)
						{
							DrawTwoPointLine(drawingContext, linePen, _lineStart, end);
						}
						else
						{
							if (_lineStart.X > _lineEnd.X)
							{
								DrawTwoPointLine(drawingContext, linePen, start, _lineStart);
							}
							else if (_lineStart.Y >= _lineEnd.Y)
							{
								DrawTwoPointLine(drawingContext, linePen, _lineStart, end);
							}
							else
							{
								DrawTwoPointLine(drawingContext, linePen, end, _lineStart);
							}
						}
					}
					if (IsExtendLeftLine)
					{
						if (_lineStart.X <= _lineEnd.X)
						{
							DrawTwoPointLine(drawingContext, linePen, start, _lineEnd);
						}
						else
						{
							DrawTwoPointLine(drawingContext, linePen, start, _lineStart);
						}
					}
					if (IsExtendRightLine)
					{
						if (_lineStart.X <= _lineEnd.X)
						{
							DrawTwoPointLine(drawingContext, linePen, _lineStart, end);
						}
						else
						{
							DrawTwoPointLine(drawingContext, linePen, _lineEnd, end);
						}
					}
				}
				// Extended lines have their shareability checked against the far ends, while a
				// plain segment is always marked shareable.
				VertifyShareable(start, end, false);
			}
			else
			{
				DrawTwoPointLine(drawingContext, linePen, _lineStart, _lineEnd);
				Shareable = true;
			}
			return true;
		}

		/// <summary>
		/// Draws arrowhead wings at the chosen ends. Each wing point lies at the segment length
		/// minus 10 from the other end, turned aside by atan2(7, that distance), about 7 units off
		/// the line. Example: (0,0) to (110,0) gives distance 100, angle step about 0.0699 rad,
		/// wing points near (99.76, -6.98) and (99.76, 6.98), each joined to (110,0).
		/// </summary>
		public void DrawArrowSegment(DrawingContext drawingContext)
		{
			Point start = _lineStart;
			Point end = _lineEnd;
			if (IsArrowEnd || IsArrowStart)
			{
				Pen arrowPen = Weldalio.UI.Theme.Pens.CreateFrozenPen(base.GetBrush(), LineThickness, null);
				double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
				double hypotenuse = Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y)) - 10.0;
				double angleStep = Math.Atan2(7.0, hypotenuse);
				if (IsArrowEnd)
				{
					// Convert.ToSingle rounds each coordinate to float precision before it becomes
					// a double again.
					Point firstPoint = new Point((double)Convert.ToSingle(start.X + hypotenuse * Math.Cos(angle - angleStep)), (double)Convert.ToSingle(start.Y + hypotenuse * Math.Sin(angle - angleStep)));
					Point secondPoint = new Point((double)Convert.ToSingle(start.X + hypotenuse * Math.Cos(angle + angleStep)), (double)Convert.ToSingle(start.Y + hypotenuse * Math.Sin(angle + angleStep)));
					DrawTwoPointLine(drawingContext, arrowPen, secondPoint, end);
					DrawTwoPointLine(drawingContext, arrowPen, firstPoint, end);
				}
				if (IsArrowStart)
				{
					Point firstPoint2 = new Point((double)Convert.ToSingle(end.X - hypotenuse * Math.Cos(angle - angleStep)), (double)Convert.ToSingle(end.Y - hypotenuse * Math.Sin(angle - angleStep)));
					Point secondPoint2 = new Point((double)Convert.ToSingle(end.X - hypotenuse * Math.Cos(angle + angleStep)), (double)Convert.ToSingle(end.Y - hypotenuse * Math.Sin(angle + angleStep)));
					DrawTwoPointLine(drawingContext, arrowPen, secondPoint2, start);
					DrawTwoPointLine(drawingContext, arrowPen, firstPoint2, start);
				}
			}
		}

		/// <summary>
		/// A _lineStart of (0,0) counts as not yet placed and never hits. The geometry mirrors
		/// DrawLineSegment's pieces, but the flags are checked in left, right, start, end order and
		/// each later match overwrites the earlier one, so only the last matching piece is tested
		/// even when drawing shows two.
		/// </summary>
		public bool IsLineSegementContain(Point point)
		{
			if (_lineStart.X == 0.0 && _lineStart.Y == 0.0)
			{
				return false;
			}
			if (!IsExtendLeftLine && !IsExtendRightLine && !IsExtendStart && !IsExtendEnd && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
			{
				return false;
			}
			_lineGeometry.StartPoint = _lineStart;
			_lineGeometry.EndPoint = _lineEnd;
			if (IsExtendLeftLine || IsExtendRightLine || IsExtendStart || IsExtendEnd)
			{
				Rect rect = ChartFunction.GetPlotArea();

				Point _lineStart_Temp = _lineStart;
				Point _lineEnd_Temp = _lineEnd;
				Point start = _lineStart_Temp;
				Point end = _lineEnd_Temp;
				DrawlineUtil.GetSeglineByTwoPoints(rect, _lineStart_Temp, _lineEnd_Temp, ref start, ref end);

				if (IsExtendLeftLine && IsExtendRightLine || IsExtendStart && IsExtendEnd)
				{
					_lineGeometry.StartPoint = start;
					_lineGeometry.EndPoint = end;
				}
				else
				{
					if (IsExtendLeftLine)
					{
						if (_lineStart.X <= _lineEnd.X)
						{
							_lineGeometry.StartPoint = start;
							_lineGeometry.EndPoint = _lineEnd;
						}
						else
						{
							_lineGeometry.StartPoint = start;
							_lineGeometry.EndPoint = _lineStart;
						}
					}
					if (IsExtendRightLine)
					{
						if (_lineStart.X <= _lineEnd.X)
						{
							_lineGeometry.StartPoint = _lineStart;
							_lineGeometry.EndPoint = end;
						}
						else
						{
							_lineGeometry.StartPoint = _lineEnd;
							_lineGeometry.EndPoint = end;
						}
					}
					if (IsExtendStart)
					{
						if (_lineStart.X < _lineEnd.X)
						{
							_lineGeometry.StartPoint = start;
							_lineGeometry.EndPoint = _lineEnd;
						}
						else
						{
							if (_lineStart.X > _lineEnd.X)
							{
								_lineGeometry.StartPoint = _lineEnd;
								_lineGeometry.EndPoint = end;
							}
							else if (_lineStart.Y >= _lineEnd.Y)
							{
								_lineGeometry.StartPoint = start;
								_lineGeometry.EndPoint = _lineEnd;
							}
							else
							{
								_lineGeometry.StartPoint = _lineEnd;
								_lineGeometry.EndPoint = start;
							}
						}
					}
					if (IsExtendEnd)
					{
						if (_lineStart.X < _lineEnd.X)
						{
							_lineGeometry.StartPoint = _lineStart;
							_lineGeometry.EndPoint = end;
						}
						else
						{
							if (_lineStart.X > _lineEnd.X)
							{
								_lineGeometry.StartPoint = start;
								_lineGeometry.EndPoint = _lineStart;
							}
							else if (_lineStart.Y >= _lineEnd.Y)
							{
								_lineGeometry.StartPoint = _lineStart;
								_lineGeometry.EndPoint = end;
							}
							else
							{
								_lineGeometry.StartPoint = end;
								_lineGeometry.EndPoint = _lineStart;
							}
						}
					}
				}
			}
			return _lineGeometry.StrokeContains(_hitTestPen, point);
		}

		/// <summary>
		/// Returns false when the horizontal lines surely cannot show: an unplaced (0,0) start, an
		/// unextended line outside per FixedGraphicsIsOutArea, a left-only extension with both
		/// points left of plotArea, or a right-only one with both right of it. Every other case
		/// returns true.
		/// </summary>
		public bool IsOutRange(Point point, Rect plotArea)
		{
			if (_lineStart.X == 0.0 && _lineStart.Y == 0.0)
			{
				return false;
			}
			if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
			{
				return false;
			}
			if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
			{
				return false;
			}
			if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// After the IsOutRange check, GetHorizontalExtendPoint gives the X span, then it tests a
		/// horizontal line at _lineStart.Y, optionally one at _lineEnd.Y, and finally every checked
		/// LineConfigs level over the same span.
		/// </summary>
		public bool IsMultiHorizonLineContains(Point point, bool hasTwoLine = false)
		{
			Rect plotArea = ChartFunction.GetPlotArea();
			if (IsOutRange(point, plotArea))
			{
				double start;
				double end;
				GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out start, out end);
				Point startPointLine = new Point(start, _lineStart.Y);
				Point endPointLine = new Point(end, _lineStart.Y);
				_lineGeometry.StartPoint = startPointLine;
				_lineGeometry.EndPoint = endPointLine;
				if (_lineGeometry.StrokeContains(_hitTestPen, point))
				{
					return true;
				}
				if (hasTwoLine)
				{
					Point startPointLine2 = new Point(start, _lineEnd.Y);
					Point endPointLine2 = new Point(end, _lineEnd.Y);
					_lineGeometry.StartPoint = startPointLine2;
					_lineGeometry.EndPoint = endPointLine2;
					if (_lineGeometry.StrokeContains(_hitTestPen, point))
					{
						return true;
					}
				}
				return IsContainLine(point, start, end);
			}
			return false;
		}

		/// <summary>
		/// Labels sit 5 units left of and 10 below their point.
		/// </summary>
		public void DrawKeyPointIndexMark(DrawingContext drawingContext, Brush brush)
		{
			if (SettingKeyPoints)
			{
				DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5.0, _lineStart.Y + 10.0), brush);
				DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5.0, _lineEnd.Y + 10.0), brush);
			}
		}

		/// <summary>
		/// Label 1 is set away from the line's direction: above (Y minus 20) when _lineEnd is lower
		/// on screen, otherwise below (Y plus 8), and to the right (X plus 6) when _lineEnd lies
		/// left, otherwise to the left (X minus 16). Label 2 sits 5 left of and 6 below _lineEnd.
		/// </summary>
		public void DrawSpeedMultiKeyPointIndex(DrawingContext drawingContext, Brush brush)
		{
			if (SettingKeyPoints)
			{
				if (_lineEnd.Y > _lineStart.Y)
				{
					if (_lineEnd.X < _lineStart.X)
					{
						DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X + 6.0, _lineStart.Y - 20.0), brush);
					}
					else
					{
						DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 16.0, _lineStart.Y - 20.0), brush);
					}
				}
				else if (_lineEnd.X < _lineStart.X)
				{
					DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X + 6.0, _lineStart.Y + 8.0), brush);
				}
				else
				{
					DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 16.0, _lineStart.Y + 8.0), brush);
				}
				DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5.0, _lineEnd.Y + 6.0), brush);
			}
		}

		/// <summary>
		/// Keeps the two handles at least one bar width (GetSingleKLineSpace) apart in X. Example:
		/// width 8, _lineEnd.X 200, handle 1 dragged to X 195 gives 192. At exactly equal X, handle
		/// 1 is pushed left because the test is strict, while handle 2 is pushed right because its
		/// test uses &gt;=.
		/// </summary>
		public void MoveToHorizonTwoPoint(Point point, int handleNumber)
		{
			point = FixMousePoint(point, true);
			double singleKLineSpace = GetSingleKLineSpace();
			if (handleNumber == 1)
			{
				if (Math.Abs(point.X - _lineEnd.X) < singleKLineSpace)
				{
					point.X = ((point.X > _lineEnd.X) ? (_lineEnd.X + singleKLineSpace) : (_lineEnd.X - singleKLineSpace));
				}
				_lineStart = point;
			}
			else
			{
				if (Math.Abs(point.X - _lineStart.X) < singleKLineSpace)
				{
					point.X = ((point.X >= _lineStart.X) ? (_lineStart.X + singleKLineSpace) : (_lineStart.X - singleKLineSpace));
				}
				_lineEnd.X = point.X;
				_lineEnd.Y = point.Y;
			}
			ReloadKeyPointsList();
		}
	}
}
