using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using SelectColumnInfo = Weldalio.Widgets.WeldalioTable.InternalModule.ViewCalculator.SelectColumnInfo;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// The plain table: the header items side by side from the left, the frozen ones first and fixed,
    /// the others shifted left by the view's horizontal scroll (<c>ColumnBeginWidth</c>), one column
    /// visual per column on screen.
    /// </summary>
    internal class DefaultTableColumnStrategy : ITableColumnStrategy
    {
        /// <summary>The narrowest column; a frozen column is at most <see cref="MaxFrozenWidth"/> wide.</summary>
        protected const double MinWidth = 20;
        protected const double MaxFrozenWidth = 200;

        protected readonly WeldalioTableView View;
        private readonly List<ColumnVisual> _columnVisuals = new List<ColumnVisual>();
        protected TableColumnInfo CurrentColumnInfo;

        public DefaultTableColumnStrategy(WeldalioTableView view)
        {
            View = view;
        }

        public virtual bool CanExecute(WeldalioTableView view)
        {
            return true;
        }

        public int ColumnCount
        {
            get => _columnVisuals.Count;
            set
            {
                for (int i = _columnVisuals.Count; i < value; i++)
                {
                    var visual = new ColumnVisual(i);
                    _columnVisuals.Add(visual);
                    View.Visuals.Add(visual);
                }
                for (int i = _columnVisuals.Count - 1; i >= Math.Max(0, value); i--)
                {
                    View.Visuals.Remove(_columnVisuals[i]);
                    _columnVisuals.RemoveAt(i);
                }
            }
        }

        public virtual TableColumnInfo CalculateColumnInfo(WeldalioTableView view, int frozenColumnCount)
        {
            var info = new TableColumnInfo
            {
                ForzenColumnCount = frozenColumnCount,
                ListColumnWidthInfo = new List<ColumnInfo>(),
            };
            view.ListCurrentDisplayHeaderItems.Clear();
            double tmpX = 0;         // where the next shown column starts
            double hiddenWidth = 0;  // width of the scrollable columns scrolled off on the left
            bool isOnLeft = true;
            int index = 0;
            foreach (var prop in view.ListAllHeaderItems)
            {
                double width = prop.WeldalioWidth;
                if (index < frozenColumnCount && width > MaxFrozenWidth)
                {
                    width = MaxFrozenWidth;
                    prop.WeldalioWidth = width;
                }
                else if (width <= MinWidth)
                {
                    width = MinWidth;
                    prop.WeldalioWidth = width;
                }
                info.TotalColumnWidth += width;
                if (tmpX - info.OffsetColumn > view.ActualWidth + MinWidth)
                {
                    index++;
                    continue;
                }
                if (index >= frozenColumnCount && isOnLeft)
                {
                    // Scrollable columns wholly inside the scrolled-off width are skipped; the first
                    // one partly off sets how much of it is hidden.
                    if (hiddenWidth + width < view.ColumnBeginWidth)
                    {
                        hiddenWidth += width;
                        index++;
                        continue;
                    }
                    info.OffsetColumn = view.ColumnBeginWidth - hiddenWidth;
                    isOnLeft = false;
                }
                double startX = index < frozenColumnCount ? tmpX : tmpX - info.OffsetColumn;
                info.ListColumnWidthInfo.Add(new ColumnInfo { StartX = startX, Width = width });
                view.ListCurrentDisplayHeaderItems.Add(prop.Copy());
                tmpX += width;
                if (startX + width < view.ActualWidth)
                {
                    view.LastColumn = prop;
                }
                index++;
            }
            info.VisbleColumnWidth = Math.Min(tmpX, view.ActualWidth);
            info.EndX = info.VisbleColumnWidth;
            info.ListCurrentDisplayHeaderItems = view.ListCurrentDisplayHeaderItems;
            CurrentColumnInfo = info;
            view.ColumnCount = info.ListColumnWidthInfo.Count;
            // The view only hands the count on when its own count changed.
            ColumnCount = info.ListColumnWidthInfo.Count;
            return info;
        }

        public int GetColumnsVisualCount()
        {
            return _columnVisuals.Count;
        }

        public ColumnVisual GetColumnVisual(int index, string areaKey = "")
        {
            return _columnVisuals[index];
        }

        public virtual SelectColumnInfo GetCurSelectColumn(double pointX)
        {
            var selectColumn = new SelectColumnInfo();
            var info = CurrentColumnInfo;
            if (info == null)
                return selectColumn;
            for (int i = 0; i < info.ListColumnWidthInfo.Count && i < info.ListCurrentDisplayHeaderItems.Count; i++)
            {
                var column = info.ListColumnWidthInfo[i];
                double right = column.StartX + column.Width;
                // A scrollable column partly under the frozen ones is hit only right of them.
                if (pointX < right && pointX >= column.StartX)
                {
                    selectColumn.IDDtos = info.ListCurrentDisplayHeaderItems[i];
                    // Within 5 px of the right edge is on the boundary, where a resize starts.
                    selectColumn.IsOnBoundary = right - pointX <= 5;
                    return selectColumn;
                }
                if (i < info.ForzenColumnCount && pointX < right)
                    break;
            }
            return selectColumn;
        }

        public virtual Rect GetSelectAreaRect(string areaKey)
        {
            return new Rect(0, 0, Math.Max(0, View.ActualWidth), Math.Max(0, View.ActualHeight));
        }

        public void ClearData()
        {
            foreach (var visual in _columnVisuals)
            {
                visual.PlotEmpty();
            }
        }
    }
}
