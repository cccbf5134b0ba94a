/*
 * Draws the grid's header row. It paints a background band across the owner's drawing area, then
 * the displayed column titles: first the scrollable columns, shifted by HorizontalOffset and
 * clipped, then the fixed columns from the left edge, so fixed titles paint over scrolled ones. On
 * each pass it rebuilds the provider's HeadersDrawArea map from field to on-screen rectangle. The
 * sort field and sort order from the provider add an arrow to the sorted column's title.
 */
using Weldalio.Core;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization;

/// <summary>
/// 表头Visual
/// </summary>
public class GridHeaderVisual : DrawingVisual, IPaintDrawingVisual
{
    protected GridDataProvider _dataProvider;
    private readonly DataGridDrawingPanel _owner;


    public GridHeaderVisual(GridDataProvider gridDataProvider, DataGridDrawingPanel owner)
    {
        this._owner = owner;
        this._dataProvider = gridDataProvider;
    }


    public DrawingVisual AsDrawingVisual()
    {
        return this;
    }


    public void DoPlot()
    {
        if (_dataProvider == null || _dataProvider.GridHeaderIsHide)
        {
            // Opening and closing an empty drawing clears any header drawn before.
            using (RenderOpen()) { }
        }
        else
        {
            using (DrawingContext dc = RenderOpen())
            {
                // Scrolling moves titles to the left: with area Left 0 and offset 120, the columns
                // start at -120.
                double startX = _owner.DrawingArea.Left - _dataProvider.HorizontalOffset;
                this.DrawGridHeadText(dc, startX);
            }
        }
    }


    private void DrawGridHeadText(DrawingContext dc, double startX)
    {
        dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], null, new Rect(_owner.DrawingArea.Left, 0, _owner.DrawingArea.Width, _dataProvider.HeaderHeight));
        // The map is cleared before both passes, so it holds only the columns drawn this time;
        // columns skipped as out of view get no entry.
        this._dataProvider.HeadersDrawArea.Clear();
        // Scrollable titles are drawn first, so fixed titles drawn afterwards end up on top.
        this.DrawScrollableColumns(dc, startX);
        this.DrawFixedColumns(dc);
    }

    /// <summary>
    /// 绘制可滚动列
    /// </summary>
    private void DrawScrollableColumns(DrawingContext dc, double startX)
    {
        double minX = this._owner.DrawingArea.Left;
        double maxX = this._owner.DrawingArea.Right;
        var frozonColumnWidth = this._owner.FrozonColumnWidth;
        // Scrollable titles begin after the frozen block: with startX -120 and frozen width 80,
        // the first one goes at -40.
        var left = startX + frozonColumnWidth;
        var rectArea = new RectangleGeometry(new Rect(frozonColumnWidth, 0, maxX - minX, _dataProvider.HeaderHeight));
        dc.PushClip(rectArea);
        for (int i = 0; i < _dataProvider.HeaderOrderedColumns.Count; i++)
        {
            if (!_dataProvider.DisplayedColumnOrder.TryGetValue(i, out CellDataModel headCell))
                continue;

            //判断是否被固定
            uint fieldId = headCell.Field is IwencaiField ? (uint)(headCell.Field as IwencaiField).IwcId : headCell.Field.FieldID;
            if (_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out bool flag) && flag)
                continue;

            RelatedQuotationDefinition define = _dataProvider.ColumnDefinitions[headCell.Field];
            // A column is skipped only when it lies wholly outside the area. A column starting
            // just before the frozen width is drawn and then clipped.
            if (left + define.width < minX || left > maxX)
            {
                // Columns out of view still advance left, so the columns after them keep their
                // positions.
                left += define.width;
                continue;
            }
            _dataProvider.HeadersDrawArea[headCell.Field] = new Rect(left, 1, define.width, _dataProvider.HeaderHeight);
            DrawCell(dc, headCell, left, define);
            left += define.width;
        }
        dc.Pop();
    }

    /// <summary>
    /// 绘制固定列
    /// </summary>
    /// <param name="dc"></param>
    private void DrawFixedColumns(DrawingContext dc)
    {
        //标题最左侧
        var left = this._owner.DrawingArea.Left;
        // Fixed columns ignore the scroll offset and are packed from the area's left edge in
        // header order.
        for (int i = 0; i < _dataProvider.HeaderOrderedColumns.Count; i++)
        {
            if (!_dataProvider.DisplayedColumnOrder.TryGetValue(i, out CellDataModel cell))
                continue;

            //判断是否被固定
            uint fieldId = cell.Field is IwencaiField ? (uint)(cell.Field as IwencaiField).IwcId : cell.Field.FieldID;
            // A column with no entry in ColumnBelongFixed counts as scrollable here, matching
            // the scrollable pass.
            if (!_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out bool flag) || !flag)
                continue;

            RelatedQuotationDefinition define = _dataProvider.ColumnDefinitions[cell.Field];

            _dataProvider.HeadersDrawArea[cell.Field] = new Rect(left, 1, define.width, _dataProvider.HeaderHeight);
            this.DrawCell(dc, cell, left, define);
            left += define.width;
        }
    }

    /// <summary>
    /// Builds the title and stores it in headCell.DisplayText before drawing, so the cell model
    /// itself is changed. The sorted column (except FieldID zero) gets ↑ for ascending and ↓
    /// otherwise, and a sorted 股票分类标记 title shows only the arrow. MiniTrend, and an unsorted
    /// Iwencai 股票分类标记 column, show a blank title.
    /// </summary>
    private void DrawCell(DrawingContext dc, CellDataModel headCell, double left, dynamic define)
    {
        string headName = headCell.Field.DisplayName;
        if (headCell.Field.FieldID != QuoteFields.zero.FieldID && headCell.Field.Equals(this._dataProvider.SortField))
        {
            if (headCell.Field.DisplayName.Equals("股票分类标记"))//问财表头没有股票分类标记，用这种方式排序
            {
                headName = string.Empty;
            }
            if (this._dataProvider.SortOrderType == SortOrder.Ascending)
            {
                headName += "↑";
            }
            else
            {
                headName += "↓";
            }
        }
        else if (headCell.Field.Equals(QuoteFields.MiniTrend) || headCell.Field is IwencaiField && headName == "股票分类标记")
        {
            headName = string.Empty;
        }

        headCell.DisplayText = headName;
        // The title is drawn at top 1 and sized with RowHeight rather than HeaderHeight.
        GridVisualHelper.Instance.DrawText(dc, headCell, left, define.alignment, define.width, 1, true,  this._dataProvider.RowHeight);
    }

    public void Recycle()
    {
        this.DoPlot();
    }
}
