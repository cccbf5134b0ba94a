/*
 * Turns a variable into display text. It looks the variable up in a per-variable text table first,
 * and otherwise formats it with the inherited format string and format provider. Both methods
 * follow the same rule.
 */
using System;
using System.Collections.Generic;

namespace GalvoLin.Abstractions
{
    public class GenericScheme : DisplayScheme
    {
        public Dictionary<IVariable, String> TextMappings
        {
            get;
            set;
        } = new Dictionary<IVariable, string>();
        public GenericScheme(IFormatProvider formatProvider) : base(formatProvider)
        {
        }
        public override String GetTextFull<T>(T variable)
        {
            // TextMappings has a public setter and can be set to null; the lookup is then skipped
            // and the value is formatted.
            if (TextMappings != null)
            {
                if (TextMappings.TryGetValue(variable, out var displayText))
                    return displayText;
            }
            return String.Format(FormatProvider, ValueFormat, variable);
        }
        public override string GetValueText<T>(T variable)
        {
            if (TextMappings != null)
            {
                if (TextMappings.TryGetValue(variable, out var displayText))
                    return displayText;
            }
            return String.Format(FormatProvider, ValueFormat, variable);
        }
    }
}
