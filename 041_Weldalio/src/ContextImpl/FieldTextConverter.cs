/*
 * Turns a field value into display text by resolving a cell-format name to an SDK FieldValueFormat
 * and handing off to the SDK converter's Convert. GetText tries the name table first, then three
 * special names, then the name as an enum member, and finally Automation. The numeric helpers each
 * pass a fixed format with no field data. PreciseToText also adds a percent sign for fields in the
 * SDK's percent-field list.
 */
using Weldalio.Core;
using Weldalio.Context.DisplayScheme;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 字段查询转换类
    /// </summary>
    class FieldTextConverter : Singleton<FieldTextConverter>, IFieldTextConverter
    {
        public string GetText(Security security, Core.Field id, object field_value, string cell_format, IReadOnlyDictionary<Core.Field, object> fields_data)
        {
            // Table names win over enum names, so "Precise" maps to Price here and never reaches
            // the parse below. A null cell_format makes TryGetValue throw ArgumentNullException,
            // outside the try.
            if (_dicForamt.TryGetValue(cell_format, out FieldValueFormat fieldValueFormat))
            {
                return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, fieldValueFormat, fields_data);
            }
            else if ("ComparePrecise" == cell_format)
            {
                // Same Price format as "Price" below, but passes null instead of fields_data.
                return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.Price, null);
            }
            else if ("Price" == cell_format)
            {
                return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.Price, fields_data);
            }
            else if ("DefaultSechemeByField" == cell_format)
            {
                return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.Price1_DefaultSechemeByField, fields_data);
            }
            else
            {
                try
                {
                    // Enum.Parse is case-sensitive and also accepts numeric text, so "3" parses
                    // even when no member has that value.
                    FieldValueFormat format = (FieldValueFormat)Enum.Parse(typeof(FieldValueFormat), cell_format);
                    return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, format, fields_data);
                }
                catch (Exception)
                {
                    // Any other failure, such as an empty or unknown name, falls back to
                    // Automation, the format that "Text" maps to.
                    return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.Automation, fields_data);
                }
            }
        }

        /// <summary>
        /// 非financial_security 处理
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="field_value"></param>
        /// <returns></returns>
        public string NumberToText(Security security, Core.Field id, double field_value, bool withPlus = false)
        {
            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.Int32, null);
        }

        /// <summary>
        /// 百分数字段处理
        /// </summary>
        /// <param name="security"></param>
        /// <param name="id"></param>
        /// <param name="field_value"></param>
        /// <returns></returns>
        public string PercentageToText(Security security, Core.Field id, double field_value, int field_decimal = -1, bool withPlus = false)
        {
            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, FieldValueFormat.PercentPrecise, null);
        }

        public string PreciseToText(Security security, Core.Field id, double field_value, int field_decimal = -1, bool withPlus = false)
        {
            // withPlus only switches between the two Precise formats.
            FieldValueFormat format = withPlus ? FieldValueFormat.PreciseWithPlusSign : FieldValueFormat.Precise;
            var content = Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, format, null);
            // Percent fields get "%" appended only if Convert did not already end with one: "1.23"
            // becomes "1.23%", while "1.23%" stays as is.
            if (Sdk.ModuleModel.FieldTextConverter.ListPercentField.Contains(id) && !content.EndsWith("%"))
            {
                return content + "%";
            }
            return content;
        }

        /// <summary>
        /// Static and shared by the singleton; maps format names that differ from, or override,
        /// FieldValueFormat member names.
        /// </summary>
        private static Dictionary<string, FieldValueFormat> _dicForamt = new Dictionary<string, FieldValueFormat>()
        {
            {"Text",FieldValueFormat.Automation },
            {"Numbers",FieldValueFormat.Int32 },
            {"Precise",FieldValueFormat.Price },
            {"Percentage",FieldValueFormat.PercentPrecise },
            {"Volumn",FieldValueFormat.VolumeText },
            {"Money",FieldValueFormat.MoneyText},
            {"Time",FieldValueFormat.Time },
            {"DefinedText",FieldValueFormat.DefinedText },
        };
    }
}
