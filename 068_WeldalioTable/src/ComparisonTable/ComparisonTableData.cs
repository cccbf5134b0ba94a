using System.Collections.Generic;
using System.Windows;
using Weldalio.Table.Core.Rendering.Cell;

namespace Weldalio.Table.ComparisonTable
{
    /// <summary>
    /// A row or column header of the comparison table: the cell descriptions HeaderVisual draws in
    /// the header's place, in order.
    /// </summary>
    public interface IComparisonTableHeader
    {
        IEnumerable<ICellMetaData> GetMetaData();
    }

    /// <summary>
    /// One data cell of the comparison table: its description for the cell render engine and the
    /// flash brush key (rise or fall) the renderer fills its background with.
    /// </summary>
    public interface IComparisonTableCellData
    {
        string AnimationBrushKey { get; }

        ICellMetaData GetMetaData();
    }

    /// <summary>
    /// One grid line of the comparison table, from Start to End in table coordinates, drawn in the
    /// theme brush of LineBrushKey unless GridLineVisual is given another key for its index.
    /// </summary>
    internal class GridLineData
    {
        public Point Start { get; set; }
        public Point End { get; set; }
        public string LineBrushKey { get; set; }
    }
}
