/*
 * Holds one display row of cells. It derives the grid size from the highest row and column index
 * among them, and its BTSType tells the template selector which layout to use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI.Controls;
using static System.Windows.SystemColors;

namespace Weldalio.UI.Controls
{
    public class BindingDataRow
    {
        public List<BindingDataUnit> Units { get; init; }

        /// <summary>
        /// Size is the highest index plus one, for example columns 0..3 give 4; with no units or
        /// a null list it gives 1.
        /// </summary>
        public int Columns => Units?.Select(t => t.Column).DefaultIfEmpty(0).Max() + 1 ?? 1;

        /// <summary>
        /// Same rule as Columns, applied to each unit's Row index.
        /// </summary>
        public int Rows => Units?.Select(t => t.Row).DefaultIfEmpty(0).Max() + 1 ?? 1;

        public BTSType BTSType { get; set; }

        public BindingDataRow(List<BindingDataUnit> units, BTSType type = BTSType.Candle)
        {
            Units = units;
            BTSType = type;
        }
        private BindingDataRow() : this(new List<BindingDataUnit>(), BTSType.Candle) { }

        /// <summary>
        /// Builds a header row from one item's units. Each distinct non-null Value, which is the
        /// header text, becomes a cell on row 0 that keeps its column and alignment and is drawn
        /// with the Brush.Gray8 application resource. When two units share a header text, only the
        /// first one's column is kept.
        /// </summary>
        public static BindingDataRow ConvertToTitleRow(List<BindingDataUnit> units)
        {
            var row = new BindingDataRow();
            foreach (var unit in units)
            {
                // Every unit already in the row has a non-null Value, so this Equals call never
                // runs on null.
                if (!row.Units.Any(t => t.Value.Equals(unit.Value))
                    && unit.Value != null)
                {
                    row.Units.Add(new BindingDataUnit
                    {
                        Row = 0,
                        Value = unit.Value,
                        Column = unit.Column,
                        HorizontalAlignment = unit.HorizontalAlignment,
                        PropertyName = unit.PropertyName,
                        Foreground = Application.Current.FindResource("Brush.Gray8") as SolidColorBrush
                    });
                }
            }
            return row;
        }
    }
}
