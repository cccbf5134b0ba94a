/*
 * Formats numbers with magnitude units chosen by culture. zh-CN uses simplified Chinese units,
 * zh-TW and zh-CHT use traditional ones, and every other culture uses K, M, B and T. GetSuitedUnit
 * picks the factor and suffix. The ConvertToString variants divide by the factor, format the
 * result, and append the suffix. A null culture resolves to one built from the current application
 * language.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weldalio.Context
{
    public class NumberConverter : INumberConverter
    {
        #region Unit
        /// <summary>
        /// The keys are divisor factors and the values are suffixes. SortedDictionary keeps the
        /// keys ascending, which QueryUnit relies on.
        /// </summary>
        private SortedDictionary<double, string> unit_pair_chinese = new SortedDictionary<double, string>()
        { { 1, ""}, {10000,"万"}, {100000000,"亿"}, { 1000000000000,"万亿"}};
        private SortedDictionary<double, string> unit_pair_chinese_tradtion = new SortedDictionary<double, string>()
        { { 1, ""}, {10000,"萬"}, {100000000,"億"}, { 1000000000000,"萬億"}};
        private SortedDictionary<double, string> unit_pair_english = new SortedDictionary<double, string>()
        { { 1, ""}, {1000,"K"}, { 1000000,"M"},{ 1000000000,"B"}, {1000000000000,"T"}};
        #endregion
        /// <summary>
        /// A null culture is replaced by a new CultureInfo named from the current language's
        /// description. An unknown name there would throw from the CultureInfo constructor.
        /// </summary>
        private System.Globalization.CultureInfo GetCurrentCultureInfo(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                return new System.Globalization.CultureInfo(Languages.CurrentLanguage.GetDescription());
            }
            return cultureInfo;
        }
        public string ConvertToString(double value, CultureInfo cultureInfo)
        {
            cultureInfo = GetCurrentCultureInfo(cultureInfo);           
            NumberUnit number_unit = GetSuitedUnit(value, cultureInfo);
            return ConvertToString(value, number_unit);
        }

        /// <summary>
        /// The value is divided by the factor and formatted in the unit's culture. For example,
        /// 123456 under zh-CN gets factor 10000 and becomes "12.3456万".
        /// </summary>
        public string ConvertToString(double value, NumberUnit unit)
        {
            return (value / unit.Factor).ToString(unit.Culture) + unit.DisplayName;
        }

        /// <summary>
        /// "F" always pads to decimalPlace digits. The "0.##…" pattern allows up to decimalPlace
        /// digits but drops trailing zeros. With decimalPlace 2, the value 1.5 becomes "1.50" in
        /// the first case and "1.5" in the second.
        /// </summary>
        public string ConvertToStringByDecimalPlace(double value, int decimalPlace, bool removeEndZero, NumberUnit unit)
        {
            string number_format = string.Format("F{0}", decimalPlace);
            if (!removeEndZero)
            {
                return (value / unit.Factor).ToString(number_format, unit.Culture) + unit.DisplayName;
            }
            else //移除小数最后的0
            {
                string number_format2 = "0." + new string('#', decimalPlace);
                return (value / unit.Factor).ToString(number_format2, unit.Culture) + unit.DisplayName;
            }           
        }

        public string ConvertToStringBySignificantDigits(double value, int significantDigits, bool removeEndZero, NumberUnit unit)
        {
            // Zero is handled first because Log10(0) is negative infinity.
            if (value == 0)
            {
                return 0d.ToString(unit.Culture) + unit.DisplayName;
            }
            // This truncates toward zero to significantDigits. For 12345 with 3 digits, power = 4
            // - 3 + 1 = 2, 12345 / 100 = 123.45, the floor is 123, and the result is 12300. The
            // G15 round-trip removes binary noise first. For example, 0.29 / 0.01 gives
            // 28.999999999999996, which G15 turns into 29 before flooring.
            int power = (int)Math.Floor(Math.Log10(Math.Abs(value))) - significantDigits + 1;
            double thousand = Math.Pow(10, power);
            double number = Math.Floor(double.Parse((Math.Abs(value) / thousand).ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) * thousand;
            // Flooring is applied to the absolute value, so negative numbers are also truncated
            // toward zero.
            if (value < 0)
            {
                number = -1 * number;
            }
            // A negative power means fractional digits remain. The '#' pattern shows up to -power
            // of them without trailing zeros. Digits are counted on the raw value, before dividing
            // by the factor.
            if (power <= -1 && removeEndZero)
            {
                string number_format2 = "0." + new string('#', -1 * power);
                return((number / unit.Factor)).ToString(number_format2, unit.Culture) + unit.DisplayName;   
            }           
            return (number / unit.Factor).ToString(unit.Culture) + unit.DisplayName;
        }

        public NumberUnit GetSuitedUnit(double value, CultureInfo cultureInfo)
        {
            cultureInfo=GetCurrentCultureInfo(cultureInfo);
            NumberUnit numberUnit = new NumberUnit();

            numberUnit.Culture = cultureInfo;
            // Cultures that no case matches, including every English one, fall back to the English
            // table.
            var unit_pair = unit_pair_english;
            if (cultureInfo != null)
            {
                switch (cultureInfo.Name)
                {
                    case "zh-CN":
                        unit_pair = unit_pair_chinese;
                        break;
                    case "zh-TW":
                        unit_pair = unit_pair_chinese_tradtion;
                        break;
                    case "zh-CHT":
                        unit_pair = unit_pair_chinese_tradtion;
                        break;
                }
            }
            var unit = QueryUnit(value, unit_pair);
            numberUnit.Factor = unit.Key;
            numberUnit.DisplayName = unit.Value;

            return numberUnit;
        }

        public NumberUnit GetSuitedUnit(double minValue, double maxValue, CultureInfo cultureInfo)
        {
            // The bound with the larger magnitude picks the unit.
            return GetSuitedUnit(Math.Max(Math.Abs(minValue), Math.Abs(maxValue)), cultureInfo);
        }
       
        /// <summary>
        /// Returns the largest factor that is no greater than the absolute value, or the first
        /// entry, 1, when the value is below every factor. For example, in English 999 stays at
        /// factor 1, while 1500 gets 1000 "K" and formats as "1.5K".
        /// </summary>
        private KeyValuePair<double, string> QueryUnit(double value, SortedDictionary<double, string> table)
        {
            var abs = Math.Abs(value);
            var ret = table.First();
            foreach (var item in table)
            {
                if (item.Key > abs)
                {
                    break;
                }
                ret = item;
            }
            return ret;
        }
    }
}
