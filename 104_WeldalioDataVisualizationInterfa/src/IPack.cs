using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The content of one chart pane as the chart group sees it: its layout, the values under the
    /// crosshair, cursor stepping, the quote fields it needs and its export.
    /// </summary>
    public interface IPack
    {
        IPlotArea PlotAreaData { get; set; }

        List<QuoteField> AdditionFieldList { get; }

        List<QuoteField> AdditionRealtimeFieldList { get; }

        bool IsNeedRequestOtherData { get; }

        List<string> GetYSliderValue(Point point);

        DateTime GetDateTimeByMouseX(Point point);

        double GetMouseXByDatetime(DateTime dateTime);

        Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date);

        void ClearData();

        JArray GetPackJsonData();

        /// <summary>
        /// Whether the pane draws its x-axis labels (the bottom pane of a group).
        /// </summary>
        bool XAxisVisiblity { get; set; }

        void CalcPlotData(Security calSecurity = null, bool isPush = false);

        void PlotParameterInit(bool isPush = false);

        /// <summary>
        /// The pane's title values for the bar at date.
        /// </summary>
        void TitleInfoControlInit(DateTime date = default);

        /// <summary>
        /// Asks the data the pane needs besides the chart's own (IsNeedRequestOtherData).
        /// </summary>
        Task RequestOtherData();
    }
}
