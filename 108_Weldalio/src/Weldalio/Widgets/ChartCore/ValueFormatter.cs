/*
 * Turns numbers into label strings for axes and tooltips. Each formatter exposes a Format method
 * over a double. FormatterFactory maps a ValueFormatType to one of them and falls back to a plain
 * fixed-decimal number format for any unmatched type. No format provider is passed, so separators
 * follow the current culture.
 */
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// 百分比格式化器
    /// </summary>
    public class PercentageFormatter : IValueFormatter
    {
        private readonly int _decimals;

        public PercentageFormatter(int decimals = 2)
        {
            _decimals = decimals;
        }

        public string Format(double value)
        {
            // The value is read as a fraction: 0.1234 with 2 decimals gives "12.34%".
            return (value * 100).ToString($"F{_decimals}") + "%";
        }
    }

    /// <summary>
    /// 中国万格式化器
    /// </summary>
    public class ChineseWanFormatter : IValueFormatter
    {
        private readonly int _decimals;

        public ChineseWanFormatter(int decimals = 2)
        {
            _decimals = decimals;
        }

        public string Format(double value)
        {
            // Uses the absolute value so negatives scale too: −25000 gives "-2.50万", while
            // anything below 10000 in magnitude prints unscaled.
            if (Math.Abs(value) >= 10000)
            {
                return (value / 10000).ToString($"F{_decimals}") + "万";
            }
            return value.ToString($"F{_decimals}");
        }
    }

    /// <summary>
    /// 数字格式化器
    /// </summary>
    public class NumberFormatter : IValueFormatter, IXLabelFormatter
    {
        private readonly int _decimals;
        private readonly bool _useThousandsSeparator;
        private readonly string _customFormat;

        public NumberFormatter(int decimals = 2, bool useThousandsSeparator = false)
        {
            _decimals = decimals;
            _useThousandsSeparator = useThousandsSeparator;
        }

        public NumberFormatter(string customFormat)
        {
            _customFormat = customFormat;
        }

        public string Format(double value)
        {
            // A custom format overrides the decimals and separator settings.
            if (!string.IsNullOrEmpty(_customFormat))
            {
                return value.ToString(_customFormat);
            }

            // N adds group separators and F does not: 12345.6 with 2 decimals gives "12,345.60" or
            // "12345.60".
            string formatString = _useThousandsSeparator
                ? $"N{_decimals}"
                : $"F{_decimals}";

            return value.ToString(formatString);
        }
    }

    /// <summary>
    /// 智能格式化器（根据数值大小自动选择格式）
    /// </summary>
    public class SmartFormatter : IValueFormatter
    {
        public string Format(double value)
        {
            // Zero returns early; otherwise it would fall through to the scientific branch, since
            // its magnitude is below 0.01.
            if (value == 0) return "0";

            double abs = Math.Abs(value);

            // Thresholds are checked from largest to smallest: 123456789 gives "1.23亿", 56789
            // gives "5.68万", and 0.005 gives "5.00E-003".
            if (abs >= 100_000_000)
            {
                return $"{value / 100_000_000:F2}亿";
            }

            if (abs >= 10000)
            {
                return $"{value / 10000:F2}万";
            }

            if (abs >= 1000)
            {
                return $"{value:N2}";  // 千分位分隔
            }

            if (abs >= 1)
            {
                return $"{value:F2}";
            }

            if (abs >= 0.01)
            {
                return $"{value:F4}";
            }

            return $"{value:E2}";  // 科学计数法
        }
    }

    /// <summary>
    /// 时间格式化器 (用于X轴)
    /// </summary>
    public class TimeFormatter : IXLabelFormatter
    {
        private readonly string _format;

        public TimeFormatter(string format = "HH:mm")
        {
            _format = format;
        }

        public string Format(double value)
        {
            // The value is cast to long, dropping any fractional milliseconds, then read as a Unix
            // millisecond timestamp.
            return WeldalioHelper.UnixMilliTimeStampToDateTime((long)value).ToString(_format);
        }
    }

    /// <summary>
    /// 格式化器工厂
    /// </summary>
    public static class FormatterFactory
    {
        /// <summary>
        /// 创建值格式化器
        /// </summary>
        public static IValueFormatter CreateValueFormatter(ValueFormatType type, int decimals = 2)
        {
            // The Number type gets thousands separators; an unmatched type gets the same formatter
            // without them.
            return type switch
            {
                ValueFormatType.Percentage => new PercentageFormatter(decimals),
                ValueFormatType.ChineseWan => new ChineseWanFormatter(decimals),
                ValueFormatType.Number => new NumberFormatter(decimals, true),
                ValueFormatType.Smart => new SmartFormatter(),
                _ => new NumberFormatter(decimals, false)
            };
        }

        /// <summary>
        /// 创建时间格式化器
        /// </summary>
        public static IXLabelFormatter CreateTimeFormatter(string format)
        {
            return new TimeFormatter(format);
        }
    }
}
