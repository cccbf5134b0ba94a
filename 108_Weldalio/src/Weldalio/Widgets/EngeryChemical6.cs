/*
 * Two coded boxes on one row of a WPF Canvas, joined by a single arrow. UpdateData feeds both to
 * SetFuturesChain and builds their Borders, and SetCanvas then connects them.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 纯碱、玻璃产业链
    /// </summary>
    public class EngeryChemical6 : IChainBase
    {
        /// <summary>
        /// SmallerRectangleWidth serves here as the Left offset; Width and FontSize override the
        /// defaults on both boxes.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain("SA9999")
        {
            Top = MarginTop*6,
            Left = SmallerRectangleWidth,
            FontSize = 14,
            Width = TwoElementWidth
        };

        /// <summary>
        /// The offset adds RectangleWidth rather than this pair's TwoElementWidth, so changing
        /// Width alone does not move this box.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("FG9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity1.Left + RectangleWidth + RectangleGap,
            FontSize = 14,
            Width = TwoElementWidth
        };

        /// <summary>
        /// Null until UpdateData runs, so SetCanvas must come after it.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;

        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[] {_chainEntity1, _chainEntity2});

            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2,canvas);
        }
    }
}
