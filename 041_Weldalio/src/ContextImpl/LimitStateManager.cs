/*
 * Answers limit-up and limit-down queries for a security. The realtime state comes straight from
 * Helpers. Historical dates that match a given state are loaded for a year range through a new
 * CandlePriceLimitsManager, awaited, and then read back through the static GetLimitDates for that
 * security and state.
 */
using Weldalio.Context;
using Weldalio.Util;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using System;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using LimitState = Weldalio.Context.LimitState;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 股票涨跌停状态
    /// </summary>
    class LimitStateManager : Singleton<LimitStateManager>, ILimitStateManager
    {
        public Task<LimitState> GetRealtimeLimitState(Core.Security security)
        {
            return Helpers.GetRealtimeLimitState(security);
        }

        public async Task<IReadOnlyList<DateTime>> GetDateByLimitStateAsync(Core.Security security, LimitState limitState, int startYear, int endYear)
        {
            var limitUpDown = new CandlePriceLimitsManager();
            limitUpDown.CurSecurity = security;

            await limitUpDown.GetStockLimitUpDownData(security, startYear, endYear);
            return CandlePriceLimitsManager.GetLimitDates(security, limitState);
        }
    }
}
