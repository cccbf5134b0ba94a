using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Draws a security-name cell: the name from the left, trimmed with an ellipsis, and from the
    /// right the number mark (the cell's extra value) and the sticky-note marker. MarkerRect keeps
    /// the note marker's place in cell coordinates so that hover can hit it; it is empty when no
    /// marker is drawn.
    /// </summary>
    public class SecurityNameSeries : BaseSeries
    {
        public double LeftPadding = 8;
        public Rect MarkerRect = new Rect(0, 0, 0, 0);

        public SecurityNameSeries()
        {
            SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
            SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);
        }

        /// <summary>
        /// In the main-contract list only the name is drawn: the number marks and notes belong
        /// to securities that the user marks, not to the contracts a futures list rolls over.
        /// </summary>
        public void Plot(CellData data, SecurityStickyNote note, Rect rect, bool isFromMainContractorList)
        {
            MarkerRect = new Rect(0, 0, 0, 0);
            using (DrawingContext dc = RenderOpen())
            {
                if (data == null || string.IsNullOrEmpty(data.value) || string.IsNullOrEmpty(data.foreground_key)
                    || data.foreground_key == BrushKeys.Transparent || rect.Width <= LeftPadding)
                {
                    return;
                }
                // Each marker drawn from the right takes 16 px: a 10 px image and its gap.
                double right = rect.Width - 2;
                string mark = data.extra?.value;
                if (!isFromMainContractorList && !string.IsNullOrEmpty(mark) && mark != "-1" && right > 16)
                {
                    dc.DrawImage(Theme.Drawings[$"DrawingGroup.NewMarker{mark}"], new Rect(right - 13, (rect.Height - 14) / 2, 10, 14));
                    right -= 16;
                }
                if (!isFromMainContractorList && note != null && note.StickyNotes.Any() && right > 16)
                {
                    MarkerRect = new Rect(right - 13, (rect.Height - 14) / 2, 10, 14);
                    dc.DrawImage(Theme.Drawings["DrawingGroup.NewMarkerT"], MarkerRect);
                    right -= 16;
                }
                double maxTextWidth = right - LeftPadding;
                if (maxTextWidth <= 0)
                {
                    return;
                }
                FormattedText text = Theme.Fonts.MakeFormattedText(data.value, Theme.Brushes[data.foreground_key], Theme.Fonts[FontKey]);
                text.Trimming = TextTrimming.CharacterEllipsis;
                text.MaxTextWidth = maxTextWidth;
                text.MaxTextHeight = text.Height;
                dc.DrawText(text, new Point(LeftPadding, (int)((rect.Height - text.Height) / 2)));
            }
        }
    }

    /// <summary>
    /// The grids' security-name cell: a SecurityNameSeries fed from the bound CellData. Moving over
    /// the cell hands the hover to the MouseOverShowProvider of the nearest parent that is an
    /// ICellShowProvider (the note bubble over the marker, the trend chart elsewhere); leaving it
    /// hides them.
    /// </summary>
    public class WeldalioGridNameCell : BaseGridCell
    {
        public static readonly DependencyProperty CellNameDataTextProperty = DependencyProperty.Register("CellNameDataText", typeof(CellData), typeof(WeldalioGridNameCell), new FrameworkPropertyMetadata(new CellData("", BrushKeys.Transparent), OnCellDataChanged));

        public static readonly DependencyProperty IsFromMainContractorListProperty = DependencyProperty.Register("IsFromMainContractorList", typeof(bool), typeof(WeldalioGridNameCell), new FrameworkPropertyMetadata(false, OnCellDataChanged));

        public WeldalioGridNameCell()
        {
            _series = new SecurityNameSeries();
            SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
            SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);
            AddVisualChild(_series);
            AddLogicalChild(_series);
            SizeChanged += (sender, e) => Replot();
            MouseMove += (sender, e) => ShowProvider()?.Show(this, e);
            MouseLeave += (sender, e) => ShowProvider()?.Hide(this, e);
        }

        public CellData CellNameDataText
        {
            get { return (CellData)GetValue(CellNameDataTextProperty); }
            set { SetValue(CellNameDataTextProperty, value); }
        }

        public bool IsFromMainContractorList
        {
            get { return (bool)GetValue(IsFromMainContractorListProperty); }
            set { SetValue(IsFromMainContractorListProperty, value); }
        }

        /// <summary>The security's note from the context's note store, null when it has none.</summary>
        public SecurityStickyNote StickyNote
        {
            get
            {
                var security = CellNameDataText?.security;
                return Core.Security.IsGood(security) ? WeldalioContextHelper.StickyNoteManager?.GetStickyNote(security) : null;
            }
        }

        private ICellMouseOverShow ShowProvider()
        {
            return this.get_nearest_parent_with_type<ICellShowProvider>()?.MouseOverShowProvider;
        }

        protected override void Replot()
        {
            (_series as SecurityNameSeries).Plot(CellNameDataText, StickyNote, new Rect(0, 0, ActualWidth, ActualHeight), IsFromMainContractorList);
        }

        private static void OnCellDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WeldalioGridNameCell)?.Replot();
        }
    }
}
