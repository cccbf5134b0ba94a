using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DrawLineLib;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Diagram of one group box linked to two contract boxes stacked above and below it, to its
    /// right.
    /// </summary>
    public class PreciousMetal : IChainBase
    {
        private static readonly FuturesChain ChainEntity1 = new FuturesChain
        {
            SecurityName = "贵金属",
            Top = FuturesChain.MarginTop * 5,
            Left = FuturesChain.MarginLeft,
        };

        /// <summary>
        /// Two margins above the group box's top, in the next column: Top 30 when the group box is
        /// at 50.
        /// </summary>
        private static readonly FuturesChain ChainEntity2 = new FuturesChain("au9999")
        {
            Top = ChainEntity1.Top - FuturesChain.MarginTop * 2,
            Left = ChainEntity1.Left + FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap
        };

        /// <summary>
        /// One box height plus two margins below the group box's top, in the same column as the
        /// upper box: Top 95 when the group box is at 50.
        /// </summary>
        private static readonly FuturesChain ChainEntity3 = new FuturesChain("ag9999")
        {
            Top = ChainEntity1.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop * 2,
            Left = ChainEntity1.Left + FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap
        };

        private static Border _rectangle1;
        private static Border _rectangle2;
        private static Border _rectangle3;


        /// <summary>
        /// Uses the borders built by UpdateData, so UpdateData must run first or the arrows get
        /// unset borders.
        /// </summary>
        public void SetCanvas(Canvas canvas)
        {
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1, _rectangle2, _rectangle3,
                ArrowEnds.Both, ArrowEnds.None);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // Quote fields must be filled before the boxes are built, since each box is drawn from
            // the chain's current text.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, ChainEntity2, ChainEntity3);
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(ChainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(ChainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(ChainEntity3, canvas);
        }
    }
}
