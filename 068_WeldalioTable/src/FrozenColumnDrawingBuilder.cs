/*
 * Turns a render snapshot into a frozen DrawingGroup holding only the frozen columns' cells, drawn
 * from origin 0,0. Each cell gets its background rectangle and then its text, all under an
 * optional clip. Freezing makes the drawing immutable, so it can be cached or handed to another
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table;

/// <summary>
/// 冻结列专用 DrawingGroup 构建器。
/// </summary>
internal static class FrozenColumnDrawingBuilder
{
    /// <summary>
    /// 根据快照生成只含冻结列内容的 DrawingGroup（原点 0,0）。
    /// </summary>
    public static DrawingGroup Build(QuotationRenderSnapshot snapshot)
    {
        var group = new DrawingGroup();
        using (var dc = group.Open())
        {
            // The clip is pushed only for a non-empty rectangle of positive size. The same test
            // guards Pop below, so push and pop stay paired.
            if (!snapshot.ClipRect.IsEmpty &&
                snapshot.ClipRect.Width > 0 &&
                snapshot.ClipRect.Height > 0)
            {
                var clipGeometry = new RectangleGeometry(snapshot.ClipRect);
                if (clipGeometry.CanFreeze) clipGeometry.Freeze();
                dc.PushClip(clipGeometry);
            }

            foreach (var cell in snapshot.Cells)
            {
                if (cell.Background != null && cell.BackgroundRect.Width > 0 && cell.BackgroundRect.Height > 0)
                    dc.DrawRectangle(cell.Background, null, cell.BackgroundRect);

                //绘制文本
                if (!string.IsNullOrEmpty(cell.Text) 
                    &&cell.TextRect.Width > 0
                    && cell.TextRect.Height > 0)
                {
                    // A null foreground draws with a transparent brush, and text wider than the
                    // rectangle ends with an ellipsis.
                    var ft = TableHelper.GetFormattedText(cell.Text, cell.Foreground ?? Brushes.Transparent, cell.FontSize);
                    ft.TextAlignment = cell.TextAlignment;
                    ft.Trimming = TextTrimming.CharacterEllipsis;
                    ft.MaxTextWidth  = Math.Max(0, cell.TextRect.Width);
                    ft.MaxTextHeight = Math.Max(0, cell.TextRect.Height);
                    if (cell.IsUnderline)
                        ft.SetTextDecorations(TextDecorations.Underline);
                    //垂直居中
                    double textY = cell.TextRect.Y + Math.Max(0, (cell.TextRect.Height - ft.Height) / 2);
                    // For example, rectangle height 20 and text height 14 give an offset of 3;
                    // taller text is clamped to offset 0.
                    dc.DrawText(ft, new Point(cell.TextRect.X, textY));
                }
            }

            if (!snapshot.ClipRect.IsEmpty &&
                snapshot.ClipRect.Width > 0 &&
                snapshot.ClipRect.Height > 0)
            {
                dc.Pop();
            }
        }
        if (group.CanFreeze) group.Freeze();
        return group;
    }
}
