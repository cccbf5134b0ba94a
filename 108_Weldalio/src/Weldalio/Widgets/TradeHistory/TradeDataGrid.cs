/*
 * Shows a trade history table as three stacked drawing layers: a selected-row band, a hover band
 * and the rows themselves, drawn in that order so the text sits on top. A mouse position becomes a
 * row index by dividing its Y by RowHeight. A click sets SelectedIndex, which redraws the
 * selection band, clears the hover band and raises SelectionChanged. Plot redraws the rows from
 * ItemsSource using Columns and the current size. Losing focus or resizing clears the selection.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets.TradeHistory
{
    /// <summary>
    /// Layout settings for one column; TradeSeries matches them to a row's items by position.
    /// </summary>
    class TradeColumn
    {
        public Visibility Visibility;
        public TradeColumnType type = TradeColumnType.value;
        /// <summary>
        /// Right-aligned by default; false aligns the text to the column's left edge.
        /// </summary>
        public bool isRight = true;
        /// <summary>
        /// Defaults to 0; TradeSeries adds it, truncated to int, to advance to the next column.
        /// </summary>
        public double Width;
        public string fontSize = FontKeys.Normal;
    }
    class TradeDataGrid : Panel, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Five default columns: a left-aligned time column, then value, count, value and a
        /// smaller-font value column.
        /// </summary>
        public List<TradeColumn> Columns { get; set; } = new List<TradeColumn> {
            {new TradeColumn {type = TradeColumnType.time, isRight = false } },
            {new TradeColumn {type = TradeColumnType.value } },
            {new TradeColumn {type = TradeColumnType.count } },
            {new TradeColumn {type = TradeColumnType.value } },
            {new TradeColumn {type = TradeColumnType.value ,fontSize = FontKeys.Smaller} }
        };
        /// <summary>
        /// Read only by Plot; assigning it does not redraw.
        /// </summary>
        public DataTable ItemsSource;

        /// <summary>
        /// Child order is drawing order: index 0 (selection) is drawn first and index 2 (rows)
        /// last. The SelectedSeries, HoverSeries and MainSeries properties depend on these indices.
        /// </summary>
        private readonly List<DrawingVisual> _serieses = new List<DrawingVisual>()
        {
            new TradeItemSelectedSeries(),
            new TradeHoverSeries(),
            new TradeSeries()
        };

        public TradeDataGrid()
        {
            _serieses.ForEach(series =>
            {
                AddVisualChild(series);
                AddLogicalChild(series);
            });

            // The background follows the resource key, so it changes when that resource changes.
            this.SetResourceReference(BackgroundProperty, BrushKeys.F1);

            MouseDown += HandleMouseDown;
            MouseMove += HandleMouseMove;

            MouseLeave += HandleMouseLeave;

            SizeChanged += HandleSizeChanged;
            // Focusable lets HandleMouseDown take focus, so a later LostFocus can clear the
            // selection.
            this.Focusable = true;

            LostFocus +=  (sender, e) =>
            {
                SelectedIndex = -1;
            };
        }

        protected override int VisualChildrenCount =>
            _serieses.Count;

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
            var pos = e.GetPosition(this);

            // With RowHeight 20, a click at Y 45 selects row 2, counted from the top.
            var index = (int)(pos.Y / RowHeight);

            SelectedIndex = index;
            this.Focus();
        }

        private void HandleMouseLeave(object sender, EventArgs e)
        {
            HoverSeries.Clear();
        }

        void HandleSizeChanged(object obj, SizeChangedEventArgs e)
        {
            SelectedIndex = -1;
            // Below 18 units all three layers are emptied. Otherwise only the hover band is
            // cleared, and the rows keep their old drawing until Plot is called.
            if (ActualHeight < 18)
            {
                _serieses.ForEach(series =>
                {
                    var dc = series.RenderOpen();
                    dc.Close();
                });
                return;
            }
            HoverSeries.Clear();
        }
        void HandleMouseMove(object obj, MouseEventArgs e)
        {
            var pos = e.GetPosition(this);
            if (pos.X < 0 || pos.X > ActualWidth || pos.Y < 0 || pos.Y > ActualHeight)
            {
                HoverSeries.Clear();
                return;
            }
            
            var index = (int)(pos.Y / RowHeight);
            // No hover band is drawn over the selected row, so the selection color shows on its
            // own.
            if (index == SelectedIndex)
            {
                HoverSeries.Clear();
                return;
            }

            // Passes the whole control as the rect; TradeHoverSeries draws nothing when the
            // control is shorter than one row.
            HoverSeries.Plot(index, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
        }
        
        public void Plot()
        {
            MainSeries.Plot(ItemsSource, Columns, RowHeight, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        public double RowHeight { get; set; }

        public TradeSeries MainSeries
        {
            get { return _serieses[2] as TradeSeries; }
        }

        public TradeItemSelectedSeries SelectedSeries
        {
            get { return _serieses[0] as TradeItemSelectedSeries; }
        }

        public TradeHoverSeries HoverSeries
        {
            get { return _serieses[1] as TradeHoverSeries; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private int _selectedIndex = -1;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Setting the same index again does nothing, so SelectionChanged fires only on a
                // change.
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    SelectedSeries.Plot(value, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
                    HoverSeries.Clear();
                    SelectionChanged?.Invoke(this, null);
                }
            }
        }

        public void UnselectAll()
        {
            SelectedIndex = -1;
        }

        public void HandleThemeColorChanged()
        {
            // Only the selection band is redrawn here.
            SelectedSeries.Plot(SelectedIndex, new Rect(0, 0, ActualWidth, ActualHeight), RowHeight);
        }
    }
}
