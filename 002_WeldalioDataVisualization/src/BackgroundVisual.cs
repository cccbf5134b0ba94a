/*
 * Paints the background layer of a data grid: optional call and put bands, the hovered row, the
 * selected rows and per-cell backgrounds for a supplied list of securities. DoPlot opens a single
 * drawing context, so each call replaces everything drawn before, and the steps run in order so
 * that later fills paint over earlier ones. Row positions come from the shared GridDataProvider's
 * header height, row height and row indexes, and widths come from the owner panel's drawing area.
 * The list given to SetUpdateSecurityList is kept as the same object and is emptied by Recycle.
 */
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Interface;
using GalvoLin.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization;

public class BackgroundVisual : DrawingVisual, IPaintDrawingVisual
{
    private GridDataProvider _dataProvider;
    public OptionDataProvider OptionDataProvider { get; set; }
    private readonly DataGridDrawingPanel _owner;
    /// <summary>
    /// Securities whose latest-price cell background is painted; null or empty means no cell fills.
    /// </summary>
    private List<Security> _updateSecurityList;

    public BackgroundVisual(GridDataProvider gridDataProvider, DataGridDrawingPanel owner)
    {
        _dataProvider = gridDataProvider;
        _owner = owner;
    }

    public DrawingVisual AsDrawingVisual()
    {
        return this;
    }

    public void DoPlot()
    {
        // Opening the context discards the previous drawing, and disposal at the end of the method
        // commits the new one.
        using var dc = RenderOpen();
        if (OptionDataProvider != null)
        {
            // Draw differently for call/put
            DrawOptionGridBackground(dc);
        }

        DrawHighlightRow(dc);
    }

    private void DrawOptionGridBackground(DrawingContext dc)
    {
        int idx = 0;
        List<int> calls = new List<int>();
        List<int> puts = new List<int>();

        // The index advances for skipped rows too, so the stored indexes stay equal to display
        // positions.
        while (idx < _dataProvider.DisplayedDataOrder.Count)
        {
            Security s = _dataProvider.DisplayedDataOrder[idx];
            if (Security.IsNullOrBad(s))
            {
                idx++;
                continue;
            }

            OptionType otype;
            // Securities missing from SecurityTypeDic, or of another option type, belong to
            // neither band.
            if (OptionDataProvider.SecurityTypeDic.TryGetValue(s, out otype))
            {
                if (otype == OptionType.Call)
                {
                    calls.Add(idx);
                }
                else if (otype == OptionType.Put)
                {
                    puts.Add(idx);
                }
            }
            idx++;
        }

        // Min and Max give one continuous band, so other rows between call rows are covered too;
        // for example, calls at rows 1 and 5 shade rows 1 through 5.
        int calll = calls.Count > 0 ? calls.Min() : 0;
        int callr = calls.Count > 0 ? calls.Max() : 0;
        int putl = puts.Count > 0 ? puts.Min() : 0;
        int putr = puts.Count > 0 ? puts.Max() : 0;

        int offsety = _dataProvider.HeaderHeight;

        // A band is drawn whenever at least one row matches, including a single row.
        if (calls.Count > 0)
        {
            // The band spans from the first to the last call row; e.g. header 20, row 18, rows
            // 2..4 give y 56 and height 54.
            dc.DrawRectangle(
                OptionDataProvider.InMoneyBackground,
                null,
                new Rect(
                    0,
                    offsety + calll * _dataProvider.RowHeight,
                    _owner.DrawingArea.Width,
                    (callr - calll + 1) * _dataProvider.RowHeight
                ));
        }

        if (puts.Count > 0)
        {
            // Puts are drawn after calls, so where the two ranges overlap the put brush shows.
            dc.DrawRectangle(
                OptionDataProvider.OutMoneyBackground,
                null,
                new Rect(
                    0,
                    offsety + putl * _dataProvider.RowHeight,
                    _owner.DrawingArea.Width,
                    (putr - putl + 1) * _dataProvider.RowHeight
                ));
        }
    }

    private void DrawHighlightRow(DrawingContext dc)
    {
        int headerOffsetY = _dataProvider.HeaderHeight;
        // Rounds the row height up and subtracts one, leaving a one-pixel gap; for example, a row
        // height of 18.4 gives 18.
        double rectHeight = Math.Ceiling(_dataProvider.RowHeight) - 1;

        // The upper bound excludes RowCount, so only a hover over an existing row paints.
        if (_dataProvider.MouseEnterRowIndex >= 0 && _dataProvider.MouseEnterRowIndex < _dataProvider.RowCount)
        {
            double rowY = Math.Round(headerOffsetY + _dataProvider.RowHeight * _dataProvider.MouseEnterRowIndex);
            dc.DrawRectangle(Theme.Brushes[BrushKeys.T1], null,
                new Rect(
                    _owner.DrawingArea.Left,
                    rowY,
                    _owner.DrawingArea.Width,
                    rectHeight
                ));
        }

        // Selection is drawn after the hover fill, so a selected row under the mouse shows the
        // selection brush.
        if (_dataProvider.SelectedRowIndexes.Count > 0)
        {
            Brush selectedRowBrush = _owner.GetSelectedRowBrush();
            foreach (var rowIndex in _dataProvider.SelectedRowIndexes)
            {
                double rowY = headerOffsetY + Math.Round(_dataProvider.RowHeight * rowIndex);
                dc.DrawRectangle(selectedRowBrush, null,
                    new Rect(
                        _owner.DrawingArea.Left,
                        rowY,
                        _owner.DrawingArea.Width,
                        rectHeight
                    ));
            }
        }

        // Cell backgrounds are drawn last, so they sit above both the hover and the selection
        // fills.
        UpdateSpecificRowBackground(dc);
    }

    private void UpdateSpecificRowBackground(DrawingContext dc)
    {
        if (_updateSecurityList == null || _updateSecurityList.Count == 0)
        {
            return;
        }

        foreach (var security in _updateSecurityList)
        {
            // Null, bad or unsupported securities are ignored.
            if (Security.IsNullOrBad(security) || security.isUnsurpport)
            {
                continue;
            }
            
            ConcurrentDictionary<uint, CellDataModel> quote;
            CellDataModel cell;

            // Only securities still in the displayed order get a fill, and only their latest-price
            // cell is used, at the rectangle that cell currently records.
            if (_dataProvider.DisplayedDataOrder.IndexOf(security) != -1
                && _dataProvider.AllDisplayedData.TryGetValue(security, out quote)
                && quote.TryGetValue(QuoteFields.latest.FieldID, out cell)
                && cell != null && cell.BackgroundBrush != null)
            {
                dc.DrawRectangle(
                    cell.BackgroundBrush,
                    null,
                    cell.CurrentCellRect);
            }
        }
    }

    public void Recycle()
    {
        // This clears the caller's own list object, because SetUpdateSecurityList stores it
        // without copying.
        _updateSecurityList?.Clear();

        // Opening a context and closing it at once leaves the visual with an empty drawing.
        using var dc = RenderOpen();
    }

    public void SetUpdateSecurityList(List<Security> updateSecurityList)
    {
        // Changes the caller makes to this list later are seen by the next DoPlot.
        this._updateSecurityList = updateSecurityList;
    }
}
