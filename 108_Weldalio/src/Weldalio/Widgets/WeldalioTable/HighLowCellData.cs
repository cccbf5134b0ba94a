/*
 * Builds a price cell from the field converters and, for the listed A-share-type markets,
 * underlines the value when Helpers.IsLimitUpOrLimitDown judges it against the upper and lower
 * limits read from DataPool.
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
    public class HighLowCellData : CellDataBase
    {
        public HighLowCellData(Security security, Field field, Dictionary<Field, Object> fieldsData, IDDtos def)
        {
            // Security is assigned before the reset because both converters and the market check
            // read it.
            Security = security;
            ResetCellData(field, fieldsData, def);
        }

        public override void ResetCellData(Field field, Dictionary<Field, object> fieldsData, IDDtos def)
        {
            var preText = ShowText;
            var preForegroundKey = ForegroundKey;
            this.ShowText = FieldTextConverter.Convert(Security, field, fieldsData, def.Format);
            this.ForegroundKey = FieldColorKeyCoverter.Convert(Security, field, fieldsData, def.Color,FieldColorKeyCoverter.ConvertStatus.Text);
            // For other markets, or when ShowText does not parse as a number, IsUnderline is not
            // touched and keeps whatever value it already had.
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
    }
}
