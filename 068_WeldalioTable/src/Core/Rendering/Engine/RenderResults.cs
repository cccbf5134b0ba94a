using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.Table.Core.Rendering.Engine.Pool;
using Weldalio.Table.Infrastructure.Utils;
using Weldalio.UI;

namespace Weldalio.Table.Core.Rendering.Engine
{
    /// <summary>
    /// A laid-out part of a cell: the area it covers in the cell's coordinates.
    /// </summary>
    public interface IRenderResult
    {
        Rect DirtyRect { get; }
    }

    /// <summary>
    /// A result made of several parts (an icon and a text, or a row of icons and texts), each drawn
    /// by its own renderer.
    /// </summary>
    internal interface ISubResultsHolder
    {
        List<CellRenderResult> CellRenderResults { get; }
    }

    /// <summary>
    /// What the engine hands a renderer for one cell: the cell's bounds, where the mouse is, and
    /// whether icons that do not fit may be drawn cut.
    /// </summary>
    internal class RenderContext
    {
        public Rect AvailableBounds { get; set; }

        public Point MouseOverPoint { get; set; }

        public bool AllowPartialIconRendering { get; set; }
    }

    /// <summary>
    /// One laid-out part of a cell. CellRenderName names the renderer (CellRenderers) that draws it.
    /// </summary>
    public class CellRenderResult : IRenderResult
    {
        public string CellRenderName { get; set; }

        public Rect DirtyRect { get; set; }

        public string Tag { get; set; }

        public bool IsMouseOver { get; set; }

        /// <summary>
        /// The measured text of a text part; null for icons.
        /// </summary>
        public FormattedText FormattedText { get; protected set; }
    }

    /// <summary>
    /// A text part: the cell value formatted with the cell's font size, weight, brush and underline
    /// attributes. Formatted texts are shared through RenderingPool, keyed by all of these.
    /// </summary>
    internal class TextRenderResult : CellRenderResult
    {
        public HorizontalAlignment HorizontalAlignment { get; }

        public Thickness Margin { get; }

        public TextRenderResult(ICellMetaData meta, Rect availableBounds)
        {
            CellRenderName = CellRenderers.Text;
            Tag = meta.Tag;
            HorizontalAlignment = meta.HorizontalAlignment;
            Margin = meta.GetAttribute<Thickness>(CellProperties.Margin);
            DirtyRect = availableBounds;

            var fontSize = meta.GetAttribute<double>(CellProperties.FontSize);
            var key = new TextFormatCacheKey(
                meta.Value?.ToString() ?? string.Empty,
                meta.GetAttribute<string>(CellProperties.ForegroundKey) ?? BrushKeys.DataFieldValue,
                fontSize > 0 ? fontSize : Theme.Fonts.Normal,
                meta.Attributes.TryGetValue(CellProperties.FontWeight, out var weight) && weight is FontWeight fontWeight ? fontWeight : FontWeights.Normal,
                meta.GetAttribute<bool>(CellProperties.UnderLine));
            FormattedText = RenderingPool.TextFormattedTextPool.GetOrAdd(key, CreateFormattedText);
        }

        private static FormattedText CreateFormattedText(TextFormatCacheKey key)
        {
            var brush = SafeWpfResource.CloneFrozenBrush(key.BrushKey, BrushKeys.DataFieldValue);
            var formattedText = FormattedTextHelper.GetFormattedText(key.Text, brush, key.FontSize);
            formattedText.SetFontWeight(key.FontWeight);
            if (key.IsUnderline)
            {
                formattedText.SetTextDecorations(TextDecorations.Underline);
            }
            return formattedText;
        }

        internal readonly struct TextFormatCacheKey : IEquatable<TextFormatCacheKey>
        {
            public TextFormatCacheKey(string text, string brushKey, double fontSize, FontWeight fontWeight, bool isUnderline)
            {
                Text = text;
                BrushKey = brushKey;
                FontSize = fontSize;
                FontWeight = fontWeight;
                IsUnderline = isUnderline;
            }

            public string Text { get; }
            public string BrushKey { get; }
            public double FontSize { get; }
            public FontWeight FontWeight { get; }
            public bool IsUnderline { get; }

            public bool Equals(TextFormatCacheKey other)
            {
                return Text == other.Text && BrushKey == other.BrushKey && FontSize.Equals(other.FontSize)
                    && FontWeight == other.FontWeight && IsUnderline == other.IsUnderline;
            }

            public override bool Equals(object obj) => obj is TextFormatCacheKey other && Equals(other);

            public override int GetHashCode() => HashCode.Combine(Text, BrushKey, FontSize, FontWeight, IsUnderline);
        }
    }
}
