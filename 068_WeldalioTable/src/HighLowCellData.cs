/*
 * Builds the cell shown for the high, low and open quote fields. Its text and color come from the
 * base class converters. For five listed markets it also decides whether to underline the value:
 * the shown text must parse as a number that the text converter judges to be a limit-up or
 * limit-down price. CreateCellMetaData then passes IsUnderline, as the last ResetCellData left it,
 * to the renderer.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using System;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public class HighLowCellData : CellDataBase
    {
        internal override bool SupportsOptimizedTextRendering
        {
            get { return true; }
        }
        /// <summary>
        /// Handler, security, field and font size are set before ResetCellData runs, because the
        /// converters and the market check read these members.
        /// </summary>
        public HighLowCellData(Security security, Field field, IDictionary<Field, object> fieldsData, BaseModel.IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            this.CellDataHandler = cellDataHandler;
            this.Security = security;
            this.Field = field;
            this.FontSize = cellDataStyle.FontSize;
            this.ResetCellData(field, fieldsData, def);
        }
        internal override CellMetaData CreateCellMetaData()
        {
            var md = base.CreateCellMetaData();
            md.AddAttribute(CellProperties.UnderLine, this.IsUnderline);
            return md;
        }

        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, BaseModel.IDDtos def)
        {
            ResetMetaData();
            var oldText = this.ShowText;
            var oldForegroundKey = this.ForegroundKey;

            this.ShowText = GetConvertedText(Security, field, fieldsData, def);
            this.ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);

            //如果为正常的涨跌情况
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff,Markets.QuitArrange))
            {
                // The limit prices are read fresh from the shared data pool on every reset, so a
                // changed limit is picked up the next time the cell resets.
                var limitUpValue = WeldalioContext.DataAccessor.DataProviders.DataPoolProvider.GetDoubleValue(Security, QuoteFields.upperlim);
                var limitDownValue = WeldalioContext.DataAccessor.DataProviders.DataPoolProvider.GetDoubleValue(Security, QuoteFields.lowerlim);
                //是否需要下划线
                double result;
                // Text that does not parse, such as "--", clears IsUnderline.
                if (Double.TryParse(ShowText, out result))
                {
                    // For markets outside the list, this method leaves IsUnderline as it was.
                    this.IsUnderline = TableServiceProvider.Instance.TextConvert.IsLimitUpOrLimitDown(Security, result, limitUpValue, limitDownValue);
                }
                else
                {
                    this.IsUnderline = false;
                }
            }
        }
    }
}
