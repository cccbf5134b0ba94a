using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// How a security grid looks and lets itself be handled: frozen columns, header, row height, which
    /// columns and rows may be resized, dragged or sorted, and the header's fields.
    /// </summary>
    public interface ISecurityGridViewInterface
    {
        int FrozenColumnCount { get; set; }

        bool GridHeaderIsHide { get; set; }

        double RowHeight { get; set; }

        bool ColumnWidthChangeable { get; set; }

        bool ColumnDraggable { get; set; }

        bool RowDraggable { get; set; }

        bool ColumnSortable { get; set; }

        void SetGridColumnHeader(List<Field> headerFields, bool needSave, bool isUpdate);
    }
}
