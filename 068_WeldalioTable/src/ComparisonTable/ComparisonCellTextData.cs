/*
 * Describes one text cell of the comparison table and turns it into render metadata. GetMetaData
 * copies Text into a centred CellMetaData and attaches the foreground key, font size and font
 * weight as attributes. CreateDefaultCellData supplies the placeholder cell, "--" in the C2 brush.
 */
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.Table.ComparisonTable
{
    public class ComparisonCellTextData : IComparisonTableCellData
    {
        public string Text { get; set; }
        public string Foreground { get; set; }

        public string AnimationBrushKey { get; set; }
        public double FontSize { get; set; } = 14;
        public FontWeight FontWeight { get; set; } = FontWeights.Bold;
        public Thickness Margin { get; set; } = new Thickness(8, 0, 0, 0);

        /// <summary>
        /// A new metadata object is built on each call, and the alignment is always Center whatever
        /// the cell holds.
        /// </summary>
        public ICellMetaData GetMetaData()
        {
            var unit = new Core.Rendering.Cell.CellMetaData
            {
                Value = Text,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            unit.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.ForegroundKey, Foreground);
            unit.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontSize, FontSize);
            unit.AddAttribute(Core.Rendering.Engine.Cell.CellProperties.FontWeight, FontWeight);

            return unit;
        }

        internal static IComparisonTableCellData CreateDefaultCellData()
        {
            return new ComparisonCellTextData
            {
                Text = "--",
                Foreground = BrushKeys.C2,
            };
        }
    }
}
