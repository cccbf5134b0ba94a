/*
 * Renders the grid's drag-and-drop feedback. While a row is dragged it draws a horizontal
 * insertion line with arrowheads at the target slot and a translucent bar that follows the pointer
 * and repeats the dragged row's cell text. For a column drag it draws an outline, a vertical
 * marker and the header title. The caller sets DrawingArea, the indices, IsVisible and DragType,
 * calls UpdateDragPreview with the pointer position, then DoPlot. Each RenderOpen replaces the
 * previous content, so DoPlot and DrawDragColumn overwrite each other's drawing.
 */
using Weldalio.Core;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization;

/// <summary>
/// 拖拽视觉效果的 DrawingVisual
/// </summary>
public class DragVisual : DrawingVisual, IPaintDrawingVisual
{
    private GridDataProvider _dataProvider;
    /// <summary>
    /// Frozen 2-unit pen built from _insertLineBrush; UpdateBrush rebuilds it so it follows theme
    /// changes.
    /// </summary>
    private Pen? _insertLinePen;
    public Rect DrawingArea { get; set; }

    /// <summary>
    /// Both brushes are read from the theme once at construction, and only UpdateBrush refreshes
    /// them.
    /// </summary>
    Brush _dragPreviewBrush = Theme.Brushes[BrushKeys.T1];
    Brush _insertLineBrush = Theme.Brushes[BrushKeys.L4];

    /// <summary>
    /// 拖拽行的索引
    /// </summary>
    public int DragRowIndex { get; set; } = -1;

    /// <summary>
    /// 插入目标位置
    /// </summary>
    public int TargetRowIndex { get; set; } = -1;


    /// <summary>
    /// 是否显示拖拽效果
    /// </summary>
    public bool IsVisible { get; set; }

    /// <summary>
    /// 拖拽类型
    /// </summary>
    public DragType DragType { get; set; }


