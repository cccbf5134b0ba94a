/*
 * Builds the latest-price cell. Text, color and the limit underline work as in the high/low cell.
 * It also compares each new price with the text shown before. A rise or fall sets Extra to a
 * background cell with the matching brush key and stamps FlashSetAt with the tick count; an
 * unchanged price clears both. IsNeedUpdate reports true while Extra is set, so the cell keeps
 * being reset until an equal price clears the flash. UpdatePushDataLimit re-checks the underline
 * against pushed limit prices without touching the text.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using Weldalio.UI;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public class LatestCellData : CellDataBase
    {
        internal override bool SupportsOptimizedTextRendering
        {
            get { return true; }
        }

        public LatestCellData(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def, CellDataStyle cellDataStyle, ICellDataHandler cellDataHandler)
        {
            this.CellDataHandler = cellDataHandler;
            this.Security = security;
            this.FontSize = cellDataStyle.FontSize;
            this.ResetCellData(field, fieldsData, def);
        }

        internal override CellMetaData CreateCellMetaData()
        {
            var md = base.CreateCellMetaData();
            md.AddAttribute(CellProperties.UnderLine, this.IsUnderline);
            return md;
        }

        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            ResetMetaData();
            string oldText = this.ShowText;
            var oldForegroundKey = this.ForegroundKey;

            this.ShowText = GetConvertedText(Security, field, fieldsData, def);
            this.ForegroundKey = GetConvertedColor(Security, field, fieldsData, def);

            // The previous text is captured before ShowText is replaced. If it is null or empty
            // there is nothing to compare, so Extra and FlashSetAt keep their values.
            if (!String.IsNullOrEmpty(oldText))
            {
                UpdateBackgroundColor(oldText);
            }
            //如果为正常的涨跌情况
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
            {
                var limitUpValue = WeldalioContext.DataAccessor.DataProviders.DataPoolProvider.GetDoubleValue(Security, QuoteFields.upperlim);
                var limitDownValue = WeldalioContext.DataAccessor.DataProviders.DataPoolProvider.GetDoubleValue(Security, QuoteFields.lowerlim);
                //是否需要下划线
                double result;
                if (Double.TryParse(ShowText, out result))
                {
                    this.IsUnderline = TableServiceProvider.Instance.TextConvert.IsLimitUpOrLimitDown(Security, result, limitUpValue, limitDownValue);
                }
                else
                {
                    this.IsUnderline = false;
                }
            }

        }

        /// <summary>
        /// Returns true if the converted text differs or a flash background is still attached. The
        /// second case forces a reset in which an equal price clears Extra.
        /// </summary>
        public override bool IsNeedUpdate(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            string text = GetConvertedText(security, field, fieldsData, def);
            return this.ShowText != text || Extra != null;
        }

        public void UpdateBackgroundColor(string preText)
        {
            Double dPreLatestValue;
            Double dCurrentLatestValue;
            // If either text fails to parse, for example "--", the flash state is left as it was.
            if (Double.TryParse(preText, out dPreLatestValue) && Double.TryParse(ShowText, out dCurrentLatestValue))
            {
                //几乎相等，取消闪烁
                if ((dCurrentLatestValue < dPreLatestValue + 0.00001) && (dCurrentLatestValue > dPreLatestValue - 0.00001))
                {
                    this.Extra = null;
                    FlashSetAt = 0;
                }
                else if (dCurrentLatestValue > dPreLatestValue)
                {
                    // The rise and fall cases differ only in the background brush key carried by
                    // Extra.
                    this.Extra = new CellDataBase("background", "Rise_Brush", new CellDataStyle { FontSize = this.FontSize });
                    FlashSetAt = NextFlashTick();
                }
                else
                {
                    this.Extra = new CellDataBase("background", "fall_Brush", new CellDataStyle { FontSize = this.FontSize });
                    FlashSetAt = NextFlashTick();
                }
            }
        }

        /// <summary>
        /// Tick count at which the current flash began, or 0 when no flash is set.
        /// </summary>
        internal int FlashSetAt { get; set; }

        /// <summary>
        /// Environment.TickCount can be 0, so 0 is mapped to 1 to keep 0 meaning no flash.
        /// </summary>
        private static int NextFlashTick()
        {
            var rt = Environment.TickCount;
            return rt == 0 ? 1 : rt;
        }

        /// <summary>
        /// Unlike ResetCellData, this skips the market check and leaves IsUnderline unchanged when
        /// the shown text does not parse.
        /// </summary>
        public void UpdatePushDataLimit(double limitUp, double limitDown)
        {
            double currentLatestValue;
            if (Double.TryParse(ShowText, out currentLatestValue))
            {
                this.IsUnderline = TableServiceProvider.Instance.TextConvert.IsLimitUpOrLimitDown(Security, currentLatestValue, limitUp, limitDown);
            }
        }
    }
}
