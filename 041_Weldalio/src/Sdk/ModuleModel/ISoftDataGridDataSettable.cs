using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A date's row chosen in a soft data grid (the row's key, a date text).
    /// </summary>
    public delegate void RequseStockDateEventHandler(string date);

    /// <summary>
    /// What the soft data grid widget (<c>WidgetKeys.SoftDataGrid</c>) takes from 076's limit-up review: its
    /// rows (each row's key and its cells by column), the columns' notes by header text and the header's
    /// font size key; it tells which row's date was chosen.
    /// </summary>
    public interface ISoftDataGridDataSettable
    {
        Dictionary<object, Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject>> SoftDataGridData { set; }

        Dictionary<string, string> Annotation { set; }

        string HeadFontSize { set; }

        event RequseStockDateEventHandler RequseStockDate;
    }
}
