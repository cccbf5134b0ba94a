/*
 * Asynchronous status queries for one security: its trade status at a given time, trading days
 * near a date using next and prev long arguments, and its limit state.
 */
using Weldalio.Context;
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public interface IStockStatusQueryService : IWeldalioInterface
    {
        Task<StockTradeStatusInfo> GetTradeStatusAsync(Security security, DateTime currentTime);

        Task<IReadOnlyList<DateTime>> GetTradeDaysAsync(Security security, DateTime dateTime, long next, long prev);

        /// <summary>The security's price-limit state now (the AI context's market state).</summary>
        Task<Weldalio.Context.LimitState> GetStockLimitState(Security security);
    }
}
