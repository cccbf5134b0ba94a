using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The maker of the grid's custom column headers (HeaderManager); the securities grid asks it for a
    /// column's header.
    /// </summary>
    public interface ICreateCustomGridHeader
    {
        DataGridColumnHeader CreateCustomGridHeader(Field field, ColumnAlignment columnAlignment);
    }
}
