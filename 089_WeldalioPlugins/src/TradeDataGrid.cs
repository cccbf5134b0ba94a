/*
 * Draws a scrolling trade list on a panel as three DrawingVisual layers instead of child controls.
 * The layers are the selection band, the hover band and the row text, held in _serieses and
 * rendered in that index order, so text lands on top. Plot fills the text layer from ItemsSource
 * bottom-up, and the mouse handlers turn a Y position into a row slot by dividing by RowHeight.
 * The SelectedIndex setter redraws the selection band, clears hover and raises SelectionChanged.
 * RowHeight has to be set before Plot or mouse input, since every row position comes from it.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Media.Effects;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Layout of one grid column. Width and Visibility start at their defaults (0 and Visible), so
    /// the owner must assign widths for text to spread across the row.
    /// </summary>
    class TradeColumn
    {
        public TradeColumnType type = TradeColumnType.value;
        public bool isRight = true;
        public Visibility Visibility;
        public double Width;
        public string fontSize = FontKeys.Normal;
    }

    class TradeDataGrid : Panel, INewThemeColorChangedInterface
    {
        /// <summary>
        /// The default layout is five columns: a left-aligned time column, then right-aligned
        /// columns, with the last one in a smaller font. TradeSeries.Plot pairs these with a row's
        /// cells by position, so a row must not have more cells than this list.
        /// </summary>
        public List<TradeColumn> Columns { get; set; } = new List<TradeColumn> {
            new TradeColumn{ type = TradeColumnType.time, isRight = false},
            new TradeColumn{ type = TradeColumnType.value },
            new TradeColumn{ type = TradeColumnType.count },
            new TradeColumn{ type = TradeColumnType.value },
            new TradeColumn{ type = TradeColumnType.value, fontSize = FontKeys.Smaller },
        };
        /// <summary>
        /// The order sets both the drawing order and the fixed indexes used by MainSeries,
        /// SelectedSeries and HoverSeries below.
        /// </summary>
        private readonly List<DrawingVisual> _serieses = new List<DrawingVisual> {
            new TradeItemSelectedSeries(),
            new TradeHoverSeries(),
            new TradeSeries(),
        };
        public DataTable ItemsSource;

        public event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// This is a display slot counted from the top of the panel, not a DataTable row index. -1
        /// means nothing is selected.
        /// </summary>
        private int _selectedIndex = -1;

        public TradeDataGrid()
        {
            // A visual only renders once it is registered here and reported through
            // VisualChildrenCount and GetVisualChild.
            _serieses.ForEach(series => {
                AddVisualChild(series);
                AddLogicalChild(series);
            });

            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            MouseDown += HandleMouseDown;
            MouseMove += HandleMouseMove;
            MouseLeave += HandleMouseLeave;
            SizeChanged += HandleSizeChanged;

            // Focusable has to be true for Focus() in HandleMouseDown to succeed. Losing focus
            // then clears the selection.
            Focusable = true;
            LostFocus += (sender, e)=> SelectedIndex = -1;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return _serieses.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _serieses.Count)
            {
                return null;
            }

            return _serieses[index];
        }

        private void HandleMouseDown(object obj, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this);
            // Y is divided by RowHeight to get a slot. For example, Y=40 with RowHeight 18 gives
            // slot 2, the band from 36 to 54.
            var Index = (int)(position.Y / RowHeight);
            SelectedIndex = Index;
            Focus();
        }

        private void HandleMouseLeave(object sender, EventArgs e)
        {
            HoverSeries.Clear();
        }

        private void HandleSizeChanged(object obj, SizeChangedEventArgs e)
        {
            // Setting -1 redraws the selection layer empty and raises SelectionChanged if a row
            // was selected. The text layer is not redrawn here, so callers call Plot again for the
            // new size.
            SelectedIndex = -1;
            // Below 18 px all three layers are emptied, because RenderOpen().Close() replaces each
            // drawing with nothing.
            if (this.ActualHeight < 18) {
                _serieses.ForEach(series =>
                {
                    series.RenderOpen().Close();
                });
            }
            else
            {
                HoverSeries.Clear();
            }
        }

        private void HandleMouseMove(object obj, MouseEventArgs e)
        {
            var position = e.GetPosition(this);

            if (position.X < 0 || position.X > this.ActualWidth ||
                position.Y < 0 || position.Y > this.ActualHeight)
            {
                HoverSeries.Clear();
                return;
            }

            int Index = (int)(position.Y / RowHeight);

            // No hover band is drawn over the selected slot, because the hover layer sits above
            // the selection layer and would hide its color.
            if (Index == SelectedIndex)
            {
                HoverSeries.Clear();
                return;
            }
            HoverSeries.Plot(Index, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
        }

        public void Plot()
        {
            MainSeries.Plot(ItemsSource, Columns, RowHeight, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        public double RowHeight { get; set; }

        public TradeSeries MainSeries => _serieses[2] as TradeSeries;
        public TradeItemSelectedSeries SelectedSeries => _serieses[0] as TradeItemSelectedSeries;
        public TradeHoverSeries HoverSeries => _serieses[1] as TradeHoverSeries;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    SelectedSeries.Plot(value, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
                    HoverSeries.Clear();
                    // The event arguments are null, so handlers can use only the sender.
                    SelectionChanged?.Invoke(this, null);
                }
            }
        }

        public void UnselectAll()
        {
            SelectedIndex = -1;
        }

        /// <summary>
        /// Brushes are looked up at draw time, so redrawing picks up the new T2 color. The hover
        /// and text layers are not redrawn here.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.SelectedSeries.Plot(SelectedIndex, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
        }

    }

    class TradeSeries : DrawingVisual
    {
        /// <summary>
        /// 装入新数据。调用回画图。
        /// </summary>
        public void Plot(DataTable sourceTable, List<TradeColumn> columns, double RowHeight, Rect rect)
        {
            // RenderOpen discards the previous drawing, so every call rebuilds all visible rows.
            // The early return leaves the layer empty when not even one row fits.
            DrawingContext dc = this.RenderOpen();

            if (rect.Height < RowHeight)
            {
                dc.Close();
                return;
            }

            // The first row bottom is the lowest whole-row boundary. For height 100 and RowHeight
            // 18 that is floor(5.55)*18 = 90. The last DataTable row fills 72 to 90 and earlier
            // rows go upward, so with 3 rows the slots 0 and 1 stay blank. The 1e-6 keeps an exact
            // multiple such as 54/18 from flooring to 2 when it comes out as 2.999….
            double currentYPosition = Math.Floor(rect.Height / RowHeight + 1e-6) * RowHeight;
            for (int i = sourceTable.Rows.Count - 1; i >= 0 && currentYPosition > 0; currentYPosition -= RowHeight, i--)
            {
                int itemOffset = 0;
                DataRow row = sourceTable.Rows[i];
                int index = 0;
                foreach (var item in row.ItemArray)
                {
                    var column = columns[index];
                    // A collapsed column is skipped without advancing itemOffset, so the visible
                    // columns close up.
                    if (column.Visibility == Visibility.Collapsed)
                    {
                        index++;
                        continue;
                    }
                    if (item is TradeHistoryItemDataValue)
                    {
                        var dataOfRow = item as TradeHistoryItemDataValue;
                        var value = dataOfRow.m_value;
                        var foreground = Theme.Brushes[dataOfRow.foreground_key];
                        var font = Theme.Fonts[column.fontSize];
                        var formattedText = Theme.Fonts.MakeFormattedText(value, foreground, font);
                        // Text is centered vertically within the row band.
                        var Y = ChartHelpers.fix_delta_value(currentYPosition - RowHeight + (RowHeight - formattedText.Height) / 2);
                        // Right-aligned text ends 4 px before the column edge. Left-aligned text
                        // starts 4 px after it.
                        var X = column.isRight ? itemOffset + column.Width - formattedText.Width -4 : itemOffset + 4;
                        dc.DrawText(formattedText, new Point(X, Y));
                    }
                    else if (item is TradeHistoryRowValue)
                    {
                        var dataOfRows = item as TradeHistoryRowValue;
                        var value = dataOfRows.m_value;
                        var markresource = dataOfRows.ArrowResourceKey;
                        var thickness = dataOfRows.thickness;
                        var brushkey = dataOfRows.ArrowBrushKey;
                        // A 12 px patch is kept at the right of the column for the arrow. With an
                        // offset of 100 and a width of 80, the 8x12 image spans 170 to 178 and
                        // right-aligned text ends at 168. Left-aligned text gets no padding.
                        var patchwidth = 12;
                        if (!string.IsNullOrEmpty(markresource))
                        {
                            var ImageSource = Theme.Drawings[markresource];
                            dc.DrawImage(ImageSource, new Rect(itemOffset + column.Width  - patchwidth + 2, ChartHelpers.fix_delta_value(currentYPosition - RowHeight + (RowHeight - 12) / 2), 8,12));
                        }
                        var foreground = Theme.Brushes[brushkey];
                        var font = Theme.Fonts[column.fontSize];
                        var formattedText = Theme.Fonts.MakeFormattedText(value, foreground, font);

                        var Y = ChartHelpers.fix_delta_value(currentYPosition - RowHeight + (RowHeight - formattedText.Height) / 2);
                        var X = column.isRight ? itemOffset + column.Width - formattedText.Width - patchwidth : itemOffset;
                        dc.DrawText(formattedText, new Point(X, Y));

                    }
                    else
                    {
                        // A cell of any other type is logged and drawn as nothing, but it still
                        // advances the column index and the offset.
                        Logger.Error($"TradeSeries Wrong Type", true);
                    }

                    index++;
                    // The width is truncated to an int before it is accumulated, so fractional
                    // widths shift later columns left.
                    itemOffset += (int)column.Width;
                }
            }

            dc.Close();
        }


    }

    class TradeItemSelectedSeries : DrawingVisual
    {
        public void Plot(int Index, Rect rect, double rowHeight)
        {
            DrawingContext dc = this.RenderOpen();

            // A negative index, or a panel shorter than one row, leaves the band empty. This is
            // how -1 clears the selection.
            if (Index < 0 || rect.Height < rowHeight )
            {
                dc.Close();
                return;
            }

            Brush brush = Theme.Brushes[BrushKeys.T2];
            // The band is placed by slot from the top, matching the division used in the grid's
            // mouse handlers.
            var negYstart = ChartHelpers.fix_delta_value(Index * rowHeight);
            dc.DrawRectangle(brush, null, new Rect(0, negYstart, rect.Width, rowHeight));

            dc.Close();
        }
    }

    class TradeHoverSeries : DrawingVisual
    {
        public void Plot(int Index, Rect rect, double rowHeight)
        {
            DrawingContext dc = this.RenderOpen();

            if (Index < 0 || rect.Height < rowHeight)
            {
                dc.Close();
                return;
            }

            // The hover band uses brush T1, while the selection band uses T2.
            Brush brush = Theme.Brushes[BrushKeys.T1];
            var negYstart = ChartHelpers.fix_delta_value(Index * rowHeight);
            dc.DrawRectangle(brush, null, new Rect(0, negYstart, rect.Width, rowHeight));

            dc.Close();
        }

        public void Clear()
        {
            var dc = this.RenderOpen();
            dc.Close();
        }
    }
}
