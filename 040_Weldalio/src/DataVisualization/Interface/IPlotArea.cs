/*
 * Describes a chart's layout: settable widths and heights for the axes, tag column, title bar,
 * bottom and auction parts, derived plot width and height, a parent-size setter, and a rectangle
 * for each region.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
	public interface IPlotArea
	{
		double LeftAxisWidth { get; set; }

		double RightAxisWidth { get; set; }

		double RightTagWidth { get; set; }

		double TitleBarHeight { get; set; }

		double BottomHeight { get; set; }

		double TopInterval { get; set; }

		double PlotAreaHeight { get; }

		double AuctionWidth { get; set; }

		double PlotAreaWidth { get; }

		double CloseAuctionLeft { get; set; }

		bool IsValid();
		void SetParentSize(Size size);
		Rect GetTitleBarArea();
		Rect GetLeftYAxisArea();
		Rect GetRightYAxisArea();
		Rect GetXAxisArea();
		Rect GetPlotArea();
		Rect GetRightTagArea();

		/// <summary>
		/// 判斷是否是迷你圖
		/// </summary>
		bool IsMiniSize { get; }

	}
}
