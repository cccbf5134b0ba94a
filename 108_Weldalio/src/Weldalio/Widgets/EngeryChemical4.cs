/*
 * Draws one row of five boxes on a WPF Canvas, linked left to right by arrows. Positions are fixed
 * in static initializers. UpdateData feeds the four coded entities to SetFuturesChain and rebuilds
 * the Borders, which SetCanvas connects afterwards.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 合成橡胶产业链
    /// </summary>
    public class EngeryChemical4 : IChainBase
    {
        /// <summary>
        /// All five boxes share this Top, MarginTop * 4; each later Left adds the previous box's
        /// width plus MarginLeft * 2.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain("sc9999")
        {
            Top = MarginTop*4,
            Left = MarginLeft
        };
        /// <summary>
        /// Declared before _chainEntity2 because _chainEntity2 reads its Left; from left to right
        /// the row reads 1, 4, 2, 3, 5.
        /// </summary>
        private static FuturesChain _chainEntity4 = new FuturesChain("eb9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity1.Left + RectangleWidth + MarginLeft*2
        };
        private static FuturesChain _chainEntity2 = new FuturesChain()
        {
            SecurityName = "合成橡胶",
            Top = _chainEntity1.Top,
            Left = _chainEntity4.Left + RectangleWidth + MarginLeft*2
        };
        /// <summary>
        /// The step uses SingleRectangleWidth because the box to its left, _chainEntity2, is the
        /// name-only one.
        /// </summary>
        private static FuturesChain _chainEntity3 = new FuturesChain("ru9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity2.Left + SingleRectangleWidth + MarginLeft*2
        };
        private static FuturesChain _chainEntity5 = new FuturesChain("nr9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity3.Left + RectangleWidth + MarginLeft*2
        };
        /// <summary>
        /// Null until UpdateData runs.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        private static Border _rectangle4;
        private static Border _rectangle5;

        public void SetCanvas(Canvas canvas)
        {
            // The two links leading into _rectangle2 pass ArrowEnds.End, while the two after it
            // pass ArrowEnds.Both.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle4, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle4, _rectangle2, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle2, _rectangle3, ArrowEnds.Both, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle5, ArrowEnds.Both, startDirection: Direction.Right, endDirection: Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // Name-only _chainEntity2 is left out and drawn by GetSingleSecurityRectangle.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[] {_chainEntity1,_chainEntity4, _chainEntity3,_chainEntity5});

            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
        }
    }
}
