/*
 * Draws a name-only box on a WPF Canvas that fans out to a column of three coded boxes. Positions
 * are fixed in static initializers. UpdateData feeds the coded boxes to SetFuturesChain and builds
 * all four Borders, and SetCanvas then links them.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 国债期货产业链
    /// </summary>
    public class GovernmentBond : IChainBase
    {
        private static FuturesChain _chainEntity1 = new FuturesChain()
        {
            SecurityName = "国债期货",
            Top = MarginTop*5,
            Left = MarginLeft
        };
        /// <summary>
        /// RectangleHeight + MarginTop * 2 above _chainEntity1, while _chainEntity4 sits the same
        /// distance below, so _chainEntity3, level with _chainEntity1, is the middle of the column.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("T9999")
        {
            Top = _chainEntity1.Top - RectangleHeight -MarginTop*2,
            Left = _chainEntity1.Left + SingleRectangleWidth + RectangleGap,
            Width = RectangleWidth
        };
        private static FuturesChain _chainEntity3 = new FuturesChain("TF9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity2.Left,
            Width = RectangleWidth
        };
        private static FuturesChain _chainEntity4 = new FuturesChain("TS9999")
        {
            Top = _chainEntity1.Top + RectangleHeight + MarginTop*2,
            Left = _chainEntity2.Left,
            Width = RectangleWidth
        };
        /// <summary>
        /// Null until UpdateData assigns them.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        private static Border _rectangle4;
     
        public void SetCanvas(Canvas canvas)
        {
            // Overlapping pairs (2,3) and (3,4) reach all three column boxes from _rectangle1.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle2,
                _rectangle3);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle3,
                _rectangle4);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // Name-only _chainEntity1 is left out and drawn by GetSingleSecurityRectangle.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[] {_chainEntity2,_chainEntity3,_chainEntity4});

            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2,canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3,canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4,canvas);
        }
    }
}
