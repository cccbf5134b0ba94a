/*
 * Lays out a row of icons and texts inside one cell. The constructor of IconTextComboRenderResult
 * walks the child metadata in order, places each item against the remaining rectangle, and then
 * shrinks that rectangle by the space the item used, so later items fit around earlier ones. An
 * icon with a key becomes an IconRenderResult, a keyless icon becomes a CharIconRenderResult, and
 * any other child becomes a TextRenderResult; all of them are collected in CellRenderResults.
 * IconTextComboRender.Render then passes each sub-result to the renderer registered under its
 * CellRenderName.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Infrastructure.Utils;

namespace Weldalio.Table.Core.Rendering.Engine.Cell;

internal class IconTextComboRender : ICellRenderer
{
    public bool CanRender(ICellMetaData meta)
    {
        return true;
    }

    public CellRenderResult PreRender(ICellMetaData meta, RenderContext ctx)
    {
        var myMeta = meta as IconTextComboMetaData;
        if (myMeta == null)
            return null;

        var result = new IconTextComboRenderResult(myMeta, ctx);
        meta.RenderResult = result;

        return result;
    }

    public void Render(DrawingContext dc, CellRenderResult preResult, Rect bounds)
    {
        if (preResult is IconTextComboRenderResult result)
        {
            foreach (var subResult in result.CellRenderResults)
            {
                // Each child is drawn into its own DirtyRect rather than the outer bounds.
                RenderEngines.Cell.GetCellRenderer(subResult.CellRenderName).Render(dc, subResult, subResult.DirtyRect);
            }
        }
    }
}

internal class CharIconRenderResult : CellRenderResult
{
    internal string Content { get; set; }
    internal string BorderBrushKey { get; set; }
    internal string MouseOverBorderBrushKey { get; set; }

    /// <summary>
    /// A null Value gives null Content, which IconRenderer skips. The Icon renderer name routes
    /// this result to IconRenderer's character branch.
    /// </summary>
    public CharIconRenderResult(IconCellMetaData metaData, Rect rect)
    {
        Content = metaData.Value?.ToString();
        BorderBrushKey = metaData.BorderBrushKey;
        MouseOverBorderBrushKey = metaData.MouseOverBorderBrushKey;
        DirtyRect = rect;
        CellRenderName = CellRenderers.Icon;
        Tag = metaData.Tag;
    }
}

internal class IconTextComboRenderResult : CellRenderResult,ISubResultsHolder
{
    internal TextAlignment TextAlignment { get; set; }
    /// <summary>
    /// This is the gap left after each text item before the next item is placed.
    /// </summary>
    internal double _textDefaultPadding = 3;

    private double _minAvailableWidth = 6;

    public IconTextComboRenderResult(IconTextComboMetaData meta, RenderContext renderContext)
    {
        var availableRect = renderContext.AvailableBounds;

        // The margin shrinks the area, and widths and heights are clamped at 0. Bounds
        // (0,0,100,24) with a margin of 4 on every side become (4,4,92,16).
        var margin = meta.GetAttribute<Thickness>(CellProperties.Margin);
        if (margin != default(Thickness))
        {
            availableRect = new Rect(
                availableRect.X + margin.Left,
                availableRect.Y + margin.Top,
                Math.Max(0, availableRect.Width - margin.Left - margin.Right),
                Math.Max(0, availableRect.Height - margin.Top - margin.Bottom));
        }

        DirtyRect = availableRect;

        foreach (var cellMetaData in meta.CellMetaDatas)
        {
            if (cellMetaData is IconCellMetaData iconMeta)
            {
                if (!iconMeta.IsVisible)
                    continue;

                // 檢查是否超過限制寬度
                if (availableRect.Width <= iconMeta.LimitWidthShow)
                    continue;
                // The !(> 0) form also rejects a NaN width.
                if (!(availableRect.Width > 0))
                    continue;

                if (!renderContext.AllowPartialIconRendering &&
                    availableRect.Width <= iconMeta.IconWidth)
                    continue;

                var ha = iconMeta.HorizontalAlignment;
                var width = iconMeta.IconWidth;
                var height = iconMeta.IconHeight;

                // 計算 icon 的 Rect
                var renderRect = CalculateRect(availableRect, ha, width, height, new Thickness(iconMeta.LeftSpacing, 0, iconMeta.RightSpacing,0));
                // This works as in IconRenderer: with partial rendering only the visible part
                // counts, and an icon with nothing visible is skipped without consuming any space.
                var dirtyRect = renderContext.AllowPartialIconRendering
                    ? Rect.Intersect(renderRect, availableRect)
                    : renderRect;

                if (dirtyRect.Width <= 0 || dirtyRect.Height <= 0)
                    continue;

                // 更新 availableRect
                availableRect = UpdateAvailableRect(availableRect, renderRect, iconMeta.LeftSpacing, ha);

                // 產生結果
                CellRenderResult result = null;
                if (!string.IsNullOrEmpty(iconMeta.IconKey))
                {
                    var roundedDirtyRect = dirtyRect;
                    // Only Y is rounded, with Math.Round's default to-even rule: 4.5 becomes 4 and
                    // 5.5 becomes 6.
                    roundedDirtyRect.Y = (int)Math.Round(roundedDirtyRect.Y);
                    result = new IconRenderResult(iconMeta, roundedDirtyRect)
                    {
                        IsGeometryGroup = iconMeta.IsGeometryGroup,
                        RenderRect = renderRect,
                        IsPartiallyVisible = renderContext.AllowPartialIconRendering,
                        ClipRect = renderContext.AvailableBounds
                    };

                    // Hover is set here only for geometry icons, while character icons always get
                    // it below.
                    if (iconMeta.IsGeometryGroup)
                    {
                        ((IconRenderResult)result).IsMouseOver = roundedDirtyRect.Contains(renderContext.MouseOverPoint);
                    }
                }
                else
                {
                    // Character icons keep the unrounded dirty rect.
                    result = new CharIconRenderResult(iconMeta, dirtyRect)
                    {
                        IsMouseOver = dirtyRect.Contains(renderContext.MouseOverPoint)
                    };
                }

                iconMeta.RenderResult = result;
                CellRenderResults.Add(result);
            }
            else if (cellMetaData is { } textMeta)
            {
                var result = new TextRenderResult(textMeta, availableRect);
                var ha = textMeta.HorizontalAlignment;
                FormattedTextHelper.SetMaxTextHeight(result.FormattedText, availableRect.Height);
                Rect renderRect;
                // With MaxWidth set, the text's width and height are truncated to integers and the
                // rect is as tall as the text. Without it, the rect spans the full available
                // height at the text's natural width.
                if (!double.IsNaN(textMeta.MaxWidth))
                {
                    FormattedTextHelper.SetMaxTextWidth(result.FormattedText, textMeta.MaxWidth);
                    renderRect = CalculateRect(availableRect, ha, (int)result.FormattedText.Width, (int)result.FormattedText.Height);
                }
                else
                {
                    renderRect = CalculateRect(availableRect, ha, result.FormattedText.Width, availableRect.Height);
                }

                // The text's dirty rect is clipped to the remaining area, so TextRenderer cuts off
                // any overflow.
                result.DirtyRect = Rect.Intersect(renderRect, availableRect);
                availableRect = UpdateAvailableRect(availableRect, renderRect, _textDefaultPadding, ha);
                CellRenderResults.Add(result);
            }
        }
    }

    /// <summary>
    /// Margin.Left applies only to left alignment and Margin.Right only to right alignment;
    /// centring ignores the margin. Sizes are doubles, so text widths keep their fractions.
    /// </summary>
    private Rect CalculateRect(Rect availableRect, HorizontalAlignment alignment, double iconWidth, double iconHeight,Thickness margin = default)
    {
        Rect res;
        switch (alignment)
        {
            case HorizontalAlignment.Left:
                res = new Rect(availableRect.X + margin.Left, availableRect.Y + (availableRect.Height - iconHeight) / 2,
                    iconWidth, iconHeight);
                break;

            case HorizontalAlignment.Center:
                res = new Rect(
                    availableRect.X + (availableRect.Width - iconWidth) / 2,
                    availableRect.Y + (availableRect.Height - iconHeight) / 2,
                    iconWidth,
                    iconHeight);
                break;

            case HorizontalAlignment.Right:
                res = new Rect(
                    availableRect.Right - iconWidth - margin.Right,
                    availableRect.Y + (availableRect.Height - iconHeight) / 2,
                    iconWidth,
                    iconHeight);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(alignment), "Unsupported alignment");
        }

        return res;
    }

    /// <summary>
    /// 更新剩餘可用區域（扣掉 icon 和 spacing）
    /// </summary>
    private Rect UpdateAvailableRect(Rect availableRect, Rect elementRect, double spacing,
        HorizontalAlignment alignment)
    {
        // Left: for area X=0 width 100, an element ending at Right=20 and spacing 4, the new area
        // starts at 24 and is 76 wide. Centre: for an element 20 wide and spacing 4, X moves by 12
        // and the width becomes 76. Right: for an element starting at Left=80, the width becomes
        // 100-20-4=76. Widths never drop below 0.
        switch (alignment)
        {
            case HorizontalAlignment.Left:
                return new Rect(
                    elementRect.Right + spacing,
                    availableRect.Y,
                    Math.Max(0, availableRect.Width - (elementRect.Right - availableRect.X) - spacing),
                    availableRect.Height);

            case HorizontalAlignment.Center:
                var totalUsed = elementRect.Width + spacing;
                var remaining = availableRect.Width - totalUsed;
                return new Rect(
                    availableRect.X + totalUsed / 2,
                    availableRect.Y,
                    Math.Max(0, remaining),
                    availableRect.Height);

            case HorizontalAlignment.Right:
                return new Rect(
                    availableRect.X,
                    availableRect.Y,
                    Math.Max(0, availableRect.Width - (availableRect.Right - elementRect.Left) - spacing),
                    availableRect.Height);

            default:
                throw new ArgumentOutOfRangeException(nameof(alignment), "Unsupported alignment");
        }
    }

    /// <summary>
    /// Holds only the items that were actually placed, in the metadata's order, which is also the
    /// order they are drawn.
    /// </summary>
    public List<CellRenderResult> CellRenderResults { get; set; } = new List<CellRenderResult>();
}
