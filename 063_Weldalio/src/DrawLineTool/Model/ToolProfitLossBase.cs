/*
 * Runs a two-click chart drawing tool for profit/loss graphics. Each mouse down moves the chart's
 * drawing state one step: from the first point, to the second point, to completed. The graphic is
 * created when the state reaches the second point and converted when it reaches completed. While
 * the second point is pending, mouse moves reshape the selected profit/loss graphic and redraw the
 * chart. After completion the tool either restarts for another drawing in continue mode or clears
 * the active tool.
 */
using Weldalio.DrawLineTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Panel = System.Windows.Controls.Panel;
using Point = System.Windows.Point;

namespace Weldalio.DrawLineTool.Model;

public class ToolProfitLossBase : Tool
{
	public ToolProfitLossBase(ToolType tool)
	{
		base.CurToolType = tool;
		try
		{
			base.ToolCursor = CursorManager.Line;
		}
		catch (Exception ex)
		{
			Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "ToolProfitLossBase.ToolProfitLossBase", $"Load {tool} Cursor error:{ex}");
		}
	}

	/// <summary>
	/// The state moves CreatingNewDrawing1 to CreatingNewDrawing2 to DrawingCompleted to None; any
	/// other state is left unchanged.
	/// </summary>
	public override void MouseDownStateChanged()
	{
		if (base.CurChartFunction.CurrentState == DrawLineState.CreatingNewDrawing1)
		{
			base.CurChartFunction.CurrentState = DrawLineState.CreatingNewDrawing2;
		}
		else if (base.CurChartFunction.CurrentState == DrawLineState.CreatingNewDrawing2)
		{
			base.CurChartFunction.CurrentState = DrawLineState.DrawingCompleted;
		}
		else if (base.CurChartFunction.CurrentState == DrawLineState.DrawingCompleted)
		{
			base.CurChartFunction.CurrentState = DrawLineState.None;
		}
	}

	public override void OnMouseDown(MouseButtonEventArgs e)
	{
		Point tolerance = base.StartMouseDown(e);
		// The state is advanced before the checks below, so the first click of a drawing lands in
		// CreatingNewDrawing2 and creates the graphic there.
		MouseDownStateChanged();
		if (base.CurChartFunction.CurrentState == DrawLineState.CreatingNewDrawing2)
		{
			GraphicsBase graphicsBase = AddNewVisual(tolerance);
			graphicsBase.KeyPointToXmlPoint(1);
		}
		else if (base.CurChartFunction.CurrentState == DrawLineState.DrawingCompleted)
		{
			// The graphic being finished is found as the selected item; if none is selected, no
			// key point is converted.
			GraphicsBase graphicsBase2 = base.CurChartFunction.GraphicsList.Find((GraphicsBase item) => item.IsSelected);
			if (graphicsBase2 != null)
			{
				graphicsBase2.KeyPointToXmlPoint(-1);
			}
			if (!DrawlineManager.GetInstance().IsContinueState)
			{
				DrawlineManager.GetInstance().UnCheckZiZhuButton("");
				DrawlineManager.GetInstance().ToolType = ToolType.None;
			}
			else
			{
				// In continue mode the state returns to the first step, so the next click starts a
				// new drawing without choosing the tool again.
				base.CurChartFunction.CurrentState = DrawLineState.CreatingNewDrawing1;
			}
		}
	}

	public override void OnMouseMove(ChartEventArgs e)
	{
		// Only mouse events carry a position; other chart events are ignored.
		if (!(e.RealEventArgs is MouseEventArgs mouseEventArgs))
		{
			return;
		}
		Point position = mouseEventArgs.GetPosition(base.CurChartFunction.CurrentCanvas);
		if (base.CurChartFunction.CurrentState == DrawLineState.CreatingNewDrawing2)
		{
			GraphicsBase graphicsBase = base.CurChartFunction.GraphicsList.Find((GraphicsBase item) => item.IsSelected);
			if (graphicsBase == null)
			{
				return;
			}
			// A selected graphic that is not a profit/loss graphic is not reshaped or redrawn.
			if (graphicsBase is GraphicsProfitLossbase graphicsProfitLossbase)
			{
				graphicsProfitLossbase.InitProfitLossPoint(position);
				base.CurChartFunction.RefreshDrawing();
			}
		}
		if (base.CurChartFunction.CurrentState == DrawLineState.CreatingNewDrawing1 && DrawlineManager.GetInstance().IsCixiState)
		{
			base.CurChartFunction.DrawCiXiLine(position);
		}
	}
}
