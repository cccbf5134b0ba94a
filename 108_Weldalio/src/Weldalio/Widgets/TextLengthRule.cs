/*
 * WPF validation rule that rejects null or empty text and text longer than MaxLength.
 */
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class TextLengthRule : ValidationRule
    {
        public string ErrorMessage { get; set; }

        public int MaxLength { get; set; }

        //重写验证方法
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Empty input fails with a fixed "cannot be empty" message before the length check;
            // with MaxLength 10, "abc" passes and 11 characters returns ErrorMessage. MaxLength
            // defaults to 0, rejecting all non-empty text.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return new ValidationResult(false, "不能为空");
            }
            if (value.ToString().Length <= MaxLength)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, ErrorMessage);
        }
    }
}
