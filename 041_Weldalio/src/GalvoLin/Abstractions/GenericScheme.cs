/*
 * Maps variables to display text and colour: an entry in TextMappings or ColorMappings for that
 * variable wins. Otherwise text is the variable formatted with the inherited FormatProvider and
 * ValueFormat, and colour is null. GetTextFull and GetValueText share one lookup.
 */
using Weldalio.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace GalvoLin.Abstractions
{
    public class GenericScheme : DisplayScheme
    {
        public Dictionary<IVariable, string> TextMappings { get; set; } = new Dictionary<IVariable, string>();

        public Dictionary<IVariable, string> ColorMappings { get; set; } = new Dictionary<IVariable, string>();

        public GenericScheme(IFormatProvider formatProvider) : base(formatProvider)
        {
        }

        public override string GetTextFull<T>(T variable)
        {
            // The cast throws InvalidCastException when T is not an IVariable. A null variable
            // makes TryGetValue throw ArgumentNullException.
            if (TextMappings != null && TextMappings.TryGetValue((IVariable)variable, out string text)) return text;

            return string.Format(FormatProvider, ValueFormat, variable);
        }

        public override string GetValueText<T>(T variable)
        {
            if (TextMappings != null && TextMappings.TryGetValue((IVariable)variable, out string text)) return text;

            return string.Format(FormatProvider, ValueFormat, variable);
        }

        public override string GetTextColor<T>(T variable)
        {
            if (ColorMappings != null && ColorMappings.TryGetValue((IVariable)variable, out string text)) return text;

            return null;
        }
    }
}
