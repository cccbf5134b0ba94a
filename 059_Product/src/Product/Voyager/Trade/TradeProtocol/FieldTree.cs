using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Product.Voyager.Trade.TradeProtocol
{
    /// <summary>
    /// The quote fields of the trading client's V1 XML wire. The client names the fields it asks for
    /// (the translate table's names, <see cref="fields_map"/>); each V1 id is a field number with the
    /// value's type in bits 12-14 (<see cref="HdV1Const.SF_TYPE_MASK"/>: double 0x5000, long 0x3000, ...).
    /// The handlers ask the quote server for the number alone and give each reply value its type back
    /// (<see cref="ids_map"/>). The names and ids are those of the handler's reply header and of the
    /// entries it adds for the trend ("new" 20490, "DATETIME" 12289).
    /// </summary>
    internal static class FieldTree
    {
        /// <summary>The V1 field of each name the trading client asks for; names are matched in any case.</summary>
        public static Dictionary<string, Field> fields_map { get; } = new Dictionary<string, Field>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "snew", new QuoteField(3837076u, "snew") },
            { "zhangdiefu", new QuoteField(HdV1Const.SM_HQ_ZDF, "zhangdiefu") },
            { "new", new QuoteField(HdV1Const.SF_DOUBLE | HdV1Const.SM_HQ_NEWPRICE, "new") },
            { "DATETIME", new QuoteField(HdV1Const.SF_LONG | HdV1Const.SM_HQ_TIME, "DATETIME") },
        };

        /// <summary>
        /// The V1 type bits of each field asked by number (the field's id without them); the wire knows
        /// ids only, so fields are matched by id whatever their trade class.
        /// </summary>
        public static Dictionary<Field, uint> ids_map { get; } = fields_map.Values.ToDictionary(
            field => (Field)new QuoteField(field.FieldID & HdV1Const.SF_ITEM_MASK),
            field => field.FieldID & HdV1Const.SF_TYPE_MASK,
            new FieldIdComparer());

        private sealed class FieldIdComparer : IEqualityComparer<Field>
        {
            public bool Equals(Field x, Field y) => x?.FieldID == y?.FieldID;

            public int GetHashCode(Field field) => field.FieldID.GetHashCode();
        }
    }
}
