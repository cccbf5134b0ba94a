/*
 * Validates a proposed group or indicator name. The checks run in order, and the first failure's
 * message is returned: empty input, more than 10 characters, a bad first character, any special
 * character, and finally a name already in use. CurrentGroup must be set before Validate runs,
 * because it supplies the name before editing and tells whether a group is being named.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    public class MyLanguageNameValidationRule : ValidationRule
    {
        private readonly Regex _namePrefixRegex;
        private readonly Regex _illegalWordRegex;

        /// <summary>
        /// The first character must be a CJK ideograph in the basic block, a Latin letter in either
        /// case (through IgnoreCase), or a digit.
        /// </summary>
        private static readonly string NamePrefixPattern = @"^[\u4e00-\u9fa5a-z0-9]";
        /// <summary>
        /// Flags any non-word character, including a space, plus the underscore, which \W alone
        /// would let through. For example, "ab_c" and "a b" both fail.
        /// </summary>
        private static readonly string IlleageWordPattern = @"[\W_ ]";
        public AttachedValidationDependencyObject CurrentGroup { get; set; }

        public MyLanguageNameValidationRule()
        {
            _namePrefixRegex  = new Regex(NamePrefixPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            _illegalWordRegex = new Regex(IlleageWordPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var name = value.ToString();
            int length = name.Length;
            if (length == 0)
            {
                return new ValidationResult (false, "名称为空");
            }
            // Length counts UTF-16 code units, so ten Chinese characters pass and eleven fail.
            if (length > 10)
            {
                return new ValidationResult (false, "最多输入10个字");
            }
            if (_namePrefixRegex.Matches(name).Count == 0)
            {
                return new ValidationResult (false, "不可以特殊字符开头");
            }
            if (_illegalWordRegex.Matches(name).Count > 0)
            {
                return new ValidationResult (false, "不可包含特殊字符");
            }

            // Keeping the unchanged name is allowed. The duplicate lookup runs only when the name
            // differs from the trimmed original, compared by an ordinal, case-sensitive
            // comparison.
            if (!name.Equals(CurrentGroup.OriginalName.Trim()) && IndicatorFileHelper.IsNameDuplicated(name, CurrentGroup.IsGroup))
            {
                return new ValidationResult (false, (CurrentGroup.IsGroup ? "分组" : "指标") + "名称重复，请重新输入");
            }

            return ValidationResult.ValidResult;
        }
    }
}
