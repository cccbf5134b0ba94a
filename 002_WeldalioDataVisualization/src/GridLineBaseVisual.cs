/*
 * Draws all of the table's grid lines into one drawing: a left border, header top and bottom lines
 * with column separators, and data-area column separators, row separators and a closing bottom
 * line. Separator positions come from summing column widths in displayed order. Columns marked not
 * fixed are shifted by HorizontalOffset and hidden behind the frozen width; the rest stay in
 * place. Each DoPlot rebuilds everything from the provider's current state, and two flags switch
 * the header and data passes on and off independently.
 */
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization;


/// <summary>
/// 负责绘制表格的网格线，包括表头分割线、数据区域网格线等
/// </summary>
public class GridLineBaseVisual : DrawingVisual, IPaintDrawingVisual
{
    /// <summary>
    /// 表格绘制区域的所有者（DataGridDrawingPanel 实例）
    /// </summary>
    private readonly DataGridDrawingPanel _owner;

    /// <summary>
    /// 数据提供者（包含列信息、行高、数据缓存等）
    /// </summary>
    protected GridDataProvider _dataProvider;

    /// <summary>
    /// 是否绘制表头区域的分割线（默认 true）
    /// </summary>
    public bool IsDrawGridHeaderLines { get; set; } = true;

    /// <summary>
    /// 是否绘制数据区域的网格线（默认 true）
    /// </summary>
    public bool IsDrawGridDataLines { get; set; } = true;

    /// <summary>
    /// 初始化 GridLineBaseVisual 实例
    /// </summary>
    /// <param name="gridDataProvider">表格数据提供者，需包含列、行高、数据等信息</param>
    /// <param name="owner">表格绘制区域的所有者，用于获取绘制范围</param>
    public GridLineBaseVisual(GridDataProvider gridDataProvider, DataGridDrawingPanel owner)
    {
        // Both are kept only as references, so every redraw reads the provider's and owner's
        // current values.
        this._dataProvider = gridDataProvider;
        this._owner = owner;
    }


    public DrawingVisual AsDrawingVisual()
    {
        return this;
    }


    public void DoPlot()
    {
        using (DrawingContext dc = RenderOpen())
        {
            DrawGridLine(dc);

        }
    }

    private void DrawGridLine(DrawingContext dc)
    {
        var drawingArea = _owner.DrawingArea;
        // With the header hidden, its height counts as 0, so the data lines start at the top.
        var headHeight = _dataProvider.GridHeaderIsHide ? 0 : _dataProvider.HeaderHeight;
        // The table's unscrolled left edge in view coordinates; an offset of 40 puts it at -40.
        var startX = -_dataProvider.HorizontalOffset;

        // 绘制左右边框线
        DrawBorderLines(dc, startX, drawingArea);

        // 表头row线
        if (IsDrawGridHeaderLines)
        {
            DrawHeaderLines(dc, drawingArea, headHeight);
        }

        // 表格column线
        if (IsDrawGridDataLines)
        {
            DrawDataAreaLines(dc, drawingArea, headHeight);
        }
    }

    /// <summary>
    /// 绘制表头区域的分割线（包括上下线、列分割线）
    /// </summary>
    /// <param name="dc">绘制上下文</param>
    /// <param name="drawingArea">表格绘制区域</param>
    /// <param name="headerHeight">表头高度</param>
    private void DrawHeaderLines(DrawingContext dc, Rect drawingArea, int headerHeight)
    {
        if (_dataProvider.GridHeaderIsHide)
            return;

        var helper = GridVisualHelper.Instance;
        // 表头上方横线
        helper.DrawLine(dc, new Point(1, 1), new Point(drawingArea.Right, 1));
        // 表头下方横线
        helper.DrawLine(dc, new Point(1, headerHeight), new Point(drawingArea.Right, headerHeight));

        // 表头列分割线
        DrawHeaderColumnLines(dc, drawingArea, headerHeight);
    }

    /// <summary>
    /// 绘制表头的列分割线
    /// </summary>
    private void DrawHeaderColumnLines(DrawingContext dc, Rect drawingArea, int headerHeight)
    {
        double lineX = 0;
        var helper = GridVisualHelper.Instance;

        double x = 0;
        for (int columnIndex = 0; columnIndex < _dataProvider.HeaderOrderedColumns.Count; columnIndex++)
        {
            if (!TryGetColumnInfo(columnIndex, out CellDataModel cellModel, out RelatedQuotationDefinition columnDef))
                continue;

            // x is the right edge of the current column in unscrolled coordinates, with fixed and
            // scrollable columns summed alike.
            x += columnDef.width;
            //判断是否固定列
            uint fieldId = cellModel.Field is IwencaiField ? (uint)(cellModel.Field as IwencaiField).IwcId : cellModel.Field.FieldID;
            // Only columns explicitly marked not fixed are shifted by the scroll offset; a column
            // with no entry in ColumnBelongFixed keeps its unscrolled position here.
            if (_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out bool flag) && !flag)
            {
                lineX = x - _dataProvider.HorizontalOffset;
            }
            else
            {
                lineX = x;
            }
            if (lineX < drawingArea.Left)
                continue;
            // Scrollable separators that land under the frozen block are skipped: with frozen
            // width 80, a separator scrolled to x 60 is not drawn.
            if (_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out flag) && !flag && lineX < _owner.FrozonColumnWidth)
                continue;
            if (lineX > drawingArea.Right)
                continue;

