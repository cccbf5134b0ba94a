using System;
using System.Collections.Generic;
using DataProtocolHandlers;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public static class FieldEx
    {
        public static string GetFieldDisplayName(this Field field)
        {
            // Prefers the base DisplayName; otherwise reads the DisplayName seen through the
            // QuoteField or IwencaiField type, which can differ when that type hides the base
            // member. Other field types yield an empty string.
            var DisplayName = string.Empty;
            if (!string.IsNullOrEmpty(field.DisplayName))
            {
                return field.DisplayName;
            }
            else if (field is QuoteField)
            {
                DisplayName = (field as QuoteField).DisplayName;
            }
            else if (field is IwencaiField)
            {
                DisplayName = ((Field)(field as IwencaiField)).DisplayName;
            }
            return DisplayName;
        }
    }
}
