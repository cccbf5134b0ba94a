/*
 * Multi-value converter that picks a colour for one field value, expecting exactly three inputs in
 * order: the security, the value and the field. A null or bad security falls back to the shared
 * Const.shIndex security; any other input count yields DependencyProperty.UnsetValue. ConvertBack
 * throws, so it suits only one-way bindings.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    public class SecurityFieldColorResourceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 3)
            {
                Weldalio.Core.Security security = values[0] as Weldalio.Core.Security;
                object value = values[1];
                // Security and field are cast with as, so a wrong type becomes null rather than
                // throwing here; values[1] is passed on unchanged.
                Weldalio.Core.Field field = values[2] as Weldalio.Core.Field;
                if (Weldalio.Core.Security.IsNullOrBad(security))
                {
                    security = Const.shIndex;
                }
                // The value is handed on as the one field of a row, coloured by the field's own rule.
                return Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.Convert(security, field,
                    new System.Collections.Generic.Dictionary<Weldalio.Core.Field, object> { [field] = value }, Weldalio.Sdk.ModuleModel.FieldValueColor.Default);
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
