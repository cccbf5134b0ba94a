/*
 * Draws a name-only box above a row of six coded boxes on a WPF Canvas, with arrows down to each.
 * Positions are fixed once in static initializers, each Left built from an earlier field.
 * UpdateData feeds the six coded entities to SetFuturesChain and rebuilds all seven Borders into
 * static fields. SetCanvas joins those fields, so it depends on UpdateData running first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 有色金属产业链
    /// </summary>
    public class NonFerrousMetal : IChainBase
    {
        /// <summary>
        /// Starts the row at Top = RectangleHeight * 3; from left to right the row reads 3, 2, 4,
        /// 5, 6, 7, each Left TwoElementWidth + MarginLeft past the previous one.
        /// </summary>
        private static FuturesChain _chainEntity3 = new FuturesChain("al9999")
        {
            Top = RectangleHeight *3,
            Left = MarginLeft,
            Width = TwoElementWidth
        };
        private static FuturesChain _chainEntity2 = new FuturesChain("cu9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity3.Left + TwoElementWidth + MarginLeft,
            Width = TwoElementWidth
        };
        private static FuturesChain _chainEntity4 = new FuturesChain("ni9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity2.Left + TwoElementWidth + MarginLeft,
            Width = TwoElementWidth
        };
        /// <summary>
        /// Top = _chainEntity4.Top − RectangleHeight * 2, which works out to RectangleHeight, two
        /// box heights above the row; its Left is MarginLeft / 2 short of _chainEntity5's, which
        /// starts from the same _chainEntity4.Left + TwoElementWidth.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain()
        {
            SecurityName = "有色金属",
            Top = _chainEntity4.Top - RectangleHeight *2,
            Left = _chainEntity4.Left + TwoElementWidth + MarginLeft/2,
        };

        /// <summary>
        /// Unlike the other entities this field is public, so code outside the class can reach the
        /// same shared instance that UpdateData uses.
        /// </summary>
        public static FuturesChain _chainEntity5 = new FuturesChain("pb9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity4.Left + TwoElementWidth + MarginLeft,
            Width = TwoElementWidth
        };
        private static FuturesChain _chainEntity6 = new FuturesChain("zn9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity5.Left + TwoElementWidth + MarginLeft,
            Width = TwoElementWidth
        };
        private static FuturesChain _chainEntity7 = new FuturesChain("sn9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity6.Left + TwoElementWidth + MarginLeft,
            Width = TwoElementWidth
        };
        /// <summary>
        /// Null until UpdateData runs.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        private static Border _rectangle4;
        private static Border _rectangle5;
        private static Border _rectangle6;
        private static Border _rectangle7;


        public void SetCanvas(Canvas canvas)
        {
            // Five calls walk the overlapping pairs (2,3) through (6,7) by number, reaching all
            // six row boxes from _rectangle1; the first pair covers the two leftmost boxes, which
            // sit in the order 3 then 2.
            DrawLine.ConnectOneToBottomTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle2,
                _rectangle3);
            DrawLine.ConnectOneToBottomTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle3,
                _rectangle4);
            DrawLine.ConnectOneToBottomTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle4,
                _rectangle5);
            DrawLine.ConnectOneToBottomTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle5,
                _rectangle6);
            DrawLine.ConnectOneToBottomTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle6,
                _rectangle7);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // All six row entities are coded; only the name-only _chainEntity1 is left out and
            // drawn by GetSingleSecurityRectangle.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[] {_chainEntity2,_chainEntity3,_chainEntity4,_chainEntity5,_chainEntity6,_chainEntity7});

            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2,canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3,canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4,canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5,canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6,canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(_chainEntity7,canvas);
        }
    }
}
