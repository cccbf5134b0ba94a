using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// One column of a quotation grid's header scheme: its title, the quote field id, how the
    /// value is coloured and formatted, its width and alignment. Columns of a query (iwencai)
    /// field carry the query text in itext and the field itself in related_obj.
    /// </summary>
    public class RelatedQuotationDefinition
    {
        public string name;
        public int id;
        public FieldValueColor m_color;
        public FieldValueFormat m_format;
        public int width;
        public ColumnAlignment alignment;
        public string fontsize;
        public string itext;
        public object related_obj;

        public RelatedQuotationDefinition(string name, int id, FieldValueColor color, FieldValueFormat format, int width)
        {
            this.name = name;
            this.id = id;
            m_color = color;
            m_format = format;
            this.width = width;
        }

        public RelatedQuotationDefinition Copy()
        {
            return (RelatedQuotationDefinition)MemberwiseClone();
        }

        /// <summary>
        /// Two definitions are the same column when they name the same query field (related_obj),
        /// or, for plain quote columns, the same field id; name and width play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is RelatedQuotationDefinition other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (related_obj != null || other.related_obj != null)
                return related_obj != null && related_obj.Equals(other.related_obj);
            return id == other.id && (itext ?? string.Empty) == (other.itext ?? string.Empty);
        }

        public override int GetHashCode()
        {
            return related_obj != null ? related_obj.GetHashCode() : id.GetHashCode();
        }
    }
}
