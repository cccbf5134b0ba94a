/*
 * Parameters for a trade date lookup around one date, with every value sent as a string.
 */
using System;
using Weldalio.Serialization.Property;
using App.Text;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Net.Http;

namespace Api.Quotes.OrdersLevel
{
    class TradeDateQuery : IQueryTradeDateParameters
    {
        public string TradeDate { get; set; }

        public string Next { get; set; } = StringTable.Text113();

        public string Prev { get; set; } = StringTable.Text113();

        public string Domain { get; set; } = StringTable.Text111();

        public string MarketCode { get; set; } = StringTable.Text112();

        /// <summary>
        /// Formats tradeDate with the string table's format and turns next and prev into decimal
        /// strings, so the default call gives "10" for both; Domain and MarketCode keep their
        /// initializers.
        /// </summary>
        public TradeDateQuery(DateTime tradeDate, long next =10 , long prev = 10)
        {
            this.TradeDate = tradeDate.ToString(StringTable.Text114());
            this.Next = next.ToString();
            this.Prev = prev.ToString();        
        }

    }
}
