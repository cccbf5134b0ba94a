/*
 * Accepts empty text, or a number of at most 20 characters, in two steps. A regex rejects any
 * character other than digits, '.' and '-', and then double.TryParse rejects arrangements of those
 * such as "1-2" or "1..2".
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class NumberValidationRule : ValidationRule
    {
        private readonly Regex _namePrefixRegex;

        private static readonly string NamePrefixPattern = @"[^\d.-]+";

        public NumberValidationRule ()
        {
            _namePrefixRegex  = new Regex(NamePrefixPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var name = value.ToString();
            int length = name.Length;
            if (length > 20)
            {
                return new ValidationResult (false, "最多20字符");
            }
            if (length == 0)
            {
                // Empty input counts as valid, so the field may be left blank.
                return ValidationResult.ValidResult;
            }
            // Exponents and group separators, as in "1e3" or "1,000", fail here even though they
            // would parse.
            if (_namePrefixRegex.Matches(name).Count > 0)
            {
                return new ValidationResult (false, "非数字");
            }
            // TryParse is called without a culture, so the current culture applies; the
            // cultureInfo argument is not used.
            if(!double.TryParse(name, out _))
            {
                return new ValidationResult (false, "非数字");
            }
            return ValidationResult.ValidResult;
        }
    }
}
