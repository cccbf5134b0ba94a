using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Widgets.DataToChart
{
    /// <summary>
    /// The chart data of a grid's chart pages: the grid's table and header, and the page's data request
    /// (LineUp's HeaderManager sets the table and hands the request to the chart windows' browsers).
    /// </summary>
    public interface IRequestChartData
    {
        Block PageBlock { get; set; }

        GridIdentity CurrentGridBoardType { get; set; }

        /// <summary>A chart page's request for its fields' data (the browser's web call).</summary>
        void RequestSecurityData(string windowId, dynamic dic);
    }

    /// <summary>The pop-up chart of one header field.</summary>
    public interface IGridPopCefChart
    {
        void LoadPopCefChart(string titleText);

        void CloseWindow();
    }

    /// <summary>The chart window docked beside the grid, with its button.</summary>
    public interface IGridFixedCefChart
    {
        void SetCefChartBtnVisible();

        void ReloadCefWindow();

        void SetWindowVisible(bool visible);
    }

    /// <summary>The grid the docked chart window is placed over.</summary>
    public interface IGridFixedChartPosition
    {
        /// <summary>The grid's data area on screen, Rect.Empty while it is not shown.</summary>
        Rect GetSecurityGridSize();
    }
}
