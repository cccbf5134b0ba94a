/*
 * Runs the manageDividerLine agent tool, which adds, deletes or queries divider lines stored per
 * block through DividerLineRepository. ExecuteAsync reads and checks the JSON input, maps a block
 * id of 0 to the favourites block id, and hands off to one add, delete or query routine. Add and
 * delete first resolve a security in one of three ways: from a 1-based row in the block's security
 * list, from a code matched inside that block, or from a code plus market checked by
 * StockValidationHelper. They then write to the repository and read it back to confirm the change.
 * Every failure comes back as a JSON object with success false rather than as an exception, and
 * query results carry each line's current row number in the block.
 */
using System;
using Weldalio.Sdk.StockNameQuery;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Context;
using Weldalio.Util;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 分割线管理工具 - 添加、删除、查询分割线
    /// </summary>
    public class ManageDividerLineTool : AgentFunctionToolBase
    {
        /// <summary>
        /// The name the agent uses to call this tool; it is also echoed as toolName in every error
        /// response.
        /// </summary>
        public override string ToolName => "manageDividerLine";

        /// <summary>
        /// 工具执行入口
        /// </summary>
        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"manageDividerLine 入口 [toolId: {toolId}]");
            try
            {
                // 1. 参数提取
                string blockId = input["blockId"]?.ToString()?.Trim();
                // action is lower-cased so that "ADD" or "Query" are accepted; blockId, code,
                // market and dividerId are only trimmed, never case-folded.
                string action = input["action"]?.ToString()?.Trim()?.ToLower();
                string code = input["code"]?.ToString()?.Trim();
                string market = input["market"]?.ToString()?.Trim();
                string dividerId = input["dividerId"]?.ToString()?.Trim();
                // A missing lineNumber becomes 0, which add treats as "no row given"; negative
                // numbers behave the same way because add only acts on lineNumber > 0.
                int lineNumber = input["lineNumber"]?.ToObject<int>() ?? 0;

                // 2. 参数校验
                if (string.IsNullOrEmpty(blockId))
                    return CreateErrorResponse(toolId, "参数不完整，缺少: blockId");
                // Both checks use IsNullOrEmpty after trimming, so a value of only spaces also
                // counts as missing.
                if (string.IsNullOrEmpty(action))
                    return CreateErrorResponse(toolId, "参数不完整，缺少: action");

                // Only these three actions reach the dispatch below, compared after lower-casing.
                if (!new[] { "add", "delete", "query" }.Contains(action))
                    return CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: add, delete, query");

                LoggerAi.Info($"[manageDividerLine] [toolId: {toolId}] action={action}, blockId={blockId}, code={code}, lineNumber={lineNumber}, dividerId={dividerId}");

                // 3. 标准化 blockId (我的自选 ID 统一为 110)
                string storageBlockId = NormalizeBlockId(blockId);

                // 4. 路由到 action
                return action switch
                {
                    "add" => await ExecuteAddAsync(storageBlockId, code, lineNumber, market, input, toolId),
                    "delete" => await ExecuteDeleteAsync(storageBlockId, dividerId, code, market, toolId),
                    "query" => ExecuteQuery(storageBlockId, dividerId, toolId),
                    _ => CreateErrorResponse(toolId, $"未知操作: {action}")
                };
            }
            catch (Exception ex)
            {
                // Any exception escaping the routines, including ones from awaited lookups or from
                // the repository load in query, is logged and turned into an error response, so
                // the tool does not throw to its caller.
                LoggerAi.Error($"manageDividerLine 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 添加分割线
        /// </summary>
        private async Task<JObject> ExecuteAddAsync(string storageBlockId, string code, int lineNumber,
            string market, JObject input, string toolId)
        {
            // Set only when the code is resolved through StockValidationHelper; on the other paths
            // the name is looked up after the security is known.
            string searchedName = null;

            // 1. 解析证券索引
            Security securityIndex;
            // A positive row number wins over code: with lineNumber 3 and a code both given, the
            // third security of the block is used and the code is ignored.
            if (lineNumber > 0)
            {
                // Row 3 maps to index 2 of the block's list; a row past the end, an empty block or
                // a failed lookup all yield BadSecurity, which the check below rejects.
                securityIndex = GetSecurityByLineNumber(storageBlockId, lineNumber);
                if (Security.IsNullOrBad(securityIndex))
                    return CreateErrorResponse(toolId, $"无效的行号: {lineNumber}，该板块证券数量不足");
                LoggerAi.Info($"[manageDividerLine] 通过行号定位证券 [toolId: {toolId}]: lineNumber={lineNumber}, security={securityIndex}");
            }
            else if (!string.IsNullOrEmpty(code))
            {
                // With a market, the code is validated by search and need not be in the block;
                // without one, it must already appear in the block's list.
                if (!string.IsNullOrEmpty(market))
                {
                    // On failure, the validation's candidate stocks are passed back in the error
                    // so the caller can retry with one of them.
                    StockValidationResult validation = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                    if (!validation.IsValid)
                    {
                        LoggerAi.Error($"[manageDividerLine] [toolId: {toolId}] {validation.ErrorMessage}");
                        return CreateErrorResponse(toolId, validation.ErrorMessage, validation.Candidates);
                    }
                    // The security is built from the code and market the validation returns, not
                    // from the raw input strings.
                    securityIndex = new Security(Market.Parse(validation.Market), validation.Code);
                    searchedName = validation.Name;
                }
                else
                {
                    // Matches the code case-insensitively against the block's securities; a code
                    // not held in the block gives BadSecurity.
                    securityIndex = GetSecurityFromContext(code, storageBlockId);
                    if (Security.IsNullOrBad(securityIndex))
                        return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                }

                LoggerAi.Info($"[manageDividerLine] 通过代码定位证券 [toolId: {toolId}]: code={code}, security={securityIndex}");
            }
            else
            {
                // Reached when lineNumber is 0 or less and code is empty.
                return CreateErrorResponse(toolId, "add 操作需要提供: lineNumber 或 code");
            }

            // Name lookup falls back in order: the validation result, the name cache, then an
            // async lookup; if all come back empty, the response sends an empty string.
            string stockName = searchedName;
            if (string.IsNullOrEmpty(stockName))
            {
                stockName = StockNameCache.instance.GetStockNameByType(securityIndex, StockNameType.SecurityName);
                if (string.IsNullOrEmpty(stockName))
                    stockName = await CommonUtils.GetStockNameAsync(securityIndex);
            }

            // 2. 读取可选参数
            string lineType = input["lineType"]?.ToString()?.Trim() ?? "0";
            // Like lineType above, these take their defaults (width 1.0, opacity 1.0, color
            // yellow6, empty label) only when the key is absent; a value that is present is used
            // as given.
            double lineWidth = input["lineWidth"]?.ToObject<double>() ?? 1.0;
            double opacity = input["opacity"]?.ToObject<double>() ?? 1.0;
            string color = input["color"]?.ToString()?.Trim() ?? "yellow6";
            string label = input["label"]?.ToString()?.Trim() ?? "";

            // 3. 校验可选参数
            if (!int.TryParse(lineType, out int dashLineType) || dashLineType < 0 || dashLineType > 2)
                return CreateErrorResponse(toolId, "无效的 lineType，有效值: 0=实线, 1=虚线段, 2=虚线点");
            // Range checks are inclusive: lineWidth 1 and 4 pass while 0.5 or 4.5 fail; lineType
            // must parse to 0, 1 or 2, so "3", "dash" or an empty string fail; color is not
            // checked.
            if (lineWidth < 1 || lineWidth > 4)
                return CreateErrorResponse(toolId, "无效的 lineWidth，有效范围: 1-4");
            // Opacity 0 is accepted as well as 1.
            if (opacity < 0 || opacity > 1)
                return CreateErrorResponse(toolId, "无效的 opacity，有效范围: 0-1");

            // 4. 构建 DividerLineData
            var newItem = new DividerLineData
            {
                SecurityCode = securityIndex.Code.ToString(),
                Market = securityIndex.Market.ToString(),
                BrushKey = color,
                Opacity = opacity,
                DashLineType = dashLineType,
                LineWidth = lineWidth,
                Label = label
            };

            // 5. 检查是否已存在（静默覆盖 + overwritten 标记）
            var existing = DividerLineRepository.Get(storageBlockId, newItem.Id);
            // A line already stored under newItem.Id in this block is replaced rather than
            // rejected; its old settings stay in existing so the log and the response can report
            // them.
            bool wasOverwritten = existing != null;
            if (wasOverwritten)
            {
                LoggerAi.Info($"[manageDividerLine] 覆盖已存在分割线 [toolId: {toolId}]: {storageBlockId}/{newItem.Id}, " +
                              $"旧线 label={existing.Label}, color={existing.BrushKey}, lineType={existing.DashLineType}, " +
                              $"lineWidth={existing.LineWidth}, opacity={existing.Opacity}");
            }

            // 6. 写入分割线
            try
            {
                // Only IO and access errors become an error response here; any other exception
                // reaches the outer catch in ExecuteAsync.
                DividerLineRepository.Add(storageBlockId, newItem);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                LoggerAi.Error($"[manageDividerLine] 分割线写入失败（文件锁冲突） [toolId: {toolId}]: {storageBlockId}/{newItem.Id}, error={ex.Message}");
                return CreateErrorResponse(toolId, $"分割线写入失败（文件锁冲突）：{ex.Message}");
            }

            // Reading back after Add confirms the line can be found again; if it cannot, the tool
            // reports failure even though Add did not throw.
            var verifyItem = DividerLineRepository.Get(storageBlockId, newItem.Id);
            if (verifyItem == null)
            {
                LoggerAi.Error($"[manageDividerLine] 分割线写入后校验失败 [toolId: {toolId}]: {storageBlockId}/{newItem.Id}");
                return CreateErrorResponse(toolId, "分割线写入后校验失败，可能未持久化");
            }

            LoggerAi.Info($"添加分割线成功 [toolId: {toolId}]: {storageBlockId}/{newItem.Id}, overwritten={wasOverwritten}");

            // The reported lineNumber is the caller's row if one was given; otherwise it is the
            // security's current 1-based row in the block, or 0 when a code validated through
            // market is not in the block.
            var data = new JObject
            {
                ["blockId"] = storageBlockId,
                ["dividerId"] = newItem.Id,
                ["code"] = newItem.SecurityCode,
                ["market"] = newItem.Market,
                ["name"] = stockName ?? "",
                ["lineNumber"] = lineNumber > 0 ? lineNumber : FindLineNumberBySecurity(storageBlockId, securityIndex)
            };
            if (wasOverwritten)
            {
                data["overwritten"] = true;
                // existing is non-null here because wasOverwritten was derived from it.
                data["message"] = $"该股票已有分割线，已覆盖。原线: label={existing!.Label}, color={existing.BrushKey}, lineType={existing.DashLineType}, lineWidth={existing.LineWidth}, opacity={existing.Opacity}";
            }

            // Unlike error and query responses, this success object has no tool_id field.
            return new JObject
            {
                ["success"] = true,
                ["dividerId"] = newItem.Id,
                ["data"] = data
            };
        }

        /// <summary>
        /// 删除分割线
        /// </summary>
        private async Task<JObject> ExecuteDeleteAsync(string storageBlockId, string dividerId,
            string code, string market, string toolId)
        {
            // 1. 解析 dividerId
            if (string.IsNullOrEmpty(dividerId))
            {
                // dividerId takes priority; code is consulted only when dividerId is absent.
                if (string.IsNullOrEmpty(code))
                    return CreateErrorResponse(toolId, "delete 操作需要提供: dividerId 或 code");

                // 构造 dividerId
                if (!string.IsNullOrEmpty(market))
                {
                    // 模型可能传坏的 market，先查询校验再删除
                    StockValidationResult validation = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                    if (!validation.IsValid)
                    {
                        LoggerAi.Error($"[manageDividerLine] [toolId: {toolId}] {validation.ErrorMessage}");
                        return CreateErrorResponse(toolId, validation.ErrorMessage, validation.Candidates);
                    }
                    // The id is formed as code_market from the validated values, so code X with
                    // market M gives "X_M"; the line is found only if the repository stored it
                    // under that same form.
                    dividerId = $"{validation.Code}_{validation.Market}";
                }
                else
                {
                    // 从 storageBlockId 对应的板块中解析证券，与 add/query 保持一致
                    Security securityIndex = GetSecurityFromContext(code, storageBlockId);
                    if (Security.IsNullOrBad(securityIndex))
                        return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                    // Uses the Code and Market string forms of the block's own security, giving
                    // the same code_market shape as the branch above.
                    dividerId = $"{securityIndex.Code}_{securityIndex.Market}";
                }
            }

            // 2. 检查是否存在（幂等性：不存在时直接返回成功）
            var toDelete = DividerLineRepository.Get(storageBlockId, dividerId);
            // A missing line counts as success, so deleting twice gives the same result; that
            // response carries a message but no data field.
            if (toDelete == null)
            {
                return new JObject
                {
                    ["success"] = true,
                    ["message"] = "分割线不存在或已删除",
                    ["dividerId"] = dividerId
                };
            }

            // 3. 删除分割线（带文件锁冲突检测）
            try
            {
                // As with add, only IO and access errors are caught here; other exceptions go to
                // the outer catch.
                DividerLineRepository.Remove(storageBlockId, dividerId);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                LoggerAi.Error($"[manageDividerLine] 分割线删除失败（文件锁冲突） [toolId: {toolId}]: {storageBlockId}/{dividerId}, error={ex.Message}");
                return CreateErrorResponse(toolId, $"分割线删除失败（文件锁冲突）：{ex.Message}");
            }

            // Reading back after Remove confirms the line is gone; if it is still found, the tool
            // reports failure.
            var stillExists = DividerLineRepository.Get(storageBlockId, dividerId);
            if (stillExists != null)
            {
                LoggerAi.Error($"[manageDividerLine] 分割线删除后校验失败 [toolId: {toolId}]: {storageBlockId}/{dividerId}");
                return CreateErrorResponse(toolId, "分割线删除后仍存在，可能未持久化");
            }

            LoggerAi.Info($"删除分割线成功 [toolId: {toolId}]: {storageBlockId}/{dividerId}");

            return new JObject
            {
                ["success"] = true,
                ["dividerId"] = dividerId,
                ["data"] = new JObject
                {
                    ["blockId"] = storageBlockId,
                    ["dividerId"] = dividerId
                }
            };
        }

        /// <summary>
        /// 查询分割线
        /// </summary>
        private JObject ExecuteQuery(string storageBlockId, string dividerId, string toolId)
        {
            // 1. 加载分割线
            var dividerItems = DividerLineRepository.Load(storageBlockId);

            // 2. 按 dividerId 过滤
            if (!string.IsNullOrEmpty(dividerId))
            {
                // Matching on Id is an exact, case-sensitive string comparison, unlike the
                // case-insensitive code matching used to resolve securities.
                var singleItem = dividerItems.Find(i => i.Id == dividerId);
                if (singleItem == null)
                {
                    // An unknown id still returns success, with data set to null and a message
                    // saying nothing was found.
                    return new JObject
                    {
                        ["success"] = true,
                        ["tool_id"] = toolId,
                        ["data"] = null,
                        ["message"] = "未找到指定的分割线"
                    };
                }
                return new JObject
                {
                    ["success"] = true,
                    ["tool_id"] = toolId,
                    ["data"] = ConvertToJson(storageBlockId, singleItem)
                };
            }

            // 3. 返回所有
            var dividerJsonArray = new JArray(
                dividerItems.Select(i => ConvertToJson(storageBlockId, i))
            );

            // count is the number of loaded lines, so a block with no lines gives count 0 and an
            // empty array.
            return new JObject
            {
                ["success"] = true,
                ["tool_id"] = toolId,
                ["count"] = dividerItems.Count,
                ["data"] = dividerJsonArray
            };
        }

        // ==================== 辅助方法 ====================

        /// <summary>
        /// 标准化 blockId，"0" 视为我的自选 ID
        /// </summary>
        private string NormalizeBlockId(string blockId)
        {
            // Any blockId that parses to 0, such as "0" or "00", becomes the favourites id; other
            // values, numeric or not, pass through unchanged.
            if (int.TryParse(blockId, out int id) && id == 0)
                return Weldalio.DataModel.Business.Blocks.my_favourite.id.ToString();
            return blockId;
        }

        /// <summary>
        /// 根据行号获取证券（行号从 1 开始）
        /// </summary>
        private Security GetSecurityByLineNumber(string blockId, int lineNumber)
        {
            try
            {
                var securities = GetBlockSecurities(blockId);
                if (securities == null || securities.Count == 0)
                    return Security.BadSecurity;
                int index = lineNumber - 1;
                if (index < 0 || index >= securities.Count)
                    return Security.BadSecurity;
                return securities[index];
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[manageDividerLine] 获取板块证券失败: blockId={blockId}, error={ex.Message}");
                return Security.BadSecurity;
            }
        }

        /// <summary>
        /// 从 blockId 对应的板块中根据代码查找证券
        /// </summary>
        private Security GetSecurityFromContext(string code, string blockId)
        {
            try
            {
                // GetBlockSecurities never returns null, so the search just runs on an empty list
                // when the block cannot be read.
                var securities = GetBlockSecurities(blockId);
                string codeUpper = code?.ToUpperInvariant();
                var found = securities.FirstOrDefault(s =>
                    s.Code.ToString().Equals(codeUpper, StringComparison.OrdinalIgnoreCase));
                if (!Security.IsNullOrBad(found))
                    return found;
                // 代码查不到时，返回 BadSecurity（避免错误添加到错误板块）
                return Security.BadSecurity;
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[manageDividerLine] 解析证券失败: code={code}, error={ex.Message}");
                return Security.BadSecurity;
            }
        }

        /// <summary>
        /// 获取板块内的证券列表
        /// </summary>
        private List<Security> GetBlockSecurities(string blockIdStr)
        {
            try
            {
                // A missing context or a non-numeric block id both give an empty list, so callers
                // see an empty block rather than an error.
                var context = WeldalioContextHelper.WeldalioContext;
                if (context == null)
                    return new List<Security>();

                if (!int.TryParse(blockIdStr, out int blockId))
                    return new List<Security>();

                // 我的自选 / 持仓
                if (blockId == 0 || blockId == Weldalio.DataModel.Business.Blocks.my_favourite.id)
                    return context.UserBusiness.SelfStockManager.GetSecurities() ?? new List<Security>();

                // Block 0 and the favourites id read the self-stock list, the holdings id reads
                // the held-stock list, and any other numeric id is looked up as a user-built
                // block; if that block is absent, the result is an empty list.
                if (blockId == Weldalio.DataModel.Business.Blocks.HoldStock.id)
                    return context.UserBusiness.HoldStockManager.GetSecurities() ?? new List<Security>();

                // 自建板块
                var selfBlock = context.UserBusiness.SelfBlockManager.GetSelfBlock(new Block(blockId, ""));
                return selfBlock?.GetSecurities() ?? new List<Security>();
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[manageDividerLine] 获取板块证券列表失败: blockId={blockIdStr}, error={ex.Message}");
                return new List<Security>();
            }
        }

        /// <summary>
        /// 根据证券查找板块中的行号（从 1 开始）
        /// </summary>
        private int FindLineNumberBySecurity(string blockId, Security security)
        {
            // Matches on both code and market string forms, so the same code in another market is
            // not a hit; returns the 1-based row, or 0 when the security is absent.
            var securities = GetBlockSecurities(blockId);
            int index = securities.FindIndex(s =>
                s.Code.ToString() == security.Code.ToString() &&
                s.Market.ToString() == security.Market.ToString());
            return index >= 0 ? index + 1 : 0;
        }

        /// <summary>
        /// 后备: 直接解析证券（无 context 时使用）
        /// </summary>
        private async Task<Security> ParseSecurityAsync(string code, string market)
        {
            if (!string.IsNullOrEmpty(market))
            {
                try
                {
                    return new Security(Market.Parse(market), code);
                }
                catch { return Security.BadSecurity; }
            }

            try
            {
                Security sec = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                return sec ?? Security.BadSecurity;
            }
            catch { return Security.BadSecurity; }
        }

        /// <summary>
        /// 将 DividerLineData 转换为 JSON
        /// </summary>
        private JObject ConvertToJson(string blockId, DividerLineData item)
        {
            // Each call recomputes lineNumber from the block's current list, so a query over many
            // lines reads the block's securities once per line, and the row follows any reordering
            // of the block.
            return new JObject
            {
                ["dividerId"] = item.Id,
                ["code"] = item.SecurityCode,
                ["market"] = item.Market,
                ["color"] = item.BrushKey,
                ["opacity"] = item.Opacity,
                ["lineType"] = item.DashLineType,
                ["lineWidth"] = item.LineWidth,
                ["label"] = item.Label,
                ["lineNumber"] = FindLineNumberBySecurity(blockId, new Security(item.Market, item.SecurityCode))
            };
        }

        /// <summary>
        /// 创建错误响应
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            return new JObject
            {
                ["success"] = false,
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["message"] = message
            };
        }

        /// <summary>
        /// 创建带候选数据的错误响应（用于查询候选场景）
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message, List<StockSearchResult>? candidates)
        {
            // candidates is always present, as an empty array when null or empty, so readers need
            // no null check.
            return new JObject
            {
                ["success"] = false,
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["message"] = message,
                ["candidates"] = candidates != null && candidates.Count > 0
                    ? new JArray(candidates.Select(c => new JObject
                    {
                        ["code"] = c.Code,
                        ["market"] = c.Market,
                        ["name"] = c.Name
                    }))
                    : new JArray()
            };
        }
    }
}
