/*
 * Formats numbers with a magnitude suffix chosen by culture. zh-CN and the traditional Chinese
 * names use 万/亿-style tables with factors 10^4, 10^8 and 10^12; every other culture uses the
 * K/M/B/T table in powers of 1000. GetSuitedUnit picks the table and lets QueryUnit choose the
 * largest factor not above the value's magnitude, returning a NumberUnit with factor, suffix and
 * culture. The ConvertToString overloads divide by that factor, format in the unit's culture and
 * append the suffix. The min/max overload lets a whole range share one unit.
 */
using System.Collections.Generic;
using System;
using Weldalio.Context;
using System.Linq;
using Weldalio.UI;
using System.Globalization;
using static Weldalio.UI.Theme;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class NumberConverter : Singleton<NumberConverter>, INumberConverter
    {
        /// <summary>
        /// Keys must stay ascending with 1 first. QueryUnit walks them in SortedDictionary order,
        /// and values under the first real factor get the 1 entry with its empty suffix.
        /// </summary>
        SortedDictionary<double, string> unit_pair_chinese = new SortedDictionary<double, string>
        {
            {1, "" },
            {10000, "万" },
            {100000000, "亿" },
            {1000000000000, "万亿" },
        };

        SortedDictionary<double, string> unit_pair_chinese_tradtion = new SortedDictionary<double, string>
        {
            {1, "" },
            {10000, "萬" },
            {100000000, "億" },
            {1000000000000, "萬億" },
        };

        SortedDictionary<double, string> unit_pair_english = new SortedDictionary<double, string>
        {
            {1, "" },
            {1000, "K" },
            {1000000, "M" },
            { 1000000000, "B" },
            { 1000000000000, "T" },
        };

        private CultureInfo GetCurrentCultureInfo(CultureInfo cultureInfo)
        {
            // A null culture falls back to the current UI language (zh_cn, en_us, zh_tw), built
            // anew on each call.
            if(cultureInfo == null)
            {
                return new CultureInfo(Languages.CurrentLanguageID.Replace('_', '-'));
            }
            return cultureInfo;
        }

        public string ConvertToString(double value, CultureInfo cultureInfo)
        {
            cultureInfo = GetCurrentCultureInfo(cultureInfo);
            var unit = GetSuitedUnit(value, cultureInfo);
            return ConvertToString(value, unit);
        }

        public string ConvertToString(double value, NumberUnit unit)
        {
            // Uses the culture's default number format, so 123456 with the 10000/万 unit prints as
            // 12.3456万.
            return ((value / unit.Factor).ToString(unit.Culture) + unit.DisplayName);
        }

        /// <summary>
        /// 指定小数位的转为字符串
        /// </summary>
        /// <param name="value">需要转换的数值</param>
        /// <param name="decimalPlace">保留小数位数</param>
        /// <param name="removeEndZero">是否移除末尾0</param>
        /// <param name="unit">单位</param>
        /// <returns></returns>
        public string ConvertToStringByDecimalPlace(double value, int decimalPlace, bool removeEndZero, NumberUnit unit) 
        {
            if(removeEndZero)
            {
                // With decimalPlace 2 this builds "0.##", so 1.5 prints as 1.5 and 2 as 2, where
                // the F2 branch gives 1.50 and 2.00; both round to two places.
                string endZeroRemoveFormat = "0." + new string('#', decimalPlace);
                return (value / unit.Factor).ToString(endZeroRemoveFormat,unit.Culture) + unit.DisplayName;
            }
            else
            {
                return (value / unit.Factor).ToString(string.Format("F{0}", decimalPlace), unit.Culture) + unit.DisplayName;
            }
        }

        /// <summary>
        /// 将数值保留到指定位的有效数字
        /// </summary>
        /// <param name="value">需要转换的数值</param>
        /// <param name="significantDigits">有效数字位数</param>
        /// <param name="removeEndZero">是否移除末尾0</param>
        /// <param name="unit">单位</param>
        /// <returns></returns>
        public string ConvertToStringBySignificantDigits(double value, int significantDigits, bool removeEndZero, NumberUnit unit) 
        {
            // Zero returns early because Log10(0) is negative infinity and would break the digit
            // arithmetic.
            if (value == 0)
            {
                return (value / unit.Factor).ToString(unit.Culture) + unit.DisplayName;
            }
            // Example: 12345 with 3 digits gives exponent 4, decimalPlace 2 and baseVal 100;
            // 123.45 floors to 123, so the result is 12300. Digits are cut, not rounded: 12399
            // also gives 12300.
            int defaultDecimalPlace = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            int decimalPlace = defaultDecimalPlace - significantDigits + 1;
            double baseVal = Math.Pow(10, decimalPlace);
            // The quotient goes through a 15-digit string before Floor, so binary noise like
            // 122.99999999999999 reads as 123 instead of dropping to 122. Flooring the magnitude
            // makes negatives truncate toward zero too.
            double newValue = (Math.Floor(double.Parse((Math.Abs(value) / baseVal).ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) * baseVal);
            if(value < 0)
            {
                newValue = (-1 * newValue);
            }

            // This branch applies only when the kept digits reach past the decimal point. For
            // example, 0.012345 with 2 digits gives decimalPlace -3, format "0.###" and text
            // 0.012.
            if(decimalPlace <= -1  && removeEndZero)
            {
                string formatStr = "0." + new string('#', -1 * (decimalPlace));
                return (newValue / unit.Factor).ToString(formatStr, unit.Culture) + unit.DisplayName;
            }
            else
            {
                return (newValue / unit.Factor).ToString(unit.Culture) + unit.DisplayName;
            }
        }

        public NumberUnit GetSuitedUnit(double value, CultureInfo cultureInfo)
        {
            cultureInfo = GetCurrentCultureInfo(cultureInfo);
            var _unit = new NumberUnit()
            {
                Culture = cultureInfo,
            };
            SortedDictionary<double, string> currentUnitTable = unit_pair_english;
            // GetCurrentCultureInfo never returns null, so the switch always runs; names such as
            // en-US fall to the English table.
            if (cultureInfo != null)
            {
                switch (cultureInfo.Name)
                {
                    case "zh-CN":
                        currentUnitTable = unit_pair_chinese;
                        break;
                    case "zh-TW":
                        currentUnitTable = unit_pair_chinese_tradtion;
                        break;
                    case "zh-CHT":
                        currentUnitTable = unit_pair_chinese_tradtion;
                        break;
                    default:
                        currentUnitTable = unit_pair_english;
                        break;
                }
            }
            var unit = QueryUnit(value, currentUnitTable);
            _unit.Factor = unit.Key;
            _unit.DisplayName = unit.Value;
            return _unit;
        }

        public NumberUnit GetSuitedUnit(double minValue, double maxValue, CultureInfo cultureInfo)
        {
            // The bound with the larger magnitude picks the unit.
            return GetSuitedUnit(Math.Max(Math.Abs(minValue), Math.Abs(maxValue)), cultureInfo);
        }

        KeyValuePair<double, string> QueryUnit(double value, SortedDictionary<double, string> table)
        {
            // The magnitude is used, so -5000 and 5000 get the same unit. The loop keeps the last
            // key not above the value: in English 999999 gets K and 1000000 gets M, while anything
            // under 1 keeps the first entry.
            value = Math.Abs(value);
            var result = table.First();
            foreach (var item in table)
            {
                if (item.Key > value)
                {
                    break;
                }
                result = item;
            }

            return result;
        }
    }
}
