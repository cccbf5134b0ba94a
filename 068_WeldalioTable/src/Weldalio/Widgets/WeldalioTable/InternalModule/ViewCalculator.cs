using System.Collections.Generic;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.WeldalioTable.InternalModule
{
    /// <summary>
    /// What the table view's column calculation gives for a horizontal position.
    /// </summary>
    public static class ViewCalculator
    {
        /// <summary>
        /// The header column under a point: its header item (null past the last column or before
        /// the layout is computed), whether the point lies on the column's right edge (where a
        /// resize starts), the area the column belongs to, and the column areas' widths.
        /// </summary>
        public class SelectColumnInfo
        {
            public IDDtos IDDtos;
            public bool IsOnBoundary;
            public string AreaKey = string.Empty;
            public Dictionary<string, TableColumnInfo> DictColumnWidthInfo;
        }
    }
}
