/*
 * Lays out and draws icon cells in two phases. PreRender computes where the icon sits inside the
 * available bounds and stores an IconRenderResult on the metadata, and Render later draws from
 * that result. Keys that resolve to an application GeometryGroup resource are drawn as a filled,
 * translated geometry whose brush depends on the hover state; other keys are drawn as a drawing
 * from Theme.Drawings. CharIconRenderResult values are drawn as bold text inside a rounded border,
 * and the border pens are cached in static fields shared by every instance, with one slot per
 * hover state.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Infrastructure.Utils;
using Weldalio.UI;

namespace Weldalio.Table.Core.Rendering.Engine.Cell;

internal class IconRenderer : ICellRenderer
{
    public bool CanRender(ICellMetaData meta)
    {
        return true;
    }

    public CellRenderResult PreRender(ICellMetaData meta, RenderContext ctx)
    {
        var myMeta = meta as IconCellMetaData;
        if (myMeta == null || ctx.AvailableBounds.Width <= 0)
            return null;

        // Without partial rendering the area must be strictly wider than the icon: a 16-wide icon
        // in a 16-wide area is skipped.
        if (!ctx.AllowPartialIconRendering && ctx.AvailableBounds.Width <= myMeta.IconWidth)
            return null;

        var ha      = myMeta.HorizontalAlignment;
        var width   = myMeta.IconWidth;
        var height  = myMeta.IconHeight;
        var spacing = myMeta.LeftSpacing;
        // The icon is centred vertically: for an area at Y=0 with height 24 and an icon 16 high,
        // the rect starts at Y=4.
        var renderRect = CalculateRect(ctx.AvailableBounds, ha, width, height);
        // LeftSpacing is applied only for left alignment; centre and right placement ignore it.
        if (ha == HorizontalAlignment.Left)
            renderRect.X += spacing;
        // With partial rendering only the visible part becomes the dirty rect; without it the full
        // icon rect is used even if it extends past the bounds.
        var dirtyRect = ctx.AllowPartialIconRendering
            ? Rect.Intersect(renderRect, ctx.AvailableBounds)
            : renderRect;

        // Render icon only when there is something visible to draw.
        if (dirtyRect.Width <= 0 || dirtyRect.Height <= 0)
            return null;

        // ClipRect keeps the full available bounds, and Render clips to it when the icon is marked
        // partially visible.
        var result = new IconRenderResult(myMeta, dirtyRect)
        {
            RenderRect = renderRect,
            IsPartiallyVisible = ctx.AllowPartialIconRendering,
            ClipRect = ctx.AvailableBounds
        };

        meta.RenderResult = result;

        return result;
    }

    /// <summary>
    /// Centre example: an area at X=10, 100 wide, and an icon 20 wide give X=50. Right alignment
    /// sets the icon's right edge on the area's right edge. Any other alignment throws.
    /// </summary>
    private Rect CalculateRect(Rect availableRect, HorizontalAlignment alignment, int iconWidth, int iconHeight)
    {
        Rect res;
        switch (alignment)
        {
            case HorizontalAlignment.Left:
                res = new Rect(availableRect.X, availableRect.Y + (availableRect.Height - iconHeight) / 2,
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
                    availableRect.Right - iconWidth,
                    availableRect.Y + (availableRect.Height - iconHeight) / 2,
                    iconWidth,
                    iconHeight);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(alignment), "Unsupported alignment");
        }

        return res;
    }

    public void Render(DrawingContext dc, CellRenderResult preResult, Rect bounds)
    {
        if (preResult is IconRenderResult result)
        {
            if (string.IsNullOrEmpty(result.IconKey))
            {
                return;
            }

            // Only a GeometryGroup resource takes this path; a key that resolves to nothing or to
            // another type falls through to Theme.Drawings.
            if (Application.Current?.TryFindResource(result.IconKey) is GeometryGroup geometryGroup)
            {
                if (result.DirtyRect.Width <= 0 || result.DirtyRect.Height <= 0)
                    return;

                try
                {
                    if (result.IsPartiallyVisible)
                    {
                        // The clip is pushed only for partial icons, and the matching Pop in
                        // finally keeps the drawing context balanced even if drawing throws.
                        dc.PushClip(new RectangleGeometry(result.ClipRect));
                    }

                    // The resource object may be shared or frozen, so the translation is set on a
                    // copy; freezing the copy keeps it from being changed afterwards.
                    geometryGroup = geometryGroup.Clone();
                    geometryGroup.Transform = new TranslateTransform(result.RenderRect.X, result.RenderRect.Y);
                    if (geometryGroup.CanFreeze)
                    {
                        geometryGroup.Freeze();
                    }
                    
                    // Hover selects C4 and the normal state uses C2; C2 is also the fallback key
                    // if the chosen brush cannot be resolved.
                    string renderBrushKey = result.IsMouseOver ? BrushKeys.C4 : BrushKeys.C2;
                    var renderBrush       = SafeWpfResource.CloneFrozenBrush(renderBrushKey, BrushKeys.C2);
                    if (renderBrush != null)
                    {
                        dc.DrawGeometry(renderBrush, null, geometryGroup);
                    }
                }
                finally
                {
                    if (result.IsPartiallyVisible)
                    {
                        dc.Pop();
                    }
                }

                return;
            }

            // A partial icon is drawn at its full RenderRect and clipped to the bounds. Otherwise
            // the image is drawn into DirtyRect, which equals RenderRect in that case.
            var drawingImage = Theme.Drawings[result.IconKey];
            if (result.IsPartiallyVisible)
            {
                dc.PushClip(new RectangleGeometry(result.ClipRect));
                dc.DrawImage(drawingImage, result.RenderRect);
                dc.Pop();
                return;
            }

            dc.DrawImage(drawingImage, result.DirtyRect);
            return;
        }

        // Character icons with empty content draw nothing.
        if (preResult is CharIconRenderResult cellRenderResult && string.IsNullOrEmpty(cellRenderResult.Content) == false)
        {
            DrawCharIcon(dc, cellRenderResult);
        }
    }

    /// <summary>
    /// Static pen caches, one for the hover border and one for everything else. The lock makes
    /// rebuilds of either slot run one at a time.
    /// </summary>
    private static readonly object CharIconPenCacheLock = new();
    private static CharIconPenCache _normalCharIconPenCache = CharIconPenCache.Empty;
    private static CharIconPenCache _mouseOverCharIconPenCache = CharIconPenCache.Empty;

    private static void DrawCharIcon(DrawingContext dc, CharIconRenderResult cellRenderResult)
    {
        // Draw character icon
        bool isMouseOver = cellRenderResult.IsMouseOver;

        var foreground = SafeWpfResource.CloneFrozenBrush(
            isMouseOver ? BrushKeys.Gray9 : BrushKeys.Gray7,
            BrushKeys.Gray7);

        // The stored content is used as a key for the current language's text.
        var text = Theme.Languages.GetCurrentLanguageText(cellRenderResult.Content);

        var formattedText = Theme.Fonts.MakeFormattedText(text, foreground, Theme.Fonts[FontKeys.Smaller]);
        formattedText.SetFontWeight(FontWeights.Bold);

        // Only the Y values are truncated to whole pixels, and the bottom-right corner sits one
        // unit inside the dirty rect. For DirtyRect (10.5, 4.7, 20, 16) the corners are (10.5, 4)
        // and (29.5, 19), and FixPoint then adjusts them for the pen thickness.
        Point leftTopPoint = new Point(cellRenderResult.DirtyRect.X, (int)cellRenderResult.DirtyRect.Y);
        Point bottomRightPoint = new Point(
                 cellRenderResult.DirtyRect.X + cellRenderResult.DirtyRect.Width - 1, 
            (int)(cellRenderResult.DirtyRect.Y + cellRenderResult.DirtyRect.Height - 1));

        string brushKey = !isMouseOver ? (cellRenderResult.BorderBrushKey ?? BrushKeys.Pink3) : (cellRenderResult.MouseOverBorderBrushKey ?? BrushKeys.Pink6);
        Pen penBrushKey = GetCharIconPen(brushKey);

        Rect rect = new Rect(
            Theme.Pens.FixPoint(leftTopPoint, penBrushKey.Thickness),
            Theme.Pens.FixPoint(bottomRightPoint, penBrushKey.Thickness)
        );

        // The text is centred on the border rectangle's midpoint, measured by its formatted size.
        double circleCenterX = rect.Left + rect.Width / 2;
        double circleCenterY = rect.Top + rect.Height / 2;

        double xStart = circleCenterX - formattedText.Width / 2;
        double yStart = circleCenterY - formattedText.Height / 2;

        dc.DrawText(formattedText, new Point(xStart, yStart));
        // The border is drawn after the text so it stays on top, with corner radius 2.
        dc.DrawRoundedRectangle(null, penBrushKey, rect, 2, 2);
    }

    /// <summary>
    /// The cache slot is chosen only by whether the key equals Pink6; any other key, including a
    /// custom mouse-over key, uses the normal slot. The first check reads the slot without the
    /// lock, and a miss repeats the check under the lock before building a pen.
    /// </summary>
    private static Pen GetCharIconPen(string penKey)
    {
        var brush          = Theme.Brushes[penKey];
        bool isMouseOver   = penKey == BrushKeys.Pink6;
        var cachedPenCache = isMouseOver ? _mouseOverCharIconPenCache : _normalCharIconPenCache;
        if (cachedPenCache.IsValidFor(brush))
        {
            return cachedPenCache.Pen;
        }

        lock (CharIconPenCacheLock)
        {
            // Another thread may have rebuilt the slot between the unlocked check and taking the
            // lock, so the slot is read again.
            cachedPenCache = isMouseOver ? _mouseOverCharIconPenCache : _normalCharIconPenCache;
            if (cachedPenCache.IsValidFor(brush))
            {
                return cachedPenCache.Pen;
            }

            // Pink3 is passed as the fallback key if penKey cannot be resolved.
            var pen = SafeWpfResource.CloneFrozenPen(penKey, BrushKeys.Pink3, 1);
            if (isMouseOver)
            {
                _mouseOverCharIconPenCache = CharIconPenCache.Create(brush, pen);
            }
            else
            {
                _normalCharIconPenCache = CharIconPenCache.Create(brush, pen);
            }

            return pen;
        }
    }

    /// <summary>
    /// An immutable snapshot of the brush reference plus, for a solid brush, its colour and
    /// opacity. A brush changed in place therefore invalidates the cached pen.
    /// </summary>
    private sealed class CharIconPenCache
    {
        private CharIconPenCache(Brush brush, Color color, double opacity, Pen pen)
        {
            Brush = brush;
            Color = color;
            Opacity = opacity;
            Pen = pen;
        }

        private Brush Brush { get; }
        private Color Color { get; }
        private double Opacity { get; }
        public Pen Pen { get; }

        public static CharIconPenCache Create(Brush brush, Pen pen)
        {
            return brush is SolidColorBrush solidBrush
                ? new CharIconPenCache(brush, solidBrush.Color, solidBrush.Opacity, pen)
                : new CharIconPenCache(brush, default, 0, pen);
        }

        public bool IsValidFor(Brush currentBrush)
        {
            // Empty has no pen, so it never matches and always forces a build.
            if (Pen == null || !ReferenceEquals(Brush, currentBrush))
                return false;

            // Non-solid brushes are matched by reference only.
            if (currentBrush is not SolidColorBrush solidBrush)
                return true;

            return solidBrush.Color == Color && solidBrush.Opacity.Equals(Opacity);
        }

        public static readonly CharIconPenCache Empty = new CharIconPenCache(null, default, 0, null);
    }
}
