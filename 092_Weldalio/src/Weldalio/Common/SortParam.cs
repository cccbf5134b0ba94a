 /*
  * Pairs a sort order with a field. Two instances are equal when their FieldID and order match,
  * and GetHashCode uses the same two values, so instances work as dictionary keys.
  */
 using Weldalio.Core;


namespace Weldalio.Common
{
    public class SortParam
    {
        public SortParam(SortOrder order, Weldalio.Core.Field field)
        {
            this.SortOrder = order;
            this.SortField = field;
        }       

        public SortOrder SortOrder { get; set; }
        public Field SortField { get; set; }

        public static SortParam FormSortArgs(Weldalio.Core.SortArgs sortArgs)
        {
            return new SortParam(sortArgs.order, sortArgs.sort_by);
        }

        public override int GetHashCode()
        {
            // The field-id hash is shifted 4 bits before the XOR, so the same order with different
            // fields rarely collides.
            return SortOrder.GetHashCode() ^ (SortField.FieldID.GetHashCode() << 4);
        }

        public override bool Equals(object obj)
        {
            // A null or a non-SortParam argument yields false.
            var param=obj as SortParam;
            if (param!=null &&
                this.SortField.FieldID == param.SortField.FieldID &&
                this.SortOrder == param.SortOrder)
            {
                return true;
            }
            return false;
        }
    }
}
