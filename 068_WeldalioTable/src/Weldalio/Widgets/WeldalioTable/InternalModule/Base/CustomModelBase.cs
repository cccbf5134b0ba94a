using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets.WeldalioTable.InternalModule.Base
{
    /// <summary>
    /// A row of a table that shows a control of its own (ModuleType) instead of cells; the table
    /// creates one control per Id and binds it to DataContext.
    /// </summary>
    public class CustomModelBase
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public Type ModuleType { get; set; }

        public object DataContext { get; set; }

        public int RowHeight { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Rows to highlight, by the table area they stand in (the area key): the rows' absolute
        /// numbers in the table's list, which the view turns into screen rows.
        /// </summary>
        public Dictionary<string, List<int>> HighLightAear { get; set; } = new Dictionary<string, List<int>>();

        /// <summary>
        /// A copy of this row for another table (same Id, control and data), with its own highlight lists.
        /// </summary>
        public CustomModelBase Colone()
        {
            var copy = (CustomModelBase)MemberwiseClone();
            copy.HighLightAear = HighLightAear.ToDictionary(it => it.Key, it => it.Value.ToList());
            return copy;
        }
    }
}
