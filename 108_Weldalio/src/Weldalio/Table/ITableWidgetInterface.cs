using System.Windows.Controls;

namespace Weldalio.Table
{
    /// <summary>
    /// A widget that hosts a quotation table: the pages reach the table control and the interfaces
    /// its quote service or control implements (block, configuration, style) through it.
    /// </summary>
    public interface ITableWidgetInterface
    {
        UserControl GetTableControl();

        /// <summary>The table's quote service or control as T, or null when neither implements it.</summary>
        T GetInterface<T>() where T : class;
    }
}
