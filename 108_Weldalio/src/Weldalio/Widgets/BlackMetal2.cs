/*
 * Draws a twelve-box chain on a canvas: four name-only entities and eight coded ones, positioned
 * by static initializers in declaration order. UpdateData passes the coded entities to
 * SetFuturesChain and then rebuilds all Borders. SetCanvas connects those Borders, so it must run
 * after UpdateData. The eighth box is the hub that gathers the middle boxes and fans out to the
 * right column. Every field is static and shared by all instances.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class BlackMetal2 : IChainBase
    {
        /// <summary>
        /// This entity starts RectangleGap from the top. _chainEntity2 sits one RectangleHeight
        /// plus RectangleGap below it at the same Left.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain {SecurityName="硅石",Top = FuturesChain.RectangleGap, Left = FuturesChain.MarginLeft};
        private static FuturesChain _chainEntity2 = new FuturesChain {SecurityName="兰炭",Top = _chainEntity1.Top+FuturesChain.RectangleHeight+FuturesChain.RectangleGap, Left = FuturesChain.MarginLeft};
        /// <summary>
        /// This entity uses MarginTop rather than RectangleGap below _chainEntity1, so its Top
        /// differs from _chainEntity2's whenever those two constants differ.
        /// </summary>
        private static FuturesChain _chainEntity3 = new FuturesChain("SF9999")
            { Top = _chainEntity1.Top+FuturesChain.RectangleHeight+FuturesChain.MarginTop, Left = _chainEntity1.Left+ FuturesChain.SingleRectangleWidth+FuturesChain.RectangleGap }; 
        /// <summary>
        /// Columns in the middle step right by SmallerRectangleWidth or SingleRectangleWidth plus
        /// two MarginLeft.
        /// </summary>
        private static FuturesChain _chainEntity4 = new FuturesChain {SecurityName="锰矿",Top = FuturesChain.MarginTop, Left = _chainEntity3.Left+FuturesChain.SmallerRectangleWidth+FuturesChain.MarginLeft*2};
        private static FuturesChain _chainEntity5 = new FuturesChain("j9999")
            { Top = FuturesChain.MarginTop, Left = _chainEntity4.Left + FuturesChain.SingleRectangleWidth + FuturesChain.MarginLeft * 2 };
        private static FuturesChain _chainEntity6 = new FuturesChain("SM9999")
            { Top = _chainEntity3.Top, Left = _chainEntity3.Left + FuturesChain.SmallerRectangleWidth + FuturesChain.MarginLeft * 2 };
        private static FuturesChain _chainEntity7 = new FuturesChain("i9999")
            { Top = _chainEntity5.Top, Left = _chainEntity5.Left + FuturesChain.SmallerRectangleWidth +FuturesChain.MarginLeft *2 };
        /// <summary>
        /// This entity sits RectangleHeight plus two MarginTop below _chainEntity6 and one column
        /// further right.
        /// </summary>
        private static FuturesChain _chainEntity8 = new FuturesChain {SecurityName="钢厂炼钢",Top = _chainEntity6.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop*2, Left = _chainEntity6.Left + FuturesChain.SmallerRectangleWidth+FuturesChain.MarginLeft*2 };
        /// <summary>
        /// This column is spaced two RectangleGap right of _chainEntity7, not the MarginLeft
        /// spacing used by the middle columns.
        /// </summary>
        private static FuturesChain _chainEntity9 = new FuturesChain("wr9999")
            { Top = FuturesChain.MarginTop, Left = _chainEntity7.Left + FuturesChain.SmallerRectangleWidth +FuturesChain.RectangleGap * 2 };
        /// <summary>
        /// Each row of this column drops RectangleHeight plus two MarginTop, and _chainEntity11 and
        /// _chainEntity12 reuse _chainEntity9's Left.
        /// </summary>
        private static FuturesChain _chainEntity10 = new FuturesChain("rb9999")
            { Top = _chainEntity9.Top + FuturesChain.MarginTop * 2 + FuturesChain.RectangleHeight, Left = _chainEntity9.Left };
        private static FuturesChain _chainEntity11 = new FuturesChain("hc9999")
            {Top = _chainEntity10.Top + FuturesChain.MarginTop * 2 + FuturesChain.RectangleHeight, Left = _chainEntity9.Left};
        private static FuturesChain _chainEntity12 = new FuturesChain("ss9999")
            {Top = _chainEntity11.Top + FuturesChain.MarginTop * 2 + FuturesChain.RectangleHeight, Left = _chainEntity9.Left};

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
        public void SetCanvas(Canvas canvas)
        {
            // The third box is passed first with the two name-only boxes on the left, with
            // ArrowEnds.None.
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle3, _rectangle1, _rectangle2, ArrowEnds.None);
            // In the top two-to-one calls the first Border is passed first and the other two after
            // it. The fifth box appears in the two calls that pass the sixth box and then the
            // eighth box first.
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle6,_rectangle4,_rectangle5,ArrowEnds.None);
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle8, _rectangle5, _rectangle7, ArrowEnds.None);
            // The eighth box is linked with the third and sixth boxes twice, first with the top
            // two-to-one line and then with ConnectThreePointWithPolyArrowLine, which takes no
            // ArrowEnds argument.
            DrawLine.ConnectTopTwoToOneWithPolyArrowLine(canvas, _rectangle8, _rectangle3, _rectangle6, ArrowEnds.None);
            DrawLine.ConnectThreePointWithPolyArrowLine(canvas,_rectangle8,_rectangle3,_rectangle6);
            // Each call pairs the eighth box with two neighbouring rows of the right column (9 and
            // 10, 10 and 11, 11 and 12). The middle rows therefore appear in two calls each.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle8, _rectangle9, _rectangle10, ArrowEnds.Both);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle8, _rectangle10, _rectangle11, ArrowEnds.Both);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle8, _rectangle11, _rectangle12, ArrowEnds.Both);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // Entities 1, 2, 4 and 8 have only a SecurityName and are left out here. They are
            // drawn with GetSingleSecurityRectangle below.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new[] { _chainEntity3,_chainEntity5,_chainEntity6,_chainEntity7,_chainEntity9,_chainEntity10,_chainEntity11,_chainEntity12 });
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(_chainEntity7, canvas);
            _rectangle8 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity8, canvas);
            _rectangle9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas);
            _rectangle10 = PlotRectangle.GetSecurtiyRectangle(_chainEntity10, canvas);
            _rectangle11 = PlotRectangle.GetSecurtiyRectangle(_chainEntity11, canvas);
            _rectangle12 = PlotRectangle.GetSecurtiyRectangle(_chainEntity12, canvas);
        }
    }
}
