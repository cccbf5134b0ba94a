/*
 * Lays out two coded chain entities side by side at fixed canvas positions and joins them with one
 * arrow from the left box to the right box. UpdateData builds the Border fields from the entities,
 * and SetCanvas draws the arrow between them. SetCanvas must therefore run after UpdateData, since
 * the Borders are null until then. All fields are static, so every instance shares the same layout
 * and Borders.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class AgricultureProduce7 : IChainBase
    {
        private static FuturesChain _chainEntity1 = new FuturesChain("c9999")
            { Top = FuturesChain.MarginTop * 6, Left = FuturesChain.SmallerRectangleWidth, FontSize = 14, Width = FuturesChain.TwoElementWidth };
        /// <summary>
        /// This entity shares the first entity's Top. Its Left adds one RectangleWidth plus
        /// RectangleGap to the first entity's Left, so the second box starts to the right of the
        /// first.
        /// </summary>
        private static FuturesChain _chainEntity2 = new FuturesChain("cs9999")
            { Top = _chainEntity1.Top, Left = _chainEntity1.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap, FontSize = 14, Width = FuturesChain.TwoElementWidth };


        private static Border _rectangle1;
        private static Border _rectangle2;
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle1, _rectangle2, ArrowEnds.End, Direction.Right, Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // The entities go through SetFuturesChain before the rectangles are built, so each
            // Border is built from an entity that SetFuturesChain has already processed.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, new[] { _chainEntity1, _chainEntity2 });
            _rectangle1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(_chainEntity2, canvas);
        }
    }
}
