using System;
using System.Collections.Generic;
using System.Windows;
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
    }
}
