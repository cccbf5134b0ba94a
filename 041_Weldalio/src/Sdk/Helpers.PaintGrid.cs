using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// What the paint grids (108's and 002's SecurityPaintGridBaseWidget and their option grids) ask of
    /// the helpers: a code's and a name's colour, a field's number in a reply, and the security each
    /// window selected last.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>The security each window (by its id) selected last in a grid.</summary>
        public static ConcurrentDictionary<string, Security> DicSecurity { get; } = new ConcurrentDictionary<string, Security>();

        /// <summary>A code is drawn in the theme's code colour.</summary>
        public static string GetSecurityCodeBrushColorKey(this Security security)
        {
            return BrushKeys.SecurityCode;
        }

        /// <summary>A name is drawn in the self-stock name colour when the security is a self stock, else in the name colour.</summary>
        public static string GetSecurityNameBrushColorKey(this Security security)
        {
            return GetSelfStockBrushColorKey(security);
        }

        /// <summary>The field's number in a reply; 0 (not set) when the reply does not hold it.</summary>
        public static double getValue(IReadOnlyDictionary<Field, object> fieldsData, Field field)
        {
            return fieldsData != null && fieldsData.TryGetValue(field, out object value) && value != null && value != System.DBNull.Value
                ? value.ValueAsDouble()
                : 0;
        }
    }
}
