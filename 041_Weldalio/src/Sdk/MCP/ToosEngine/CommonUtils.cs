/*
 * Holds two static helpers for tool code. GetStockNameAsync asks the realtime data accessor for
 * one security's name field and races that request against a five-second delay or the caller's
 * token. It returns null on timeout, cancellation, error, a missing security, or an empty or "--"
 * name. BuildSimpleKVStrategyData flattens a strategy's performance figures into a JObject keyed
 * by Chinese labels, with ratio fields scaled to percentages and rounded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Indicator;
using Newtonsoft.Json;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.MCP.ToosEngine
{
    public static class CommonUtils
    {
        public static async Task<string> GetStockNameAsync(Security security, CancellationToken ct = default)
        {
            try
            {
                var fields = new List<QuoteField> { QuoteFields.security_name };
                // Requests only the security_name field for the single security.
                var rtParams = WeldalioContextHelper.WeldalioContext.DataAccessor.ParameterFactory.Realtime
                    .Create(new List<Security> { security }, fields);

                var requestTask = WeldalioContextHelper.WeldalioContext.DataAccessor.RequestRealtimeDataAsync(rtParams);

                // 5秒超时保底
                var delayTask = ct == default ? Task.Delay(TimeSpan.FromSeconds(5)) : Task.Delay(Timeout.InfiniteTimeSpan, ct);

                // CancellationToken.None equals default and gets the five-second cap. Any other
                // token replaces the cap with a delay that ends only on cancellation, so the
                // request may wait as long as the caller allows. A canceled delay completes,
                // WhenAny returns it, and the code handles it like a timeout.
                if (await Task.WhenAny(requestTask, delayTask).ConfigureAwait(false) != requestTask)
                {
                    // Reading Exception in a fault-only continuation marks a later fault of the
                    // abandoned request as observed, so it does not surface as an unobserved task
                    // exception.
                    requestTask.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    throw new TimeoutException();
                }

                // The request has already finished, so this await yields its result at once or
                // rethrows its fault into the general catch.
                var realtimeData = await requestTask.ConfigureAwait(false);
                if (realtimeData.IsExists(security))
                {
                    var name = realtimeData.GetStringValue(security, QuoteFields.security_name);
                    // "--" counts as no name and gives null, like an empty value.
                    if (!string.IsNullOrEmpty(name) && name != "--") return name;
                }
                return null;
            }
            catch (OperationCanceledException) { return null; }
            catch (TimeoutException) { return null; }
            catch (Exception ex)
            {
                LoggerAi.Error($"获取股票名称失败: {ex.Message}");
                return null;
            }
        
        }

         /// <summary>
        /// 构建简化路径所有统计数据
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        public static JObject BuildSimpleKVStrategyData(StrategyResponse strategy)
        {
            // 获取交易统计数据
            TradeStats trade = strategy.Performance?.All;
            // Both trade and performance may be null. Every field below falls back to 0 through
            // ??, so a missing Performance or All yields zeros instead of throwing. strategy
            // itself is dereferenced directly and must not be null.
            StrategyPerformance performance = strategy.Performance;

            // Percent fields are multiplied by 100 and rounded to two decimals, e.g. a
            // PercentProfitable of 0.4567 becomes 45.67. Averages and the win/loss ratio are
            // rounded to two decimals without scaling, bar counts to one decimal, and the
            // remaining amounts pass through unrounded. Math.Round here rounds midpoints to even.
            var dict = new JObject
            {
                ["浮动盈亏"] = performance?.OpenPL ?? 0,
                ["浮动盈亏百分比"] = Math.Round((performance?.OpenPLPercent ?? 0) * 100, 2),
                ["净利润"] = performance?.All?.NetProfit ?? 0,
                ["净利润百分比"] = Math.Round((performance?.All?.NetProfitPercent ?? 0) * 100, 2),
                // 盈亏细分
                ["毛利润"] = trade?.GrossProfit ?? 0,
                ["毛利润百分比"] = Math.Round((trade?.GrossProfitPercent ?? 0) * 100, 2),
                ["毛亏损"] = trade?.GrossLoss ?? 0,
                ["毛亏损百分比"] = Math.Round((trade?.GrossLossPercent ?? 0) * 100, 2),
                ["买入持有收益"] = performance?.BuyHoldReturn ?? 0,
                ["买入持有收益率"] = Math.Round((performance?.BuyHoldReturnPercent ?? 0) * 100, 2),
                ["最大涨幅"] = performance?.MaxStrategyRunUp ?? 0,
                ["最大涨幅百分比"] = Math.Round((performance?.MaxStrategyRunUpPercent ?? 0) * 100, 2),
                // 风险收益
                ["最大回撤"] = performance?.MaxStrategyDrawDown ?? 0,
                ["最大回撤百分比"] = Math.Round((performance?.MaxStrategyDrawDownPercent ?? 0) * 100, 2),
                // 交易统计
                ["交易次数"] = trade?.TotalTrades ?? 0,
                ["未平仓交易数"] = trade?.TotalOpenTrades ?? 0,
                ["盈利交易数"] = trade?.NumberOfWiningTrades ?? 0,
                ["亏损交易数"] = trade?.NumberOfLosingTrades ?? 0,
                ["胜率"] = Math.Round((trade?.PercentProfitable ?? 0) * 100, 2),
                // 交易损益
                ["平均盈亏"] = Math.Round(trade?.AvgTrade ?? 0, 2),
                ["平均盈亏百分比"] = Math.Round((trade?.AvgTradePercent ?? 0) * 100, 2),
                ["平均单笔盈利"] = Math.Round(trade?.AvgWinTrade ?? 0, 2),
                ["平均单笔盈利百分比"] = Math.Round((trade?.AvgWinTradePercent ?? 0) * 100, 2),
                ["平均单笔亏损"] = Math.Round(trade?.AvgLosTrade ?? 0, 2),
                ["平均单笔亏损百分比"] = Math.Round((trade?.AvgLosTradePercent ?? 0) * 100, 2),
                ["盈亏比"] = Math.Round(trade?.RatioAvgWinAvgLoss ?? 0, 2),
                // 单笔最值
                ["最大单笔盈利"] = trade?.LargestWinTrade ?? 0,
                ["最大单笔盈利百分比"] = Math.Round((trade?.LargestWinTradePercent ?? 0) * 100, 2),
                ["最大单笔亏损"] = trade?.LargestLosTrade ?? 0,
                ["最大单笔亏损百分比"] = Math.Round((trade?.LargestLosTradePercent ?? 0) * 100, 2),
                // 持仓时间统计
                ["平均持仓K线数"] = Math.Round(trade?.AvgBarsInTrade ?? 0, 1),
                ["盈利平均持仓K线数"] = Math.Round(trade?.AvgBarsInWinTrade ?? 0, 1),
                ["亏损平均持仓K线数"] = Math.Round(trade?.AvgBarsInLossTrade ?? 0, 1)
            };
            return dict;
        }
    }
}
