/*
 * Draws a grid cell showing a code string, with up to two bordered tags at its right edge and an
 * optional heat-map square, and opens a shared hover popup for whichever tag the mouse is over.
 * WeldalioGridCodeCell keeps a CellData in a dependency property. Property changes, size changes
 * and Replot all end in CodeSeries.Plot, which renders into the visual and records each tag's box
 * in RzrqRect and LgtRect. Mouse moves hit-test those boxes, store the hover flags on the series
 * and redraw when they change. They then point the parent's GlobalTip at the matching popup and
 * give its charts the cell's security. Mouse leave, or a change to a different good security,
 * resets both flags and hides the popup.
 */
using GalvoLin;
using Weldalio.Api;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls;
using Weldalio.Sdk.LineUp;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    class CodeSeries : BaseSeries
    {
        public double LeftPadding = 8;
        public double RightPadding = 4;
        public double OffsetY = 0;
        public double OffsetX = 0;
        /// <summary>
        /// Boxes of the two tags from the last Plot, in the visual's own coordinates. They are set
        /// to empty when a tag is not wanted or the cell is cleared, and a zero width makes the
        /// cell's hit-test skip them.
        /// </summary>
        public Rect RzrqRect = new Rect(0, 0, 0, 0);
        public Rect LgtRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Records whether the visual holds content, so an empty Plot reopens the render to erase
        /// it only when something was drawn.
        /// </summary>
        private bool IsDrawed;
        /// <summary>
        /// Hover flags written by WeldalioGridCodeCell before it replots; they select the darker
        /// text and border shades for the matching tag.
        /// </summary>
        public bool EnterRzrq = false;
        public bool EnterLgt = false;
        private readonly GuidelineSet guidelineSet = new GuidelineSet();
        public CodeSeries()
        {
            this.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);//支持设置清晰度
            this.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);
        }

        /// <summary>
        /// Rebuilds the whole drawing on each call, because RenderOpen discards the previous
        /// content. maxTextWidth starts as the width minus RightPadding, and each drawn tag takes
        /// its box width plus a 1 px margin from it. The tags therefore stack from right to left
        /// and the text is trimmed before them.
        /// </summary>
        public void Plot(string text, string foregroudKey, Rect rect, Weldalio.Core.Security security, IVisualData visualData)
        {
            // Empty text, a missing or transparent brush key, or a width of 6 px or less clears
            // the visual and both tag boxes.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(foregroudKey) || foregroudKey == BrushKeys.Transparent || rect.Width <= 6)
            {
                if (IsDrawed)
                {
                    this.LgtRect = default;
                    this.RzrqRect = default;
                    RenderOpen().Close();
                    IsDrawed = false;
                }
                return;
            }

            DrawingContext drawingContext = RenderOpen();
            double maxTextWidth = rect.Width - this.RightPadding;

            // Tags need a good security and more than 95 px of width. The cell's mouse handler
            // uses the same 95 px threshold, so hit-testing matches what is drawn.
            if (Weldalio.Core.Security.IsGood(security))
            {
                if (rect.Width > 95)
                {
                    // Lgt is drawn first and sits at the far right; Rzrq is then placed against
                    // the space left over. Example: width 200 minus RightPadding 4 gives 196. A 12
                    // px wide Lgt label lands at x 183, and its frame runs from about 181 to 196.
                    // maxTextWidth then drops to roughly 180 before pixel fixing.
                    DrawTag(drawingContext, rect.Height, true, security.IsLgt(), this.EnterLgt, ref LgtRect, ref maxTextWidth);
                    DrawTag(drawingContext, rect.Height, false, security.IsRzrq(), this.EnterRzrq, ref RzrqRect, ref maxTextWidth);
                }
            }
            else
            {
                Logger.Error("代码列Security未设置，标记显示异常");
            }

            // With the heat map on, the text starts at 20 to clear the 8 px marker square, which is
            // drawn from x 8 to 16.
            bool showHeatMap = visualData != null && visualData.VisualType == VisualMenuType.HeatMap && visualData.bEnable;
            double textLeft = showHeatMap ? 20 : LeftPadding;
            // The text start is taken out of the remaining width, so maxTextWidth becomes the gap
            // between the text start and the leftmost tag. If that gap is zero or less, neither
            // text nor heat-map square is drawn, but the tags remain.
            maxTextWidth -= textLeft;

            if (maxTextWidth > 0)
            {
                Brush textForegroud = Theme.Brushes[foregroudKey];
                FormattedText formattedText = Theme.Fonts.MakeFormattedText(text, textForegroud, Theme.Fonts[FontKey]);
                formattedText.Trimming = TextTrimming.CharacterEllipsis;
                // The vertical centring is truncated to whole pixels. Pinning MaxTextHeight to one
                // line's height makes long text end in an ellipsis instead of wrapping.
                int yPosition = (int)((rect.Height - formattedText.Height) / 2);
                formattedText.MaxTextWidth = System.Math.Max(0, maxTextWidth);
                formattedText.MaxTextHeight = formattedText.Height;

                //热力图
                if (showHeatMap)
                {
                    Brush fillBrush = Theme.Brushes[visualData.FillBrushKey];
                    // The square's top is half the height minus half its 8 px side, which centres
                    // it vertically.
                    Point fillpoint = new Point { X = 8, Y = (rect.Height / 2) - 4 };
                    Size fillsize = new Size { Height = 8, Width = 8 };
                    Rect vRect = new Rect(fillpoint, fillsize);
                    drawingContext.DrawRectangle(fillBrush, Theme.Pens.MakePen(visualData.FillBrushKey), vRect);
                }

                drawingContext.DrawText(formattedText, new Point(textLeft, yPosition));
            }

            drawingContext.Close();
            // Set even when only tags were drawn, so the next empty call still clears them.
            IsDrawed = true;
        }

        /// <summary>
        /// Draws one tag label right-aligned against maxWidth, frames it with a rounded border,
        /// stores the frame in tagRect and shrinks maxWidth by the frame width plus 1. When the tag
        /// is not wanted, tagRect becomes empty. When the label is wider than maxWidth, nothing is
        /// drawn and both refs keep their values.
        /// </summary>
        private void DrawTag(DrawingContext drawingContext, double height, bool lgt, bool draw, bool enter, ref Rect tagRect, ref double maxWidth)
        {
            if (draw)
            {
                int leftPadding = 2;
                int leftMargin = 1;

                // A hovered tag uses Gray9 text and the 6 border shade; otherwise it uses Gray7
                // and the 3 shade.
                Brush fgBrush = enter ? Theme.Brushes[BrushKeys.Gray9] : Theme.Brushes[BrushKeys.Gray7];
                string tagText = lgt ? Theme.Languages.GetCurrentLanguageText("陆", false) : Theme.Languages.GetCurrentLanguageText("融", false);
                FormattedText formattedText = Theme.Fonts.MakeFormattedText(tagText, fgBrush, Theme.Fonts[FontKeys.Smaller]);
                formattedText.SetFontWeight(FontWeights.Bold);

                if (formattedText.Width > maxWidth)
                {
                    return;
                }
                else
                {
                    double offsetY = (height - formattedText.Height) / 2;
                    double offsetX = maxWidth - formattedText.Width - leftMargin;
                    drawingContext.DrawText(formattedText, new Point(offsetX, offsetY));
                    // The frame runs from 2 px left of the label to 1 px right of it and spans
                    // exactly the label's height.
                    Point fixedTagPos = new Point(offsetX - leftPadding, offsetY);
                    Point fixedTagPos2 = new Point(offsetX + formattedText.Width + leftMargin, offsetY + formattedText.Height);

                    var pointList = new List<Point>();
                    pointList.Add(fixedTagPos);
                    pointList.Add(fixedTagPos2);
                    // One guideline set is reused for both tags, so it is cleared before the
                    // corners of this box are added, and each tag pushes its own copy. The
                    // guidelines snap the border onto device pixels.
                    guidelineSet.GuidelinesX.Clear();
                    guidelineSet.GuidelinesY.Clear();
                    foreach (Point item in pointList)
                    {
                        guidelineSet.GuidelinesX.Add(item.X);
                        guidelineSet.GuidelinesY.Add(item.Y);
                    }
                    drawingContext.PushGuidelineSet(guidelineSet.Clone());

                    string borderColor = lgt ? (enter ? BrushKeys.Pink6 : BrushKeys.Pink3) : (enter ? BrushKeys.Blue6 : BrushKeys.Blue3);
                    Pen pen = Theme.Pens.MakePen(borderColor);
                    // The stored rect is the pen-fixed frame, so the cell hit-tests against the
                    // same box the user sees.
                    tagRect = new Rect(Theme.Pens.FixPoint(fixedTagPos, pen.Thickness), Theme.Pens.FixPoint(fixedTagPos2, pen.Thickness));
                    drawingContext.DrawRoundedRectangle(null, pen, tagRect, 2, 2);
                    drawingContext.Pop();
                    maxWidth = maxWidth - (tagRect.Width + leftMargin);
                }
            }
            else
            {
                tagRect.X = 0;
                tagRect.Y = 0;
                tagRect.Height = 0;
                tagRect.Width = 0;
            }
        }

    }

    public class WeldalioGridCodeCell : BaseGridCell
    {
        public static DependencyProperty CellDataTextProperty;

        static WeldalioGridCodeCell()
        {
            // The default CellData has empty text and a transparent brush key, which sends Plot
            // down its clearing path.
            CellDataTextProperty = DependencyProperty.Register("CodeCellDataText", typeof(CellData), typeof(WeldalioGridCodeCell), new FrameworkPropertyMetadata(new CellData("", BrushKeys.Transparent), OnCellDataTextPropertyChanged));
        }

        public WeldalioGridCodeCell()
        {
            // The series draws all of the cell's content and is added as a visual child so it
            // renders with the cell.
            _series = new CodeSeries();
            this.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);//支持设置清晰度
            this.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);
            AddVisualChild(_series);
            AddLogicalChild(_series);
            this.SizeChanged += OnSizeChanged;
            this.MouseLeave += WeldalioGridCodeCell_MouseLeave;
            // A transparent, non-null background makes the whole cell hit-testable, so MouseMove
            // also fires over its empty parts.
            this.Background = Brushes.Transparent;
            //没报价也需要有交互效果
            this.MouseMove += WeldalioGridCodeCell_MouseMove;
        }

        public CellData CellCodeDataText
        {
            set { SetValue(CellDataTextProperty, value); }
            get { return (CellData)(GetValue(CellDataTextProperty)); }
        }

        /// <summary>
        /// Hit-tests the pointer against the tag boxes from the last Plot, checking Rzrq first so
        /// it wins if both contain the point. The hit box's left edge becomes the popup's
        /// horizontal offset relative to this cell. Every move calls RefreshCell, so leaving a tag
        /// while still inside the cell turns its hover off.
        /// </summary>
        private void WeldalioGridCodeCell_MouseMove(object sender, MouseEventArgs e)
        {
            var pos = e.GetPosition(this);
            var series = _series as CodeSeries;
            var while_Rect = series.RzrqRect;
            var black_Rect = series.LgtRect;
            bool showRzrq = false;
            bool showlgt = false;
            double horizontalOffset = 0;
            if (this.ActualWidth > 95)
            {
                if (while_Rect.Width > 0 && while_Rect.Contains(pos))
                {
                    showRzrq = true;
                    horizontalOffset = while_Rect.X;
                }
                else if (black_Rect.Width > 0 && black_Rect.Contains(pos))
                {
                    showlgt = true;
                    horizontalOffset = black_Rect.X;
                }
            }
            RefreshCell(showRzrq, showlgt, horizontalOffset);
        }

        /// <summary>
        /// The markers are refreshed first, then each popup. Moving straight from one tag to the
        /// other makes the first popup call close the shared tip, and the second call then reopens
        /// it with the other content, which sends the show event again.
        /// </summary>
        private void RefreshCell(bool showRzrq, bool showLgt, double horizontalOffset = 0)
        {
            RefreshMarker(showRzrq, showLgt);
            RefreshRzrqPopup(showRzrq, horizontalOffset);
            RefreshLgtPopup(showLgt, horizontalOffset);
        }
        /// <summary>
        /// Stores the flags on the series and replots only when one of them changed, so moves
        /// within the same region do not redraw.
        /// </summary>
        private void RefreshMarker(bool enterRzrq, bool enterLgt)
        {
            var series = _series as CodeSeries;
            bool change = series.EnterRzrq != enterRzrq || series.EnterLgt != enterLgt;
            series.EnterRzrq = enterRzrq;
            series.EnterLgt = enterLgt;
            if (change)
            {
                this.ReplotCellData(CellCodeDataText);
            }
        }
        /// <summary>
        /// Uses the nearest parent that offers a global tip; without one, nothing opens. The
        /// popup's blur container becomes the first child of the Grid holding the tip, the charts
        /// get the cell's security, and the tip is anchored to this cell at the tag's x. Show and
        /// action events are sent only when the tip goes from closed to open, not on every move.
        /// </summary>
        private void RefreshRzrqPopup(bool open, double horizontalOffset)
        {
            if (open)
            {
                var tip = this.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
                if (null != tip)
                {
                    tip.Placement = PlacementMode.Relative;
                    tip.Content = GridCellPopupHelper.RzrqPopup;
                    var dockParent = ((tip.Parent as Grid).Children[0]);
                    SetTipTarget(GridCellPopupHelper.RzrqPopup, dockParent);
                    this.RzrqSecuritySet(CellCodeDataText.security);
                    tip.HorizontalOffset = horizontalOffset;
                    tip.PlacementTarget = this;
                    if (!tip.IsOpen)
                    {
                        tip.IsOpen = open;
                        WeldalioBratenor.Current.SendShow(25201, new string[] { "报价表", "融资融券" });
                        SendAction("融资融券");
                    }
                }
            }
            else
            {
                if (GridCellPopupHelper.RzrqWidget.IsVisible)
                {
                    HidePopup();
                }
            }
        }

        /// <summary>
        /// Assigns BlurContainer only when it differs, so repeated mouse moves do not set it again.
        /// </summary>
        private void SetTipTarget(BlurryUserControl container, UIElement dockParent)
        {
            if (container != null && container.BlurContainer != dockParent)
            {
                container.BlurContainer = dockParent;
            }
        }

        /// <summary>
        /// Follows the same steps as the Rzrq popup, using the Lgt popup and widget.
        /// </summary>
        private void RefreshLgtPopup(bool open, double horizontalOffset)
        {
            if (open)
            {
                var tip = this.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
                if (null != tip)
                {
                    tip.Content = GridCellPopupHelper.LgtPopup;
                    var dockParent = ((tip.Parent as Grid).Children[0]);
                    SetTipTarget(GridCellPopupHelper.LgtPopup, dockParent);
                    tip.Placement = PlacementMode.Relative;
                    tip.HorizontalOffset = horizontalOffset;
                    this.LgtSecuritySet(CellCodeDataText.security);
                    tip.PlacementTarget = this;
                    if (!tip.IsOpen)
                    {
                        tip.IsOpen = open;
                        WeldalioBratenor.Current.SendShow(25201, new string[] { "报价表", "陆股通" });
                        SendAction("陆股通");
                    }
                }
            }
            else
            {
                if (GridCellPopupHelper.LgtWidget.IsVisible)
                {
                    HidePopup();
                }
            }
        }

        /// <summary>
        /// Closes the shared tip whatever it is showing; callers first check that their own widget
        /// is visible.
        /// </summary>
        private void HidePopup()
        {
            var tip = this.get_nearest_parent_with_type<IGloabalTipInterface>()?.GlobalTip;
            if (null != tip)
            {
                tip.IsOpen = false;
            }
        }

        /// <summary>
        /// Reports the current first- and second-level navigation path together with the given
        /// label, and sends nothing if either path is empty. Any exception from the lookups is
        /// logged and swallowed, so hovering never fails because of navigation state.
        /// </summary>
        private void SendAction(string str)
        {
            try
            {
                string curFirstPath = BratenorData.FirstNavigationPathNodes[BratenorData.GetCurPath(0)].DisplayName;
                string curSecondPath = BratenorData.GetCurPath(1);
                if (curFirstPath.Length > 0 && curSecondPath.Length > 0)
                {
                    WeldalioBratenor.Current.SendActionNew(25202, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { curFirstPath, curSecondPath, str });
                }
            }
            catch (Exception e)
            {
                Logger.Error("获取一、二级导航出错" + System.Environment.NewLine + e.ToString());
            }

        }

        private void WeldalioGridCodeCell_MouseLeave(object sender, MouseEventArgs e)
        {
            this.RefreshCell(false, false);
        }

        /// <summary>
        /// Points every chart in the shared widget at this cell's security, so the popup shows the
        /// hovered row's data.
        /// </summary>
        private void RzrqSecuritySet(Core.Security security)
        {
            foreach (var chart in (GridCellPopupHelper.RzrqWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }
        private void LgtSecuritySet(Core.Security security)
        {
            foreach (var chart in (GridCellPopupHelper.LgtWidget as IDataAnalysisConfigurable).Charts)
            {
                (chart as ISecuritySettable).Security = security;
            }
        }

        /// <summary>
        /// Reuses the size-change path, so both redraw from the current CellData.
        /// </summary>
        protected override void Replot() => OnSizeChanged(this, EventArgs.Empty);

        /// <summary>
        /// A null CellData clears the visual and the tag boxes through Plot's empty-text path.
        /// </summary>
        private void OnSizeChanged(object obj, EventArgs e)
        {
            CellData cell = CellCodeDataText;
            if (null != cell)
            {
                ReplotCellData(cell);
            }
            else
            {
                (_series as CodeSeries).Plot(string.Empty, string.Empty, new Rect(0, 0, 0, 0), Core.Security.BadSecurity, null);
            }
        }

        /// <summary>
        /// The drawing rect covers the cell's full actual size from origin 0,0.
        /// </summary>
        private void ReplotCellData(CellData cell)
        {
            (_series as CodeSeries).Plot(cell.value, cell.foreground_key, new Rect(0, 0, ActualWidth, ActualHeight), cell.security, cell.VisualData);
        }

        /// <summary>
        /// When the old value had a good security and the new one differs, hover state and popups
        /// are reset before drawing. This keeps a popup from staying open on the previous security
        /// after the row's data changes. A null new value clears the cell.
        /// </summary>
        private static void OnCellDataTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WeldalioGridCodeCell codeCell = obj as WeldalioGridCodeCell;
            CellData cell = e.NewValue as CellData;
            if (null != cell)
            {
                CellData newCellData = e.OldValue as CellData;
                //旧值合法且新旧值不相等时 则收起浮层
                if (newCellData != null && Core.Security.IsGood(newCellData.security) && !newCellData.security.Equals(cell.security))
                {
                    codeCell.RefreshCell(false, false);
                }
                codeCell.ReplotCellData(cell);
            }
            else
            {
                (codeCell._series as CodeSeries).Plot(string.Empty, string.Empty, new Rect(0, 0, 0, 0), Core.Security.BadSecurity, null);
            }
        }


    }


}
