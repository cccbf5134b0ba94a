using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A security's price step, trade unit and trading hours, asked by the line-drawing tool module.
    /// </summary>
    public interface ITradeDataProvider
    {
        Task<double> GetPriceStepHandlerAsync(Security security);

        Task<TradeTimeSpanCollection> GetTradeTimeHandlerAsync(Security security);

        Task<double> GetTradeUnitHandlerAsync(Security security);
    }
}
