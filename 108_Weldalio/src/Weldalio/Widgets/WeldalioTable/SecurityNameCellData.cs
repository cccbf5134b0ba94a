/*
 * Computes and draws a security-name table cell: the name text with its color key, plus an
 * optional numbered marker, a sticky-note marker or title, and a stock-warning bell, each placed
 * from the right edge inward. ResetCellData fills the text, the foreground key, the numbered-mark
 * serial in Extra and BellType. DrawText then lays out the icons and records their positions in
 * MarkerRect, WarnRect, TextRect and FullRect. HitTest and MouseDownTest read those rectangles
 * from the most recent draw to show the sticky-note bubble or the chart popup, or to open the
 * stock-warn window. They therefore depend on DrawText having run first. A nested control renders
 * a sticky-note tooltip.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.WeldalioTable;

public class SecurityNameCellData : Weldalio.Widgets.WeldalioTable.CellDataBase
{
    /// <summary>
    /// Row height used to vertically center the bell and the sticky-note title. Nothing in this
    /// class assigns it, so it must be set before DrawText or those offsets are computed from 0.
    /// </summary>
    public double RowHeight;
    /// <summary>
    /// Sticky note used by HitTest for the bubble. DrawText reads the note into a local variable of
    /// the same name, so this field is assigned only inside HitTest, when the manager returns a
    /// note.
    /// </summary>
    public SecurityStickyNote Lbl_StickyNote;
    #region rect
    /// <summary>
    /// Rectangles recorded by DrawText for later hit tests: MarkerRect covers the 'T' marker or the
    /// note title, WarnRect the bell, TextRect the name text plus 10 px, and FullRect the whole
    /// column. Only WarnRect is reset at the start of each draw.
    /// </summary>
    public Rect MarkerRect = new Rect(0, 0, 0, 0);
    public Rect TextRect = new Rect(0, 0, 0, 0);
    public Rect WarnRect = new Rect(0, 0, 0, 0);
    public Rect FullRect = new Rect(0, 0, 0, 0);
    #endregion

    /// <summary>
    /// Toggle for the unread cloud-warning bell. Each draw that reaches that branch flips it, and
    /// the icon is drawn only on every second pass, so repeated redraws make it alternate.
    /// </summary>
    private bool HasWarnIcon = true;

    //咚咚 小铃铛类型
    public Weldalio.Sdk.StockWarn.ImageType BellType { get; set; } = Weldalio.Sdk.StockWarn.ImageType.None; //default

    /// <summary>
    /// Security is set before ResetCellData because the color, text, mark and bell lookups all use
    /// it.
    /// </summary>
    public SecurityNameCellData(Security security, Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        Security = security;
        ResetCellData(field, fieldsData, def);
    }
    public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
    {
        // Color key precedence: a field color from the column definition, else the security's own
        // color, else a fixed key chosen by whether the security is in the self-selected stock
        // list.
        string foregroundKey;
        if (def.Color != FieldValueColor.Default)
        {
            foregroundKey = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color);
        }
        else { foregroundKey = security_color_converter.GetSecurityColorKey(Security); }
        if (string.IsNullOrEmpty(foregroundKey))
        {
            foregroundKey = NewProtocol.SelfStock.Contains(Security) ? BrushKeys.SelfSecurityName : BrushKeys.SecurityName;
        }
        // The previous text and key are captured before being overwritten and are passed to
        // InitFormattedText.
        var oldShowText = ShowText;
        var oldForegroundKey = ForegroundKey;
        ShowText = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
        ForegroundKey = foregroundKey;
        Field = field;
        this.InitFormattedText(oldShowText, oldForegroundKey);

        NumberMark mark = WidgetPluginService.MarkManager?.GetNumberMarkInfo(Security);

        // The mark is zero-based and Extra shows it one-based, so mark.Value 2 gives "3". Extra
        // gets an empty string when there is no mark or no mark manager.
        var serial = new CellDataBase(mark != null ? (mark.Value + 1).ToString() : string.Empty, security_color_converter.GetSecurityCheckColorKey(Security));
        Extra = serial;

        //咚咚

        if (WarnController.Instance.SecurityList.Contains(Security) || WarnController.Instance.CloudWarnAddSecurities.Contains(Security))
        {
            // The bell type is looked up only for securities in the warning list or the
            // cloud-added set; otherwise it is None, which DrawText may later resolve to WarnAble
            // or WarnDisable.
            BellType = WarnController.Instance.GetBellType(Security);
        }
        else
        {
            BellType = Weldalio.Sdk.StockWarn.ImageType.None;
        }
    }
    /// <summary>
    /// Lays out from the right edge leftward, subtracting 16 px for each icon drawn. Any step that
    /// leaves cellWidth at or below zero stops drawing, including the name. Example with
    /// WeldalioWidth 100: 98 usable, numbered mark 82, 'T' marker 66, bell 50, then 8 px padding
    /// leaves 42, so the name may be 43 px wide.
    /// </summary>
    public override void DrawText(DrawingContext dc, IDDtos IDDtos, FormattedText formattedText, double posX, double posY, double textWidth)
    {
        double cellWidth = IDDtos.WeldalioWidth - 2;
        // WarnRect is set again below only where the bell is drawn.
        WarnRect = default(Rect);
        //这里有可能是空指针
        var mark = WidgetPluginService.MarkManager?.GetNumberMarkInfo(Security);
        if (mark != null)
        {
            // The drawing name is one-based, so mark.Value 0 selects NewMarker1. It is placed 13
            // px in from the right edge and is 10x14.
            DrawingImage drawing = Theme.Drawings[$"DrawingGroup.NewMarker{mark.Value + 1}"];
            Rect noteRect = new Rect(posX + cellWidth - 13, posY + 3, 10, 14);
            dc.DrawImage(drawing, noteRect);
            cellWidth -= 16;
        }

        if (cellWidth <= 0) return;
        //批注
        SecurityStickyNote Lbl_StickyNote = WidgetPluginService.StickyNoteManager?.GetStickyNote(Security);


        // The 'T' marker is drawn only when the title is visible but empty and the note has
        // entries. A non-empty title is drawn as text further below, whatever TitleVisible says.
        if (true == Lbl_StickyNote?.TitleVisible)
        {
            if (string.IsNullOrEmpty(Lbl_StickyNote?.Title))
            {
                if (true == Lbl_StickyNote?.StickyNotes.Any())
                {
                    DrawingImage drawing = Theme.Drawings["DrawingGroup.NewMarkerT"];
                    MarkerRect = new Rect(posX + cellWidth - 13, posY + 3, 10, 14);
                    dc.DrawImage(drawing, MarkerRect);
                    cellWidth -= 16;
                }
            }
        }

        #region 添加咚咚操作 故在绘制名称前 先绘制好咚咚，之后绘制名称的时候 重新修正宽度（cellWidth）大小
        if (cellWidth <= 0) return;
        //咚咚在右边
        if (WarnController.Instance.SecurityList.Contains(Security) || WarnController.Instance.CloudWarnResultIsNotReadSecurities.Contains(Security) || WarnController.Instance.CloudWarnAddSecurities.Contains(Security))
        {
            // The bell needs more than 16 px. If it does not fit, WarnRect stays empty.
            if (cellWidth > 16)
            {
                // Vertical position is (int)(RowHeight - 16) / 2 + posY - 2; with RowHeight 24
                // that is posY + 2. The 12x14 bell sits 14 px left of the current right edge.
                WarnRect = new Rect(posX + (cellWidth) - 14, ((int)(RowHeight - 16) / 2) + posY - 2, 12, 14);
                if (BellType == ImageType.None)
                {
                    // A None type is resolved here from whether the security has an enabled
                    // warning.
                    BellType = WarnController.Instance.IsHasAbleWarn(Security) ? ImageType.WarnAble : ImageType.WarnDisable;
                }
                // Unread cloud results draw AlertAble only on alternate passes. The other two
                // types draw only when the security is in the cloud-added set. In any other
                // combination nothing is drawn, but WarnRect and the 16 px are still reserved.
                if (BellType == ImageType.CloudWarn && WarnController.Instance.CloudWarnResultIsNotReadSecurities.Contains(Security))
                {
                    if (HasWarnIcon == true)
                    {
                        HasWarnIcon = false;
                    }
                    else
                    {
                        var drawinghb = Theme.Drawings["DrawingGroup.AlertAble"];
                        dc.DrawImage(drawinghb, WarnRect);
                        HasWarnIcon = true;
                    }
                }
                else if (BellType == ImageType.WarnDisable && WarnController.Instance.CloudWarnAddSecurities.Contains(Security))
                {
                    var drawinghb = Theme.Drawings["DrawingGroup.AlertDisAble"];
                    dc.DrawImage(drawinghb, WarnRect);
                }
                else if (BellType == ImageType.WarnAble && WarnController.Instance.CloudWarnAddSecurities.Contains(Security))
                {
                    var drawinghb = Theme.Drawings["DrawingGroup.AlertAble"];
                    dc.DrawImage(drawinghb, WarnRect);
                }
                cellWidth -= 16;
            }
        }
        else
        {
            WarnRect = default(Rect);
        }
        #endregion

        #region 批注 名称
        if (cellWidth <= 0) return;
                                    //批注 制表位置改变
                                    //单元格右侧有批注名称 则绘制批注名称并调整前置位置
        if (string.IsNullOrEmpty(Lbl_StickyNote?.Title) == false)
        {
            //绘制批注名称 
            var formattedTextT = Theme.Fonts.MakeFormattedText(Lbl_StickyNote?.Title,
                Theme.Brushes[BrushKeys.DataFieldValue], Theme.Fonts.Smallest);

            // Title width is capped at the column width. The title is right-aligned at the current
            // edge and vertically centered, nudged 3 px up.
            formattedTextT.MaxTextWidth = Math.Min(IDDtos.WeldalioWidth, formattedTextT.Width);
            formattedTextT.MaxTextHeight = RowHeight;
            int yt = (int)(RowHeight - formattedTextT.Height) / 2;
            var point = new Point(posX + (cellWidth - formattedTextT.Width), posY + yt - 3);

            dc.DrawText(formattedTextT, point);
            // MarkerRect is reused for the title so that HitTest opens the same bubble over it.
            MarkerRect = new Rect(posX + (cellWidth - formattedTextT.Width), posY + yt - 2, formattedTextT.Width, 16);
            // 这里减去批注的宽度 之后绘制名称的时候 是从右往左靠对齐的
            cellWidth -= formattedTextT.Width;
        }
        #endregion

        cellWidth = cellWidth - 8;

        if (cellWidth > 0)
        {
            // Name width is limited to what remains plus 1. TextRect spans the measured text plus
            // 10 px and FullRect the whole column, both 16 px tall. Both feed hit testing and
            // popup placement.
            formattedText.MaxTextWidth = Math.Max(0, cellWidth + 1);
            TextRect = new Rect(posX, posY, textWidth + 8 + 2, 16);
            FullRect = new Rect(posX, posY, IDDtos.WeldalioWidth, 16);
            base.DrawText(dc, IDDtos, formattedText, posX, posY, textWidth);
        }
    }

    //处理鼠标移上去事件
    public bool HitTest(Point point)
    {
        // The bubble is hidden on every call and reopened only while the point is over MarkerRect.
        // The method returns true when the point is over the marker (with a note available) or
        // over the name text.
        TipService.HideBubble();
        // 名称右后面的 批注Title
        if (MarkerRect.Width > 0 && MarkerRect.Contains(point))
        {
            // If the cached note is null or its last entry has no timestamp, the note is fetched
            // again; if none comes back, the tip is hidden and the test fails.
            if (string.IsNullOrEmpty(Lbl_StickyNote?.StickyNotes?.LastOrDefault()?.TimeStamp))
            {
                var StickyNote = WidgetPluginService.StickyNoteManager?.GetStickyNote(Security);
                if (StickyNote != null)
                {
                    Lbl_StickyNote = StickyNote;
                }
                else
                {
                    TipService.HideTip(DepencyObject);
                    return false;
                }
            }

            // The chart popup is closed before the bubble opens, offset left of the marker by half
            // its width and 8 px below its vertical center.
            TipService.ChartTipPopup.IsOpen = false;
            TipService.BubbleRect = MarkerRect;
            TipService.ShowBubble(DepencyObject, Lbl_StickyNote, MarkerRect.X - MarkerRect.Width / 2, MarkerRect.Y + MarkerRect.Height / 2 + 8, ShowText);
            return true;
        }
        else if (TextRect.Width > 0)
        {
            if (!TextRect.Contains(point))
            {
                TipService.ChartTipPopup.IsOpen = false;
                return false;
            }

            (TipService.ChartWidget as ISecuritySettable).Security = Security;
            // Over the name, the shared chart widget is pointed at this security and the chart
            // popup is positioned by OnCustomPopupPlacement relative to this cell's rectangles.
            TipService.ChartTipPopup.Placement = PlacementMode.Custom;
            TipService.ChartTipPopup.PlacementTarget = DepencyObject as UIElement;
            TipService.ChartTipPopup.CustomPopupPlacementCallback = OnCustomPopupPlacement;
            TipService.MouseRect = TextRect;
            TipService.SetChartPopupOpen(true);

            return true;
        }

        return false;
    }
    private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
    {
        // Candidates in order: right of the cell below the text, right above, left below, left
        // above; WPF uses the first that fits on screen. Rect coordinates are multiplied by
        // OS.dpi_scale, and the popup size is subtracted unscaled to place the popup above or to
        // the left.
        CustomPopupPlacement[] placements = new CustomPopupPlacement[4];

        double dpiScale = Sdk.Misc.OS.dpi_scale;

        placements[0] = new CustomPopupPlacement(
            new Point(FullRect.Right * dpiScale, TextRect.Bottom * dpiScale),
            PopupPrimaryAxis.Horizontal);
        placements[1] = new CustomPopupPlacement(
            new Point(FullRect.Right * dpiScale, TextRect.Top * dpiScale - popupSize.Height),
            PopupPrimaryAxis.Horizontal);
        placements[2] = new CustomPopupPlacement(
            new Point(FullRect.Left * dpiScale - popupSize.Width, TextRect.Bottom * dpiScale),
            PopupPrimaryAxis.Horizontal);
        placements[3] = new CustomPopupPlacement(
            new Point(FullRect.Left * dpiScale - popupSize.Width, TextRect.Top * dpiScale - popupSize.Height),
            PopupPrimaryAxis.Horizontal);

        return placements;
    }
    //处理在名称处的鼠标点击事件
    public bool MouseDownTest(Point point, Security selectSecurity)
    {
        // WarnRect is reset on every draw and set only when the bell fits, so this matches the
        // bell area from the last DrawText. The window opens on the tab from GetInitShowTabType
        // and shows selectSecurity unless IsNullOrBad rejects it.
        if (WarnRect.Contains(point))
        {
            WeldalioBratenor.Current.SendActionNew(25183, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "报价列表", "股票预警" });

            var window = new StockWarnWindow
            {
                SelectedIndex = WarnController.Instance.GetInitShowTabType(null)
            };
            if (!Security.IsNullOrBad(selectSecurity))
            {
                window.Security = selectSecurity;
            }
            window.Show(); //窗口显示
            return true;
        }
        else { return false; }
    }
    /// <summary>
    /// Sticky-note tooltip capped at 400x400. It shows a gold corner triangle with a 'T' glyph at
    /// the top left, the title and date on the first row, a separator, then wrapped note content
    /// trimmed with a word ellipsis. SetPopupValue fills it.
    /// </summary>
    public class DiyToolTipPopup : UserControl
    {
        private Label DateTime; //时间
        private TextBlock NoteContent; //内容
        private TextBlock Title; // 标题
        public DiyToolTipPopup()
        {
            MaxWidth = 400;
            MaxHeight = 400;
            Content = ToolTipGrid();
        }
        private Border ToolTipGrid()
        {
            Border mainBorder = new Border() { BorderThickness = new Thickness(1) };
            BorderExtension.SetBorderBrushKey(mainBorder, BrushKeys.L3);

            Grid grid = new Grid();
            GridExtension.SetBackgroundKey(grid, BrushKeys.F3);
            // All three rows size to their content; the first column fits the flag and the second
            // takes the remaining width.
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Auto),
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(7, GridUnitType.Auto),
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(100, GridUnitType.Auto)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Auto)
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            // LastChildFill false keeps the title on the left and the date on the right instead of
            // stretching the date.
            DockPanel InfoToolTip = new(){ LastChildFill = false};

            Separator greySeparator = new Separator() { Height = 1, Margin = new Thickness(10, 0, 10, 0) };
            SeparatorExtension.SetBackgroundKey(greySeparator, BrushKeys.L3);

            // The 21x21 triangle in Gold8 is the flag background; the 'T' glyph path is drawn over
            // it in the same grid cell.
            Path pathBG = NumDicCollection.GetFlagPath("M0,0 L21,0 L0,21 z");
            pathBG.Width = 21;
            pathBG.Height = 21;
            pathBG.Margin = new Thickness(0, 0, 0, 0);
            pathBG.SetResourceReference(Shape.FillProperty, BrushKeys.Gold8);
            pathBG.HorizontalAlignment = HorizontalAlignment.Left;
            pathBG.VerticalAlignment = VerticalAlignment.Top;

            Path path = NumDicCollection.GetFlagPath(NumDicCollection.NumDic["T"]);
            path.Width = 10;
            path.Height = 10;
            path.HorizontalAlignment = HorizontalAlignment.Left;
            path.VerticalAlignment = VerticalAlignment.Top;
            path.Stretch = Stretch.Uniform;
            path.Margin = new Thickness(2, 2, 0, 0);
            Grid flagGrid = new Grid();
            flagGrid.Children.Add(pathBG);
            flagGrid.Children.Add(path);

            this.Title = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 4, 0)
            };
            DateTime = new Label() { VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 10, 0) };


            NoteContent = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.WordEllipsis,
                Margin = new Thickness(10, 0, 10, 0),
                ClipToBounds = true,
            };

            TextBlockExtension.SetFontSizeKey(Title, FontKeys.Bigger);
            ControlExtension.SetFontSizeKey(DateTime, FontKeys.Bigger);
            TextBlockExtension.SetFontSizeKey(NoteContent, FontKeys.Bigger);


            TextBlockExtension.SetForegroundKey(Title, BrushKeys.Gray8);
            ContentControlExtension.SetForegroundKey(DateTime, BrushKeys.Gray8);
            TextBlockExtension.SetForegroundKey(NoteContent, BrushKeys.Gray8);

            DockPanelExtension.AddChild(InfoToolTip, Title, Dock.Left);
            DockPanelExtension.AddChild(InfoToolTip, DateTime, Dock.Right);

            Grid.SetColumn(flagGrid, 0);
            Grid.SetRow(flagGrid, 0);
            Grid.SetColumn(InfoToolTip, 1);
            Grid.SetRow(InfoToolTip, 0);
            Grid.SetColumn(greySeparator, 1);
            Grid.SetRow(greySeparator, 1);
            Grid.SetColumn(NoteContent, 1);
            Grid.SetRow(NoteContent, 2);

            grid.Children.Add(flagGrid);
            grid.Children.Add(InfoToolTip);
            grid.Children.Add(greySeparator);
            grid.Children.Add(NoteContent);

            mainBorder.Child = grid;
            return mainBorder;
        }

        public void SetPopupValue(StickyNoteItem Lbl_StickyNote, string showText, string foregroundKey)
        {
            if (DateTime != null)
            {
                // Each part is assigned only if it was built, and a null item clears the date and
                // content. The title shows the given text in the given color key, not the note's
                // own title.
                DateTime.Content = Lbl_StickyNote?.DateTime;
            }
            if (this.Title != null)
            {
                this.Title.Text = showText;
                TextBlockExtension.SetForegroundKey(this.Title, foregroundKey);
            }
            if (NoteContent != null)
            {
                NoteContent.Text = Lbl_StickyNote?.Content;
            }
        }
    }
}
