/*
 * Extends BSMarkModel with the trade date of the candle carrying this mark.
 */
using System;

namespace Weldalio.Sdk
{
    public class CandleBSMarkModel : BSMarkModel
    {
        /// <summary>
        /// k线日期
        /// </summary>
        public DateTime TradeDate { get; set; }
    }
}
