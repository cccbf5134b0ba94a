using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Infrastructure.Utils;

namespace Weldalio.Table.Core.Rendering.Engine.Cell
{
    /// <summary>
    /// The names under which CellRenderEngine registers its renderers; a cell's CellType picks one.
    /// </summary>
    public static class CellRenderers
    {
        public const string Text = "Text";
        public const string Icon = "Icon";
    }

    /// <summary>
    /// Lays a cell out (PreRender) and draws the laid-out result (Render).
    /// </summary>
    internal interface ICellRenderer
    {
        bool CanRender(ICellMetaData meta);

        CellRenderResult PreRender(ICellMetaData meta, RenderContext ctx);

        void Render(DrawingContext dc, CellRenderResult preResult, Rect bounds);
    }

    /// <summary>
    /// An icon part: the theme resource to draw, the rect it is laid out at (RenderRect) and, when
    /// it may be cut, the cell rect it is clipped to.
    /// </summary>
    internal class IconRenderResult : CellRenderResult
    {
        public IconRenderResult(IconCellMetaData meta, Rect dirtyRect)
        {
            IconKey = meta.IconKey;
            Tag = meta.Tag;
            DirtyRect = dirtyRect;
            RenderRect = dirtyRect;
            CellRenderName = CellRenderers.Icon;
        }

        public string IconKey { get; set; }

        public Rect RenderRect { get; set; }

        public Rect ClipRect { get; set; }

        public bool IsPartiallyVisible { get; set; }

        public bool IsGeometryGroup { get; set; }
    }

    /// <summary>
    /// An icon beside a text: the icon takes its place on the cell's aligned side, the text the
    /// rest, with Spacing between them. A cell without an icon key is text only.
    /// </summary>
    internal class IconTextRenderResult : CellRenderResult, ISubResultsHolder
    {
        public List<CellRenderResult> CellRenderResults { get; } = new List<CellRenderResult>();

        public IconTextRenderResult(IconTextCellMetaData meta, RenderContext ctx)
        {
            var available = ctx.AvailableBounds;
            DirtyRect = available;
            Tag = meta.Tag;
            var alignment = meta.HorizontalAlignment == HorizontalAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left;

            if (!string.IsNullOrEmpty(meta.IconKey) && available.Width > meta.IconWidth)
            {
                double x = alignment == HorizontalAlignment.Right ? available.Right - meta.IconWidth : available.X;
                var iconRect = new Rect(x, available.Y + (available.Height - meta.IconHeight) / 2, meta.IconWidth, meta.IconHeight);
                CellRenderResults.Add(new IconRenderResult(new IconCellMetaData { IconKey = meta.IconKey, Tag = meta.Tag }, iconRect)
                {
                    IsMouseOver = iconRect.Contains(ctx.MouseOverPoint)
                });
                double used = meta.IconWidth + meta.Spacing;
                available = new Rect(alignment == HorizontalAlignment.Right ? available.X : available.X + used, available.Y,
                    Math.Max(0, available.Width - used), available.Height);
            }

            if (meta.Value != null)
            {
                var text = new TextRenderResult(meta, available);
                FormattedTextHelper.SetMaxTextWidth(text.FormattedText, Math.Max(available.Width, 1));
                FormattedTextHelper.SetMaxTextHeight(text.FormattedText, Math.Max(available.Height, 1));
                CellRenderResults.Add(text);
            }
        }
    }
}
