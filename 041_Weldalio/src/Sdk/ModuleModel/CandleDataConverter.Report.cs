using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Data;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The columns of 108's candle report (the K-line table page): the candle request's own fields (002's
    /// CandleDataHandler asks for the time, open, high, low, close, volume and amount) in that order, each under its
    /// plain name, and for a period of a day or longer the date followed by its day of the week (the report writes
    /// the week cell from the date). The week column is client field id 8000129; the time
    /// column is 130 wide where it holds the minute, the week column 40; the others take the report's minimum.
    /// </summary>
    public static partial class CandleDataConverter
    {
        public static QuoteField WeekField { get; } = DataModelConstants.GetQuoteField(8000129, TradeClass.Stock);

        /// <summary>The report's columns in order: each field and its header (the same columns for every security).</summary>
        public static Dictionary<Field, string> GetHeaderDic(Security security, Period period)
        {
            var headers = new Dictionary<Field, string>();
            if (period.IsOverDay)
            {
                headers.Add(QuoteFields.date_time, "日期");
                headers.Add(WeekField, "星期");
            }
            else
            {
                headers.Add(QuoteFields.date_time, "时间");
            }
            headers.Add(QuoteFields.open, "开盘");
            headers.Add(QuoteFields.high, "最高");
            headers.Add(QuoteFields.low, "最低");
            headers.Add(QuoteFields.close, "收盘");
            headers.Add(QuoteFields.transaction_volume, "成交量");
            headers.Add(QuoteFields.transaction_amount, "成交额");
            return headers;
        }

        /// <summary>The widths of the columns that need their own; the others take the report's minimum.</summary>
        public static Dictionary<Field, double> GetColumnWidthDic(Period period)
        {
            return period.IsOverDay
                ? new Dictionary<Field, double> { { WeekField, 40 } }
                : new Dictionary<Field, double> { { QuoteFields.date_time, 130 } };
        }
    }
}
