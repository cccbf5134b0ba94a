/*
 * Pairs one marked property's name and sort order with its column attribute and the type-level
 * grid attribute, as collected by GridForEx.
 */
using Module.LimitupGene.GridEx.Design;

namespace Module.LimitupGene.GridEx
{
    public class GridColumn
    {
        /// <summary>
        /// Copied from ColumnAttribute.Order; the column list is sorted by it.
        /// </summary>
        public int Order
        {
            get; set;
        }

        public string PropertyName
        {
            get; set;
        }

        public GridColumnAttribute ColumnAttribute
        {
            get; set;
        }
        public GridAttribute GridAttribute
        {
            get; set;
        }
    }
}
