/*
 * Draws the stock index futures diagram: a group label box on the left, three contract boxes in a
 * middle column and three more in a right column, one per row. Box positions are computed once
 * from the FuturesChain constants and held in static fields, so every instance shares them.
 * UpdateData fills the six contract boxes from quotes and creates their Borders on the canvas.
 * SetCanvas then draws arrows between those Borders, so it needs UpdateData to have run first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DrawLineLib;

namespace Weldalio.Widgets
{
    public class StockIndex : IChainBase
    {
        /// <summary>
        /// Group box at Top 50, Left 10; it is not passed to SetFuturesChain, so it keeps its fixed
        /// label.
        /// </summary>
        private static readonly FuturesChain ChainEntity1 = new FuturesChain
        {
            SecurityName = "股指期货",
            Top = FuturesChain.MarginTop * 5,
            Left = FuturesChain.MarginLeft
        };

        /// <summary>
        /// One row above the group box: Top 50 - 25 - 20 = 5, Left 10 + 60 + 50 = 120. Static
        /// initializers run in textual order, so ChainEntity1 must be declared before this.
        /// </summary>
        private static readonly FuturesChain ChainEntity2 = new FuturesChain("IF9999")
        {
            Top = ChainEntity1.Top - FuturesChain.RectangleHeight - FuturesChain.MarginTop * 2,
            Left = ChainEntity1.Left + FuturesChain.SingleRectangleWidth + FuturesChain.RectangleGap
        };

        private static readonly FuturesChain ChainEntity3 = new FuturesChain("IC9999")
        {
            Top = ChainEntity1.Top,
            Left = ChainEntity2.Left
        };

        /// <summary>
        /// One row below the group box: Top 50 + 25 + 20 = 95.
        /// </summary>
        private static readonly FuturesChain ChainEntity4 = new FuturesChain("IH9999")
        {
            Top = ChainEntity1.Top + FuturesChain.RectangleHeight + FuturesChain.MarginTop * 2,
            Left = ChainEntity2.Left
        };

        /// <summary>
        /// Right column at Left 120 + 160 + 50 = 330, on the same row as ChainEntity2.
        /// </summary>
        private static readonly FuturesChain ChainEntity5 = new FuturesChain("1B0300")
        {
            Top = ChainEntity2.Top,
            Left = ChainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };

        private static readonly FuturesChain ChainEntity6 = new FuturesChain("1B0905")
        {
            Top = ChainEntity3.Top,
            Left = ChainEntity5.Left
        };

        private static readonly FuturesChain ChainEntity7 = new FuturesChain("1B0016")
        {
            Top = ChainEntity4.Top,
            Left = ChainEntity6.Left
        };

        /// <summary>
        /// Replaced on every UpdateData call; SetCanvas reads whichever Borders the last call
        /// created.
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
            // The group box fans out to the top and middle boxes, then to the middle and bottom
            // boxes; the middle box is drawn as the shared target of both lines.
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1, _rectangle2, _rectangle3,
                ArrowEnds.Both, ArrowEnds.None);
            DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, _rectangle1, _rectangle3, _rectangle4,
                ArrowEnds.Both, ArrowEnds.None);
            // Each middle-column box points right to the box on its row, with the arrowhead at the
            // right-hand end.
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle2, _rectangle5, ArrowEnds.End, Direction.Right,
                Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle3, _rectangle6, ArrowEnds.End, Direction.Right,
                Direction.Left);
            DrawLine.ConnectTwoElementWithArrowLine(canvas, _rectangle4, _rectangle7, ArrowEnds.End, Direction.Right,
                Direction.Left);
        }

        public void UpdateData(Canvas canvas, Dictionary<string, Dictionary<Field, object>> data, List<Security> securities, Security currentSecurity)
        {
            // Only the six contract boxes take quote data; their order here does not affect
            // layout.
            FuturesChain.SetFuturesChain(currentSecurity, securities, data, ChainEntity2, ChainEntity3, ChainEntity4,
                 ChainEntity5, ChainEntity6, ChainEntity7);
            _rectangle1 = PlotRectangle.GetSingleSecurityRectangle(ChainEntity1, canvas);
            _rectangle2 = PlotRectangle.GetSecurtiyRectangle(ChainEntity2, canvas);
            _rectangle3 = PlotRectangle.GetSecurtiyRectangle(ChainEntity3, canvas);
            _rectangle4 = PlotRectangle.GetSecurtiyRectangle(ChainEntity4, canvas);
            _rectangle5 = PlotRectangle.GetSecurtiyRectangle(ChainEntity5, canvas);
            _rectangle6 = PlotRectangle.GetSecurtiyRectangle(ChainEntity6, canvas);
            _rectangle7 = PlotRectangle.GetSecurtiyRectangle(ChainEntity7, canvas);
        }
    }
}
