/*
 * Looks up a field's display colour and text format in the Sdk's static ColorMap and TextMap, and
 * returns each enum boxed as System.Enum.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

using System;

namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class FieldConvertors : Util.Singleton<FieldConvertors>, IFieldConvertors
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public bool GetColor(Field field, out Enum fieldValueColor)
        {
            bool ret = Sdk.FieldConvertors.ColorMap.TryGetValue(field, out FieldValueColor colorValue);
            // When the field is absent, TryGetValue leaves the default enum value, which is still
            // boxed and assigned. The out value is therefore never null, so callers must check the
            // returned bool.
            fieldValueColor = colorValue;
            return ret;
        }

        public bool GetText(Field field, out Enum fieldValueFormat)
        {
            bool ret = Sdk.FieldConvertors.TextMap.TryGetValue(field, out FieldValueFormat formatValue);
            fieldValueFormat = formatValue;
            return ret;
        }
    }
}
