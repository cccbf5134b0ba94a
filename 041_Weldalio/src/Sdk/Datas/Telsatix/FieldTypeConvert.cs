/*
 * Maps a field's raw type code string to a data type and a display format, with one switch for
 * each. The numeric codes DOUBLE and LONG are the only ones that get a number type and the Number
 * format. STR, DATE, null and any other code are handled as String and Original.
 */
using System;
using Weldalio.Core;
using Weldalio.UGC.Service;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk.Datas.Telsatix
{
    public static class FieldTypeConvert
    {
        #region FieldDefine convert
        /// <summary>
        /// Null or an unknown code matches no case and drops to the default branch, so the result
        /// is String rather than an error.
        /// </summary>
        public static FieldDataType GetTelsatixDataType(string fieldType)
        {
            switch (fieldType)
            {
                case "STR":
                    return FieldDataType.String;
                case "DOUBLE":
                    return FieldDataType.Double;
                case "LONG":
                    return FieldDataType.Long;
                // DATE shares the default branch, so dates come back as plain strings with no date
                // type of their own.
                case "DATE":
                default:
                    return FieldDataType.String;
            }
        }
        /// <summary>
        /// Kept in step with GetTelsatixDataType: numeric codes get Number, while DATE, unknown codes
        /// and null stay Original.
        /// </summary>
        public static FieldValueFormat GetTelsatixDataFormat(string fieldType)
        {
            switch (fieldType)
            {
                case "STR":
                    return FieldValueFormat.Original;
                case "DOUBLE":
                    return FieldValueFormat.Number;
                case "LONG":
                    return FieldValueFormat.Number;
                case "DATE":
                default:
                    return FieldValueFormat.Original;
            }
        }


        #endregion
    }
}
