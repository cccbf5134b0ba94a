using System.Linq;
using Weldalio.Core.Data;

namespace Weldalio.Core.Extension
{
    /// <summary>
    /// Looks up the quote field that a menu entry names, by id or by its display name (the star-sky
    /// widget's coordinate menus).
    /// </summary>
    public static class QuoteFieldExtension
    {
        /// <summary>The field of this id, as the data model hands it out.</summary>
        public static QuoteField GetQuoteField(uint fieldId)
        {
            return DataModelConstants.GetQuoteField(fieldId);
        }

        /// <summary>
        /// The field shown under this name: a field already handed out first, else one of the
        /// catalog of named ids; null when no field has the name.
        /// </summary>
        public static QuoteField GetQuoteField(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return null;
            QuoteField known = DataModelConstants.KnownQuoteFields.Values.FirstOrDefault(f => f.DisplayName == displayName);
            if (known != null)
                return known;
            foreach (var pair in QuoteField.id_name_map)
            {
                if (pair.Value == displayName)
                    return DataModelConstants.GetQuoteField(pair.Key);
            }
            return null;
        }
    }
}
