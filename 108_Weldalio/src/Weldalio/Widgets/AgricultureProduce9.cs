/*
 * Places ten chain entities on a canvas, eight coded and two name-only, and joins them with lines.
 * The lines centre on the sixth entity and on the third. Positions are fixed once by static
 * initializers, each built from an earlier entity, so the order of declaration matters. UpdateData
 * refreshes the coded entities through SetFuturesChain and rebuilds every Border. SetCanvas then
 * draws between those Borders, so it must follow UpdateData. All fields are static and shared by
 * every instance.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class AgricultureProduce9 : IChainBase
    {
        /// <summary>
        /// Declared before _chainEntity1 because static initializers run in textual order, and
        /// _chainEntity1 and _chainEntity3 read this entity's Left. If they came first, they would
        /// dereference a null field while the type initializes.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("sc9999")
            { Top = FuturesChain.RectangleHeight*2 +FuturesChain.MarginTop*3, Left = FuturesChain.MarginLeft };
        /// <summary>
        /// Sits half a RectangleWidth right of _chainEntity2, and _chainEntity3 adds a further two
        /// MarginLeft to the same offset, so the two name-only boxes are staggered.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain {SecurityName="天然气", Top = FuturesChain.MarginTop*3, Left = _chainEntity2.Left + FuturesChain.RectangleWidth/2};
        private static FuturesChain _chainEntity3 = new FuturesChain{SecurityName="煤炭", Top=_chainEntity2.Top+FuturesChain.RectangleHeight + FuturesChain.RectangleGap, Left = _chainEntity2.Left+FuturesChain.RectangleWidth/2+FuturesChain.MarginLeft*2};
        /// <summary>
        /// This entity sits one RectangleHeight plus MarginTop above _chainEntity3's Top, and
        /// _chainEntity5 steps the same amount down again, so _chainEntity5 shares _chainEntity3's
        /// Top.
        /// </summary>
        private static FuturesChain _chainEntity4 = new FuturesChain("ZC9999")
            {Top = _chainEntity3.Top-FuturesChain.RectangleHeight-FuturesChain.MarginTop, Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap};
        private static FuturesChain _chainEntity5 = new FuturesChain("jm9999")
            { Top = _chainEntity4.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop, Left = _chainEntity4.Left };
        /// <summary>
        /// This entity takes _chainEntity2's Top but builds its Left from _chainEntity1, one
        /// RectangleWidth plus RectangleGap further right.
        /// </summary>
        private static FuturesChain _chainEntity6 = new FuturesChain("UR9999")
            { Top = _chainEntity2.Top, Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap };
        /// <summary>
        /// This column starts one step of RectangleHeight plus MarginTop above _chainEntity6. Each
        /// later entity adds the same step, so _chainEntity8 lands on _chainEntity6's Top, and
        /// _chainEntity9 and _chainEntity10 lie one and two steps below it.
        /// </summary>
        private static FuturesChain _chainEntity7 = new FuturesChain("c9999")
            {Top = _chainEntity6.Top - FuturesChain.RectangleHeight - FuturesChain.MarginTop, Left = _chainEntity6.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap};
        private static FuturesChain _chainEntity8 = new FuturesChain("RI9999")
            { Top = _chainEntity7.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop, Left = _chainEntity6.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap };
        private static FuturesChain _chainEntity9 = new FuturesChain("LR9999")
            { Top = _chainEntity8.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop, Left = _chainEntity6.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap };
        private static FuturesChain _chainEntity10 = new FuturesChain("JR9999")
            { Top = _chainEntity9.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop, Left = _chainEntity6.Left+FuturesChain.RectangleWidth+FuturesChain.RectangleGap };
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
        public void SetCanvas(Canvas canvas)
        {
            // The sixth box is passed first in both calls, with the first and second boxes and
            // then the second and third, all with ArrowEnds.None. The second box therefore appears
            // in two calls.
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle6,_rectangle1,_rectangle2,ArrowEnds.None);
            DrawLine.ConnectTwoToOneWithPolyArrowLine(canvas, _rectangle6, _rectangle2, _rectangle3, ArrowEnds.None);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle3, _rectangle4, _rectangle5, ArrowEnds.Both);
            // The four stacked boxes are joined to the sixth box in two pairs, the outer rows (7
            // and 10) and the inner rows (8 and 9), with arrowheads at both ends.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle6, _rectangle7, _rectangle10, ArrowEnds.Both);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle6, _rectangle8, _rectangle9, ArrowEnds.Both);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // Only the coded entities are passed. _chainEntity1 and _chainEntity3 carry just a
            // SecurityName and are drawn with GetSingleSecurityRectangle below.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new[] { _chainEntity2,_chainEntity4,_chainEntity5,_chainEntity6,_chainEntity7,_chainEntity8,_chainEntity9,_chainEntity10 });
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(_chainEntity7, canvas);
            _rectangle8 = PlotRectangle.GetSecurtiyRectangle(_chainEntity8, canvas);
            _rectangle9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas);
            _rectangle10 = PlotRectangle.GetSecurtiyRectangle(_chainEntity10, canvas);
        }
    }
}
