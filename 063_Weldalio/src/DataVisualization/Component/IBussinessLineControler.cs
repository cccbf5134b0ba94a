using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// What a business-line manager (<see cref="BusLineBaseManager"/>) and its lines ask of the chart's business-line
    /// controller (<see cref="BussinessLineControler"/>): the lines on the canvas, the chart's state and plot, the
    /// price/Y conversion, and the drawing, eraser and status operations. Only the members they call.
    /// </summary>
    public interface IBussinessLineControler
    {
        List<BusBaseLine> BusLineList { get; }

        bool ChartVisible { get; }

        bool IsTrend { get; }

        Canvas canvas { get; }

        Rect PlotArea { get; }

        void AddLine(BusBaseLine line);

        void RemoveLine(BusBaseLine line);

        bool DrawNewLine(BusLineType lineType, object lineInfo);

        void UserEraser(BusLineType lineType);

        void ClearStatus();

        void ClearBussinessLineAndStatus(BusLineType busLineType);

        double GetCurMouseYbyValue(double value);

        double GetValuebyMouseY(double mouseY);

        void ShowVisibleTip(string item, bool isShow);

        void SetCursor(Cursor cursor);
    }
}