            // The header separator spans from y 1 to the header's bottom line.
            helper.DrawLine(dc, new Point(lineX, 1), new Point(lineX, headerHeight));
        }
    }


    /// <summary>
    /// 绘制数据区域的网格线（包括列分割线、行分割线）
    /// </summary>
    /// <param name="dc">绘制上下文</param>
    /// <param name="drawingArea">表格绘制区域</param>
    /// <param name="headHeight">表头高度</param>
    private void DrawDataAreaLines(DrawingContext dc, Rect drawingArea, int headHeight)
    {
        //列
        DrawDataColumnLines(dc, drawingArea, headHeight);
        //行
        DrawRowLines(dc, drawingArea, headHeight);
    }

    /// <summary>
    /// 绘制左侧边框线
    /// </summary>
    private void DrawBorderLines(DrawingContext dc, double startX, Rect drawingArea)
    {
        var helper = GridVisualHelper.Instance;
        // 最左侧边框线（表格起始位置有一定偏移）
        if (drawingArea.Left <= 0 && startX >= drawingArea.Left)
        {
            helper.DrawLine(dc, new Point(startX + 1, 1), new Point(startX + 1, drawingArea.Height));
        }
    }

    /// <summary>
    /// 绘制数据区域的列分割线
    /// </summary>
    private void DrawDataColumnLines(DrawingContext dc, Rect drawingArea, int headerHeight)
    {
        double lineX = 0;

        var bounds = drawingArea.Right;//表格右侧
        var minX = drawingArea.Left;//表格左侧
        var helper = GridVisualHelper.Instance;

        double x = 0;
        for (int columnIndex = 0; columnIndex < _dataProvider.HeaderOrderedColumns.Count; columnIndex++)
        {
            if (!TryGetColumnInfo(columnIndex, out CellDataModel cellModel, out RelatedQuotationDefinition columnDef))
                continue;
            // This pass places the separators with the same rules as the header pass, so the data
            // columns line up with the header.
            x += columnDef.width;
            uint fieldId = cellModel.Field is IwencaiField ? (uint)(cellModel.Field as IwencaiField).IwcId : cellModel.Field.FieldID;
            if (_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out bool flag) && !flag)
            {
                lineX = x - _dataProvider.HorizontalOffset;
            }
            else
            {
                lineX = x;
            }

            if (lineX < minX)
                continue;
            if (_dataProvider.ColumnBelongFixed.TryGetValue(fieldId, out flag) && !flag && lineX < _owner.FrozonColumnWidth)
                continue;

            if (lineX > drawingArea.Right)
                continue;

            helper.DrawLine(dc, new Point(lineX, headerHeight), new Point(lineX, drawingArea.Height));

        }
        //右侧最后一个线
        if (bounds - 1 > lineX)
        {
            // lineX still holds the last column's computed position, even if that column was
            // skipped, so this closing line is drawn only when that position is more than 1 left
            // of the right edge. For example, a right edge of 500 and a last separator at 480 draw
            // it at 500.
            helper.DrawLine(dc, new Point(bounds, headerHeight), new Point(bounds, drawingArea.Height));
        }
    }

    /// <summary>
    /// 绘制数据区域的行分割线
    /// </summary>
    private void DrawRowLines(DrawingContext dc, Rect drawingArea, int headHeight)
    {
        var helper = GridVisualHelper.Instance;

        // Normally RowCount lines are drawn, but with the header hidden the count is the number of
        // displayed data rows instead.
        int count = _dataProvider.RowCount;
        if (_dataProvider.GridHeaderIsHide)
            count = _dataProvider.DisplayedDataOrder.Count;
        for (int i = 1; i <= count; i++)
        {
            // Line i marks the bottom of row i: with header 30 and row height 24, the lines fall
            // at 54, 78, and so on.
            double lineY = headHeight + _dataProvider.RowHeight * i;
            helper.DrawLine(dc, new Point(1, lineY), new Point(drawingArea.Right, lineY));
        }

        // 处理最后一行补全线（当数据行未填满显示区域时）
        if ((drawingArea.Height - headHeight) - (_dataProvider.RowHeight * _dataProvider.RowCount) > 1)
        {
            // A bottom line one unit above the area's bottom is added when RowCount rows leave
            // more than one unit free. For example, height 300, header 30 and 10 rows of 24 leave
            // 30, so the line is drawn.
            helper.DrawLine(dc,
                new Point(0, drawingArea.Height - 1),
                new Point(drawingArea.Right, drawingArea.Height - 1));
        }
    }

    /// <summary>
    /// 辅助方法：尝试获取指定索引的列信息
    /// </summary>
    private bool TryGetColumnInfo(int index,
                                out CellDataModel? cellModel,
                                out RelatedQuotationDefinition columnDef)
    {
        // Both outputs are reset first, so a miss returns false with nulls.
        cellModel = null;
        columnDef = null;

        if (!_dataProvider.DisplayedColumnOrder.TryGetValue(index, out cellModel))
            return false;

        // Only columns present in DisplayedColumnOrder reach this lookup; their width and
        // alignment come from ColumnDefinitions.
        columnDef = _dataProvider.ColumnDefinitions[cellModel.Field];
        return true;
    }

    public void Recycle()
    {
        DoPlot();
    }
}