    /// <summary>
    /// 拖拽时显示的矩形区域
    /// </summary>
    public Rect DragPreviewRect { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="gridDataProvider">数据提供者</param>
    public DragVisual(GridDataProvider gridDataProvider)
    {
        _dataProvider = gridDataProvider;
        _insertLinePen = new Pen(_insertLineBrush, 2);
        // A frozen pen can no longer change, so the same instance is reused on every redraw
        // without change tracking.
        _insertLinePen.Freeze();
    }


    public DrawingVisual AsDrawingVisual()
    {
        return this;
    }


    public void DoPlot()
    {
        // RenderOpen discards the previous drawing, so when the guard below fails the visual ends
        // up empty, which is how the drag feedback disappears.
        using (DrawingContext dc = this.RenderOpen())
        {
            //绘制拖拽中的效果
            if (this.IsVisible && this.DragType == DragType.Row && DragRowIndex >= 0)
            {
                // The preview bar follows the pointer and can extend past the grid, so everything
                // drawn for a row drag is clipped to DrawingArea.
                dc.PushClip(new RectangleGeometry(this.DrawingArea));
                //绘制插入位置指示线
                if (TargetRowIndex >= 0)
                {
                    DrawInsertionLine(dc);
                }

                //绘制预览效果
                if (DragPreviewRect != Rect.Empty)
                {
                    DrawDragPreview(dc);
                }
                // Removes the clip pushed above; Push and Pop must stay paired inside this
                // context.
                dc.Pop();
            }
            dc.Close();
        }
    }

    /// <summary>
    /// Column-drag feedback: an outline of columnRect, a 2-unit vertical marker at linePointX
    /// running from y 1 down to RowHeight, and the header title drawn at columnRect.Left. It opens
    /// its own drawing with no clip and replaces whatever DoPlot drew.
    /// </summary>
    public void DrawDragColumn(Rect columnRect, double linePointX, CellDataModel headCell, RelatedQuotationDefinition define)
    {
        using (DrawingContext dc = this.RenderOpen())
        {
            dc.DrawRectangle(null, Theme.Pens.MakePen(BrushKeys.C1, 1), columnRect);
            dc.DrawLine(Theme.Pens.MakePen(BrushKeys.C1, 2), new Point(linePointX, 1), new Point(linePointX, _dataProvider.RowHeight));  // 指示线
            GridVisualHelper.Instance.DrawText(dc, headCell, columnRect.Left, define.alignment, define.width, 1, true, this._dataProvider.RowHeight);
        }
    }


    /// <summary>
    /// 绘制插入位置指示线
    /// </summary>
    private void DrawInsertionLine(DrawingContext dc)
    {
        //在数据区域绘制插入指示线
        int headHeight = this._dataProvider.HeaderHeight;
        double rowHeight = this._dataProvider.RowHeight;
        // Rows start below the header, so the slot before row TargetRowIndex lies at HeaderHeight
        // + index × RowHeight; with header 30 and row height 24, target 2 gives y = 78.
        double insertY = headHeight + TargetRowIndex * rowHeight;
        Rect drawingArea = this.DrawingArea;
        double insertX = drawingArea.Left;
        double width = drawingArea.Width;

        // 绘制水平线
        dc.DrawLine(_insertLinePen, new Point(insertX, insertY), new Point(insertX + width, insertY));

        // 绘制左右箭头指示
        DrawArrowIndicator(dc, new Point(insertX, insertY), true);
        // One arrowhead goes at each end of the line, each with its tip on the line end.
        DrawArrowIndicator(dc, new Point(insertX + width, insertY), false);
    }


    /// <summary>
    /// 绘制箭头指示
    /// </summary>
    private void DrawArrowIndicator(DrawingContext dc, Point point, bool isLeft)
    {
        double arrowSize = 6;
        var geometry = new PathGeometry();
        var figure = new PathFigure();

        // Each arrowhead is a closed triangle 6 wide and 6 tall whose tip is on point and whose
        // base lies 6 back along the line; a tip at (0,78) gives base corners (6,75) and (6,81).
        if (isLeft)
        {
            // 左箭头
            figure.StartPoint = point;
            figure.Segments.Add(new LineSegment(new Point(point.X + arrowSize, point.Y - arrowSize / 2), true));
            figure.Segments.Add(new LineSegment(new Point(point.X + arrowSize, point.Y + arrowSize / 2), true));
        }
        else
        {
            // 右箭头
            figure.StartPoint = point;
            figure.Segments.Add(new LineSegment(new Point(point.X - arrowSize, point.Y - arrowSize / 2), true));
            figure.Segments.Add(new LineSegment(new Point(point.X - arrowSize, point.Y + arrowSize / 2), true));
        }

        figure.IsClosed = true;
        geometry.Figures.Add(figure);
        geometry.Freeze();

        // The triangle is filled with the line brush and drawn without an outline.
        dc.DrawGeometry(_insertLineBrush, null, geometry);
    }


    /// <summary>
    /// 绘制拖拽预览
    /// </summary>
    private void DrawDragPreview(DrawingContext dc)
    {
        // 绘制半透明的预览矩形
        var previewBrush = _dragPreviewBrush.Clone();
        // The brush is cloned so the 60% opacity applies only to this copy and leaves the shared
        // theme brush unchanged.
        previewBrush.Opacity = 0.6;

        dc.DrawRectangle(previewBrush, null, DragPreviewRect);

        //绘制被拖拽的行（拖影效果）
        DrawDragRowData(dc);
    }

    /// <summary>
    /// 绘制被拖拽的行数据
    /// </summary>
    private void DrawDragRowData(DrawingContext dc)
    {
        // If the index is outside the displayed order, or the security or its data is missing,
        // only the plain translucent bar is drawn.
        if (this.DragRowIndex < 0 || this.DragRowIndex >= _dataProvider.DisplayedDataOrder.Count)
            return;

        var securityId = _dataProvider.DisplayedDataOrder[DragRowIndex];
        if (Security.IsNullOrBad(securityId))
            return;

        if (!_dataProvider.AllDisplayedData.ContainsKey(securityId))
            return;

        var quotaData = _dataProvider.AllDisplayedData[securityId];

        double x = this.DragPreviewRect.Left;
        // Columns are walked in header order, starting at the bar's left edge. Each visible,
        // defined column advances x by its width even when the row has no value for it, so the
        // text stays aligned with the header; hidden and undefined columns take no space.
        foreach (var key in _dataProvider.HeaderOrderedColumns)
        {
            if (_dataProvider.HiddenHeaderColumns.Contains(key.FieldID))
                continue;
            if (!_dataProvider.ColumnDefinitions.ContainsKey(key))
                continue;

            var header = _dataProvider.ColumnDefinitions[key];

            CellDataModel cellModel;
            if (quotaData.TryGetValue(key.FieldID, out cellModel))
            {
                GridVisualHelper.Instance.DrawText(dc, cellModel, x, header.alignment, header.width, this.DragPreviewRect.Top, false, this._dataProvider.RowHeight);
            }
            x += header.width;
        }
    }

    /// <summary>
    /// 更新拖拽预览矩形
    /// </summary>
    public void UpdateDragPreview(Point mousePosition)
    {
        int headHeight = this._dataProvider.HeaderHeight;
        double rowHeight = this._dataProvider.RowHeight;

        Rect drawingArea = this.DrawingArea;
        double previewWidth = drawingArea.Width;
        double previewX = drawingArea.Left;
        // Centres the bar vertically on the pointer: pointer y 100 with row height 24 gives a top
        // of 88.
        double previewY = mousePosition.Y - (rowHeight / 2);

        // The height is rounded up and then reduced by one unit, so a row height of 24.5 gives a
        // bar 24 high.
        DragPreviewRect = new Rect(previewX, previewY, previewWidth, Math.Ceiling(rowHeight) - 1);
    }

    /// <summary>
    /// Returns the visual to idle: hides the drag, clears both indices, resets the type to row
    /// dragging and empties the drawing.
    /// </summary>
    public void Recycle()
    {
        IsVisible = false;
        DragRowIndex = -1;
        TargetRowIndex = -1;
        DragType = DragType.Row;
        using (DrawingContext dc = this.RenderOpen())
        {
            dc.Close();
        }
    }

    public void UpdateBrush()
    {
        _dragPreviewBrush = Theme.Brushes[BrushKeys.T1];
        _insertLineBrush = Theme.Brushes[BrushKeys.L4];

        // The old pen was frozen with the previous brush, so a new pen must be built for the new
        // brush.
        _insertLinePen = new Pen(_insertLineBrush, 2);
        _insertLinePen.Freeze();
    }
}
