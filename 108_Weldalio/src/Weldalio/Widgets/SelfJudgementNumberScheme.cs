using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GalvoLin;
using GalvoLin.Abstractions;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Shows a number in the unit its size calls for: from 1亿 in 亿, from 1万 in 万, else as it
    /// is; the unit stands right after the number, before the rest of the format ("{0:G4}%").
    /// </summary>
    public class SelfJudgementNumberScheme : GenericScheme
    {
        public SelfJudgementNumberScheme(string format, IFormatProvider provider)
            : base(provider)
        {
            ValueFormat = format;
        }

        /// <summary>
        /// The units from the largest, each with its size.
        /// </summary>
        protected virtual IEnumerable<(double Size, string Unit)> Units => new[] { (1e8, "亿"), (1e4, "万") };

        public override string GetTextFull<T>(T variable) => Format(variable) ?? base.GetTextFull(variable);

        public override string GetValueText<T>(T variable) => Format(variable) ?? base.GetValueText(variable);

        private string Format<T>(T variable)
        {
            if (TextMappings != null && variable is IVariable v && TextMappings.ContainsKey(v))
                return null;
            double number;
            if (variable is Value<double> value)
            {
                if (value.IsBad)
                    return string.Empty;
                number = value.Data;
            }
            else if (variable is double d)
                number = d;
            else
                return null;
            string unit = string.Empty;
            foreach (var (size, name) in Units)
            {
                if (Math.Abs(number) >= size)
                {
                    number /= size;
                    unit = name;
                    break;
                }
            }
            var format = Regex.Replace(ValueFormat ?? "{0}", @"\{0(:[^}]*)?\}", m => m.Value + unit, RegexOptions.None);
            return string.Format(FormatProvider, format, number);
        }
    }

    /// <summary>
    /// A self-judging scheme that also has 万亿 (for finance sums past a trillion).
    /// </summary>
    public class SpecialSelfJudgementNumberScheme : SelfJudgementNumberScheme
    {
        public SpecialSelfJudgementNumberScheme(string format, IFormatProvider provider)
            : base(format, provider)
        {
        }

        protected override IEnumerable<(double Size, string Unit)> Units => new[] { (1e12, "万亿"), (1e8, "亿"), (1e4, "万") };
    }
}
