/*
 * Input to QueryVolumeProfile: the security, trade period and trade date as strings, plus integer
 * Count and Combine values, all filled by CreateVolumeProfileParameter.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryVolumeProfileParameters
    {
        Security Security { get; set; }

        string TradePeriod { get; set; }

        string TradeDate { get; set; }

        int Count { get; set; }

        int Combine { get; set; }
    }
}
