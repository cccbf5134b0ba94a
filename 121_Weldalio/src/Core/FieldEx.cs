/*
 * Returns a field's DisplayName when set, otherwise the DisplayName read through QuoteField or
 * IwencaiField, otherwise an empty string.
 */
using System;

namespace Weldalio.Core
{
    public static class FieldEx
    {
       public static string GetFieldDisplayName(this Field field)
        {
            string displayName = string.Empty;
           
            if (!String.IsNullOrEmpty(field.DisplayName))
                return field.DisplayName;

            if (field is QuoteField qf)
            {
                displayName = qf.DisplayName;
            }
            else if (field is IwencaiField fi)
            {
                displayName = fi.DisplayName;
            }
            return displayName;
    }
    }
}
