/*
 * Answers an agent tool call that lists the user's sectors or the stocks in one of them, reading
 * everything through the current WeldalioContext's user business managers. ExecuteAsync routes by
 * input. The favourites id, or '0', and the holdings id go to their own managers. A sectorId or
 * sectorName goes to a lookup among custom blocks, and no selector lists every sector. Stocks are
 * reduced to market and code pairs. All work is synchronous, so results are wrapped with
 * Task.FromResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 用户板块 Agent 工具 - 查询用户自选股/板块
    /// 通过 WeldalioContext 读取用户数据
    /// </summary>
    public class QueryUserSectorsTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 工具名称
        /// </summary>
        public override string ToolName => "queryUserSectors";

        /// <summary>
        /// 自选股板块 ID
        /// </summary>
        private static readonly string SelfStockSectorId = Weldalio.DataModel.Business.Blocks.my_favourite.id.ToString();

        /// <summary>
        /// 持仓板块 ID
        /// </summary>
        private static readonly string HoldStockSectorId = Weldalio.DataModel.Business.Blocks.HoldStock.id.ToString();

        /// <summary>
        /// '0' is accepted as another id for the favourites list, alongside the real block id.
        /// </summary>
        private static bool IsSelfStockSectorId(string sectorId)
        {
            return sectorId == SelfStockSectorId || sectorId == "0";
        }

        /// <summary>
        /// Fetched from WeldalioContextHelper on each access, so the helpers below read the context
        /// again rather than a value captured in ExecuteAsync.
        /// </summary>
        private static IWeldalioContext WeldalioContext => WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// 执行工具
        /// </summary>
        public override Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"queryUserSectors 入口 [toolId: {toolId}]");

            try
            {
                if (WeldalioContext == null)
                {
                    return Task.FromResult(CreateErrorResponse(toolId, "WeldalioContext 未初始化"));
                }

                // Defaults to false when absent; it affects only custom sectors listed in bulk or
                // several same-named matches.
                bool includeStocks = input?["includeStocks"]?.Value<bool>() ?? false;
                string sectorId = input?["sectorId"]?.ToString()?.Trim();
                string sectorName = input?["sectorName"]?.ToString()?.Trim();
                LoggerAi.Info($"[queryUserSectors] 参数解析完成 [toolId: {toolId}] includeStocks={includeStocks}, sectorId={sectorId}, sectorName={sectorName}");

                // The favourites and holdings checks come before the block manager lookup, so
                // those two lists are served even when SelfBlockManager is null.
                if (IsSelfStockSectorId(sectorId))
                {
                    return Task.FromResult(QuerySelfStock(toolId));
                }

                if (sectorId == HoldStockSectorId)
                {
                    return Task.FromResult(QueryHoldStock(toolId));
                }

                ISelfBlockManager manager = WeldalioContext.UserBusiness?.SelfBlockManager;
                if (manager == null)
                {
                    return Task.FromResult(CreateErrorResponse(toolId, "板块管理服务不可用"));
                }

                // Either selector sends the call to the single-sector lookup; when both are empty,
                // all sectors are listed.
                if (!string.IsNullOrEmpty(sectorId) || !string.IsNullOrEmpty(sectorName))
                {
                    return Task.FromResult(QuerySingleSector(manager, sectorId, sectorName, includeStocks, toolId));
                }

                return Task.FromResult(QueryAllSectors(manager, includeStocks, toolId));
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"queryUserSectors 执行异常 [toolId: {toolId}]: {ex.Message}");
                return Task.FromResult(CreateErrorResponse(toolId, $"执行异常: {ex.Message}"));
            }
        }

        private JObject QuerySelfStock(string toolId)
        {
            ISelfStockManager manager = WeldalioContext.UserBusiness?.SelfStockManager;
            if (manager == null)
            {
                return CreateErrorResponse(toolId, "自选股服务不可用");
            }

            var stocks = ToStocksArray(manager.GetSecurities());
            LoggerAi.Info($"[queryUserSectors] 查询自选股成功 [toolId: {toolId}] stockCount={stocks.Count}");
            return CreateSuccessResponse(toolId, new JObject
            {
                ["sectorId"] = SelfStockSectorId,
                ["sectorName"] = "自选股",
                ["sectorType"] = "selfStock",
                ["stockCount"] = stocks.Count,
                ["stocks"] = stocks
            });
        }

        private JObject QueryHoldStock(string toolId)
        {
            IHoldStockManager manager = WeldalioContext.UserBusiness?.HoldStockManager;
            if (manager == null)
            {
                return CreateErrorResponse(toolId, "持仓服务不可用");
            }

            var stocks = ToStocksArray(manager.GetSecurities());
            LoggerAi.Info($"[queryUserSectors] 查询我的持仓成功 [toolId: {toolId}] stockCount={stocks.Count}");
            return CreateSuccessResponse(toolId, new JObject
            {
                ["sectorId"] = HoldStockSectorId,
                ["sectorName"] = "我的持仓",
                ["sectorType"] = "holdStock",
                ["stockCount"] = stocks.Count,
                ["stocks"] = stocks
            });
        }

        private JObject QueryAllSectors(ISelfBlockManager manager, bool includeStocks, string toolId)
        {
            var sectors = new JArray();

            // The favourites and holdings entries are listed first, without stocks whatever
            // includeStocks says, and count toward totalCount; with three custom blocks,
            // totalCount is 5.
            sectors.Add(new JObject
            {
                ["sectorId"] = SelfStockSectorId,
                ["sectorName"] = "自选股",
                ["sectorType"] = "selfStock"
            });
            sectors.Add(new JObject
            {
                ["sectorId"] = HoldStockSectorId,
                ["sectorName"] = "我的持仓",
                ["sectorType"] = "holdStock"
            });

            // A null block list from the manager is treated as empty.
            foreach (var block in manager.GetBlocks() ?? new List<ISelfBlock>())
            {
                sectors.Add(ToSectorObject(block, includeStocks));
            }

            LoggerAi.Info($"[queryUserSectors] 查询全部板块成功 [toolId: {toolId}] sectorCount={sectors.Count}, includeStocks={includeStocks}");
            return CreateSuccessResponse(toolId, new JObject
            {
                ["totalCount"] = sectors.Count,
                ["sectors"] = sectors
            });
        }

        private JObject QuerySingleSector(ISelfBlockManager manager, string sectorId, string sectorName, bool includeStocks, string toolId)
        {
            IEnumerable<ISelfBlock> matches = FindBlocks(manager, sectorId, sectorName);
            var matchedBlocks = matches.ToList();
            if (matchedBlocks.Count == 0)
            {
                LoggerAi.Error($"[queryUserSectors] 板块不存在 [toolId: {toolId}] sectorId={sectorId}, sectorName={sectorName}");
                return CreateErrorResponse(toolId, "板块不存在");
            }

            LoggerAi.Info($"[queryUserSectors] 查询单个/同名板块成功 [toolId: {toolId}] matchedCount={matchedBlocks.Count}, includeStocks={includeStocks}");
            // A single match always includes its stocks regardless of includeStocks; several
            // same-named matches are returned as a list that honours the flag.
            if (matchedBlocks.Count == 1)
            {
                return CreateSuccessResponse(toolId, ToSectorObject(matchedBlocks[0], true));
            }

            var sectors = new JArray(matchedBlocks.Select(block => ToSectorObject(block, includeStocks)));
            LoggerAi.Info($"[queryUserSectors] 查询同名板块成功 [toolId: {toolId}] sectorCount={sectors.Count}, includeStocks={includeStocks}");
            return CreateSuccessResponse(toolId, new JObject
            {
                ["totalCount"] = sectors.Count,
                ["sectors"] = sectors
            });
        }

        /// <summary>
        /// Lazy iterator: a numeric sectorId is tried first, and a block found by GetSelfBlock is
        /// the only result. Otherwise, including for non-numeric ids or ids with no block, it
        /// yields blocks whose BlockName or Block.name equals sectorName, so several may share one
        /// name. With only an unknown id, the sequence is empty.
        /// </summary>
        private static IEnumerable<ISelfBlock> FindBlocks(ISelfBlockManager manager, string sectorId, string sectorName)
        {
            // GetBlocks runs when enumeration starts, even if the id lookup then ends the
            // sequence.
            var blocks = manager.GetBlocks() ?? new List<ISelfBlock>();
            if (!string.IsNullOrEmpty(sectorId) && int.TryParse(sectorId, out int id))
            {
                // The lookup key carries only the id; its name is empty.
                var block = manager.GetSelfBlock(new Block(id, ""));
                if (block != null)
                {
                    yield return block;
                    yield break;
                }
            }

            if (!string.IsNullOrEmpty(sectorName))
            {
                foreach (var block in blocks.Where(block => block.BlockName == sectorName || block.Block?.name == sectorName))
                {
                    yield return block;
                }
            }
        }

        /// <summary>
        /// Custom blocks take their id from block.Block and are marked 'custom'; stocks and
        /// stockCount are added only when includeStocks is true.
        /// </summary>
        private static JObject ToSectorObject(ISelfBlock block, bool includeStocks)
        {
            var value = new JObject
            {
                ["sectorId"] = block.Block.id,
                ["sectorName"] = block.BlockName,
                ["sectorType"] = "custom"
            };

            if (includeStocks)
            {
                var stocks = ToStocksArray(block.GetSecurities());
                value["stockCount"] = stocks.Count;
                value["stocks"] = stocks;
            }

            return value;
        }

        /// <summary>
        /// Null input gives an empty array, and null or bad securities are skipped, so stockCount
        /// counts only the entries actually added.
        /// </summary>
        private static JArray ToStocksArray(IEnumerable<Security> securities)
        {
            var stocks = new JArray();
            if (securities == null)
            {
                return stocks;
            }

            foreach (var security in securities)
            {
                if (Security.IsNullOrBad(security))
                {
                    continue;
                }

                stocks.Add(new JObject
                {
                    ["market"] = security.Market.ToString(),
                    ["code"] = security.Code.ToString()
                });
            }

            return stocks;
        }
    }
}
