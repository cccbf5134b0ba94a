using System;
using System.Linq;
using System.Windows.Data;

namespace Weldalio.Sdk
{
    public class EnumsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //parameters have format "KEY:Value"; a key matching the value (ignoring case) maps to Value, otherwise the default is returned

            //split the parameter on pipe '|'
            var parameters = parameter.ToString().Split('|');

            //defaultValue is the last segment if it has no colon, otherwise null

            object defaultValue = null;
            // Example: "A:Alpha|B:Beta|Other" gives "Other" for values matching neither key;
            // without a trailing colon-free segment, unmatched values give null.
            if (!parameters[parameters.Length - 1].Contains(':')) defaultValue = parameters[parameters.Length - 1];

            if (value == null) return null;
            // Both the value and the keys are upper-cased, so matching ignores case, while the
            // returned text keeps its original case.
            var valueString = value.ToString().ToUpper();

            foreach (var choice in parameters)
                if (choice.ToUpper().StartsWith(valueString + ":"))
                {
                    // Only the first matching segment counts, so duplicate keys after it are
                    // ignored.
                    return choice.Substring(valueString.Length + 1); //return the part after the ':'
                }
            return defaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameters = parameter.ToString().Split('|');
            if (value == null) return null;

            string valueString = value.ToString();
            foreach (var choice in parameters)
                if (choice.EndsWith(":" + valueString))
                {
                    // Replace removes every occurrence of ":" + value in the segment, not only the
                    // trailing one.
                    string returnValue = choice.Replace(":" + valueString, "");
                    return returnValue;
                }

            return null;
        }
    }
}
