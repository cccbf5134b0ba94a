/*
 * Draws a five-box chain with three arrows on a WPF Canvas. Positions are set once in static
 * initializers. UpdateData passes the three coded entities to SetFuturesChain and rebuilds the
 * Borders into static fields. SetCanvas then links those fields, so UpdateData must come first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 煤焦油产业链
    /// </summary>
    public class EngeryChemical3 : IChainBase
    { 
        private static FuturesChain _chainEntity1 = new FuturesChain()
        {
            SecurityName = "煤炭",
            Top = MarginTop*3,
            Left = MarginLeft
        };
        /// <summary>
        /// Directly under _chainEntity1 at the same Left, RectangleHeight + RectangleGap lower.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("sc9999")
        {
            Top = _chainEntity1.Top + RectangleHeight + RectangleGap,
            Left = MarginLeft
        };
        private static FuturesChain _chainEntity3 = new FuturesChain("j9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity1.Left + SingleRectangleWidth + RectangleGap
        };
        /// <summary>
        /// Its Top, _chainEntity3.Top + RectangleHeight + RectangleGap, equals _chainEntity2.Top
        /// because _chainEntity3 shares _chainEntity1's Top, so the arrow from _rectangle2 into it
        /// is level.
        /// </summary>
        private static FuturesChain _chainEntity4 = new FuturesChain()
        {
            SecurityName = "乙烯",
            Top = _chainEntity3.Top + RectangleHeight + RectangleGap, 
            Left = _chainEntity2.Left + RectangleWidth+RectangleGap
        };
        /// <summary>
        /// RectangleGap below _chainEntity3's Top and RectangleWidth + RectangleGap * 2 to its
        /// right.
        /// </summary>
        private static FuturesChain _chainEntity5 = new FuturesChain("v9999")
        {
            Top = _chainEntity3.Top + RectangleGap,
            Left = _chainEntity3.Left + RectangleWidth + RectangleGap*2
        };
        /// <summary>
        /// Null until UpdateData assigns them.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        private static Border _rectangle4;
        private static Border _rectangle5;

        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle3, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle2, _rectangle4, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            // One poly-line call joins _rectangle5 with both _rectangle3 and _rectangle4.
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle5, _rectangle3, _rectangle4);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // Only coded entities 2, 3 and 5 are passed; name-only entities 1 and 4 use
            // GetSingleSecurityRectangle.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[] {_chainEntity2, _chainEntity3,_chainEntity5});

            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
        }
    }
}
