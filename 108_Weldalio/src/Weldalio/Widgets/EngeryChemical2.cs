/*
 * Draws a second fixed chain diagram on a WPF Canvas. A name-only box on the left feeds a column
 * of coded boxes, and that column links right to further boxes and up to a top row. Positions are
 * fixed once in static initializers from FuturesChain's layout constants and earlier fields.
 * UpdateData feeds the coded entities to SetFuturesChain and rebuilds every Border into static
 * fields, which SetCanvas then connects, so the two must run in that order. Because everything is
 * static, all instances share it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 煤炭、甲醇产业链
    /// </summary>
    public class EngeryChemical2 : IChainBase
    {
        /// <summary>
        /// Placed MarginTop * 8 down on the left edge; later Left sums count its width as
        /// SingleRectangleWidth.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain()
        {
            SecurityName = "煤炭",
            Top = MarginTop*8,
            Left = MarginLeft
        };
        /// <summary>
        /// _chainEntity3, _chainEntity4 and _chainEntity12 each sit RectangleHeight + MarginTop * 3
        /// below the one before, so _chainEntity12 ends three steps below this box.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("eg9999")
        {
            Top = RectangleGap,
            Left = _chainEntity1.Left + SingleRectangleWidth + RectangleGap
        };
        private static FuturesChain _chainEntity3 = new FuturesChain("MA9999")
        {
            Top = _chainEntity2.Top + RectangleHeight + MarginTop * 3,
            Left = _chainEntity2.Left
        };
        private static FuturesChain _chainEntity4 = new FuturesChain("j9999")
        {
            Top = _chainEntity3.Top + RectangleHeight + MarginTop * 3,
            Left = _chainEntity2.Left
        };
        private static FuturesChain _chainEntity12 = new FuturesChain("jm9999")
        {
            Top = _chainEntity4.Top + RectangleHeight + MarginTop * 3,
            Left = _chainEntity2.Left
        };
        /// <summary>
        /// Shares _chainEntity12's Top, so the arrow from _rectangle12's right side to this box is
        /// level.
        /// </summary>
        private static FuturesChain _chainEntity13 = new FuturesChain("eb9999")
        {
            Top = _chainEntity12.Top,
            Left = _chainEntity2.Left + RectangleWidth + MarginLeft * 2
        };
        /// <summary>
        /// On _chainEntity3's row, RectangleWidth + RectangleGap to its right; _chainEntity6 and
        /// then _chainEntity5 continue the row rightward, each declared after the box whose Left it
        /// reads.
        /// </summary>
        private static FuturesChain _chainEntity7 = new FuturesChain()
        {
            SecurityName = "乙烯",
            Top = _chainEntity3.Top,
            Left = _chainEntity3.Left + RectangleWidth + RectangleGap
        };
        private static FuturesChain _chainEntity6 = new FuturesChain()
        {
            SecurityName = "化工原料",
            Top = _chainEntity7.Top,
            Left = _chainEntity7.Left + RectangleWidth + RectangleGap
        };
        private static FuturesChain _chainEntity5 = new FuturesChain("sc9999")
        {
            Top = _chainEntity6.Top,
            Left = _chainEntity6.Left + SingleRectangleWidth + RectangleGap
        };
        /// <summary>
        /// _chainEntity2.Left + RectangleGap + RectangleWidth equals _chainEntity7.Left because
        /// _chainEntity3.Left is _chainEntity2.Left, so this box stands directly above
        /// _chainEntity7.
        /// </summary>
        private static FuturesChain _chainEntity8 = new FuturesChain("l9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity2.Left + RectangleGap + RectangleWidth
        };
        private static FuturesChain _chainEntity9 = new FuturesChain("v9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity8.Left + RectangleWidth + RectangleGap
        };
        /// <summary>
        /// Left = _chainEntity2.Left + SmallerRectangleWidth / 2 − SingleRectangleWidth / 2 puts
        /// this box's centre at _chainEntity2.Left + SmallerRectangleWidth / 2.
        /// </summary>
        private static FuturesChain _chainEntity10 = new FuturesChain()
        {
            SecurityName = "聚酯",
            Top = MarginTop,
            Left = _chainEntity2.Left + SmallerRectangleWidth / 2 - SingleRectangleWidth / 2
        };
        /// <summary>
        /// Same Top as _chainEntity10 and same Left as _chainEntity8, so the arrow into
        /// _rectangle10's right side stays on one row.
        /// </summary>
        private static FuturesChain _chainEntity11 = new FuturesChain("TA9999")
        {
            Top = MarginTop,
            Left = _chainEntity8.Left
        };
        /// <summary>
        /// Borders numbered to match _chainEntityN; they stay null until UpdateData first runs.
        /// </summary>
        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        private static Border _rectangle4;
        private static Border _rectangle5;
        private static Border _rectangle6;
        private static Border _rectangle7;
        private static Border _rectangle8;
        private static Border _rectangle9;
        private static Border _rectangle10;
        private static Border _rectangle11;
        private static Border _rectangle12;
        private static Border _rectangle13;

        public void SetCanvas(Canvas canvas)
        {
            // Overlapping pairs (2,3), (3,4) and (4,12) let _rectangle1 reach the whole column.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle2,
                _rectangle3);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle3,
                _rectangle4);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle1,
                _rectangle4,
                _rectangle12);

            // _rectangle5 to _rectangle6 to _rectangle7 run leftward along one row, _rectangle3
            // enters _rectangle7 from its left, and _rectangle4 points up into _rectangle3; these
            // calls leave end at DrawLine's default.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle5, _rectangle6, startDirection: Direction.Left, endDirection: Direction.Right);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle6, _rectangle7, startDirection: Direction.Left, endDirection: Direction.Right);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle7, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle4, _rectangle3, startDirection: Direction.Top, endDirection: Direction.Bottom);

            // _rectangle7 is paired with (2,8) and then (8,9), the three coded boxes of the second
            // row from the top.
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle7, _rectangle2, _rectangle8);
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle7, _rectangle8, _rectangle9);

            // Unlike the other calls here, this one sets end, to ArrowEnds.Start.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle10, _rectangle2, end: ArrowEnds.Start, startDirection: Direction.Bottom, endDirection: Direction.TopLeft);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle11, _rectangle10, startDirection: Direction.Left, endDirection: Direction.Right);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle12, _rectangle13, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle7, _rectangle13, startDirection: Direction.Bottom, endDirection: Direction.TopLeft);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // The array holds exactly the coded entities; name-only entities 1, 6, 7 and 10 are
            // left out and drawn with GetSingleSecurityRectangle below.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data,
                new FuturesChain[]
                {
                    _chainEntity2,_chainEntity3,_chainEntity4, _chainEntity12, _chainEntity13,
                    _chainEntity5,_chainEntity8,_chainEntity9,_chainEntity11
                });

            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity7, canvas);
            _rectangle8 = PlotRectangle.GetSecurtiyRectangle(_chainEntity8, canvas);
            _rectangle9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas);
            _rectangle10 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity10, canvas);
            _rectangle11 = PlotRectangle.GetSecurtiyRectangle(_chainEntity11, canvas);
            _rectangle12 = PlotRectangle.GetSecurtiyRectangle(_chainEntity12, canvas);
            _rectangle13 = PlotRectangle.GetSecurtiyRectangle(_chainEntity13, canvas);
        }
    }
}
