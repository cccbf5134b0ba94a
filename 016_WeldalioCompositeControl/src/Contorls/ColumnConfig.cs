using System.Windows;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>The kind of value a picker grid's column shows.</summary>
    public enum ColumnType
    {
        Text = 0,
    }

    /// <summary>
    /// A column of the contract picker's grid: its name (also its header and the table column's
    /// name), width, kind, header alignment and visibility.
    /// </summary>
    public class ColumnConfig
    {
        public string Name { get; set; }

        public double Width { get; set; }

        public ColumnType ColumnType { get; set; }

        public HorizontalAlignment Horizontal { get; set; }

        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    /// <summary>
    /// A cell of the contract picker's grid: its text and the brush key it is drawn in. The grid's
    /// text columns show the text.
    /// </summary>
    public class RowValue
    {
        public RowValue(string value, string brushKey)
        {
            Value = value;
            BrushKey = brushKey;
        }

        public string Value { get; }

        public string BrushKey { get; }

        public override string ToString()
        {
            return Value;
        }
    }
}
