/*
 * Two-point period line tool: a press passes through BaseOnMouseDown without crosshair snapping,
 * starts add_drawline, caps x at the real width and adds a GraphicsPeriodLine whose second point
 * starts 1 px down and right. The inherited OnMouseMove then drags handle 2.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Summary description for ToolPeriodLine.
	/// </summary>
	class ToolPeriodLine : ToolObject
	{
		public ToolPeriodLine()
		{
			try
			{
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
			// false skips crosshair snapping; a false result means a drawing was already in
			// progress.
			if (!this.BaseOnMouseDown(ref point, false))
			{
				return;
			}
			DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            double width = drawline_instance.get_instance()._Widget.get_real_width();
			// Caps x at the widget's real width, so the line cannot start beyond the last drawn
			// position.
			if (point.X > width)
			{
				point.X = width;
			}

			this.AddNewObject(drawingCanvas, new GraphicsPeriodLine(point, new Point(point.X + 1, point.Y + 1), 
				drawingCanvas.LineWidth, 
				DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true));
		
		}
	}
}
