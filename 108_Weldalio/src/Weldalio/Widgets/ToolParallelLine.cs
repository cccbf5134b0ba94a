/*
 * Three-press parallel line tool. The first press snaps and clamps the point like BaseOnMouseDown,
 * sets add_drawline and adds a GraphicsParallelLine whose three points start within 1 px of the
 * press. It handles in-progress states itself instead of calling BaseOnMouseDown: a press during
 * add_drawline advances to the third-point stage, and a press during that stage finishes the
 * drawing. The inherited OnMouseMove drags handle 2 and then handle 3.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Summary description for ToolParallelLine.
	/// </summary>
	class ToolParallelLine : ToolObject
	{
		public ToolParallelLine()
		{
			try
			{
				// If loading the cursor resource fails, the exception is swallowed and ToolCursor
				// stays unset.
				MemoryStream memoryStream = new(Module.Charting.Resource.Line);
                ToolCursor = new Cursor(memoryStream);
			}
			catch (Exception)
			{
			}
		}
		public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
		{
			// 添加画线
			Point point = e.GetPosition(drawingCanvas);
			
			if(DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
			{	//第一次按下鼠标左键，启动绘图状态-->绘制新图形; "add_drawline"
				//第二次按下鼠标左键，则启动绘图状态-->正在绘制新图形; "add_drawling"

				if(DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline) //第一次按下鼠标左键
				{
					// Moves to the third-point stage, where OnMouseMove drags handle 3; OnMouseUp
					// can also make this move after a real drag.
					DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
					return;

				}
				else if(DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point) //第三次按下鼠标左键
				{
					// The third press ends the drawing the same way OnMouseUp does, and also
					// resets the toolbar state when leaving the tool.
					DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;											
					if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
					{
						drawingCanvas.Tool = ToolType.Pointer;
						drawline_instance.get_instance().reset_toolbat_state();
						drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
					}
					drawingCanvas.ReleaseMouseCapture();
					DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
					this.is_move_over_min_limit = move_over_min_limit_state.none;
				}
				return;
			}

			if (DrawingCanvas_instance.get_instance()._is_ci_xi_state &&
				drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
			{
				Point cixi_point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point);	
				if(cixi_point.X >= 0)
				{
					//用虚线进行十字线锚定
					point = cixi_point;
				}				
			}			 
			this.last_point = point;
			this.is_move_over_min_limit = move_over_min_limit_state.start_move;
			//修改画线超出坐标轴范围
			Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
			if(point.X < rect.Left)
            {
                point.X = rect.Left + 1;
            }
            else if(point.X > rect.Right)
			{
				point.X = rect.Right;
			}
                
			if(point.Y < rect.Top)
			{ 
				point.Y = rect.Top;
			}
			else if(point.Y > rect.Bottom)
			{
				point.Y = rect.Bottom;
			}

			DateTime dest = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
			if (dest.Year == 1)
			{
				point.X = drawline_instance.get_instance()._Widget.get_real_width();
			}

			//说明:画画线必须按以下步骤
			//第一次按下鼠标左键，则启动绘图状态-->绘制新图形
				
			//启动绘图状态-->正在绘制新图形; 
			DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
			
			// The second and third points start 1 px right of the first so the handles are
			// distinct, before mouse moves drag them into place.
			this.AddNewObject(drawingCanvas, new GraphicsParallelLine(point,
				new Point(point.X + 1, point.Y),
				new Point(point.X + 1, point.Y), 
				drawingCanvas.LineWidth, 
				DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true));
		}
	}
}
