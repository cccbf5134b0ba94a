/*
 * Lays out buy and sell markers on a chart: each marker is a small dot, a dashed leader line and a
 * text badge placed above or below the point inside PlotArea. Subclasses supply ClearMark and
 * LoadBSMark, and ReloadBSMarks runs them in that order. TryGetAdjustPositionArg positions a badge
 * by checking the plot's top and bottom edges and the badges already recorded in _markArgList,
 * flipping the side or lengthening the line as needed. The Get* methods hand out dots, lines and
 * candle badges, taking elements from the pools first and making them Visible. They color each
 * element by BSMarkType through the three brush helpers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Flight.Base;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Point = System.Windows.Point;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    internal abstract class BuySellMark
    {
        /// <summary>
        /// Dot radius; GetMarkPoint builds 6 x 6 ellipses from it.
        /// </summary>
        protected const double MARKPOINTRADIUS = 3;
        /// <summary>
        /// Badge side length in pixels, used as both width and height of badges and as the
        /// horizontal distance within which two badges are tested for overlap.
        /// </summary>
        internal const double MARKTEXTWIDTH = 16;
        /// <summary>
        /// Vertical gap left between a badge and the badge it is stacked against.
        /// </summary>
        protected const double MARKTEXTMARGIN = 1;
        protected StackPanel _stackTradeDetails;
        protected readonly List<Line> _markLineList = new List<Line>();
        protected readonly List<Ellipse> _markPointList = new List<Ellipse>();
        protected readonly List<UIElement> _markTextList = new List<UIElement>();
        /// <summary>
        /// Pools read by GetMarkPoint, GetMarkLine and GetCandleMarkText, which dequeue an element
        /// and set it Visible before they would create a new one.
        /// </summary>
        protected Queue<Ellipse> _ellipsePool = new Queue<Ellipse>();
        protected Queue<Line> _linePool = new Queue<Line>();
        protected Queue<Border> _borderPool = new Queue<Border>();

        /// <summary>
        /// Positions of badges already placed; TryGetAdjustPositionArg scans it from the end to
        /// find the most recent overlapping badge.
        /// </summary>
        protected readonly List<MarkPositionArg> _markArgList = new List<MarkPositionArg>();

        protected abstract void ClearMark();

        /// <summary>
        /// ClearMark runs first so old marks are removed before LoadBSMark draws the new set; the
        /// task LoadBSMark returns is not awaited, so this method does not wait for loading to end.
        /// </summary>
        protected void ReloadBSMarks()
        {
            ClearMark();
            LoadBSMark();
        }

        protected abstract Task LoadBSMark();
        /// <summary>
        /// Region that marks must stay inside; the base getter returns default(Rect), all zero,
        /// unless a subclass overrides it.
        /// </summary>
        protected virtual Rect PlotArea { get; }

        /// <summary>
        /// Adjusts the argument in place and returns whether the badge can be shown. Each of up to
        /// four passes first keeps the badge between the plot's top and bottom, flipping side at
        /// most once, then lengthens the line past the latest overlapping badge and tries again.
        /// </summary>
        protected bool TryGetAdjustPositionArg(ref MarkPositionArg pointCoordinateArg)
        {
            for (var iteratorCnt = 0; iteratorCnt < 4; iteratorCnt++)
            {
                var placementMode = pointCoordinateArg.PlacementMode;
                // IsOutTopBottomBound switches the local placementMode to the other side when the
                // badge does not fit on its current side.
                if (IsOutTopBottomBound(pointCoordinateArg.LineYPosition, pointCoordinateArg.LineLength,
                        pointCoordinateArg.MarkTextHeight,
                        ref placementMode))
                {
                    //整體範圍內無法放置，則不顯現
                    if (pointCoordinateArg.IsReverse)
                    {
                        // A badge that has already been flipped is never flipped back; running out
                        // of room again means it is hidden.
                        return false;
                    }

                    //轉向後無法放置，則不顯現
                    pointCoordinateArg.PlacementMode = placementMode;
                    // When the caller gave a separate anchor Y for each side, move to the one
                    // matching the new side; NaN in either keeps the current Y.
                    if (!double.IsNaN(pointCoordinateArg.LineYPositionTop) &&
                        !double.IsNaN(pointCoordinateArg.LineYPositionBottom))
                    {
                        pointCoordinateArg.LineYPosition =
                            placementMode == PlacementMode.Top ? pointCoordinateArg.LineYPositionTop : pointCoordinateArg.LineYPositionBottom;
                    }

                    pointCoordinateArg.LineLength = 15; //反轉後線給簡短
                    pointCoordinateArg.IsReverse = true;
                    // Re-check on the new side with the short line; any second flip this call
                    // makes is discarded because the method returns false.
                    if (IsOutTopBottomBound(pointCoordinateArg.LineYPosition, pointCoordinateArg.LineLength,
                            pointCoordinateArg.MarkTextHeight,
                            ref placementMode))
                    {
                        return false;
                    }
                }

                // With no badges placed yet nothing can overlap.
                if (!_markArgList.Any())
                {
                    return true;
                }

                var isCover = false;
                var coverIndex = -1;
                // Scan newest first and stop at the first overlap, so the new badge stacks against
                // the most recently placed neighbour.
                for (var i = _markArgList.Count - 1; i >= 0; i--)
                {
                    var markArg = _markArgList[i];
                    // Only badges within one badge width horizontally are tested; the test is
                    // inclusive, so centers exactly 16 apart still count.
                    if (Math.Abs(markArg.MarkTextXPosition - pointCoordinateArg.MarkTextXPosition) <= MARKTEXTWIDTH)
                    {
                        isCover = IsCover(markArg, pointCoordinateArg);
                    }
                    else
                    {
                        continue;
                    }

                    if (isCover)
                    {
                        coverIndex = i;
                        break;
                    }
                }

                // No overlap: the current position is final.
                if (!isCover)
                {
                    return true;
                }

                // The new line is lengthened to stack against the label that overlapped.
                // Example, top side: previous line 20, height 16, Y 100, current
                // Y 110 gives 20 + 16 + 1 - 100 + 110 = 47, so the new badge sits 1 above the
                // previous one.
                var preArg = _markArgList[coverIndex];
                if (pointCoordinateArg.PlacementMode == PlacementMode.Top)
                {
                    pointCoordinateArg.LineLength =
                        preArg.LineLength + preArg.MarkTextHeight + MARKTEXTMARGIN - preArg.LineYPosition +
                        pointCoordinateArg.LineYPosition;
                }
                else
                {
                    pointCoordinateArg.LineLength = preArg.LineLength + preArg.MarkTextHeight + MARKTEXTMARGIN +
                                                    preArg.LineYPosition - pointCoordinateArg.LineYPosition;
                }
            }

            // Reached after four lengthening passes; the last adjusted position is accepted
            // without another overlap check.
            return true;
        }

        /// <summary>
        /// Compares the two badges by their top-left corners as computed by GetMarkTextPoint.
        /// </summary>
        protected bool IsCover(MarkPositionArg preArg, MarkPositionArg currentArg)
        {
            var preMarkTextPoint = GetMarkTextPoint(preArg);
            var currentMarkTextPoint = GetMarkTextPoint(currentArg);

            return IsCover(preMarkTextPoint, currentMarkTextPoint, preArg.MarkTextHeight, currentArg.MarkTextHeight);
        }

        protected bool IsCover(Point pre, Point current, double preMarkTextHeight,
            double currentMarkTextHeight)
        {
            // The difference is signed, so any badge whose X is left of pre, or at most half a
            // badge width right of it, passes this test.
            if (current.X - pre.X <= MARKTEXTWIDTH /2)
            {
                // Overlap holds when either badge's bottom edge falls within the other's vertical
                // span, ends included; for example, pre at Y 50 with height 16 spans 50 to 66, and
                // current at Y 40 with height 16 ends at 56, inside it, so the result is true.
                if ((current.Y + currentMarkTextHeight >= pre.Y &&
                     current.Y + currentMarkTextHeight <= pre.Y + preMarkTextHeight) ||
                    (pre.Y + preMarkTextHeight >= current.Y &&
                     pre.Y + preMarkTextHeight <= current.Y + currentMarkTextHeight))
                {
                    return true;
                }
            }

            return false;
        }

        protected Point GetMarkTextPoint(MarkPositionArg preArg)
        {
            if (preArg.PlacementMode == PlacementMode.Top)
            {
                return new Point
                {
                    X = preArg.MarkTextXPosition,
                    Y = preArg.LineYPosition - preArg.LineLength - preArg.MarkTextHeight
                };
            }

            return new Point
            {
                X = preArg.MarkTextXPosition,
                Y = preArg.LineYPosition + preArg.LineLength
            };
        }

        /// <summary>
        /// True when the left half of a badge centered on pointXPos would cross the plot's left
        /// edge; for example, X 5 with PlotArea.X 0 gives 5 - 8 &lt; 0.
        /// </summary>
        protected bool IsOutLeftBound(double pointXPos)
        {
            if (pointXPos - MARKTEXTWIDTH / 2 < PlotArea.X)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test against the right edge, PlotArea.X + PlotArea.Width.
        /// </summary>
        protected bool IsOutRightBound(double pointXPos)
        {
            if (pointXPos + MARKTEXTWIDTH / 2 > PlotArea.X + PlotArea.Width)
            {
                return true;
            }

            return false;
        }

        protected bool IsOutTopBottomBound(double pointYPos, double lineLength, double markTextHeight,
            ref PlacementMode placementMode)
        {
            if (placementMode == PlacementMode.Top)
            {
                if (pointYPos - lineLength - markTextHeight > PlotArea.Y)
                {
                    return false;
                }
                else
                {
                    placementMode = PlacementMode.Bottom;
                    return true;
                }
            }
            
            // Bottom fails only when the badge's lower edge passes the plot's bottom; touching it
            // still fits.
            if (pointYPos + lineLength + markTextHeight > PlotArea.Y + PlotArea.Height)
            {
                placementMode = PlacementMode.Top;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a dot bound to the model through DataContext, reused from _ellipsePool when one
        /// is available. With colorChangable false every type gets Gray10 at Opacity9, not the type
        /// colors.
        /// </summary>
        protected Ellipse GetMarkPoint(BSMarkModel bSMarkModel, bool colorChangable)
        {
            Ellipse result;
            if (_ellipsePool.Count > 0)
            {
                result = _ellipsePool.Dequeue();
                result.Visibility = Visibility.Visible;
            }
            else
            {
                // Size is set only on creation; pooled ellipses keep the size they were built
                // with.
                result = new Ellipse()
                {
                    Width = MARKPOINTRADIUS * 2,
                    Height = MARKPOINTRADIUS * 2
                };
            }
            if (!colorChangable)
            {
                result.Fill = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray10, OpacityKeys.Opacity9);
            }
            //買進，進場，紅色
            else if (bSMarkModel.BSMarkType == BSMarkType.BuyIn ||
                     bSMarkModel.BSMarkType == BSMarkType.AuctionBuyIn)
            {
                result.Fill = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, OpacityKeys.Opacity8);
            }
            //賣出，出場，綠色
            else if (bSMarkModel.BSMarkType == BSMarkType.SellOut ||
                     bSMarkModel.BSMarkType == BSMarkType.AuctionSellOut)
            {
                result.Fill = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, OpacityKeys.Opacity8);
            }
            else
            {
                result.Fill = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray10, OpacityKeys.Opacity8);
            }

            result.DataContext = bSMarkModel;
            return result;
        }

        /// <summary>
        /// Returns a dashed leader line, reused from _linePool when one is available; each call
        /// sets only Stroke, while thickness and dash pattern come from creation. Candle colors add
        /// gold for trial types and Gray8 at Opacity8 for DayTrade; otherwise any type other than
        /// buy or sell gets Gray8 at opacity 1.
        /// </summary>
        protected Line GetMarkLine(BSMarkModel bSMarkModel, bool isCandle)
        {
            Line result;
            if (_linePool.Count > 0)
            {
                result = _linePool.Dequeue();
                result.Visibility = Visibility.Visible;
            }
            else
            {
                result = new Line
                {
                    StrokeThickness = 2,
                    StrokeDashArray = new DoubleCollection()
                    {
                        1, 1
                    },
                    StrokeDashOffset = 1,
                    ClipToBounds = true
                };
            }

            if (isCandle)
            {
                switch (bSMarkModel.BSMarkType)
                {
                    case BSMarkType.BuyIn:
                    case BSMarkType.AuctionBuyIn:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, OpacityKeys.Opacity8);

                        break;
                    case BSMarkType.SellOut:
                    case BSMarkType.AuctionSellOut:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, OpacityKeys.Opacity8);
                        break;
                    case BSMarkType.BuyTrial:
                    case BSMarkType.SellTrial:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7, OpacityKeys.Opacity8);
                        break;
                    case BSMarkType.DayTrade:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray8, OpacityKeys.Opacity8);
                        break;
                }
            }
            else
            {
                switch (bSMarkModel.BSMarkType)
                {
                    case BSMarkType.BuyIn:
                    case BSMarkType.AuctionBuyIn:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, OpacityKeys.Opacity8);

                        break;
                    case BSMarkType.SellOut:
                    case BSMarkType.AuctionSellOut:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, OpacityKeys.Opacity8);
                        break;
                    default:
                        result.Stroke = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray8, 1);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new vertical stack of badges, one for each distinct Offset and OrderSide pair
        /// among the model's transactions, typed by BSMarkHelper from the group's first
        /// transaction. These panels are never pooled. Height is count x (16 + 2), so three groups
        /// give 54 and no transactions give an empty panel of height 0.
        /// </summary>
        protected StackPanel GetMarkText(BSMarkModel bSMarkModel)
        {
            var result = new StackPanel() { Orientation = Orientation.Vertical, ClipToBounds = true };
            var margin = 2.0;
            // The grouping key joins the two values' strings.
            var groups = bSMarkModel.Transactions.GroupBy(r => { return r.Offset.ToString() + r.OrderSide.ToString(); });
            foreach (var group in groups)
            {
                var border = new Border()
                {
                    Width = MARKTEXTWIDTH,
                    Height = MARKTEXTWIDTH,
                    CornerRadius = new CornerRadius(1.5),
                    Margin = new Thickness(0, margin, 0, 0),
                };
                border.SetResourceReference(Border.BackgroundProperty, BrushKeys.Red5);
                var tbMark = new TextBlock()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                tbMark.SetFontSizeKey(FontKeys.Smaller);
                var bsMarkType =
                    BSMarkHelper.GetBSMarkType(group.First().OrderSide, group.First().Offset);
                // Badge colors and label come from the same helpers the candle badges use.
                tbMark.Foreground = GetForegroudBrush(bsMarkType);
                tbMark.Text = bsMarkType.GetDescription();
                border.Background = GetBackgroundBrush(bsMarkType);
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = GetBorderThinessBrush(bsMarkType);
                border.Child = tbMark;
                result.Children.Add(border);
            }

            result.Height = result.Children.Count * (MARKTEXTWIDTH + margin);
            return result;
        }
        /// <summary>
        /// Returns a candle badge colored and labeled by the model's BSMarkType, reusing
        /// _borderPool first. Pooled borders must be CandleMarkTextControl, or the as-casts below
        /// yield null.
        /// </summary>
        protected Border GetCandleMarkText(BSMarkModel bSMarkModel)
        {
            Border result;
            if (_borderPool.Count > 0)
            {
                result = _borderPool.Dequeue();
                result.Visibility = Visibility.Visible;
            }
            else
            {
                result = new CandleMarkTextControl();
            }

            result.BorderBrush = GetBorderThinessBrush(bSMarkModel.BSMarkType);
            result.Background = GetBackgroundBrush(bSMarkModel.BSMarkType);
            (result as CandleMarkTextControl).UpdateForeground(GetForegroudBrush(bSMarkModel.BSMarkType));
            var text = bSMarkModel.BSMarkType.GetDescription();
            (result as CandleMarkTextControl).UpdateText(text);
            return result;
        }

        /// <summary>
        /// Fill per type: BuyIn and SellOut use their color at Opacity8, auction types and
        /// SellTrial use the same hue at Opacity1, BuyTrial uses gold at opacity 1, and any other
        /// type uses Gray8.
        /// </summary>
        protected Brush GetBackgroundBrush(BSMarkType bsMarkType)
        {
            Brush result;
            switch (bsMarkType)
            {
                case BSMarkType.BuyIn:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, OpacityKeys.Opacity8);
                    break;
                case BSMarkType.SellOut:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, OpacityKeys.Opacity8);
                    break;
                case BSMarkType.AuctionBuyIn:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, OpacityKeys.Opacity1);
                    break;
                case BSMarkType.AuctionSellOut:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, OpacityKeys.Opacity1);
                    break;
                case BSMarkType.BuyTrial:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7, 1);
                    break;
                case BSMarkType.SellTrial:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7, OpacityKeys.Opacity1);
                    break;
                default:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray8, OpacityKeys.Opacity8);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Text color pairs with the fill: filled badges use C5 text, while the Opacity1 badges
        /// (auction types and SellTrial) show text in the side's own color; unlisted types fall
        /// through to Gold7.
        /// </summary>
        protected Brush GetForegroudBrush(BSMarkType bsMarkType)
        {
            Brush result;
            switch (bsMarkType)
            {
                case BSMarkType.BuyIn:
                case BSMarkType.SellOut:
                case BSMarkType.BuyTrial:
                case BSMarkType.DayTrade:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.C5);
                    break;
                case BSMarkType.AuctionBuyIn:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6);
                    break;
                case BSMarkType.AuctionSellOut:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6);
                    break;
                case BSMarkType.SellTrial:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7);
                    break;
                default:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Outline follows the side: red for buys, green for sells and gold for trials; any other
        /// type gets Gray8 at Opacity8.
        /// </summary>
        protected Brush GetBorderThinessBrush(BSMarkType bsMarkType)
        {
            Brush result;
            switch (bsMarkType)
            {
                case BSMarkType.BuyIn:
                case BSMarkType.AuctionBuyIn:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6);
                    break;
                case BSMarkType.SellOut:
                case BSMarkType.AuctionSellOut:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6);
                    break;
                case BSMarkType.BuyTrial:
                case BSMarkType.SellTrial:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gold7);
                    break;
                default:
                    result = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray8, OpacityKeys.Opacity8);
                    break;
            }

            return result;
        }
    }
}
