/*
 * Draws a fourteen-box chain on a canvas: three name-only entities and eleven coded ones, placed
 * by static initializers that build each position from earlier entities. UpdateData sends the
 * coded entities to SetFuturesChain and then rebuilds every Border from its entity. SetCanvas
 * joins those Borders with single arrows, one-to-two, two-to-one and top two-to-one lines, so it
 * depends on UpdateData having run first. The seventh box is the hub of most links. Every field is
 * static, so the layout and Borders are shared by all instances.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class BlackMetal : IChainBase
    {
        /// <summary>
        /// This entity starts MarginTop*3 from the top, while _chainEntity2 sits at MarginTop. The
        /// first box therefore sits lower than the pair it links to.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain {SecurityName="原煤开采",Top = FuturesChain.MarginTop*3, Left = FuturesChain.MarginLeft};
        private static FuturesChain _chainEntity2 = new FuturesChain("ZC9999")
            { Top = FuturesChain.MarginTop, Left = _chainEntity1.Left+ FuturesChain.SingleRectangleWidth+FuturesChain.RectangleGap };
        /// <summary>
        /// This entity sits one RectangleHeight plus RectangleGap below _chainEntity2 in the same
        /// column.
        /// </summary>
        private static FuturesChain _chainEntity3 = new FuturesChain("jm9999")
            { Top = _chainEntity2.Top+FuturesChain.RectangleHeight+FuturesChain.RectangleGap, Left = _chainEntity2.Left };
        /// <summary>
        /// This entity goes back to MarginLeft and sits RectangleHeight plus MarginTop below
        /// _chainEntity3, starting a second row on the left.
        /// </summary>
        private static FuturesChain _chainEntity4 = new FuturesChain {SecurityName="原矿开发", Top = _chainEntity3.Top + FuturesChain.RectangleHeight+FuturesChain.MarginTop, Left = FuturesChain.MarginLeft};
        private static FuturesChain _chainEntity5 = new FuturesChain("i9999")
            { Top = _chainEntity4.Top, Left = _chainEntity4.Left+ FuturesChain.SingleRectangleWidth+FuturesChain.RectangleGap };
        private static FuturesChain _chainEntity6 = new FuturesChain("j9999")
            { Top = _chainEntity3.Top, Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap };
        /// <summary>
        /// This entity sits MarginTop lower than _chainEntity3 and one RectangleWidth plus
        /// RectangleGap right of _chainEntity6.
        /// </summary>
        private static FuturesChain _chainEntity7 = new FuturesChain{SecurityName="钢厂炼钢",Top = _chainEntity3.Top+FuturesChain.MarginTop, Left = _chainEntity6.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap};
        /// <summary>
        /// This entity and _chainEntity9 share _chainEntity2's Top and continue rightward, each one
        /// RectangleWidth plus RectangleGap past the previous box.
        /// </summary>
        private static FuturesChain _chainEntity8 = new FuturesChain("SF9999")
            { Top = _chainEntity2.Top, Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap};
        private static FuturesChain _chainEntity9 = new FuturesChain("SM9999")
            { Top = _chainEntity2.Top, Left = _chainEntity8.Left + FuturesChain.RectangleGap + FuturesChain.RectangleWidth };
        /// <summary>
        /// This column starts at MarginTop. _chainEntity11, _chainEntity12 and _chainEntity13 keep
        /// this Left and each drop RectangleHeight plus MarginTop below the previous box.
        /// </summary>
        private static FuturesChain _chainEntity10 = new FuturesChain("wr9999")
            { Top = FuturesChain.MarginTop, Left = _chainEntity9.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap};
        private static FuturesChain _chainEntity11 = new FuturesChain("rb9999")
            { Top = _chainEntity10.Top+FuturesChain.RectangleHeight+FuturesChain.MarginTop, Left = _chainEntity10.Left };
        private static FuturesChain _chainEntity12 = new FuturesChain("hc9999")
            { Top = _chainEntity11.Top+FuturesChain.RectangleHeight+FuturesChain.MarginTop, Left = _chainEntity10.Left };
        private static FuturesChain _chainEntity13 = new FuturesChain("ss9999")
            { Top = _chainEntity12.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop, Left = _chainEntity10.Left };
        /// <summary>
        /// This entity is level with _chainEntity13 and one RectangleWidth plus RectangleGap to its
        /// right. It is the only entity here that sets Width, to RectangleWidth.
        /// </summary>
        private static FuturesChain _chainEntity14 = new FuturesChain("ni9999")
            { Top = _chainEntity13.Top, Left = _chainEntity13.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap, Width=FuturesChain.RectangleWidth};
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
        public void SetCanvas(Canvas canvas)
        {
            // The first box fans out to the stacked second and third boxes with arrowheads at both
            // ends. The fourth box gets a single arrow to the fifth.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1, _rectangle2, _rectangle3, ArrowEnds.Both);
            DrawLine.ConnectTwoElementWithArrowLine(canvas,_rectangle4,_rectangle5,ArrowEnds.End,Direction.Right,Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle6, ArrowEnds.End, Direction.Right, Direction.Left);
            // The seventh box is passed first in both calls, with the sixth and fifth boxes and
            // then the eighth and ninth. The second call uses the top-side variant.
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle7,_rectangle6,_rectangle5,ArrowEnds.None);
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle7,_rectangle8,_rectangle9,ArrowEnds.None);
            // Each call pairs the seventh box with two neighbouring rows of the right column (10
            // and 11, 11 and 12, 12 and 13). The inner rows 11 and 12 therefore appear in two
            // calls each.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas,_rectangle7,_rectangle10,_rectangle11,ArrowEnds.Both);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle7, _rectangle11, _rectangle12, ArrowEnds.Both);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle7, _rectangle12, _rectangle13, ArrowEnds.Both);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle13, _rectangle14, ArrowEnds.End, Direction.Right, Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // Entities 1, 4 and 7 are name-only and left out here. They are drawn with
            // GetSingleSecurityRectangle below.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new[] { _chainEntity2,_chainEntity3,_chainEntity5,_chainEntity6,_chainEntity8,_chainEntity9,_chainEntity10,_chainEntity11,_chainEntity12,_chainEntity13,_chainEntity14 });
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity7, canvas);
            _rectangle8 = PlotRectangle.GetSecurtiyRectangle(_chainEntity8, canvas);
            _rectangle9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas);
            _rectangle10 = PlotRectangle.GetSecurtiyRectangle(_chainEntity10, canvas);
            _rectangle11 = PlotRectangle.GetSecurtiyRectangle(_chainEntity11, canvas);
            _rectangle12 = PlotRectangle.GetSecurtiyRectangle(_chainEntity12, canvas);
            _rectangle13 = PlotRectangle.GetSecurtiyRectangle(_chainEntity13, canvas);
            _rectangle14 = PlotRectangle.GetSecurtiyRectangle(_chainEntity14, canvas);
        }
    }
}
