/*
 * IconTextRender builds an IconTextRenderResult for cells whose Value is set and draws each of its
 * sub-results through the renderer registered under that sub-result's name. TextRenderer turns any
 * metadata into a TextRenderResult over the whole available bounds, then draws the text centred
 * vertically in the given bounds and clipped to its DirtyRect.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering.Cell;

namespace Weldalio.Table.Core.Rendering.Engine.Cell;

internal class IconTextRender : ICellRenderer
{
    public bool CanRender(ICellMetaData meta)
    {
        return meta.Value != null;
    }

    public CellRenderResult PreRender(ICellMetaData meta, RenderContext ctx)
    {
        var myMeta = meta as IconTextCellMetaData;
        if (myMeta == null)
            return null;

        var result     = new IconTextRenderResult(myMeta, ctx);
        meta.RenderResult = result;

        return result;
    }

    public void Render(DrawingContext dc, CellRenderResult preResult, Rect bounds)
    {
        if (preResult is IconTextRenderResult result)
        {
            foreach (var subResult in result.CellRenderResults)
            {
                RenderEngines.Cell.GetCellRenderer(subResult.CellRenderName).Render(dc, subResult, subResult.DirtyRect);
            }
        }
    }
}

internal class TextRenderer : ICellRenderer
{
    public bool CanRender(ICellMetaData meta)
    {
        return true;
    }

    public void Render(DrawingContext dc, CellRenderResult preResult, Rect bounds)
    {
        if (preResult is TextRenderResult result)
        {
            // Text center logic
            bounds.Y += (int)((bounds.Height - result.FormattedText.Height) / 2);

            // Clipping to DirtyRect cuts off text wider than its area, and the Pop in finally
            // keeps the clip stack balanced if DrawText throws. The vertical offset is truncated:
            // bounds 24 high and text 15 high give an offset of 4.
            dc.PushClip(new RectangleGeometry(result.DirtyRect));
            try
            {
                dc.DrawText(result.FormattedText, GetLeftTopPoint(result, bounds));
            }
            finally
            {
                dc.Pop();
            }
        }
    }

    /// <summary>
    /// Left adds Margin.Left, Right places the text's right edge Margin.Right inside the bounds,
    /// and Center ignores the margin.
    /// </summary>
    private Point GetLeftTopPoint(TextRenderResult result, Rect bounds)
    {
        switch (result.HorizontalAlignment)
        {
            case HorizontalAlignment.Left:
                return new Point(bounds.X + result.Margin.Left, bounds.Y);
            case HorizontalAlignment.Right:
                var rightTopPointX = bounds.Right - result.FormattedText.Width;
                return new Point(rightTopPointX - result.Margin.Right, bounds.Y);
            case HorizontalAlignment.Center:
                return new Point(bounds.X + (bounds.Width - result.FormattedText.Width) / 2, bounds.Y);
            default:
                // Unsupported alignment; fall back to the origin
                return new Point(0, 0);
        }
    }

    public CellRenderResult PreRender(ICellMetaData meta, RenderContext ctx)
    {
        // No type check is made, so any metadata can be rendered as text.
        var res = new TextRenderResult(meta, ctx.AvailableBounds);
        meta.RenderResult = res;
        return res;
    }
}
