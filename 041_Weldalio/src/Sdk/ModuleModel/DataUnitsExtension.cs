/*
 * Picks a magnitude unit and its display suffix for a number under one of two grouping schemes:
 * thousands-based (k, m, b) or ten-thousands-based (the Wan and Yi texts from FieldTextConverter).
 * GetValueNumberSegmentation chooses the DataDigits for a value and GetUintStringValue turns it
 * into the suffix. GetValueByNumberSegmentation divides the value by ten raised to the enum's
 * numeric value. Any NumberSegmentation other than ThreeDigit takes the four-digit path.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 数据单位扩展
    /// </summary>
    public static class DataUnitsExtension
    {
        /// <summary>
        /// 三位数为一个单位，常规显示为K,M,B
        /// </summary>
        public static Dictionary<DataDigits, string> ConvertDataThreeDigit { get; } = new Dictionary<DataDigits, string>()
        {
            {DataDigits.None, ""},
            {DataDigits.Thousand, "k"},
            {DataDigits.Million, "m"},
            {DataDigits.Billion,"b"},
        };

        public static string GetUintStringValue(this NumberSegmentation seg, DataDigits digit)
        {
            switch (seg)
            {
                //三位数为一个单位，常规显示为K,M,B
                case NumberSegmentation.ThreeDigit:
                    return GetValueUnitThreeDigit(digit);
                default:
                    break;
            }

            return GetValueUnitFourDigit(digit);
        }


        /// <summary>
        /// 获取显示单位 四位数为单位
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static string GetValueUnitFourDigit(DataDigits digit)
        {
            switch (digit)
            {
                case DataDigits.None:
                    return "";
                case DataDigits.Wan:
                    return FieldTextConverter.GetWan();
                default:
                    // Every digit other than None and Wan maps to the Yi text, including Thousand,
                    // Million and Billion.
                    return FieldTextConverter.GetYi();
            }
        }


        /// <summary>
        /// 获取显示单位 三位数为单位
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static string GetValueUnitThreeDigit(DataDigits digit)
        {
            string ret = "";
            // On a miss, TryGetValue writes default into ret. So a digit missing from
            // ConvertDataThreeDigit, such as Wan, returns null, not the empty string.
            ConvertDataThreeDigit.TryGetValue(digit, out ret);
            return ret;
        }

        /// <summary>
        /// 根据数值获取单位
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static DataDigits GetValueNumberSegmentation(this double Value, NumberSegmentation digit)
        {
            switch (digit)
            {
                //三位数为一个单位，常规显示为K,M,B
                case NumberSegmentation.ThreeDigit:
                    return GetValuePowByThreeDigit(Value);
                default:
                    break;
            }

            return GetValuePowByFourDigit(Value);
        }


        /// <summary>
        /// 获取数量级 三位数为单位
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DataDigits GetValuePowByThreeDigit(double value)
        {
            // Negative values also land here and get None. Million runs from 1,000,000 up to but
            // not including 10,000,000,000, so 5,000,000,000 is Million and 20,000,000,000 is
            // Billion. The 10L factor makes that last multiply a long, because the result does not
            // fit in int.
            if (value < 1000) //扫盘为1为，不判断
                return DataDigits.None;
            else if (value >= 1000 && value < 1000 * 1000)
                return DataDigits.Thousand;
            else if (value >= 1000 * 1000 && value < 1000 * 1000 * 1000 * 10L)
                return DataDigits.Million;
            else
                return DataDigits.Billion;
        }


        /// <summary>
        /// 获取数量级 四位数为单位
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DataDigits GetValuePowByFourDigit(double value)
        {
            // Wan covers 10,000 up to but not including 100,000,000, and negative values get None.
            // For example, 123,456 is Wan and 300,000,000 is YI.
            if (value < 10000) //扫盘为1为，不判断
                return DataDigits.None;
            else if (value >= 10000 && value < 10000 * 10000)
                return DataDigits.Wan;
            else
                return DataDigits.YI;
        }

        /// <summary>
        /// 获取调整之前的值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static double GetValueByNumberSegmentation(this double value, DataDigits digit)
        {
            // The enum's underlying integer is used as the exponent, so the scale depends entirely
            // on how DataDigits numbers its members.
            return value / Math.Pow(10, (int)digit);
        }
    }
}
