/*
 * Exposes the agent tool "manageSector", which lists, creates, deletes and renames user-defined
 * stock sectors (blocks) from a JSON input holding operation, sectorId and sectorName.
 * ExecuteAsync checks the context, the operation and the SelfBlockManager, then dispatches on the
 * operation. A query for the favourites or holdings id goes to those dedicated managers; every
 * other query goes to the block manager. Block lookups go through FindBlock, which tries the id
 * first and then the first block with a matching name. Stock lists become numbered JSON arrays
 * with names through GetSecurites and GetStockName, and all results, including caught exceptions,
 * come back as the same tool_id/toolName/success/message envelope.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 管理板块工具
    /// 负责查询、创建、删除自定义板块
    /// </summary>
    public class ManageSectorTool : AgentFunctionToolBase
    {
        /// <summary>
        /// String form of the favourites block id. It is compared against the caller's sectorId and
        /// returned as the sectorId of the favourites entry in query results.
        /// </summary>
        public static readonly string SelfStockSectorId = Weldalio.DataModel.Business.Blocks.my_favourite.id.ToString();
        /// <summary>
        /// String form of the holdings block id. It is matched exactly in the query dispatch and
        /// listed as the second fixed entry by QueryAllSectors.
        /// </summary>
        public static readonly string HoldStockSectorId = Weldalio.DataModel.Business.Blocks.HoldStock.id.ToString();

        /// <summary>
        /// 判断是否为自选股板块 ID（新版 my_favourite，旧版=0）
        /// </summary>
        private static bool IsSelfStockSectorId(string sectorId)
        {
            // The comparison is exact and ordinal, so a null or empty sectorId matches neither
            // value. The input is trimmed first, so " 0 " still reaches here as "0".
            return sectorId == SelfStockSectorId // 新版自选股板块ID
                || sectorId == "0";           // 旧版自选股板块ID 0
        }

        /// <summary>
        /// Read through the helper on every access rather than cached, so the null check in
        /// ExecuteAsync sees the context as it is at call time.
        /// </summary>
        private global::Weldalio.Context.IWeldalioContext WeldalioContext => WeldalioContextHelper.WeldalioContext;

        public override string ToolName => "manageSector";

        /// <summary>
        /// 执行管理板块
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"manageSector 入口 [toolId: {toolId}]");
            Logger.Debug($"[DEBUG] [ManageSectorTool] 入口方法调用 [toolId: {toolId}]");

            try
            {
                // 检查 WeldalioContext
                if (WeldalioContext == null)
                {
                    // Without a context none of the managers can be reached, so the tool stops
                    // before reading any parameter.
                    LoggerAi.Error($"WeldalioContext 未初始化 [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, "WeldalioContext 未初始化");
                }

                // 获取参数
                var operation = input["operation"]?.ToString()?.Trim();
                // Every parameter is optional in the JSON. A missing key yields null through the
                // null-conditional chain, and Trim strips surrounding spaces, so a sectorId of "
                // 12 " is handled as "12".
                var sectorId = input["sectorId"]?.ToString()?.Trim();
                var sectorName = input["sectorName"]?.ToString()?.Trim();

                Logger.Debug($"[DEBUG] [ManageSectorTool] 参数解析 - operation:{operation}, sectorId:{sectorId}, sectorName:{sectorName} [toolId: {toolId}]");
                LoggerAi.Info($"[manageSector] [toolId: {toolId}] operation={operation}, sectorId={sectorId}, sectorName={sectorName}");

                // 检查必填参数
                if (string.IsNullOrEmpty(operation))
                {
                    LoggerAi.Error($"参数不完整，缺少: operation [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, "参数不完整，缺少: operation");
                }

                // 获取自定义板块管理器
                var manager = WeldalioContext.UserBusiness.SelfBlockManager;
                // This check runs before dispatch. A favourites or holdings query, which never
                // uses this manager, therefore still fails here when it is missing.
                if (manager == null)
                {
                    LoggerAi.Error($"SelfBlockManager 不可用 [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, "板块管理服务不可用");
                }

                // 根据操作类型执行
                switch (operation)
                {
                    // Operation names are matched exactly and case-sensitively, so "Create" or
                    // "QUERY" falls through to the default branch.
                    case "create":
                        return ExecuteCreateOperation(manager, sectorName, toolId);

                    case "delete":
                        return ExecuteDeleteOperation(manager, sectorId, sectorName, toolId);

                    case "query":
                        // The favourites id (current or legacy "0") is checked first, then the
                        // holdings id. Only other ids, including an empty one, reach
                        // ExecuteQueryOperation, so those two built-in sectors are never looked up
                        // in the block manager.
                        if (IsSelfStockSectorId(sectorId))
                            return await ExecuteSelfStock(toolId);
                        if (sectorId == HoldStockSectorId)
                            return await ExecuteHoldStock(toolId);
                        else return await ExecuteQueryOperation(manager, sectorId, sectorName, toolId);

                    case "rename":
                        return ExecuteRenameOperation(manager, sectorId, sectorName, toolId);

                    default:
                        LoggerAi.Error($"不支持的操作: {operation} [toolId: {toolId}]");
                        return CreateErrorResponse(toolId, $"不支持的操作: {operation}，有效值: create, delete, query, rename");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"manageSector 执行异常 [toolId: {toolId}]: {ex.Message}");
                Logger.Debug($"[DEBUG] [ManageSectorTool] 执行异常 - error:{ex.Message} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the same single-sector shape as QuerySingleSector (sectorId, sectorName,
        /// stockCount, stocks) from the favourites manager, with a fixed display name.
        /// </summary>
        private async Task<JObject> ExecuteSelfStock(string toolId)
        {
            try
            {
                // 获取自选股管理器
                var manager = WeldalioContextHelper.WeldalioContext.UserBusiness.SelfStockManager;
                // Each security is converted with its 1-based position and a resolved name.
                // stockCount is taken from the resulting array, so it always equals the number of
                // entries in stocks.
                var securities = await GetSecurites(manager.GetSecurities());
                var newData = new JObject
                {
                    ["sectorId"] = SelfStockSectorId,
                    ["sectorName"] = "自选股",
                    ["stockCount"] = securities.Count,
                    ["stocks"] = securities
                };
                LoggerAi.Info($"查询自选股成功，股票数量: {securities.Count} [toolId: {toolId}]");
                return CreateSuccessResponse(toolId, "查询成功", newData);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"查询自选股异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"查询自选股异常: {ex.Message}");
            }
        }

        private async Task<JObject> ExecuteHoldStock(string toolId)
        {
            try
            {
                // 获取持仓股票管理器
                var manager = WeldalioContextHelper.WeldalioContext.UserBusiness.HoldStockManager;
                // Same conversion as for favourites, but the source is the holdings manager and
                // the result is labelled with HoldStockSectorId.
                var securities = await GetSecurites(manager.GetSecurities());
                var newData = new JObject
                {
                    ["sectorId"] = HoldStockSectorId,
                    ["sectorName"] = "我的持仓",
                    ["stockCount"] = securities.Count,
                    ["stocks"] = securities
                };
                LoggerAi.Info($"查询我的持仓成功，股票数量: {securities.Count} [toolId: {toolId}]");
                return CreateSuccessResponse(toolId, "查询成功", newData);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"查询我的持仓异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"查询我的持仓异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 执行创建板块操作
        /// </summary>
        private JObject ExecuteCreateOperation(ISelfBlockManager manager, string sectorName, string toolId)
        {
            // Create needs only a name. sectorId is ignored, and the manager assigns the new id.
            if (string.IsNullOrEmpty(sectorName))
            {
                LoggerAi.Error($"创建板块时 sectorName 不能为空 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "创建板块时 sectorName 不能为空");
            }

            try
            {
                // A null result is treated as a failure rather than an exception. The method then
                // looks for an existing block with the same name to explain why.
                var block = manager.CreateBlock(sectorName);
                if (block == null)
                {
                    LoggerAi.Error($"创建板块失败: {sectorName}，检查是否存在同名板块 [toolId: {toolId}]");
                    // CreateBlock 返回 null 时，尝试查找同名板块确认原因
                    var existing = FindBlock(manager, null, sectorName);
                    // When a block with this name already exists, its id is returned in the
                    // message so the caller can use it instead. Otherwise the reply is a generic
                    // failure.
                    if (existing != null)
                    {
                        LoggerAi.Info($"发现同名板块: id={existing.Block.id}, name={existing.BlockName} [toolId: {toolId}]");
                        return CreateErrorResponse(toolId, $"同名板块已存在: sectorId={existing.Block.id}");
                    }
                    return CreateErrorResponse(toolId, $"创建板块失败: {sectorName}");
                }

                LoggerAi.Info($"成功创建板块: {sectorName}, id={block.Block.id} [toolId: {toolId}]");
                Logger.Debug($"[DEBUG] [ManageSectorTool] 创建板块成功 - sectorName:{sectorName}, id:{block.Block.id} [toolId: {toolId}]");
                // The id is sent as a string, like every other sectorId in this tool's responses.
                var data = new JObject
                {
                    ["sectorId"] = block.Block.id.ToString(),
                    ["sectorName"] = sectorName
                };
                return CreateSuccessResponse(toolId, $"成功创建板块: {sectorName}", data);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"创建板块异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"创建板块异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 执行删除板块操作
        /// </summary>
        private JObject ExecuteDeleteOperation(ISelfBlockManager manager, string? sectorId, string? sectorName, string toolId)
        {
            // FindBlock tries the numeric id first and falls back to the name. If an id is given
            // but not found, a block whose name matches sectorName can still be chosen and
            // deleted.
            var block = FindBlock(manager, sectorId, sectorName);
            if (block == null)
            {
                LoggerAi.Error($"删除板块失败，板块不存在: sectorId={sectorId}, sectorName={sectorName} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "板块不存在");
            }

            try
            {
                // The name is read before DeleteSelfBlock is called so the success message can
                // still report it.
                var blockName = block.BlockName;
                manager.DeleteSelfBlock(block);
                LoggerAi.Info($"成功删除板块: {blockName} [toolId: {toolId}]");
                // Passing null data leaves the data key out of the response entirely.
                return CreateSuccessResponse(toolId, $"成功删除板块: {blockName}", null);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"删除板块异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"删除板块异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 执行查询操作
        /// </summary>
        private async Task<JObject> ExecuteQueryOperation(ISelfBlockManager manager, string? sectorId, string? sectorName, string toolId)
        {
            try
            {
                // 如果指定了 sectorId（数值）或 sectorName，查询单个板块
                if (!string.IsNullOrEmpty(sectorId) || !string.IsNullOrEmpty(sectorName))
                {
                    // Either parameter being present selects a single-sector lookup. Only when
                    // both are null or empty are all sectors listed.
                    return await QuerySingleSector(manager, sectorId, sectorName, toolId);
                }

                // 否则查询所有板块
                return QueryAllSectors(manager, toolId);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"查询板块异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"查询板块异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 查询单个板块
        /// </summary>
        private async Task<JObject> QuerySingleSector(ISelfBlockManager manager, string? sectorId, string? sectorName, string toolId)
        {
            // 当只传 sectorName 而没传 sectorId 时，按名称查找并返回所有匹配的板块
            if (!string.IsNullOrEmpty(sectorName) && string.IsNullOrEmpty(sectorId))
            {
                // With a name and no id, every block with that name is returned, not just the
                // first one FindBlock would pick.
                return await QuerySectorsByName(manager, sectorName, toolId);
            }

            // Reached when an id is given. Example: sectorId "abc" with sectorName "Tech" fails
            // int.TryParse inside FindBlock, so the first block named "Tech" is returned instead.
            var block = FindBlock(manager, sectorId, sectorName);
            if (block == null)
            {
                LoggerAi.Error($"查询板块失败，板块不存在: sectorId={sectorId}, sectorName={sectorName} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "板块不存在");
            }

            // The cast to IUserDefinedBlock exposes GetSecurities and Block.id. If it throws, the
            // exception is reported by ExecuteQueryOperation's catch.
            var allSecurities = await GetSecurites(((IUserDefinedBlock)block).GetSecurities());

            var data = new JObject
            {
                ["sectorId"] = ((IUserDefinedBlock)block).Block.id.ToString(),
                ["sectorName"] = block.BlockName,
                ["stockCount"] = allSecurities.Count,
                ["stocks"] = allSecurities
            };

            LoggerAi.Info($"查询板块成功: {block.BlockName}, 股票数量: {allSecurities.Count} [toolId: {toolId}]");
            return CreateSuccessResponse(toolId, "查询成功", data);
        }

        /// <summary>
        /// 按名称查询板块（返回所有匹配的板块）
        /// </summary>
        private async Task<JObject> QuerySectorsByName(ISelfBlockManager manager, string sectorName, string toolId)
        {
            // Names are compared with exact, case-sensitive equality, and the order follows
            // GetBlocks.
            var matchedBlocks = manager.GetBlocks()
                .Where(b => b.BlockName == sectorName)
                .ToList();

            if (matchedBlocks.Count == 0)
            {
                LoggerAi.Error($"查询板块失败，板块不存在: sectorName={sectorName} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "板块不存在");
            }

            // 只有一个匹配时，保持原有返回格式（向后兼容）
            if (matchedBlocks.Count == 1)
            {
                // With one match, the response has the same flat shape as an id lookup, so callers
                // see no difference.
                var block = matchedBlocks[0];
                var securities = await GetSecurites(((IUserDefinedBlock)block).GetSecurities());

                var singleData = new JObject
                {
                    ["sectorId"] = ((IUserDefinedBlock)block).Block.id.ToString(),
                    ["sectorName"] = block.BlockName,
                    ["stockCount"] = securities.Count,
                    ["stocks"] = securities
                };
                LoggerAi.Info($"按名称查询板块成功（唯一匹配）: sectorName={sectorName}, sectorId={((IUserDefinedBlock)block).Block.id}, 股票数量: {securities.Count} [toolId: {toolId}]");
                return CreateSuccessResponse(toolId, "查询成功", singleData);
            }

            // 多个同名板块时，返回数组格式
            var sectorsArray = new JArray();
            // Blocks are processed one after another, and each awaits its own name lookups. The
            // result for many duplicates is an array under "sectors" with a totalCount instead of
            // the flat shape.
            foreach (var block in matchedBlocks)
            {
                var blockSecurities = await GetSecurites(((IUserDefinedBlock)block).GetSecurities());
                var blockObj = new JObject
                {
                    ["sectorId"] = ((IUserDefinedBlock)block).Block.id.ToString(),
                    ["sectorName"] = block.BlockName,
                    ["stockCount"] = blockSecurities.Count,
                    ["stocks"] = blockSecurities
                };
                sectorsArray.Add(blockObj);
            }

            var multiData = new JObject
            {
                ["totalCount"] = sectorsArray.Count,
                ["sectors"] = sectorsArray
            };

            LoggerAi.Info($"按名称查询板块成功（多个同名）: sectorName={sectorName}, 匹配数量: {sectorsArray.Count} [toolId: {toolId}]");
            return CreateSuccessResponse(toolId, $"查询成功，共 {sectorsArray.Count} 个同名板块", multiData);
        }

        /// <summary>
        /// 将 Security 列表转换为 JSON 数组（含股票名称）
        /// </summary>
        private static async Task<JArray> GetSecurites(List<Security> securities)
        {
            // Produces one object per security with order, market, code and name, keeping the
            // input list's order.
            var stocksArray = new JArray();
            // The order field is 1-based and follows list position. Three securities get orders 1,
            // 2 and 3.
            int order = 1;
            // Names are awaited one at a time, so the array is filled strictly in input order.
            foreach (var security in securities)
            {
                var stockObj = new JObject
                {
                    ["order"] = order++,
                    ["market"] = $"{security.Market}",
                    ["code"] = $"{security.Code}",
                    ["name"] = await GetStockName(security)
                };
                stocksArray.Add(stockObj);
            }
            return stocksArray;
        }
        /// <summary>
        /// Returns a completed task when the cache has a non-empty name. Otherwise it defers to the
        /// asynchronous lookup. A synchronous exception yields an empty name, so one unresolved
        /// name does not fail the whole list.
        /// </summary>
        private static Task<string> GetStockName(Security security) 
        {
            try
            {
                // An empty or null cache result counts as a miss and moves on to
                // CommonUtils.GetStockNameAsync.
                var securityName = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                if (!string.IsNullOrEmpty(securityName))
                {
                    return Task.FromResult(securityName);
                }

                return CommonUtils.GetStockNameAsync(security);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[manageSector] 获取股票名称失败: {ex.Message}");
                return Task.FromResult("");
            }
        }

        /// <summary>
        /// 执行重命名板块操作
        /// </summary>
        private JObject ExecuteRenameOperation(ISelfBlockManager manager, string? sectorId, string? sectorName, string toolId)
        {
            // 检查必填参数
            if (string.IsNullOrEmpty(sectorId))
            {
                // Rename needs both the target id and the new name. Unlike delete and query, a
                // name alone is not enough.
                LoggerAi.Error($"重命名板块时 sectorId 不能为空 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "重命名板块时 sectorId 不能为空");
            }

            // An empty new name is rejected before anything is changed.
            if (string.IsNullOrEmpty(sectorName))
            {
                LoggerAi.Error($"重命名板块时 sectorName 不能为空 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, "重命名板块时 sectorName 不能为空");
            }

            // 解析板块 ID
            if (!int.TryParse(sectorId, out int blockId))
            {
                // A non-numeric id is rejected here. Rename therefore has no name fallback like
                // the one FindBlock applies.
                LoggerAi.Error($"无效的 sectorId: {sectorId} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, $"无效的 sectorId: {sectorId}");
            }

            try
            {
                // 使用 BlockStockManager.current.UpdateNameToBlock 进行重命名
                var blockStockManager = BlockStockManager.current;
                // The rename is applied through BlockStockManager.current rather than the
                // SelfBlockManager. The block is then read back through the manager to confirm the
                // change is visible there.
                blockStockManager.UpdateNameToBlock(blockId, sectorName);

                // 验证重命名结果
                var block = FindBlock(manager, sectorId, null);
                if (block == null)
                {
                    LoggerAi.Error($"重命名后查找板块失败: sectorId={sectorId} [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, $"重命名后查找板块失败");
                }

                // A block found by id that still has its old name means the update did not reach
                // the manager's view. This is reported as an error even though no exception was
                // thrown.
                if (block.BlockName != sectorName)
                {
                    LoggerAi.Error($"重命名验证失败: 期望名称={sectorName}, 实际名称={block.BlockName} [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, $"重命名验证失败，板块名称未更新");
                }

                LoggerAi.Info($"成功重命名板块: id={blockId}, 新名称={block.BlockName} [toolId: {toolId}]");

                // The id comes from the block that was read back, not the parsed input, and the
                // name is the one the manager now reports.
                var data = new JObject
                {
                    ["sectorId"] = ((IUserDefinedBlock)block).Block.id.ToString(),
                    ["sectorName"] = block.BlockName
                };

                return CreateSuccessResponse(toolId, $"成功重命名板块: {block.BlockName}", data);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"重命名板块异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"重命名板块异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 查询所有板块
        /// </summary>
        private JObject QueryAllSectors(ISelfBlockManager manager, string toolId)
        {
            // The favourites and holdings entries are always listed first, even though they are
            // not blocks in this manager. With two user blocks, totalCount is 4.
            var sectorsArray = new JArray();
            sectorsArray.Add(new JObject { ["sectorId"] = SelfStockSectorId, ["sectorName"] = "自选股" });
            sectorsArray.Add(new JObject { ["sectorId"] = HoldStockSectorId, ["sectorName"] = "我的持仓" });
            // User blocks follow in GetBlocks order, each with only its id and name. Stock lists
            // are left out to keep the listing small.
            foreach (var block in manager.GetBlocks())
            {
                var blockObj = new JObject
                {
                    ["sectorId"] = ((IUserDefinedBlock)block).Block.id.ToString(),
                    ["sectorName"] = block.BlockName
                };
                sectorsArray.Add(blockObj);
            }

            var data = new JObject
            {
                ["totalCount"] = sectorsArray.Count,
                ["sectors"] = sectorsArray
            };

            LoggerAi.Info($"查询所有板块成功，数量: {sectorsArray.Count} [toolId: {toolId}]");
            return CreateSuccessResponse(toolId, "查询成功", data);
        }

        /// <summary>
        /// 查找板块（按 ID 或名称）
        /// </summary>
        private ISelfBlock? FindBlock(ISelfBlockManager manager, string? sectorId, string? sectorName)
        {
            // 如果指定了 sectorId（数值），按 ID 查找
            if (!string.IsNullOrEmpty(sectorId) && int.TryParse(sectorId, out int blockId))
            {
                // A Block carrying only the parsed id and an empty name is passed to GetSelfBlock
                // for the id lookup.
                var block = new Block(blockId, "");
                var result = manager.GetSelfBlock(block);
                // When the id does not resolve, the method falls through to the name search
                // instead of returning null, so a sectorName given alongside an unknown id can
                // still match.
                if (result != null)
                    return result;
            }

            // 按名称查找
            if (!string.IsNullOrEmpty(sectorName))
            {
                var blocks = manager.GetBlocks();
                foreach (var block in blocks)
                {
                    // Returns the first block whose name matches exactly. Later blocks with the
                    // same name are ignored here; QuerySectorsByName is the path that returns all
                    // of them.
                    if (block.BlockName == sectorName)
                        return block;
                }
            }

            // Reached when the id is missing, non-numeric or unknown, and no name was given or no
            // block has that name.
            return null;
        }

        /// <summary>
        /// 创建成功响应
        /// </summary>
        private JObject CreateSuccessResponse(string toolId, string message, JObject? data = null)
        {
            // The envelope shared by every success. It echoes the caller's toolId and this tool's
            // name, so the result can be matched to the call that produced it.
            var response = new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["message"] = message
            };

            // The data key is omitted when data is null, as for delete, instead of being sent as a
            // JSON null.
            if (data != null)
            {
                response["data"] = data;
            }

            return response;
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            // Same keys as the success envelope, with success false and no data, so callers can
            // branch on the success flag alone.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }
    }
}
