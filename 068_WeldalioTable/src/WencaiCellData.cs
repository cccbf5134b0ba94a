/*
 * Fills a quote-table cell for a field that may support tracing its data source, and decides when
 * a point in the cell counts as a hit. When a cell data handler is set, ResetCellData takes text
 * and colour from it. Otherwise it formats the value itself, with separate paths for Telsatix
 * fields, plain FieldValue data and missing data. HitTest reports a hit only when four things
 * hold: the cell shows real text, the security is in one of the listed markets, the field's
 * tracesource_flag is set, and the point lies inside the last rendered area. On a hit it stores
 * that area in DrawRect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Core;
using Weldalio.UI;
using System.Windows;
using Weldalio.Table.BaseModel;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    /// <summary>
    /// 文末页签名称列数据类。
    /// </summary>
    public class WencaiCellData : CellDataBase
    {
        /// <summary>
        /// Rectangle of the last render, copied here by HitTest only when it reports a hit; until
        /// then it keeps its default value.
        /// </summary>
        public Rect DrawRect;
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="security">证券。</param>
        /// <param name="field">字段。</param>
        /// <param name="fieldsData">字段数据集。</param>
        /// <param name="def">字段描述。</param>
        /// <param name="cellDataStyle">单元格数据样式。</param>
        public WencaiCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            this.CellDataHandler = cellDataHandler;

            this.Security = security;
            this.FontSize = cellDataStyle.FontSize;
            this.Field = field;

            ResetCellData(field, fieldsData, def);
        }
        /// <summary>
        /// 刷新Cell数据。
        /// </summary>
        /// <param name="field">字段。</param>
        /// <param name="fieldsData">字段数据集。</param>
        /// <param name="def">字段描述。</param>
        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            ResetMetaData();
            var olderShownS = this.ShowText;
            var olderForegroundKey = this.ForegroundKey;
            // With a handler present, its conversions replace all of the built-in formatting in
            // the else branch.
            if (CellDataHandler != null)
            {
                this.ShowText = GetConvertedText(this.Security, field, fieldsData, def);
                this.ForegroundKey = GetConvertedColor(this.Security, field, fieldsData, def);
            }
            else
            {
                // 福耀字段信息
                TelsatixField telsatixField = field as TelsatixField;
                // A Telsatix field whose value is present is converted with the data type mapped
                // from the field's type code, and its colour comes from GetTelsatixColorKey.
                if (telsatixField != null && telsatixField != null && fieldsData != null && fieldsData.ContainsKey(field))
                {
                    var value = fieldsData[field];
                    var sValue = TableServiceProvider.Instance.TextConvert.Convert(FieldTypeConvert.GetTelsatixDataType(telsatixField.type), value);
                    this.ShowText = sValue;

                    // 福耀字段颜色
                    this.ForegroundKey = GetTelsatixColorKey(telsatixField, value);
                }
                else if (fieldsData != null &&
                         fieldsData.TryGetValue(field, out object fieldData) &&
                         fieldData is FieldValue)
                {
                    // 基本行情数据
                    var fieldValue = (FieldValue)fieldData;
                    var sValue = TableServiceProvider.Instance.TextConvert.Convert(fieldValue.datatype, fieldValue.value);

                    // Percentage formatting applies only to good values. It adds a percent sign,
                    // plus a leading plus sign when the text parses as a number above zero.
                    // Example: 2.35 becomes +2.35%, -1.2 becomes -1.2%, 0 becomes 0%, and text
                    // that does not parse only gets % appended.
                    if (def.Format == FieldValueFormat.Percentage
                        && !fieldValue.IsBad
                    )
                    {
                        if (Double.TryParse(sValue, out double temp1))
                        {
                            sValue = temp1 > 0 ? "+" + sValue + "%" : sValue + "%";
                        }
                        else
                        {
                            sValue += "%";
                        }
                    }

                    // Colour follows the sign of the value compared with zero; a bad value gets the
                    // default colour, and for other colour rules ForegroundKey keeps its previous
                    // value unless null.
                    if (def.Color == FieldValueColor.ZeroColor
                        && !fieldValue.IsBad)
                    {
                        var value = fieldValue.ValueAsDouble();
                        this.ForegroundKey = TableServiceProvider.Instance.ColorKeyConvert.ConvertWhenByZero(value);
                    }
                    else if (fieldValue.IsBad)
                    {
                        this.ForegroundKey = BrushKeys.DataFieldValue;
                    }

                    this.ShowText = sValue;
                }
                else
                {
                    // 其他情况
                    this.ShowText = "--";
                    // Anything else, including a null data set, a missing key or a value that is
                    // not a FieldValue, shows -- in the default colour. HitTest treats that
                    // placeholder as no hit.
                    this.ForegroundKey = BrushKeys.DataFieldValue;
                }

                // Covers other colour rules on a cell's first fill, so the cell never renders
                // without a brush key.
                if (this.ForegroundKey == null)
                {
                    this.ForegroundKey = BrushKeys.DataFieldValue;
                }
            }
            // Field is updated on both paths, so IsSourceSurported always checks the field that
            // was last shown.
            this.Field = field;
        }

        /// <summary>
        /// 获得福耀字段颜色。
        /// </summary>
        /// <param name="telsatixField">福耀字段。</param>
        /// <param name="fieldValue">字段数据。</param>
        /// <returns>颜色Key。</returns>
        private string GetTelsatixColorKey(TelsatixField telsatixField, object fieldValue)
        {
            // Bit 16 of the option marks a Telsatix field as coloured by sign; a null value in such a
            // field is shown gray.
            if (telsatixField?.Option != null
                && (((int)telsatixField.Option & 16) == 16)
            )
            {
                // The raw value is wrapped in a FieldValue to get a double for ConvertWhenByZero,
                // which is the same conversion the plain-data path uses for ZeroColor fields.
                return fieldValue == null ? BrushKeys.Gray8 : TableServiceProvider.Instance.ColorKeyConvert.ConvertWhenByZero(new FieldValue(fieldValue).ValueAsDouble());
            }
            else
            {
                // Without the flag, or with no Option at all, the default data colour is used.
                return BrushKeys.DataFieldValue;
            }
        }

        /// <inheritdoc />
        public override HitTestResult HitTest(Point position)
        {
            // Empty text and the -- placeholder written for missing data never count as a hit.
            if (string.IsNullOrEmpty(ShowText) || ShowText == "--")
            {
                return HitTestResult.None;
            }

            // 判断市场是否支持
            var market = Security.Market;
            // Only securities in these markets can be hit; any other market returns None before
            // the source check and the rectangle test.
            if (!market.IsOneOf(Markets.ShanghaiStockA,
                                Markets.ShenzhenStockA,
                                Markets.ShanghaiRisk,
                                Markets.UsaNyse,
                                Markets.UsaAmes,
                                Markets.UsaNasdaqQ,
                                Markets.UsaNasdaqS,
                                Markets.HongkongStock,
                                Markets.HongkongStockG))
            {
                return HitTestResult.None;
            }

            if (IsSourceSurported())
            {
                // A null metadata or render result gives false, so a cell that has not been
                // rendered is never hit. On a hit, the rendered rectangle is kept in DrawRect for
                // callers.
                if (this._cellMetaData?.RenderResult?.DirtyRect.Contains(position) ?? false)
                {
                    DrawRect = _cellMetaData.RenderResult.DirtyRect;
                    return HitTestResult.InCell;
                }
            }
            return HitTestResult.None;
        }

        // 是否支持数据溯源
        private bool IsSourceSurported()
        {
            // 问财字段追溯
            IwencaiField iwencaiField = this.Field as IwencaiField;
            // An IwencaiField decides by its own flag and skips the Telsatix check; a field of
            // neither type, or a null field, is treated as unsupported.
            if (iwencaiField != null)
            {
                return iwencaiField.tracesource_flag;
            }

            // 福耀字段追溯
            TelsatixField telsatixField = this.Field as TelsatixField;
            return telsatixField?.tracesource_flag ?? false;
        }
    }
}
