/*
 * Turns display data into brush resource keys, as a singleton used through the colour-key
 * converter interface. It colours text by buy/sell markers, cells by a named colour format,
 * numbers by their difference from a base value, and single named colours. Most results come from
 * FieldColorKeyCoverter. The named-colour lookup uses one static alias table that all callers
 * share.
 */
using System.Collections.Generic;
using System;

namespace Weldalio.Sdk.ModuleModel
{
    using Weldalio.Context;
    using Weldalio.Context.DisplayScheme;
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Table.BaseModel;
    using Weldalio.UI;
    using Weldalio.Util;

    /// <summary>
    /// @brief 颜色转换类
    /// </summary>
    public class ColorConvert : Singleton<ColorConvert>, IColorKeyConverter, IWeldalioInterface
    {
        /// <summary>
        /// 根据文本获取颜色
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="text"> 文本 </param>
        /// <returns></returns>
        public string GetBrushByText(Security security, Field id, string text)
        {
            // Null or empty text gets the unchanged brush, just like text that holds neither
            // marker.
            if (!string.IsNullOrEmpty(text))
            {
                // The markers are checked in order, so text holding both "买入" and "卖出" gets
                // DataRise.
                if (text.Contains("买入"))
                {
                    return BrushKeys.DataRise;
                }
                else if (text.Contains("卖出"))
                {
                    return BrushKeys.DataFall;
                }
                else
                {
                    return BrushKeys.DataUnchanged;
                }
            }
            else
            {
                return BrushKeys.DataUnchanged;
            }
        }

        /// <summary>
        /// 根据颜色格式获取颜色
        /// </summary>
        public string GetColor(Security security, Field id, string colorFormat, System.Collections.Generic.IReadOnlyDictionary<Field, object> fieldsData)
        {
            // An exact "StockCode" is matched before any parsing and uses the StockCode colour
            // with Normal status.
            if (colorFormat == "StockCode")
            {
                return FieldColorKeyCoverter.Convert(security,
                    id,
                    fieldsData,
                    FieldValueColor.StockCode,
                    FieldColorKeyCoverter.ConvertStatus.Normal);
            }

            if (colorFormat == "StockCode")
            {
                return FieldColorKeyCoverter.Convert(security,
                    id,
                    fieldsData,
                    FieldValueColor.StockCode,
                    FieldColorKeyCoverter.ConvertStatus.Normal);
            }

            // Default stays in place whenever parsing fails, so the method always has a format to
            // pass on.
            var format = FieldValueColor.Default;
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings. A null,
                // empty or unknown name throws, which is logged, and the Default format is used.
                format = (FieldValueColor)System.Enum.Parse(typeof(FieldValueColor), colorFormat);
            }
            catch (Exception e)
            {
                Logger.Error($"Trans FieldValueColor Failed: {e.Message}", true);
            }

            return FieldColorKeyCoverter.Convert(security,
                id,
                fieldsData,
                format,
                FieldColorKeyCoverter.ConvertStatus.Normal);
        }

        /// <summary>
        /// 通过规则获取笔刷
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="base_value">比较值</param>
        /// <returns> 返回颜色 </returns>
        public string GetCompareBaseBrush(double value, double base_value)
        {
            // Only the difference is passed on. For example, value 10.5 with base 10 passes 0.5,
            // and value 9 with base 9 passes 0.
            return FieldColorKeyCoverter.ConvertWhenByZero(value - base_value);
        }

        /// <summary>
        /// 通过规则获取笔刷
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="base_value"></param>
        /// <returns></returns>
        public string GetCompareBaseBrush(Security security, Field id, double value, double base_value)
        {
            // The security and id are not used, so the result depends only on the two numbers.
            return GetCompareBaseBrush(value, base_value);
        }

        /// <summary>
        /// 获取比较背景
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="ref_id"></param>
        /// <param name="base_value"></param>
        /// <returns></returns>
        public string GetCompareBaseBrush(Security security, Field id, double value, Field ref_id, double base_value)
        {
            // The security, id and ref_id are all ignored, and only value minus base_value decides
            // the brush.
            return GetCompareBaseBrush(value, base_value);
        }

        /// <summary>
        /// 获取单一颜色对应的笔刷
        /// </summary>
        /// <param name="colorName"></param>
        /// <returns></returns>
        public string GetSingleBrush(string colorName)
        {
            // Aliases are tried first, so "Plain" resolves to Default without parsing. A null
            // colorName throws from TryGetValue, outside the try block.
            if (_nameToFieldValueColor.TryGetValue(colorName,out var fieldValueColor))
            {
                return FieldColorKeyCoverter.get_single_brush(fieldValueColor);
            }

            try
            {
                // Names missing from the alias table fall back to parsing against the enum's own
                // names.
                return FieldColorKeyCoverter.get_single_brush((FieldValueColor)System.Enum.Parse(typeof(FieldValueColor), colorName));
            }
            catch (Exception e)
            {
                Logger.Error($"Trans FieldValueColor Failed: {e.Message}", true);
            }

            // This is reached only after parsing fails, so a bad name returns the field-value
            // brush instead of throwing.
            return BrushKeys.DataFieldValue;
        }

        /// <summary>
        /// The alias table is static and shared by every instance. Its keys use the default
        /// case-sensitive string comparer.
        /// </summary>
        private static Dictionary<string, FieldValueColor> _nameToFieldValueColor = new Dictionary<string, FieldValueColor>()
        {
            {"Plain" , FieldValueColor.Default },// 默认值
            {"Macro" , FieldValueColor.Macro },// 宏对象
            {"Raise" , FieldValueColor.Raise },// 涨
            {"Fall" , FieldValueColor.Fall },// 跌
            {"Notify" , FieldValueColor.Notify },// 条目解释
        };
    }
}
