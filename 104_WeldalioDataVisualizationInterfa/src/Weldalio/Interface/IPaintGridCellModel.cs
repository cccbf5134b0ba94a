using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// One painted grid cell as the grid's tooltips, sorting and trade controls read it: the
    /// column's field and the row's security, the text shown and the value it came from, its
    /// format, colours and where it was drawn.
    /// </summary>
    public interface IPaintGridCellModel
    {
        Field Field { get; }

        Security Security { get; }

        string DisplayText { get; set; }

        double SourceData { get; set; }

        CellValueFormat CellFormat { get; set; }

        string ForegroundBrushKey { get; set; }

        string BackgroundBrushKey { get; set; }

        Rect CurrentCellRect { get; set; }

        bool IsShowMainContractBorder { get; set; }

        /// <summary>The cell's text is drawn as unavailable (an option leg the chosen strategy cannot take).</summary>
        bool IsTextDisabled { get; set; }

        bool IsBold { get; set; }

        bool IsUnderLine { get; set; }
    }

    /// <summary>
    /// A grid data provider that hands out the painted cells of some columns, with each cell's security.
    /// </summary>
    public interface IPaintGridDataGettable
    {
        Dictionary<IPaintGridCellModel, Security> GetCellModels(List<Field> fieldList);
    }

    /// <summary>
    /// How a cell's value is shown (and so compared when a column is sorted). The members are the
    /// ones the grids set and the sorters test.
    /// </summary>
    public enum CellValueFormat
    {
        Normal,
        String,
        CharString,
        Number,
        Number2,
        PlusMinus,
        LatestPrice,
        Int32Format,
        DateTime,
        Time,
        TimeFormat,
        Raw,
    }
}
