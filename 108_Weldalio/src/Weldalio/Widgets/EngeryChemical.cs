/*
 * Lays out a fixed diagram of futures boxes on a WPF Canvas and links them with arrows. Each
 * _chainEntityN gets its position once, when the type initializes, from FuturesChain's layout
 * constants and from fields declared above it. UpdateData hands the entities built from a code
 * string to FuturesChain.SetFuturesChain, then rebuilds every Border through PlotRectangle into
 * static _rectangleN fields. SetCanvas reads those fields to draw the arrows, so UpdateData has to
 * run first. All fields are static, so every instance shares one set of positions and Borders.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using static Weldalio.Widgets.FuturesChain;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 烯烃产业链
    /// </summary>
    public class EngeryChemical : IChainBase
    {
        /// <summary>
        /// Static initializers run in declaration order, so each entity below can read the Top or
        /// Left of one declared earlier; moving a field above one it reads makes that read hit a
        /// null field during type initialization.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain("sc9999")
        {
            Top = RectangleGap,
            Left = MarginLeft
        };

        /// <summary>
        /// Column two starts at MarginTop, SmallerRectangleWidth + RectangleGap right of the first
        /// box; _chainEntity3, _chainEntity4 and _chainEntity14 each sit RectangleHeight +
        /// MarginTop * 2 below the one before.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("fu9999")
        {
            Top = MarginTop,
            Left = _chainEntity1.Left + SmallerRectangleWidth + RectangleGap,
        };

        /// <summary>
        /// Built with only SecurityName and no code, so it is left out of the SetFuturesChain array
        /// and drawn by GetSingleSecurityRectangle.
        /// </summary>
        private static FuturesChain _chainEntity3 = new FuturesChain()
        {
            SecurityName = "化工原料",
            Top = _chainEntity2.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity2.Left,
        };

        private static FuturesChain _chainEntity4 = new FuturesChain("bu9999")
        {
            Top = _chainEntity3.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity2.Left,
        };

        /// <summary>
        /// Declared after _chainEntity4 because it reads that Top; it lands at MarginTop + 3 ×
        /// (RectangleHeight + MarginTop * 2), the same Top as _chainEntity7, so the Right-to-Left
        /// arrow from _rectangle14 to _rectangle7 stays on one row.
        /// </summary>
        private static FuturesChain _chainEntity14 = new FuturesChain("pg9999")
        {
            Top = _chainEntity4.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity2.Left,
            Width = SmallerRectangleWidth,
        };

        /// <summary>
        /// Starts column three on _chainEntity2's row; _chainEntity13, _chainEntity6 and
        /// _chainEntity7 then step down from it in that order, so the numbers don't follow the
        /// vertical order.
        /// </summary>
        private static FuturesChain _chainEntity5 = new FuturesChain()
        {
            SecurityName = "丙烯",
            Top = _chainEntity2.Top,
            Left = _chainEntity2.Left + SmallerRectangleWidth + RectangleGap,
        };

        private static FuturesChain _chainEntity13 = new FuturesChain("eb9999")
        {
            Top = _chainEntity5.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity5.Left,
        };

        private static FuturesChain _chainEntity6 = new FuturesChain()
        {
            SecurityName = "乙烯",
            Top = _chainEntity13.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity5.Left,
        };

        private static FuturesChain _chainEntity7 = new FuturesChain("TA9999")
        {
            Top = _chainEntity6.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity5.Left,
        };

        /// <summary>
        /// Shares _chainEntity5's Top, so the arrow from _rectangle5 to _rectangle8 runs along one
        /// row.
        /// </summary>
        private static FuturesChain _chainEntity8 = new FuturesChain("pp9999")
        {
            Top = _chainEntity5.Top,
            Left = _chainEntity5.Left + SmallerRectangleWidth + MarginLeft * 2,
        };

        private static FuturesChain _chainEntity9 = new FuturesChain("l9999")
        {
            Top = _chainEntity8.Top,
            Left = _chainEntity8.Left + RectangleGap * 2 + SmallerRectangleWidth,
        };

        /// <summary>
        /// _chainEntity10 and then _chainEntity11 step down from _chainEntity9, giving the three
        /// boxes _rectangle6 fans out to in SetCanvas.
        /// </summary>
        private static FuturesChain _chainEntity10 = new FuturesChain("v9999")
        {
            Top = _chainEntity9.Top + RectangleHeight + MarginTop * 2,
            Left = _chainEntity9.Left
        };

        private static FuturesChain _chainEntity11 = new FuturesChain("eg9999")
        {
            Top = _chainEntity10.Top + MarginTop *2 + RectangleHeight,
            Left = _chainEntity9.Left
        };

        /// <summary>
        /// One row step below _chainEntity7, at MarginTop + 4 × (RectangleHeight + MarginTop * 2),
        /// the lowest row, with Left SmallerRectangleWidth past _chainEntity8.
        /// </summary>
        private static FuturesChain _chainEntity12 = new FuturesChain()
        {
            SecurityName = "聚酯",
            Top = _chainEntity7.Top + MarginTop *2 + RectangleHeight,
            Left = _chainEntity8.Left + SmallerRectangleWidth,
        };

        /// <summary>
        /// Borders numbered to match _chainEntityN; they stay null until UpdateData first runs, and
        /// each later call replaces them.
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
        private static Border _rectangle14;

        /// <summary>
        /// Before UpdateData has run, every field read here is still null.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            // The three calls from _rectangle1 take overlapping pairs (2,3), (3,4) and (4,14),
            // which together reach all four boxes of column two.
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
                _rectangle14);

            // The same pair pattern from _rectangle3 into column three skips _rectangle13, which
            // gets the two arrows at the end of the method instead.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle3, _rectangle5, _rectangle6);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,
                _rectangle3,
                _rectangle6,
                _rectangle7);

            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle14, _rectangle7, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle5, _rectangle8, end: ArrowEnds.End, startDirection: Direction.Right, endDirection: Direction.Left);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle6, _rectangle9, _rectangle10);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle6, _rectangle10, _rectangle11);

            // Both calls pass _rectangle12 with _rectangle7 and _rectangle11, the bottom boxes of
            // columns three and four.
            DrawLine.ConnectTopTwoWithPolyArrowLine(canvas, _rectangle12, _rectangle7, _rectangle11);
            DrawLine.ConnectThreePointWithPolyArrowLine(canvas, _rectangle12, _rectangle7, _rectangle11, Direction.Left);
            // _rectangle13 lies between _rectangle5 and _rectangle6 in the column, so one arrow
            // leaves _rectangle5's bottom and the other leaves _rectangle6's top, entering its
            // left corners.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle5, _rectangle13, end: ArrowEnds.End, startDirection: Direction.Bottom, endDirection: Direction.TopLeft);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle6, _rectangle13, end: ArrowEnds.End, startDirection: Direction.Top, endDirection: Direction.BottomLeft);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data,
            List<Security> securities, Security currentSecurity)
        {
            // The array lists exactly the entities built from a code string; name-only entities 3,
            // 5, 6 and 12 are left out, and a new coded box needs adding here to take part in this
            // call.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new FuturesChain[]{_chainEntity1,_chainEntity2,_chainEntity4,_chainEntity13,_chainEntity7,_chainEntity8,_chainEntity9,_chainEntity10,_chainEntity11, _chainEntity14});

            // Coded entities go through GetSecurtiyRectangle and name-only ones through
            // GetSingleSecurityRectangle; these rebuilds come after SetFuturesChain has been given
            // the same entities.
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(_chainEntity7, canvas);
            _rectangle8 = PlotRectangle.GetSecurtiyRectangle(_chainEntity8, canvas);
            _rectangle9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas);
            _rectangle10 = PlotRectangle.GetSecurtiyRectangle(_chainEntity10, canvas);
            _rectangle11 = PlotRectangle.GetSecurtiyRectangle(_chainEntity11, canvas);
            _rectangle12 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity12, canvas);
            _rectangle13 = PlotRectangle.GetSecurtiyRectangle(_chainEntity13, canvas);
            _rectangle14 = PlotRectangle.GetSecurtiyRectangle(_chainEntity14, canvas);
        }
    }
}
