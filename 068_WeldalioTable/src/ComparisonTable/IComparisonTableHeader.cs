/*
 * Two header kinds for the comparison table, one with an icon and text and one with text only.
 * Each turns its properties into a single-item list of render metadata that a caller can enumerate
 * and draw cell by cell. Both pass the foreground key, font size, font weight and margin as
 * attributes, and both take alignment from their own property.
 */
using Weldalio.Table.Core.Rendering.Cell;
using System.Collections.Generic;
using System.Windows;
namespace Weldalio.Table.ComparisonTable
{
    public class ComparisonTableIconTextHeader : IComparisonTableHeader
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Text { get; set; }
        public string IconKey { get; set; }
        public string Foreground { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Builds an IconTextCellMetaData carrying IconKey. HorizontalAlignment has no initializer
        /// on this type, so it is Left, the enum's default, unless the caller sets it.
        /// </summary>
        public IEnumerable<ICellMetaData> GetMetaData()
        {
            var IconText = new Core.Rendering.Cell.IconTextCellMetaData
            {
                IconKey = IconKey,
                Value = Text,
                HorizontalAlignment = HorizontalAlignment
            };
            IconText.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.ForegroundKey, Foreground);
            IconText.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontSize, FontSize);
            IconText.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontWeight, FontWeight);
            IconText.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.Margin, Margin);
            return new List<ICellMetaData>() { IconText };
        }

    }

    public class ComparisonTableTextHeader : IComparisonTableHeader
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Text { get; set; }
        public string Foreground { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public Thickness Margin { get; set; }

        /// <summary>
        /// Marks the metadata as a Text cell explicitly. FontSize is 0 and Margin is zero unless
        /// the caller sets them, and both are passed on as they are.
        /// </summary>
        public IEnumerable<ICellMetaData> GetMetaData()
        {
            var textMetaData = new Core.Rendering.Cell.CellMetaData()
            {
                CellType = Core.Rendering.Engine.Cell.CellRenderers.Text,
                Value = Text,
                HorizontalAlignment = HorizontalAlignment,
            };
            textMetaData.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.ForegroundKey, Foreground);
            textMetaData.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontSize, FontSize);
            textMetaData.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontWeight, FontWeight);
            textMetaData.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.Margin, Margin);
            return new List<ICellMetaData>() {
                textMetaData
            };
        }

        /// <summary>
        /// Unlike the icon header, this one centres its text by default.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
    }
}
