/*
 * Holds the fallback security shared by both converters, and a multi-value converter that formats
 * one field value as text under the same three-input contract as the colour converter: security,
 * value, field. Null or bad securities are replaced by Const.shIndex before formatting.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    internal static class Const
    {
        /// <summary>
        /// Created once and reused on every fallback, by this converter and by the colour
        /// converter.
        /// </summary>
        public readonly static Weldalio.Core.Security shIndex = new Weldalio.Core.Security("USHI", "1A0001");
    }
    public class SecurityFieldTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three values are required; any other count returns UnsetValue, so the
            // binding uses its fallback value or the property default.
            if (values.Length == 3)
            {
                Weldalio.Core.Security security = values[0] as Weldalio.Core.Security;
                if (Weldalio.Core.Security.IsNullOrBad(security))
                {
                    security = Const.shIndex;
                }
                object value = values[1];
                Weldalio.Core.Field field = values[2] as Weldalio.Core.Field;

                // The value is handed on as the one field of a row, in the field's own format.
                return Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(security, field,
                    new System.Collections.Generic.Dictionary<Weldalio.Core.Field, object> { [field] = value });
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Only one-way use is supported; ConvertBack throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
