/*
 * Shared mouse handling for chart drawing tools, built around a global drawing state held in the
 * DrawingCanvas_instance singleton. A press in a subclass, usually through BaseOnMouseDown,
 * records last_point and sets start_move. It then snaps and clamps the point into the plot area,
 * sets add_drawline and adds the object through AddNewObject, which selects it and captures the
 * mouse. OnMouseMove ignores movement until it exceeds 10 px, then drags handle 2, or handle 3
 * during the third-point stage, of the first selected object. OnMouseUp either moves three-point
 * tools (parallel, channel, wave ruler) to that stage or ends the drawing and releases capture. A
 * static list holds the crosshair dash line shared by all tools.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Tip;

namespace Weldalio.Widgets
{
	/// <summary>
	///  Abstract base class for all tools that use graphics objects
	/// </summary>
	public abstract class ToolObject : Tool
	{
		/// <summary>
		/// Drag threshold per press: none at rest, start_move after a press, and has_over_min_limit
		/// once the pointer has moved at least 10 px in x or y.
		/// </summary>
		public enum move_over_min_limit_state
		{
			none,
			start_move,
			has_over_min_limit
		}
		/// <summary>
		/// Static, so one crosshair dash line is shared by every tool instance; OnMouseMove creates
		/// it when the list is empty and moves element 0 afterwards.
		/// </summary>
		private static List<GraphicsLine> list_dash_line = new List<GraphicsLine>();

		private Cursor toolCursor; 
		/// <summary>
		/// Press position after crosshair snapping but before clamping to the plot area; the 10 px
		/// threshold is measured from it.
		/// </summary>
		public Point last_point = new Point();
		/// <summary>
		/// Set when a three-point tool is released without a drag, so the following release does
		/// not end the drawing.
		/// </summary>
		private bool is_second_point_by_click = false;
		public move_over_min_limit_state is_move_over_min_limit = move_over_min_limit_state.none;

		//accessors
		public Cursor ToolCursor
		{
			get { return toolCursor; }
			// The setter also applies the cursor to the current main chart, so assigning it in a
			// constructor changes the chart cursor at once.
			set { 
				toolCursor = value;
                ((FrameworkElement)drawline_instance.get_instance().get_cur_main_chart()).Cursor = toolCursor;
            }
		}

		//methods
		public override void OnMouseRightDown(DrawingCanvas drawingCanvas ,MouseButtonEventArgs e)
		{
		}

		//-------------------------------------------------------------------------

		public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
		{
			// Normalizes the last object in the canvas, which is the one AddNewObject appended
			// most recently.
			if (drawingCanvas.Count > 0)
			{
				drawingCanvas[drawingCanvas.Count - 1].Normalize();
			}

			// Three-point tools stay in drawing mode after the first release. Only a real drag
			// moves them on to the third-point stage; a click without a drag leaves the state
			// unchanged.
			// After such a click, the release of the second press keeps the drawing going so the
			// third press can place the last point.
			if (this.is_second_point_by_click &&
				DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
			{
				// The flag is consumed here so that only one release is skipped.
				this.is_second_point_by_click = false;
				return;
			}
			// Only these three tool types take a third point, and only while the second point is
			// still being placed.
			if ((this is ToolParallelLine && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline) || 
				(this is ToolChannelLine && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline) || 
				(this is ToolWaveRuler && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline))
			{
				if (this.is_move_over_min_limit == move_over_min_limit_state.has_over_min_limit)
				{
					DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
				}
				else
				{
					this.is_second_point_by_click = true;
				}
				
				// Returns without releasing the mouse capture or resetting the state, so the next
				// press continues the same object.
				return;
			}
			
			// Unless continuous drawing is enabled, the canvas returns to the pointer tool after
			// each finished drawing.
			if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
			{                
				drawingCanvas.Tool = ToolType.Pointer;
				drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
			}

			// Ends the drawing: capture, global state and both per-tool flags are reset, so the
			// next press starts fresh.
			drawingCanvas.ReleaseMouseCapture();
			DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
			this.is_move_over_min_limit = move_over_min_limit_state.none;
			this.is_second_point_by_click = false;
		}
		//-------------------------------------------------------------------------

		public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
		{
			Point position = e.GetPosition(drawingCanvas);
			// Example: after a press at (100, 50), a move to (108, 59) stays below the threshold.
			// A move to (110, 50) crosses it, and that event only flips the state and returns
			// without moving a handle.
			if (this.is_move_over_min_limit == move_over_min_limit_state.start_move)
			{ 
				if (Math.Abs(position.X - this.last_point.X) >= 10 || 
					Math.Abs(position.Y - this.last_point.Y) >= 10)
				{ 
					this.is_move_over_min_limit = move_over_min_limit_state.has_over_min_limit;
					return;
				}
			}
			
			drawingCanvas.Cursor = ToolCursor;
			//如果鼠标左键按下，则是移动随便线动作
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// Three-point tools in the add_drawline stage drag handle 2 and return here, which
				// skips the blocks below, including the crosshair dash line.
				if (this is ToolParallelLine || this is ToolChannelLine || this is ToolWaveRuler)
				{
					if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
					{
						if (this.is_move_over_min_limit == move_over_min_limit_state.start_move)
						{
							return;
						}
						if (drawingCanvas.Count > 0)
						{
							for (int i = 0; i < drawingCanvas.Count; i++)
							{
								if ((drawingCanvas[i] != null) && drawingCanvas[i].IsSelected)
								{
									drawingCanvas[i].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
									return;
								}
							}
						}
						return;
					}
				}
				else
				{
					// Until the threshold is crossed, a drag does not move anything.
					if (this.is_move_over_min_limit == move_over_min_limit_state.start_move)
					{
						return;
					}
					if (drawingCanvas.Count > 0)
					{
						for (int i = 0; i < drawingCanvas.Count; i++)
						{
							if ((drawingCanvas[i] != null) && drawingCanvas[i].IsSelected)
							{
								drawingCanvas[i].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
								// Setting the state to none after the move keeps the add_drawline
								// block below from moving the handle a second time in this event.
								DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
								break;
							}
						}
					}
				}
			}

			if (DrawingCanvas_instance.get_instance()._drawline_state== drawline_state.add_drawline)
			{
				//根据最新绘制对象具体路径坐标来移动最后的坐标点
				if (drawingCanvas.Count > 0)
				{
					for (int i = 0; i < drawingCanvas.Count; i++)
					{
						if ((drawingCanvas[i] != null) && drawingCanvas[i].IsSelected)
						{
							//移动坐标点的时候点与点之间无约束
							drawingCanvas[i].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
							break;
						}
					}
				}
			}
			else if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
			{
				if (drawingCanvas.Count > 0)
				{
					for (int i = 0; i < drawingCanvas.Count; i++)
					{
						if ((drawingCanvas[i] != null) && drawingCanvas[i].IsSelected)
						{
							//移动坐标点的时候点与点之间无约束
							drawingCanvas[i].MoveHandleTo(e.GetPosition(drawingCanvas), 3);
							break;
						}
					}
				}
				
			}

			//画辅助十字线，如果处于十字结线状态，则画十字线，同时显示该点对应日期(x.point)及金额(y.point)
			if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && 
				drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible) 
			{
				//用虚线标记当前指向的像素点(根据X横坐标)
				if (list_dash_line.Count == 0)
				{
					// A new dash line is created only for the listed line tools, with the left
					// button up and no drawing in progress.
					if((drawingCanvas.Tool == ToolType.ArrowLine ||
						drawingCanvas.Tool == ToolType.HalfLine ||
						drawingCanvas.Tool == ToolType.Line ||
						drawingCanvas.Tool == ToolType.SegLine ||
						drawingCanvas.Tool == ToolType.HorizonLine ||
						drawingCanvas.Tool == ToolType.ParallelLine ||
						drawingCanvas.Tool == ToolType.VerticalLine ||//垂直线
						drawingCanvas.Tool == ToolType.AmplitudeRuler ||
						drawingCanvas.Tool == ToolType.TimeRuler ||
						drawingCanvas.Tool == ToolType.WaveRuler ||
						drawingCanvas.Tool == ToolType.ChannelLine||
						drawingCanvas.Tool == ToolType.SpeedResistance)
						&& e.LeftButton != MouseButtonState.Pressed && //鼠标左键没按下才画虚线
						DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.none)
					{
						// Unselects everything first so the dash line is not treated as the
						// selected object whose handle OnMouseMove drags.
						HelperFunctions.UnselectAll(drawingCanvas);	
						// Clipped to the canvas size so the dashed line cannot draw outside the
						// canvas.
						GraphicsLine m_graphicsList = new GraphicsLine()
								{
								Clip = new RectangleGeometry(new Rect(0, 0, 
											drawingCanvas.ActualWidth,
											drawingCanvas.ActualHeight))
								};
						drawingCanvas.GraphicsList.Add(m_graphicsList);
						list_dash_line.Add(m_graphicsList);
						m_graphicsList.DrawDashedLine(position, false); /// it draw a dash line on the position.
					}


				}
				else
				{
					// Once the line exists, moves only reposition it, so at most one dash line is
					// added by this method.
					list_dash_line[0].DrawDashedLine(position, false);//改变虚线的位置
				}
			}
		}
		//-------------------------------------------------------------------------

		public void clear_all_dash_line(DrawingCanvas drawingCanvas)
		{
			foreach(GraphicsLine line_to_remove in list_dash_line)
			{
				line_to_remove.DrawDashedLine(new Point(), true);
				drawingCanvas.GraphicsList.Remove(line_to_remove);
			}
			list_dash_line.Clear();
		}
		//-------------------------------------------------------------------------

		protected void AddNewObject(DrawingCanvas drawingCanvas, GraphicsBase o, bool is_refresh=true)
		{
			// Dash lines are cleared first so the crosshair line is not left among the drawn
			// objects.
			clear_all_dash_line(drawingCanvas);
			HelperFunctions.UnselectAll(drawingCanvas);	// 清除所有已经选中的对象
			if (is_refresh) //是否刷新界面
			{
				// Only a selected object is found by the IsSelected loops in OnMouseMove; with
				// is_refresh false the new object is added but never dragged.
				o.IsSelected = true;
			}
			// 设置一个矩阵板，只能在这个范围（矩形）内进行画图
			o.Clip = new RectangleGeometry(new Rect(0, 0,
				drawingCanvas.ActualWidth,
				drawingCanvas.ActualHeight));
			// Mouse capture taken after adding is released in OnMouseUp or on a tool's final
			// press.
			drawingCanvas.GraphicsList.Add(o);
			// 保持对鼠标的占有状态
			drawingCanvas.CaptureMouse();
		}
		//-------------------------------------------------------------------------

		public override void SetCursor(DrawingCanvas drawingCanvas)
		{
			drawingCanvas.Cursor = toolCursor;
		}
		//-------------------------------------------------------------------------

		public override void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas)
		{
		}

		/// <summary>
		/// Default does nothing.
		/// </summary>
		public override void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data)
		{
						
		}
		
		/// <summary>
		/// Returns false when a drawing is already in progress, ending the add_drawline stage if it
		/// is active. Otherwise it adjusts the point by ref and returns true, and the caller must
		/// then set the state and add its object.
		/// </summary>
		public bool BaseOnMouseDown(ref Point point, bool has_cixi_State = true)
		{
			if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
			{
				if(DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                {
					DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
				}
				return false;
			}
			
			if (has_cixi_State && DrawingCanvas_instance.get_instance()._is_ci_xi_state &&
				drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
			{
				// With snapping on, a crosshair point whose X is negative is ignored and the raw
				// press point is kept.
				Point cixi_point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point);
				if (cixi_point.X >= 0)
				{
					point = cixi_point;
				}
			}
			 
			// last_point is recorded before clamping, so the drag threshold is measured from the
			// unclamped point.
			this.last_point = point;
			this.is_move_over_min_limit = move_over_min_limit_state.start_move;
			//修改画线超出坐标轴范围
			Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			// Clamps into the plot area. For example, with Left 40 and Right 800, an X of 20
			// becomes 41 and an X of 900 becomes 800; Y is clamped to Top and Bottom without an
			// offset.
			if (point.X < rect.Left)
			{
				point.X = rect.Left + 1;
			}
			else if (point.X > rect.Right)
			{
				point.X = rect.Right;
			}

			if (point.Y < rect.Top)
			{
				point.Y = rect.Top;
			}
			else if (point.Y > rect.Bottom)
			{
				point.Y = rect.Bottom;
			}

			DateTime dest = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
			// A time whose Year is 1, as default(DateTime) has, means no time maps to this x, so x
			// is moved to the real width reported by the widget.
			if (dest.Year == 1)
			{
				point.X = drawline_instance.get_instance()._Widget.get_real_width();
			}
			return true;
		}
	}
}


/* ****************************** END OF FILE ********************************/
