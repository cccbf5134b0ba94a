/*
 * Paints the grid's background layer in a single drawing pass: the header strip, then option
 * in-the-money and out-of-the-money bands, then hover and selection highlights, so later fills
 * cover earlier ones. Every position comes from the shared GridDataProvider (header height, row
 * height, displayed order, selection state), so DoPlot has to run again after that state changes.
 * UpdateBrush re-reads the theme brushes, rebuilds the option band brushes when an
 * OptionDataProvider is set, and replots right away.
 */
using IPaintDrawingVisual = GalvoLin.Interface.IPaintDrawingVisual;
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class BackgroundVisual : DrawingVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// visual区域
        /// </summary>
        public Rect DrawingArea { get; set; }

        /// <summary>
        /// Shared grid state that this visual only reads while plotting.
        /// </summary>
        private GridDataProvider _dataProvider;

        // header Background
        private Brush _headBKBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.F2];

        // 光标移动到row时显示的背景，例如鼠标滑过
        public Brush _mouseEnterBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.T1];

        // 选中时的背景
        public Brush _selectedBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.T2];

        /// <summary>
        /// Optional; while it is null no option bands are drawn and UpdateBrush leaves the option
        /// brushes untouched.
        /// </summary>
        public OptionDataProvider OptionDataProvider { get; set; }

        public BackgroundVisual(GridDataProvider gridDataProvider)
        {
            _dataProvider = gridDataProvider;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// RenderOpen starts a fresh drawing, so each call replaces all earlier content, and the
        /// call order below sets the paint order.
        /// </summary>
        public void DoPlot()
        {
            using (var dc = RenderOpen())
            {
                DrawHeaderBackground(dc);
                DrawOptionGridBackground(dc);
                DrawHighLightRow(dc);
                dc.Close();
            }
        }

        /// <summary>
        /// 绘制头部的背景
        /// </summary>
        private void DrawHeaderBackground(DrawingContext dc)
        {
            if (!_dataProvider.GridHeaderIsHide)
            {
                // The header strip is a fixed 23 units high from y 0, separate from the
                // HeaderHeight used to offset rows.
                dc.DrawRectangle(_headBKBrush, null, new Rect(DrawingArea.Left, 0, DrawingArea.Width, 23));
            }
        }

        // 期权的实值虚值背景
        private void DrawOptionGridBackground(DrawingContext dc)
        {
            if (OptionDataProvider == null)
            {
                return;
            }
            int index = 0;
            List<int> inMoneyRowIndex = new List<int>();
            List<int> outMoneyRowIndex = new List<int>();
            // Indexes are positions in DisplayedDataOrder, so they match the drawn rows; null or
            // bad securities get no band but still use up an index.
            while (index < _dataProvider.DisplayedDataOrder.Count)
            {
                var sec = _dataProvider.DisplayedDataOrder[index];
                if (Core.Security.IsNullOrBad(sec))
                {
                    index++;
                    continue;
                }
                Core.OptionType value;
                // Securities missing from SecurityTypeDic, or of any other option type, add no row
                // to either band.
                if (OptionDataProvider.SecurityTypeDic.TryGetValue(sec, out value))
                {
                    if (value == Core.OptionType.Invalue)
                    {
                        inMoneyRowIndex.Add(index);
                    }
                    else if (value == Core.OptionType.Outvalue)
                    {
                        outMoneyRowIndex.Add(index);
                    }
                }
                index++;
            }

            //实值
            int minY = inMoneyRowIndex.Count > 0 ? inMoneyRowIndex.Min() : 0;
            int maxY = inMoneyRowIndex.Count > 0 ? inMoneyRowIndex.Max() : 0;
            //虚值
            int minY1 = outMoneyRowIndex.Count > 0 ? outMoneyRowIndex.Min() : 0;
            int maxY1 = outMoneyRowIndex.Count > 0 ? outMoneyRowIndex.Max() : 0;

            int headerHeight = _dataProvider.HeaderHeight;
            // A band is drawn whenever at least one row matches, including a single row. For
            // example, rows 3 and 7 with RowHeight 20 give a band from HeaderHeight + 60 that is
            // 100 high.
            if (inMoneyRowIndex.Count > 0)
            {
                dc.DrawRectangle(OptionDataProvider.InMoneyBackground, null, new Rect(0, headerHeight + minY * _dataProvider.RowHeight, DrawingArea.Width, (maxY - minY + 1) * _dataProvider.RowHeight));
            }
            if (outMoneyRowIndex.Count > 0)
            {
                // Built the same way as the in-money band; where the two ranges overlap, this band
                // is drawn on top.
                dc.DrawRectangle(OptionDataProvider.OutMoneyBackground, null, new Rect(0, headerHeight + minY1 * _dataProvider.RowHeight, DrawingArea.Width, (maxY1 - minY1 + 1) * _dataProvider.RowHeight));
            }
        }

        /// <summary>
        /// 绘制鼠标所在行、选中行的背景
        /// </summary>
        private void DrawHighLightRow(DrawingContext dc)
        {
            int headerHeight = _dataProvider.HeaderHeight;
            // Highlights are the row height rounded up minus one, so RowHeight 20.4 gives 20 and
            // leaves a gap at each row's bottom.
            double borderLineSpace = Math.Ceiling(_dataProvider.RowHeight) - 1;
            //鼠标滑过
            if (_dataProvider.MouseEnterRowIndex >= 0 && _dataProvider.MouseEnterRowIndex <= _dataProvider.RowCount)
            {
                // The whole top is rounded, for example HeaderHeight 23, RowHeight 20 and row 2
                // give 63.
                double top = Math.Round(headerHeight + _dataProvider.RowHeight * _dataProvider.MouseEnterRowIndex);
                dc.DrawRectangle(_mouseEnterBrush, null, new Rect(DrawingArea.Left, top, DrawingArea.Width, borderLineSpace));
            }
            // Explicit row indexes win; matching by security runs only when no index is selected.
            if (_dataProvider.SelectedRowIndexes.Count > 0)
            {
                //选中行
                foreach (int index in _dataProvider.SelectedRowIndexes)
                {
                    // Only the row offset is rounded here, which gives the same top as the hover
                    // path because HeaderHeight is an int.
                    double top = headerHeight + Math.Round(_dataProvider.RowHeight * index);
                    dc.DrawRectangle(_selectedBrush, null, new Rect(DrawingArea.Left, top, DrawingArea.Width, borderLineSpace));
                }
            }
            else if (_dataProvider.DisplayedDataOrder.Count > 0 && _dataProvider.SelectedSecurities.Count > 0)
            {
                // Only the first selected security is matched, at its first displayed position,
                // and the return stops after that one row; if it is not displayed, nothing is
                // highlighted.
                Core.Security security = _dataProvider.SelectedSecurities[0];
                int index = 0;
                foreach (var sec in _dataProvider.DisplayedDataOrder)
                {
                    if (sec != null && sec.Equals(security))
                    {
                        double top = headerHeight + Math.Round(_dataProvider.RowHeight * index);
                        dc.DrawRectangle(_selectedBrush, null, new Rect(DrawingArea.Left, top, DrawingArea.Width, borderLineSpace));
                        return;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Call this after a theme change: it re-fetches the three brushes, sets the option bands
        /// to 4% opacity red and green, then redraws.
        /// </summary>
        public void UpdateBrush()
        {
            _headBKBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.F2];
            _mouseEnterBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.T1];
            _selectedBrush = Weldalio.UI.Theme.Brushes[UI.BrushKeys.T2];
            if (OptionDataProvider != null)
            {
                OptionDataProvider.InMoneyBackground = UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Red6, 0.04);
                OptionDataProvider.OutMoneyBackground = UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Green6, 0.04);
            }
            DoPlot();
        }
    }
}
