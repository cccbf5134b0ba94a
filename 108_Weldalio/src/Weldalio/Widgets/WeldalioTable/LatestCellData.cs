/*
 * Builds the latest-price cell from the field converters. It keeps a rise or fall background
 * marker in Extra by comparing the new text with the previous one, and underlines the value at the
 * limit price for A-share-type markets. IsNeedUpdate clears that marker once the text stops
 * changing, and UpdatePushDataLimit re-checks the underline against limit prices supplied by the
 * caller.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Text;

namespace Weldalio.Widgets.WeldalioTable
{
    public class LatestCellData : CellDataBase
    {
        public LatestCellData(Security security, Field field, Dictionary<Field, Object> fieldsData, IDDtos def)
        {
            Security = security;
            ResetCellData(field, fieldsData, def);
        }

        public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            var preText = ShowText;
            var preForegroundKey = ForegroundKey;
            this.ShowText = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
            this.ForegroundKey = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color, FieldColorKeyCoverter.ConvertStatus.Text);
            #region 14612 当只显示文字时不应该有颜色块
            // preText is empty on the first reset from the constructor, so no marker is computed
            // for a new cell.
            if (!string.IsNullOrEmpty(preText))
            {
                UpdateBackgroundColor(preText);
            }
            #endregion

            // For other markets, or for non-numeric text, IsUnderline is left unchanged.
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA,
               Markets.ShenzhenStockA,
               Markets.ShanghaiRisk,
               Markets.StockOff,
               Markets.QuitArrange))
            {
                double upper_limit_price = DataPool.GetDoubleValue(Security, QuoteFields.upperlim);
                double lower_limit_price = DataPool.GetDoubleValue(Security, QuoteFields.lowerlim);

                double value;
                if (double.TryParse(this.ShowText, out value))
                {
                    IsUnderline = Helpers.IsLimitUpOrLimitDown(Security, value, upper_limit_price, lower_limit_price);
                }
            }
            InitFormattedText(preText, preForegroundKey);
        }

        public override bool IsNeedUpdate(Security security, Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            var temp = FieldTextConverter.Convert(security, field, fieldsData, def.Format);
            // Unchanged text clears Extra as a side effect, which removes the rise or fall marker
            // before false is returned.
            if (this.ShowText == temp)
            {
                Extra = null;
                return false;
            }
            else
                return true;
        }

        public void UpdateBackgroundColor(string preText)
        {
            double pre, val;
            if (Double.TryParse(preText, out pre) && Double.TryParse(this.ShowText, out val))
            {
                // Differences within 0.00001 count as equal and clear the marker. For example,
                // 10.00 to 10.05 selects Rise_Brush and 10.05 to 10.00 selects fall_Brush. If
                // either text does not parse, Extra keeps its previous value.
                if (val < pre + 0.00001 && val > pre - 0.00001)
                {
                    Extra = null;
                }
                else if (val > pre)
                {
                    Extra = new CellDataBase("background", "Rise_Brush");
                }
                else
                {
                    Extra = new CellDataBase("background", "fall_Brush");
                }
            }
        }

        public void UpdatePushDataLimit(double limitUp, double limitDown)
        {
            double value;
            if (double.TryParse(this.ShowText, out value))
            {
                // Uses the overload without the security, with limits supplied by the caller;
                // non-numeric text leaves IsUnderline unchanged.
                IsUnderline = Helpers.IsLimitUpOrLimitDown(value, limitUp, limitDown);
            }
        }
    }
}
