/*
 * Input to QueryTradeDateAsync, with every field typed as a string. CreateTradeDateParameters
 * receives a DateTime and two longs, so those values must end up here as text.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryTradeDateParameters
    {
        string Domain { get; set; }
        string MarketCode { get; set; }
        string TradeDate { get; set; }
        string Next { get; set; }
        string Prev { get; set; }

    }
}
