/*
 * Draws one name-only entity on the left, linked by arrows with heads at both ends to two coded
 * entities stacked to its right, one above it and one below. UpdateData passes only the coded pair
 * to SetFuturesChain. It then builds all three Borders, which SetCanvas later connects, so
 * SetCanvas needs UpdateData to have run first.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
   public class AgricultureProduce8: IChainBase
    {
        /// <summary>
        /// This entity has a SecurityName but no code, so it is left out of the SetFuturesChain
        /// array and drawn with GetSingleSecurityRectangle.
        /// </summary>
        private static FuturesChain _chainEntity1 = new FuturesChain{SecurityName="木材",Top = FuturesChain.MarginTop *5, Left = FuturesChain.SmallerRectangleWidth};
        /// <summary>
        /// This entity sits two MarginTop above the first one, while the third sits RectangleHeight
        /// plus two MarginTop below the first one's Top, so the pair straddles the name-only box.
        /// Both start SingleRectangleWidth plus RectangleGap to its right.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("fb9999")
            { Top = _chainEntity1.Top-FuturesChain.MarginTop *2, Left = _chainEntity1.Left + FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap, Width = FuturesChain.TwoElementWidth };
        private static FuturesChain _chainEntity3 = new FuturesChain("bb9999")
            { Top = _chainEntity1.Top+FuturesChain.RectangleHeight+FuturesChain.MarginTop*2, Left = _chainEntity1.Left + FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap, Width = FuturesChain.TwoElementWidth };


        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;
        public void SetCanvas(Canvas canvas)
        {
            // The left box is passed first and the two stacked boxes after it.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1,_rectangle2,_rectangle3,ArrowEnds.Both);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new[] { _chainEntity2, _chainEntity3 });
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity1,canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas);
        }
    }
}
