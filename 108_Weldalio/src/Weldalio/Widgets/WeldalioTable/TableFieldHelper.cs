/*
 * Turns header items into Field objects for sorting and lookups, and maps some fields to the field
 * they sort by. Quote items get a new QuoteField on each call. IWencai and TelsaTix fields are
 * built once from the item's data and cached in its RelatedObj for later calls.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.WeldalioTable
{
    /// <summary>
    /// 字段转换类
    /// </summary>
    public static class TableFieldHelper
    {
        /// <summary>
        /// 排序和这些字段关联在一起
        /// </summary>
        private static Dictionary<Field, Field> _dicSortFieldToField = new Dictionary<Field, Field>()
        {
            //净利润（新）需要根据“净利润”排序
            {QuoteFields.JLR_NEW, QuoteFields.zxjlr},
        };
        /// <summary>
        /// 获取转换的字段
        /// </summary>
        /// <param name="srcField"></param>
        /// <returns></returns>
        public static Field GetRealField(Field srcField)
        {
            Field dstField;
            // Example: JLR_NEW returns zxjlr; any field not in the table comes back unchanged.
            if (_dicSortFieldToField.TryGetValue(srcField, out dstField))
            {
                return dstField;
            }

            return srcField;
        }

        /// <summary>
        /// 根据idDtos创建Field
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static Field GetFieldFromIDDtos(IDDtos item)
        {
            Field field = ParseField(item);
            return field;
        }
        /// <summary>
        /// 根据idDtos创建Field
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static Field ParseField(IDDtos item)
        {
            if (item.Type == IDDtosTypes.Quote)
            {
                // Not cached: each call builds a new object with an Unknown data type.
                return new QuoteField((uint)item.RealID, item.FieldName, FieldDataType.Unknown);
            }

            if (item.Type == IDDtosTypes.IWencai)
            {
                if (item.RelatedObj != null && item.RelatedObj is IwencaiField)
                {
                    return item.RelatedObj as IwencaiField;
                }
                else if (item.IWenCaiData != null)
                {
                    var iwencai = item.ToIWenCaiField();
                    item.RelatedObj = iwencai;
                    return iwencai;
                }
                // An IWencai item with neither a cached field nor IWenCaiData gives null, which
                // callers receive as the field.
                return null;
            }

            if (item.Type == IDDtosTypes.TelsaTix)
            {
                // A TelsaTix item without TelsaTixData is not handled here and falls through to the
                // generic checks below.
                if (item.TelsaTixData != null)
                {
                    TelsatixField fyField;
                    if (item.RelatedObj != null && item.RelatedObj is TelsatixField)
                    {
                        fyField = item.RelatedObj as TelsatixField;
                    }
                    else
                    {
                        // Built once from TelsaTixData and RealID, then stored so later calls
                        // reuse the same instance.
                        fyField = item.TelsaTixData.ToTelsatixField((uint)item.RealID);
                        item.RelatedObj = fyField;
                    }

                    return fyField;
                }
            }

            // Items of any other type with nothing cached become a plain QuoteField.
            if (item.RelatedObj == null)
            {
                return new QuoteField((uint)item.RealID, item.FieldName, FieldDataType.Unknown);
            }

            // Reached only when RelatedObj is set; an IwencaiField stored there is returned as is.
            if (item.RelatedObj != null && item.RelatedObj is IwencaiField)
            {
                return item.RelatedObj as IwencaiField;
            }
            // A zero ID is replaced by a new one before use, which changes the item itself; the
            // IwencaiField built below is not cached on the item.
            if (item.ID == 0)
            {
                item.ID = IwencaiIdManager.CreateId();
            }
            var field = IwencaiField.FromTrunkInfo(item.FieldName, item.IWenCaiData.Name, (uint)item.ID);
            return field;
        }

    }
}
