/*
 * Pairs a property name with its column and grid attributes; Order decides column sorting.
 */
namespace Weldalio.Widgets
{
    public class GridColumn
    {
        public GridColumnAttribute ColumnAttribute { get; set; }
        public GridAttribute GridAttribute { get; set; }
        public int Order { get; set; }
        public string PropertyName { get; set; }
    }
}
