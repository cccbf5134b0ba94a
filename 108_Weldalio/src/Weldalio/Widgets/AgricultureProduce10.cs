/*
 * Draws a fixed diagram of ten futures boxes on a WPF Canvas and keeps eight of them filled with
 * prices. The box layouts are static FuturesChain objects, so every instance of the class shares
 * them, and SetData writes quote data into the eight boxes that carry a contract code. UpdateData
 * has two modes. A non-push call builds the boxes and arrows and stores each box's price and
 * price-difference TextBlocks through out parameters. Push calls only rewrite those stored
 * TextBlocks, so a push before any full draw works with TextBlock fields that are still null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class AgricultureProduce10 : IChainBase
    {
        /// <summary>
        /// Positions come from FuturesChain spacing constants and from earlier entities. Static
        /// initializers run in declaration order, so each entity must be declared after every
        /// entity it reads; moving _chainEntity3 above _chainEntity1 would read a null field while
        /// the type initializes. This box sits at MarginLeft, eight top margins down.
        /// </summary>
        private static readonly FuturesChain _chainEntity1 = new FuturesChain("PK9999")
        {
            Top = FuturesChain.MarginTop * 8,
            Left = FuturesChain.MarginLeft
        };

        /// <summary>
        /// Created with a display name instead of a code, like _chainEntity7. It is drawn as a
        /// plain box in UpdateData, gets no price TextBlocks and is left out of SetData. Left =
        /// RectangleWidth + RectangleGap puts it one column right of _chainEntity1, and it sits six
        /// top margins higher.
        /// </summary>
        private static readonly FuturesChain _chainEntity2 = new FuturesChain
        {
            SecurityName = "花生油",
            Top = FuturesChain.MarginTop * 2,
            Left = FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };

        private static readonly FuturesChain _chainEntity3 = new FuturesChain("p9999")
        {
            Top = _chainEntity1.Top,
            Left = _chainEntity2.Left
        };

        private static readonly FuturesChain _chainEntity4 = new FuturesChain("y9999")
        {
            Top = _chainEntity2.Top,
            Left = _chainEntity2.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };

        /// <summary>
        /// Same row as _chainEntity3, whose Left equals _chainEntity2.Left, so this works out to
        /// 2·RectangleWidth + 2·RectangleGap, the same column as _chainEntity4 above it.
        /// </summary>
        private static readonly FuturesChain _chainEntity5 = new FuturesChain("OI9999")
        {
            Top = _chainEntity3.Top,
            Left = _chainEntity3.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };

        /// <summary>
        /// Offset down and right from _chainEntity5: Top = 9·MarginTop + RectangleGap and Left =
        /// 2·RectangleWidth + 3·RectangleGap; _chainEntity8 and _chainEntity9 reuse this Left.
        /// </summary>
        private static readonly FuturesChain _chainEntity6 = new FuturesChain("m9999")
        {
            Top = _chainEntity5.Top + FuturesChain.RectangleGap + FuturesChain.MarginTop,
            Left = _chainEntity5.Left + FuturesChain.RectangleGap
        };

        private static readonly FuturesChain _chainEntity7 = new FuturesChain
        {
            SecurityName = "花生饲料",
            Top = _chainEntity5.Top + FuturesChain.RectangleGap * 2,
            Left = _chainEntity2.Left
        };

        /// <summary>
        /// Starting from _chainEntity7's Top of 8·MarginTop + 2·RectangleGap, adding a gap and
        /// subtracting a margin gives 7·MarginTop + 3·RectangleGap.
        /// </summary>
        private static readonly FuturesChain _chainEntity8 = new FuturesChain("RM9999")
        {
            Top = _chainEntity7.Top + FuturesChain.RectangleGap - FuturesChain.MarginTop,
            Left = _chainEntity6.Left
        };

        private static readonly FuturesChain _chainEntity9 = new FuturesChain("lh9999")
        {
            Top = _chainEntity7.Top,
            Left = _chainEntity6.Left
        };

        /// <summary>
        /// _chainEntity9 and this entity take _chainEntity7's Top, so the three form one row; this
        /// one is a further column right, at 3·RectangleWidth + 4·RectangleGap.
        /// </summary>
        private static readonly FuturesChain _chainEntity10 = new FuturesChain("c9999")
        {
            Top = _chainEntity9.Top,
            Left = _chainEntity9.Left + FuturesChain.RectangleWidth + FuturesChain.RectangleGap
        };

        /// <summary>
        /// Assigned only through the out parameters in the non-push branch of UpdateData and read
        /// back on push updates; each suffix matches the _chainEntity it shows, and entities 2 and
        /// 7 have none.
        /// </summary>
        private TextBlock _recPriceTbk1;
        private TextBlock _recPriceDiffTbk1;
        private TextBlock _recPriceTbk3;
        private TextBlock _recPriceDiffTbk3;
        private TextBlock _recPriceTbk4;
        private TextBlock _recPriceDiffTbk4;
        private TextBlock _recPriceTbk5;
        private TextBlock _recPriceDiffTbk5;
        private TextBlock _recPriceTbk6;
        private TextBlock _recPriceDiffTbk6;
        private TextBlock _recPriceTbk8;
        private TextBlock _recPriceDiffTbk8;
        private TextBlock _recPriceTbk9;
        private TextBlock _recPriceDiffTbk9;
        private TextBlock _recPriceTbk10;
        private TextBlock _recPriceDiffTbk10;

        /// <summary>
        /// Passes the security and quote dictionary to FuturesChain.SetFuturesChain with the eight
        /// coded entities; because the entities are static, the data is visible to every instance
        /// of this class.
        /// </summary>
        public void SetData(Dictionary<Field, object> data, Security currentSecurity)
        {
            FuturesChain.SetFuturesChain(currentSecurity, data, new[]
            {
                _chainEntity1,
                _chainEntity3,
                _chainEntity4,
                _chainEntity5,
                _chainEntity6,
                _chainEntity8,
                _chainEntity9,
                _chainEntity10
            });
        }

        /// <summary>
        /// isPush picks between refreshing stored TextBlocks and building the whole diagram; only
        /// the build branch uses the canvas.
        /// </summary>
        public void UpdateData(Canvas canvas, bool isPush = false)
        {
            if (isPush)
            {
                PlotRectangle.UpdateRectangleData(_recPriceTbk1, _recPriceDiffTbk1, _chainEntity1);
                PlotRectangle.UpdateRectangleData(_recPriceTbk3, _recPriceDiffTbk3, _chainEntity3);
                PlotRectangle.UpdateRectangleData(_recPriceTbk4, _recPriceDiffTbk4, _chainEntity4);
                PlotRectangle.UpdateRectangleData(_recPriceTbk5, _recPriceDiffTbk5, _chainEntity5);
                PlotRectangle.UpdateRectangleData(_recPriceTbk6, _recPriceDiffTbk6, _chainEntity6);
                PlotRectangle.UpdateRectangleData(_recPriceTbk8, _recPriceDiffTbk8, _chainEntity8);
                PlotRectangle.UpdateRectangleData(_recPriceTbk9, _recPriceDiffTbk9, _chainEntity9);
                PlotRectangle.UpdateRectangleData(_recPriceTbk10, _recPriceDiffTbk10, _chainEntity10);
            }
            else
            {
                // Each call takes the canvas and returns the box element used below as a line
                // endpoint; its out parameters overwrite the stored TextBlock fields that the push
                // branch reads.
                var rectangleEntity1 = PlotRectangle.GetSecurtiyRectangle(_chainEntity1, canvas,
                    out _recPriceTbk1, out _recPriceDiffTbk1);
                var rectangleEntity2 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity2, canvas);
                var rectangleEntity3 = PlotRectangle.GetSecurtiyRectangle(_chainEntity3, canvas,
                    out _recPriceTbk3, out _recPriceDiffTbk3);
                var rectangleEntity4 = PlotRectangle.GetSecurtiyRectangle(_chainEntity4, canvas,
                    out _recPriceTbk4, out _recPriceDiffTbk4);
                var rectangleEntity5 = PlotRectangle.GetSecurtiyRectangle(_chainEntity5, canvas,
                    out _recPriceTbk5, out _recPriceDiffTbk5);
                var rectangleEntity6 = PlotRectangle.GetSecurtiyRectangle(_chainEntity6, canvas,
                    out _recPriceTbk6, out _recPriceDiffTbk6);
                var rectangleEntity7 = PlotRectangle.GetSingleSecurityRectangle(_chainEntity7, canvas);
                var rectangleEntity8 = PlotRectangle.GetSecurtiyRectangle(_chainEntity8, canvas,
                    out _recPriceTbk8, out _recPriceDiffTbk8);
                var rectangleEntity9 = PlotRectangle.GetSecurtiyRectangle(_chainEntity9, canvas,
                    out _recPriceTbk9, out _recPriceDiffTbk9);
                var rectangleEntity10 = PlotRectangle.GetSecurtiyRectangle(_chainEntity10, canvas,
                    out _recPriceTbk10, out _recPriceDiffTbk10);

                // One poly-line call links _chainEntity1 to both name-only boxes 2 and 7. The
                // other calls link pairs, with Direction arguments matching the layout: Right/Left
                // toward a box further right, Bottom/Top toward a box below.
                DrawLine.ConnectOneToTwoWithPolyArrowLine(canvas, rectangleEntity1, rectangleEntity2, rectangleEntity7,
                    ArrowEnds.Both, ArrowEnds.None);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity2, rectangleEntity4, ArrowEnds.Both,
                    Direction.Right, Direction.Left);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity2, rectangleEntity3, ArrowEnds.Both,
                    Direction.Bottom, Direction.Top);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity3, rectangleEntity5, ArrowEnds.Both,
                    Direction.Right, Direction.Left);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity4, rectangleEntity5, ArrowEnds.Both,
                    Direction.Bottom, Direction.Top);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity7, rectangleEntity6, ArrowEnds.Both,
                    Direction.Right, Direction.Left);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity7, rectangleEntity8, ArrowEnds.Both,
                    Direction.Right, Direction.Left);
                // The three links from _chainEntity9 pass ArrowEnds.Start instead of Both, and
                // _chainEntity9 is the first element in each.
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity9, rectangleEntity6, ArrowEnds.Start,
                    Direction.Top, Direction.Bottom);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity9, rectangleEntity8, ArrowEnds.Start,
                    Direction.Bottom, Direction.Top);
                DrawLine.ConnectTwoElementWithArrowLine(canvas, rectangleEntity9, rectangleEntity10, ArrowEnds.Start,
                    Direction.Right, Direction.Left);
            }
        }
    }
}
