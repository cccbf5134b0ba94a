/*
 * Applies an add, remove or reorder request to the members of either the self-selected stock list
 * or a named block, and returns a JSON receipt. ExecuteAsync reads and validates the input and
 * turns each stocks entry into a Security. It then sends the request to the self-stock branch or
 * the block branch. Each branch takes one snapshot of the current members and passes it to a
 * Prepare helper, which computes which stocks change, resolves the anchor and may stop early with
 * a reply. The branch then applies the change and reads the new member order back.
 * CreateOperationResponse and CreateErrorResponse build every reply.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 统一板块/自选股成分股操作的 MCP 工具
    /// </summary>
    public class UpdateSectorStocksTool : AgentFunctionToolBase
    {
        /// <summary>
        /// 获取 Weldalio 上下文
        /// </summary>
        private IWeldalioContext WeldalioContext => WeldalioContextHelper.WeldalioContext;

        /// <summary>
        /// 工具名称（MCP 工具标识）
        /// </summary>
        public override string ToolName => "updateSectorStocks";

        /// <summary>
        /// 有效的 operation 值集合
        /// </summary>
        private static readonly HashSet<string> ValidOperations = new HashSet<string> { "add", "remove", "reorder" };

        /// <summary>
        /// 有效的 position 值集合
        /// </summary>
        private static readonly HashSet<string> ValidPositions = new HashSet<string> { "before", "after", "first", "last" };

        /// <summary>
        /// 执行板块/自选股成分股操作
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // The pipeline runs in this order: log, check the context, read the fields, validate,
            // parse the stocks, then branch on sectorId. Any step can return a reply early, and an
            // exception from any step ends up in the single catch below.
            LoggerAi.Step($"updateSectorStocks 入口 [toolId: {toolId}]");

            // Declared outside the try so that the catch block can still put the operation in the
            // error reply; it stays null if the failure happens before the input is read.
            string operation = null;
            try
            {
                // The context is read through WeldalioContextHelper on every access, so a context
                // that is not set yet fails here instead of failing later inside a branch.
                if (WeldalioContext == null)
                {
                    LoggerAi.Error($"WeldalioContext 未初始化 [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, null, "WeldalioContext 未初始化");
                }

                // 解析参数
                string sectorId = input["sectorId"]?.ToString()?.Trim();
                string sectorName = input["sectorName"]?.ToString()?.Trim();
                // The operation is trimmed but not lowercased, so "Add" fails the case-sensitive
                // ValidOperations check. The position on the next lines is lowercased, so "First"
                // is accepted.
                operation = input["operation"]?.ToString()?.Trim();
                // A stocks value that is not a JSON array becomes null here and is then rejected
                // by the "stocks must not be empty" check.
                JArray stocksArray = input["stocks"] as JArray;
                string position = input["position"]?.ToString()?.Trim()?.ToLowerInvariant();
                // An anchor that is given as a bare string instead of an object becomes null, so
                // before/after requests with it fail the anchor.code check.
                JObject anchorToken = input["anchor"] as JObject;

                LoggerAi.Info($"[updateSectorStocks] [toolId: {toolId}] sectorId={sectorId}, sectorName={sectorName}, operation={operation}, position={position}, stocksCount={stocksArray?.Count ?? 0}, hasAnchor={anchorToken != null}");

                // 参数校验
                JObject paramError = ValidateParameters(operation, stocksArray, sectorId, sectorName, position, anchorToken, toolId);
                // ValidateParameters reports only the first failing rule, so a request with
                // several problems needs several round trips to fix.
                if (paramError != null)
                {
                    return paramError;
                }

                // 解析 stocks
                var (securities, invalidCodes) = await ParseSecuritiesAsync(stocksArray, toolId);
                // This runs when every entry was dropped. For example, two entries with unknown
                // markets give invalidCodes ["M:1","M:2"], and the message lists both. Entries
                // with empty codes and duplicates are not listed.
                if (securities.Count == 0)
                {
                    string invalidDetail = invalidCodes.Count > 0 ? "，无效股票: " + string.Join(", ", invalidCodes) : "";
                    LoggerAi.Error($"无有效股票代码{invalidDetail} [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, operation, $"无有效股票代码{invalidDetail}");
                }

                // 分支处理：自选股 vs 板块
                if (sectorId == ManageSectorTool.SelfStockSectorId || sectorId == "0")
                {
                    // Goes to the self-stock list when sectorId equals the SelfStockSectorId
                    // constant or the literal "0". On this path sectorName is not consulted at
                    // all.
                    return await ExecuteSelfStockOperationAsync(operation, securities, invalidCodes, position, anchorToken, toolId);
                }
                else
                {
                    // Every other sectorId, including an empty one with only a name, is resolved
                    // by FindBlock: first by numeric id, then by exact name.
                    return await ExecuteSectorBlockOperation(operation, securities, invalidCodes, position, anchorToken, sectorId, sectorName, toolId);
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled further down, including exceptions from stock
                // parsing. The full exception goes to the log, but only its message goes into the
                // reply.
                LoggerAi.Error($"updateSectorStocks 执行异常 [toolId: {toolId}]: {ex}");
                return CreateErrorResponse(toolId, operation, $"执行异常: {ex.Message}");
            }
        }

        #region 自选股分支

        /// <summary>
        /// 执行自选股操作
        /// </summary>
        private async Task<JObject> ExecuteSelfStockOperationAsync(
            string operation,
            List<Security> securities,
            List<string> invalidCodes,
            string position,
            JObject anchorToken,
            string toolId)
        {
            // If this is null, nothing has been read or changed yet, so the error reply leaves
            // both the list and the request untouched.
            var stockManager = WeldalioContext.UserBusiness.SelfStockManager;
            if (stockManager == null)
            {
                LoggerAi.Error($"SelfStockManager 不可用 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "自选股服务不可用");
            }

            List<Security> existing;
            try
            {
                // The snapshot is taken once and shared by the delta computation, the anchor
                // lookup, the idempotence check and every no-op reply. A null list is treated as
                // an empty one.
                existing = stockManager.GetSecurities() ?? new List<Security>();
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"获取自选股列表异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, operation, $"获取自选股列表异常: {ex.Message}");
            }

            // The operation was already checked against ValidOperations, so one of these three
            // branches matches in normal flow.
            if (operation == "add")
            {
                return await ExecuteSelfStockAdd(stockManager, securities, invalidCodes, existing, position, anchorToken, toolId);
            }
            if (operation == "remove")
            {
                return ExecuteSelfStockRemove(stockManager, securities, invalidCodes, existing, toolId);
            }
            if (operation == "reorder")
            {
                return await ExecuteSelfStockReorder(stockManager, securities, invalidCodes, existing, position, anchorToken, toolId);
            }

            LoggerAi.Error($"无效的 operation 值: {operation} [toolId: {toolId}]");
            return CreateErrorResponse(toolId, operation, $"无效的 operation 值: {operation}，有效值: add, remove, reorder");
        }

        /// <summary>
        /// 自选股 add 操作
        /// </summary>
        private async Task<JObject> ExecuteSelfStockAdd(
            ISelfStockManager manager,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string position,
            JObject anchorToken,
            string toolId)
        {
            // errorResp carries either a real error or a no-op reply such as "all already
            // present". Both are returned unchanged.
            var (toAdd, skipped, anchor, errorResp) = await PrepareAddAsync(securities, existing, invalidCodes, position, anchorToken, "自选股", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                List<Security> orderedStocks = null;
                // Invoke runs the lambda synchronously on the UI dispatcher. The change and the
                // read-back happen in one call, so orderedStocks shows the state right after this
                // add.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    switch (position)
                    {
                        case "first":
                            // The boolean passed to AddSecurities is true for "first" and for the
                            // default case, where position is absent. So an add with no position
                            // behaves like "first" on this list.
                            manager.AddSecurities(toAdd, true);
                            break;
                        case "last":
                            manager.AddSecurities(toAdd, false);
                            break;
                        case "before":
                            // before/after have no direct insert. The stocks are appended first
                            // and then moved next to the anchor, which PrepareAddAsync has already
                            // confirmed is in the list.
                            manager.AddSecurities(toAdd, false);
                            manager.MoveSecuritiesBefore(anchor, toAdd);
                            break;
                        case "after":
                            manager.AddSecurities(toAdd, false);
                            manager.MoveSecuritiesAfter(anchor, toAdd);
                            break;
                        default:
                            manager.AddSecurities(toAdd, true);
                            break;
                    }
                    // The order is read back from the manager and not computed locally, so the
                    // reply shows what the manager actually holds.
                    orderedStocks = manager.GetSecurities();
                });
                // Covers a GetSecurities that returned null, and a dispatcher call that never
                // assigned the value, so the reply builder never sees null.
                orderedStocks = orderedStocks ?? new List<Security>();

                LoggerAi.Info($"自选股 add 成功: 新增 {toAdd.Count} 只，跳过 {skipped.Count} 只 [toolId: {toolId}]");
                // moved lists only the stocks that were new. Those already in the list, and the
                // invalid codes, are in skipped.
                return CreateOperationResponse(toolId, "add", true, toAdd, skipped, orderedStocks,
                    $"成功添加 {toAdd.Count} 只股票到自选股");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"自选股 add 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "add", $"添加股票异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 自选股 remove 操作
        /// </summary>
        private JObject ExecuteSelfStockRemove(
            ISelfStockManager manager,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string toolId)
        {
            // Only stocks that are already in the list are removed. If none are, a no-op reply
            // with success false comes back through errorResp.
            var (toRemove, skipped, errorResp) = PrepareRemove(securities, existing, invalidCodes, "自选股", "自选股中", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                List<Security> orderedStocks = null;
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    // Removal and read-back share one dispatcher call, like add, so the returned
                    // order comes after the removal.
                    manager.RemoveSecurities(toRemove);
                    orderedStocks = manager.GetSecurities();
                });
                orderedStocks = orderedStocks ?? new List<Security>();

                LoggerAi.Info($"自选股 remove 成功: 删除 {toRemove.Count} 只 [toolId: {toolId}]");
                return CreateOperationResponse(toolId, "remove", true, toRemove, skipped, orderedStocks,
                    $"成功从自选股删除 {toRemove.Count} 只股票");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"自选股 remove 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "remove", $"删除股票异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 自选股 reorder 操作
        /// </summary>
        private async Task<JObject> ExecuteSelfStockReorder(
            ISelfStockManager manager,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string position,
            JObject anchorToken,
            string toolId)
        {
            // PrepareReorderAsync may already have removed the anchor from toMove, or returned a
            // success no-op because the stocks are already in place.
            var (toMove, skipped, anchor, errorResp) = await PrepareReorderAsync(securities, existing, invalidCodes, position, anchorToken, "自选股", "自选股中", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                List<Security> orderedStocks = null;
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    switch (position)
                    {
                        case "first":
                            // first/last go through NewProtocol.SelfStock, while before/after go
                            // through the manager. Both run inside the same dispatcher call.
                            NewProtocol.SelfStock.MoveSecuritiesToBegin(toMove);
                            break;
                        case "last":
                            NewProtocol.SelfStock.MoveSecuritiesToEnd(toMove);
                            break;
                        case "before":
                            manager.MoveSecuritiesBefore(anchor, toMove);
                            break;
                        case "after":
                            manager.MoveSecuritiesAfter(anchor, toMove);
                            break;
                    }
                    // The switch has no default case. ValidateParameters requires a position for
                    // reorder and accepts only the four values, so one case always runs.
                    orderedStocks = manager.GetSecurities();
                });
                orderedStocks = orderedStocks ?? new List<Security>();

                LoggerAi.Info($"自选股 reorder 成功: 重排 {toMove.Count} 只，position={position} [toolId: {toolId}]");
                return CreateOperationResponse(toolId, "reorder", true, toMove, skipped, orderedStocks,
                    $"成功重排 {toMove.Count} 只股票");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"自选股 reorder 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "reorder", $"重排股票异常: {ex.Message}");
            }
        }

        #endregion

        #region 板块分支

        /// <summary>
        /// 执行板块操作
        /// </summary>
        private async Task<JObject> ExecuteSectorBlockOperation(
            string operation,
            List<Security> securities,
            List<string> invalidCodes,
            string position,
            JObject anchorToken,
            string sectorId,
            string sectorName,
            string toolId)
        {
            // The block manager is looked up separately from the self-stock manager, and a null
            // manager gives an error before any block lookup.
            var manager = WeldalioContext.UserBusiness.SelfBlockManager;
            if (manager == null)
            {
                LoggerAi.Error($"SelfBlockManager 不可用 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "板块管理服务不可用");
            }

            // A null result covers three cases: a non-numeric id with no name given, an unknown id
            // with no matching name, and an unmatched name.
            var block = FindBlock(manager, sectorId, sectorName, toolId);
            if (block == null)
            {
                LoggerAi.Error($"板块不存在: sectorId={sectorId}, sectorName={sectorName} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "板块不存在");
            }

            List<Security> existing;
            try
            {
                // As in the self-stock branch, this one snapshot feeds the delta, the anchor and
                // the no-op replies.
                existing = block.GetSecurities() ?? new List<Security>();
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"获取板块成分股异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, operation, $"获取板块成分股异常: {ex.Message}");
            }

            if (operation == "add")
            {
                return await ExecuteBlockAdd(block, securities, invalidCodes, existing, position, anchorToken, toolId);
            }
            if (operation == "remove")
            {
                return ExecuteBlockRemove(block, securities, invalidCodes, existing, toolId);
            }
            if (operation == "reorder")
            {
                return await ExecuteBlockReorder(block, securities, invalidCodes, existing, position, anchorToken, toolId);
            }

            LoggerAi.Error($"无效的 operation 值: {operation} [toolId: {toolId}]");
            return CreateErrorResponse(toolId, operation, $"无效的 operation 值: {operation}，有效值: add, remove, reorder");
        }

        /// <summary>
        /// 板块 add 操作
        /// </summary>
        private async Task<JObject> ExecuteBlockAdd(
            ISelfBlock block,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string position,
            JObject anchorToken,
            string toolId)
        {
            // The label "板块" only changes log and message wording. The Prepare logic is shared
            // with the self-stock branch.
            var (toAdd, skipped, anchor, errorResp) = await PrepareAddAsync(securities, existing, invalidCodes, position, anchorToken, "板块", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                // Unlike the self-stock branch, these block calls run on the calling thread
                // without the dispatcher. Every positioned case adds first, then moves.
                switch (position)
                {
                    case "first":
                        block.AddSecurities(toAdd);
                        block.MoveSecuritiesToTop(toAdd);
                        break;
                    case "last":
                        block.AddSecurities(toAdd);
                        block.MoveSecuritiesToBottom(toAdd);
                        break;
                    case "before":
                        block.AddSecurities(toAdd);
                        // Anchor moves go through BlockStockManager.current using the block's id,
                        // not through the ISelfBlock itself.
                        BlockStockManager.current.MoveSecuritiesBefore(block.Block.id, anchor, toAdd);
                        break;
                    case "after":
                        block.AddSecurities(toAdd);
                        BlockStockManager.current.MoveSecuritiesAfter(block.Block.id, anchor, toAdd);
                        break;
                    // With no position, the stocks are only added and not moved, unlike the
                    // self-stock default, which adds at the front.
                    default:
                        block.AddSecurities(toAdd);
                        break;
                }

                // NotifyUpdate is called once after the whole change and before the read-back. The
                // self-stock branch makes no such call.
                BlockStockManager.current.NotifyUpdate();
                var orderedStocks = block.GetSecurities() ?? new List<Security>();

                LoggerAi.Info($"板块 add 成功: 新增 {toAdd.Count} 只，position={position} [toolId: {toolId}]");
                return CreateOperationResponse(toolId, "add", true, toAdd, skipped, orderedStocks,
                    $"成功添加 {toAdd.Count} 只股票到板块 {block.Block.name}");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"板块 add 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "add", $"添加股票异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 板块 remove 操作
        /// </summary>
        private JObject ExecuteBlockRemove(
            ISelfBlock block,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string toolId)
        {
            // The location label "板块内" is used in the no-op message, for example "3 只不在板块内或无效".
            var (toRemove, skipped, errorResp) = PrepareRemove(securities, existing, invalidCodes, "板块", "板块内", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                // The block's own DeleteSecurities does the removal, followed by a single
                // NotifyUpdate.
                block.DeleteSecurities(toRemove);
                BlockStockManager.current.NotifyUpdate();
                var orderedStocks = block.GetSecurities() ?? new List<Security>();

                LoggerAi.Info($"板块 remove 成功: 删除 {toRemove.Count} 只 [toolId: {toolId}]");
                return CreateOperationResponse(toolId, "remove", true, toRemove, skipped, orderedStocks,
                    $"成功从板块 {block.Block.name} 删除 {toRemove.Count} 只股票");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"板块 remove 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "remove", $"删除股票异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 板块 reorder 操作
        /// </summary>
        private async Task<JObject> ExecuteBlockReorder(
            ISelfBlock block,
            List<Security> securities,
            List<string> invalidCodes,
            List<Security> existing,
            string position,
            JObject anchorToken,
            string toolId)
        {
            var (toMove, skipped, anchor, errorResp) = await PrepareReorderAsync(securities, existing, invalidCodes, position, anchorToken, "板块", "板块内", toolId);
            if (errorResp != null) return errorResp;

            try
            {
                // No default case is needed: a reorder always has one of the four validated
                // positions.
                switch (position)
                {
                    case "first":
                        block.MoveSecuritiesToTop(toMove);
                        break;
                    case "last":
                        block.MoveSecuritiesToBottom(toMove);
                        break;
                    case "before":
                        BlockStockManager.current.MoveSecuritiesBefore(block.Block.id, anchor, toMove);
                        break;
                    case "after":
                        BlockStockManager.current.MoveSecuritiesAfter(block.Block.id, anchor, toMove);
                        break;
                }

                // The order is read back after notifying, so the reply shows the block's order
                // after the move.
                BlockStockManager.current.NotifyUpdate();
                var orderedStocks = block.GetSecurities() ?? new List<Security>();

                LoggerAi.Info($"板块 reorder 成功: 重排 {toMove.Count} 只，position={position} [toolId: {toolId}]");
                return CreateOperationResponse(toolId, "reorder", true, toMove, skipped, orderedStocks,
                    $"成功重排 {toMove.Count} 只股票");
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"板块 reorder 异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, "reorder", $"重排股票异常: {ex.Message}");
            }
        }

        #endregion

        #region 准备函数

        /// <summary>
        /// 计算 delta：按 HashSet 成员关系将输入 securities 分为主目标集与 skipped
        /// </summary>
        private static (List<Security> found, List<string> skipped) ComputeDelta(
            List<Security> securities,
            List<Security> existing,
            List<string> invalidCodes,
            bool includeInExisting)
        {
            // Membership relies on Security's own equality and hash code, while the parser and
            // reorder code compare ToString keys. Example: securities [A,B,C] and existing [B]
            // give found [A,C] and skipped ["B"] for add, or found [B] and skipped ["A","C"] for
            // remove/reorder.
            var existingSet = new HashSet<Security>(existing);
            List<Security> found;
            List<string> skipped;
            if (includeInExisting)
            {
                found = securities.Where(s => existingSet.Contains(s)).ToList();
                skipped = securities.Where(s => !existingSet.Contains(s)).Select(s => s.ToString()).ToList();
            }
            else
            {
                found = securities.Where(s => !existingSet.Contains(s)).ToList();
                skipped = securities.Where(s => existingSet.Contains(s)).Select(s => s.ToString()).ToList();
            }
            // The invalid codes are appended after the stocks skipped by membership, so the
            // skipped list reads in-input skips first, then unparsable entries.
            skipped.AddRange(invalidCodes);
            return (found, skipped);
        }

        /// <summary>
        /// add 准备：剔除已存在股票；position=before/after 时解析锚点
        /// </summary>
        private async Task<(List<Security> toAdd, List<string> skipped, Security anchor, JObject error)> PrepareAddAsync(
            List<Security> securities,
            List<Security> existing,
            List<string> invalidCodes,
            string position,
            JObject anchorToken,
            string targetLabel,
            string toolId)
        {
            // With includeInExisting false, only stocks not yet present are kept. Example: input
            // [A,B] and existing [B,C] give toAdd [A] and skipped ["B"].
            var (toAdd, skipped) = ComputeDelta(securities, existing, invalidCodes, false);
            if (toAdd.Count == 0)
            {
                LoggerAi.Info($"{targetLabel} add 全部跳过(已存在) [toolId: {toolId}]");
                // The no-op reply reports success false, an empty moved list and the unchanged
                // snapshot as orderedStocks.
                var noop = CreateOperationResponse(toolId, "add", false,
                    new List<Security>(), skipped, existing,
                    $"无新增股票，{skipped.Count} 只已存在或无效");
                return (toAdd, skipped, null, noop);
            }

            Security anchor = null;
            // Only before/after need an anchor. For first, last or no position, anchor stays null,
            // and the branches do not use it then.
            if (position == "before" || position == "after")
            {
                var (anc, anchorError) = await ParseAnchorAsync(anchorToken, existing, "add", toolId);
                if (anchorError != null) return (toAdd, skipped, null, anchorError);
                anchor = anc;
            }
            return (toAdd, skipped, anchor, null);
        }

        /// <summary>
        /// remove 准备：取交集，空则返回 noop 回执
        /// </summary>
        private (List<Security> toRemove, List<string> skipped, JObject error) PrepareRemove(
            List<Security> securities,
            List<Security> existing,
            List<string> invalidCodes,
            string targetLabel,
            string targetLocLabel,
            string toolId)
        {
            // remove keeps the intersection. Example: input [A,B] and existing [B,C] give toRemove
            // [B], and "A" is skipped.
            var (toRemove, skipped) = ComputeDelta(securities, existing, invalidCodes, true);
            if (toRemove.Count == 0)
            {
                LoggerAi.Info($"{targetLabel} remove 全部跳过(不在{targetLocLabel}) [toolId: {toolId}]");
                var noop = CreateOperationResponse(toolId, "remove", false,
                    new List<Security>(), skipped, existing,
                    $"无可删除股票，{skipped.Count} 只不在{targetLocLabel}或无效");
                return (toRemove, skipped, noop);
            }
            return (toRemove, skipped, null);
        }

        /// <summary>
        /// reorder 准备：取交集 + 锚点剔除 + 空集/锚点清空/幂等各返 noop 回执；非空集主路径
        /// </summary>
        private async Task<(List<Security> toMove, List<string> skipped, Security anchor, JObject error)> PrepareReorderAsync(
            List<Security> securities,
            List<Security> existing,
            List<string> invalidCodes,
            string position,
            JObject anchorToken,
            string targetLabel,
            string targetLocLabel,
            string toolId)
        {
            // reorder also uses the intersection, so stocks that are not in the target are skipped
            // instead of being added.
            var (toMove, skipped) = ComputeDelta(securities, existing, invalidCodes, true);
            if (toMove.Count == 0)
            {
                LoggerAi.Info($"{targetLabel} reorder 无有效股票 [toolId: {toolId}]");
                var noop = CreateOperationResponse(toolId, "reorder", false,
                    new List<Security>(), skipped, existing,
                    $"无可重排股票，{skipped.Count} 只不在{targetLocLabel}或无效");
                return (toMove, skipped, null, noop);
            }

            Security anchor = null;
            // The anchor check passes only when the anchor is itself in existing, so it may appear
            // in toMove and has to be filtered out.
            if (position == "before" || position == "after")
            {
                // 先解析锚点；若锚点在移动集中则剔除，避免无意义重排
                var (anc, anchorError) = await ParseAnchorAsync(anchorToken, existing, "reorder", toolId);
                if (anchorError != null) return (toMove, skipped, null, anchorError);
                anchor = anc;
                string anchorKey = anchor.ToString();
                int removed = toMove.Count;
                // The filter compares ToString keys. Example: toMove [A,B] with anchor B gives
                // [A], and the log reports one removal.
                toMove = toMove.Where(s => s.ToString() != anchorKey).ToList();
                if (toMove.Count < removed)
                {
                    LoggerAi.Info($"{targetLabel} reorder 剔除移动集中的 anchor: 剔除 {removed - toMove.Count} 只 [toolId: {toolId}]");
                }
                if (toMove.Count == 0)
                {
                    LoggerAi.Info($"{targetLabel} reorder 移动集与锚点相同，无需重排 [toolId: {toolId}]");
                    // Unlike the empty-intersection case, this no-op reports success true, because
                    // the request is already satisfied: moving a stock next to itself changes
                    // nothing.
                    var noop = CreateOperationResponse(toolId, "reorder", true,
                        new List<Security>(), skipped, existing,
                        $"移动集与锚点相同，无需重排");
                    return (toMove, skipped, null, noop);
                }
            }
            else if (existing.Count == 0)
            {
                // 目标为空时无法执行 first/last 重排，提前拒绝
                return (toMove, skipped, null, CreateErrorResponse(toolId, "reorder", $"{targetLabel}为空，无法执行 first/last 重排"));
            }

            // When the stocks already sit at the target in the given order, nothing is called and
            // a success no-op is returned, so repeated requests cause no extra updates.
            if (IsAlreadyAtTarget(existing, toMove, anchor, position))
            {
                LoggerAi.Info($"{targetLabel} reorder 幂等，股票已在目标位置 [toolId: {toolId}]");
                var noop = CreateOperationResponse(toolId, "reorder", true,
                    new List<Security>(), skipped, existing, "股票已在目标位置，无需重排");
                return (toMove, skipped, null, noop);
            }

            // The main path: toMove is not empty, does not contain the anchor, and the anchor is
            // set only for before/after.
            return (toMove, skipped, anchor, null);
        }

        #endregion

        #region 工具函数

        /// <summary>
        /// 校验输入参数
        /// </summary>
        private JObject ValidateParameters(
            string operation,
            JArray stocksArray,
            string sectorId,
            string sectorName,
            string position,
            JObject anchorToken,
            string toolId)
        {
            // The checks run in a fixed order: operation present, operation known, stocks present,
            // sector given, position known, reorder has a position, and before/after have
            // anchor.code.
            if (string.IsNullOrEmpty(operation))
            {
                LoggerAi.Error($"参数不完整，缺少: operation [toolId: {toolId}]");
                return CreateErrorResponse(toolId, null, "参数不完整，缺少: operation，有效值: add, remove, reorder");
            }

            // The HashSet uses the default case-sensitive comparer, and operation is not
            // lowercased, so the value must match exactly.
            if (!ValidOperations.Contains(operation))
            {
                LoggerAi.Error($"无效的 operation 值: {operation} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, $"无效的 operation 值: {operation}，有效值: add, remove, reorder");
            }

            // Only an empty array is rejected here. An array whose entries all turn out invalid is
            // caught later, after parsing.
            if (stocksArray == null || stocksArray.Count == 0)
            {
                LoggerAi.Error($"stocks 参数不能为空 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "stocks 参数不能为空");
            }

            // Either field is enough. Whether the value actually resolves is checked later by the
            // branch.
            if (string.IsNullOrEmpty(sectorId) && string.IsNullOrEmpty(sectorName))
            {
                LoggerAi.Error($"sectorId 或 sectorName 至少需要提供一个 [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "sectorId 或 sectorName 至少需要提供一个");
            }

            // An empty position is allowed here, which add uses for its default placement, but the
            // next check rejects it for reorder.
            if (!string.IsNullOrEmpty(position) && !ValidPositions.Contains(position))
            {
                LoggerAi.Error($"无效的 position 值: {position} [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, $"无效的 position 值: {position}，有效值: before, after, first, last");
            }

            if (operation == "reorder" && string.IsNullOrEmpty(position))
            {
                LoggerAi.Error($"reorder 操作必须提供 position [toolId: {toolId}]");
                return CreateErrorResponse(toolId, operation, "reorder 操作必须提供 position（before/after/first/last）");
            }

            // before/after 时校验锚点代码存在
            if (position == "before" || position == "after")
            {
                // Only the presence of the code is checked here. Whether it resolves to a Security
                // in the target is decided later in ParseAnchorAsync.
                string anchorCode = anchorToken?["code"]?.ToString()?.Trim();
                if (string.IsNullOrEmpty(anchorCode))
                {
                    LoggerAi.Error($"position={position} 需要提供 anchor.code [toolId: {toolId}]");
                    return CreateErrorResponse(toolId, operation, $"position={position} 时必须提供 anchor.code");
                }
            }

            return null;
        }

        /// <summary>
        /// 根据 sectorId 或 sectorName 查找板块
        /// </summary>
        private ISelfBlock FindBlock(ISelfBlockManager manager, string sectorId, string sectorName, string toolId)
        {
            // 优先按 sectorId 查找
            if (!string.IsNullOrEmpty(sectorId) && int.TryParse(sectorId, out int blockId))
            {
                // The lookup passes a Block built from the parsed id with an empty name. A miss
                // falls through to the name search instead of failing.
                var block = manager.GetSelfBlock(new Block(blockId, ""));
                if (block != null)
                {
                    return block;
                }
            }

            // 按 sectorName 查找
            if (!string.IsNullOrEmpty(sectorName))
            {
                // Names are compared exactly, with case and no trimming of the block name, and the
                // first matching block wins.
                foreach (var block in manager.GetBlocks())
                {
                    if (block.Block.name == sectorName)
                    {
                        return block;
                    }
                }
            }

            // Returned when neither the id nor the name matched.
            return null;
        }

        /// <summary>
        /// 解析 stocks 数组为 Security 列表
        /// </summary>
        private async Task<(List<Security> securities, List<string> invalidCodes)> ParseSecuritiesAsync(JArray stocksArray, string toolId)
        {
            // invalidCodes collects the entries that could not be parsed, while seen drops entries
            // that resolve to the same ToString key.
            var securities = new List<Security>();
            var invalidCodes = new List<string>();
            var seen = new HashSet<string>();

            foreach (var stockToken in stocksArray)
            {
                // Each element is read as an object with code and market fields, and both are
                // trimmed.
                string code = stockToken["code"]?.ToString()?.Trim();
                string marketStr = stockToken["market"]?.ToString()?.Trim();

                // An entry with an empty code is dropped silently and is not reported in skipped.
                if (string.IsNullOrEmpty(code))
                {
                    LoggerAi.Info($"跳过无效股票项：code 为空 [toolId: {toolId}]");
                    continue;
                }

                Security security;
                if (!string.IsNullOrEmpty(marketStr))
                {
                    // An explicit market is parsed directly. An entry without a market goes
                    // through an awaited service lookup, one entry at a time.
                    security = ParseSecurityWithMarket(code, marketStr, toolId);
                }
                else
                {
                    // 无 market，尝试推断
                    security = await InferMarketAsync(code, toolId);
                }

                // The key shows what the caller sent. Market M with code 123 gives "M:123", and a
                // code alone gives "123".
                if (Security.IsNullOrBad(security))
                {
                    string invalidKey = string.IsNullOrEmpty(marketStr) ? code : $"{marketStr}:{code}";
                    invalidCodes.Add(invalidKey);
                    LoggerAi.Info($"跳过无效股票: {code}, market={marketStr} [toolId: {toolId}]");
                    continue;
                }

                string secKey = security.ToString();
                // Duplicates are judged after market resolution, so the same code sent once with a
                // market and once without collapses to one entry if both resolve alike.
                if (!seen.Add(secKey))
                {
                    LoggerAi.Info($"跳过重复股票: {code}, market={security.Market.ToString()} [toolId: {toolId}]");
                    continue;
                }

                securities.Add(security);
            }

            return (securities, invalidCodes);
        }

        /// <summary>
        /// 解析锚点股票（无 market 时先在目标中按代码匹配）
        /// </summary>
        private async Task<(Security security, JObject error)> ParseAnchorAsync(JObject anchorToken, List<Security> existing, string operation, string toolId)
        {
            // This is rechecked here even though validation already required anchor.code, because
            // this method is reached directly from the Prepare helpers.
            if (anchorToken == null)
            {
                return (null, CreateErrorResponse(toolId, operation, "anchor 不能为空"));
            }

            string code = anchorToken["code"]?.ToString()?.Trim();
            string marketStr = anchorToken["market"]?.ToString()?.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return (null, CreateErrorResponse(toolId, operation, "anchor.code 不能为空"));
            }

            Security anchor = null;

            // 有 market 直接解析
            if (!string.IsNullOrEmpty(marketStr))
            {
                // With an explicit market, the anchor never consults the snapshot. It must still
                // pass the containment check below.
                anchor = ParseSecurityWithMarket(code, marketStr, toolId);
            }
            else
            {
                // 按代码在目标中匹配，失败再推断
                anchor = existing.FirstOrDefault(s => s.Code.ToString() == code);
                // Without a market, the first member whose code text matches wins. Only when none
                // matches is the market looked up through the service.
                if (anchor == null || Security.IsNullOrBad(anchor))
                {
                    anchor = await InferMarketAsync(code, toolId);
                }
            }

            // A bad result from either path ends here with an error naming the raw code.
            if (Security.IsNullOrBad(anchor))
            {
                LoggerAi.Error($"锚点股票无效: code={code}, market={marketStr} [toolId: {toolId}]");
                return (null, CreateErrorResponse(toolId, operation, $"锚点股票无效: {code}"));
            }

            // 校验锚点是否在目标中
            var existingSet = new HashSet<Security>(existing);
            // Containment uses Security equality. An anchor that parses but is not a member is
            // rejected, so the move calls always get an anchor that is in the list.
            if (!existingSet.Contains(anchor))
            {
                LoggerAi.Error($"锚点不在目标板块内: {anchor} [toolId: {toolId}]");
                return (null, CreateErrorResponse(toolId, operation, $"锚点不在目标板块内: {anchor}"));
            }

            return (anchor, null);
        }

        /// <summary>
        /// 检查股票集合是否已在目标位置（幂等判定），按 position 逐个比对。
        /// </summary>
        private static bool IsAlreadyAtTarget(List<Security> existing, List<Security> toMove, Security anchor, string position)
        {
            // An empty move set counts as already placed.
            if (toMove.Count == 0)
            {
                return true;
            }

            // 统一转字符串 key 比对
            List<string> existingKeys = existing.Select(s => s.ToString()).ToList();
            // Keys keep toMove's input order, so the stocks count as in place only if they are
            // contiguous and in that same order.
            List<string> moveKeys = toMove.Select(s => s.ToString()).ToList();

            // A position outside the four values falls to the default and is never treated as in
            // place.
            switch (position)
            {
                case "after":
                    // Example: existing [A,B,C,D] with anchor B and move [C,D] checks indexes 2
                    // and 3, both match, so the result is true. Move [D,C] gives false.
                    int anchorIdx = existingKeys.IndexOf(anchor.ToString());
                    if (anchorIdx < 0) return false;
                    for (int i = 0; i < moveKeys.Count; i++)
                    {
                        int idx = anchorIdx + 1 + i;
                        if (idx >= existingKeys.Count || existingKeys[idx] != moveKeys[i])
                            return false;
                    }
                    return true;
                case "before":
                    int anchorIdx2 = existingKeys.IndexOf(anchor.ToString());
                    if (anchorIdx2 < 0) return false;
                    // Example: existing [A,B,C,D] with anchor D and move [B,C] gives a start of
                    // 3-2=1, and indexes 1 and 2 match. A start below zero means there is no room.
                    int startIdx = anchorIdx2 - moveKeys.Count;
                    if (startIdx < 0) return false;
                    for (int i = 0; i < moveKeys.Count; i++)
                    {
                        if (existingKeys[startIdx + i] != moveKeys[i])
                            return false;
                    }
                    return true;
                case "first":
                    // Compares the head of existing with moveKeys. toMove is a subset of existing,
                    // so its count does not exceed existing's.
                    for (int i = 0; i < moveKeys.Count; i++)
                    {
                        if (existingKeys[i] != moveKeys[i])
                            return false;
                    }
                    return true;
                case "last":
                    // Example: four members and two to move give a start of 2, so the check
                    // compares indexes 2 and 3.
                    int startIdx2 = existingKeys.Count - moveKeys.Count;
                    if (startIdx2 < 0) return false;
                    for (int i = 0; i < moveKeys.Count; i++)
                    {
                        if (existingKeys[startIdx2 + i] != moveKeys[i])
                            return false;
                    }
                    return true;
                default:
                    // Reached only when position is none of the four values.
                    return false;
            }
        }

        /// <summary>
        /// 解析股票（带市场参数）
        /// </summary>
        private Security ParseSecurityWithMarket(string code, string marketStr, string toolId)
        {
            try
            {
                // Market.Parse may throw on unknown text, and the catch below turns that into
                // BadSecurity.
                var market = Market.Parse(marketStr);
                // 检查市场是否有效
                if (market.ParentOldId > 0 || (market.OldIdOrNewMarket.Length == 4 && market.OldIdOrNewMarket[0] == 'U'))
                {
                    // A Security is built only for a market whose ParentOldId is positive, or
                    // whose OldIdOrNewMarket is four characters starting with 'U'. Anything else
                    // is treated as bad.
                    return new Security(market, code);
                }
                else
                {
                    // Returning BadSecurity instead of null lets callers use Security.IsNullOrBad
                    // as their only check.
                    return Security.BadSecurity;
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"解析市场失败: code={code}, market={marketStr} [toolId: {toolId}]: {ex.Message}");
                return Security.BadSecurity;
            }
        }

        /// <summary>
        /// 推断股票市场
        /// </summary>
        private async Task<Security> InferMarketAsync(string code, string toolId)
        {
            try
            {
                // 使用 SecurityService 进行推断
                var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                // The service is called with the market argument "-1" and the code. Any null or
                // bad result becomes BadSecurity.
                if (!Security.IsNullOrBad(security))
                {
                    return security;
                }

                LoggerAi.Info($"无法推断股票市场: {code} [toolId: {toolId}]");
                return Security.BadSecurity;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"推断市场异常: code={code} [toolId: {toolId}]: {ex.Message}");
                // A lookup exception is logged and treated as an unknown code, so one failing
                // entry does not stop the other entries from being parsed.
                return Security.BadSecurity;
            }
        }

        /// <summary>
        /// 创建操作响应
        /// </summary>
        private JObject CreateOperationResponse(
            string toolId,
            string operation,
            bool success,
            List<Security> moved,
            List<string> skipped,
            List<Security> orderedStocks,
            string message)
        {
            // Every success or no-op reply carries the full member list with a 1-based order; for
            // example, [X,Y] gives order 1 for X and 2 for Y. moved holds market and code objects,
            // and skipped holds plain strings.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["operation"] = operation,
                ["success"] = success,
                ["message"] = message,
                ["moved"] = new JArray(moved.Select(s => new JObject
                {
                    ["market"] = s.Market.ToString(),
                    ["code"] = s.Code.ToString()
                })),
                ["skipped"] = new JArray(skipped),
                ["orderedStocks"] = new JArray(orderedStocks.Select((s, i) => new JObject
                {
                    ["order"] = i + 1,
                    ["market"] = s.Market.ToString(),
                    ["code"] = s.Code.ToString()
                }))
            };
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string operation, string message)
        {
            // Error replies always have success false and carry no moved, skipped or orderedStocks
            // fields. A null operation is written as JSON null.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["operation"] = operation,
                ["success"] = false,
                ["message"] = message
            };
        }

        #endregion
    }
}
