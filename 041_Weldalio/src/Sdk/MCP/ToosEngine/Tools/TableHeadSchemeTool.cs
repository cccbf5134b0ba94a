/*
 * Exposes one agent tool that lists, reads, creates, edits, deletes and switches table-header
 * schemes, and searches for fields that can be added as columns. ExecuteAsync reads an action name
 * and hands the input to one handler. Most handlers do their work inside ExecuteOnUIThreadAsync,
 * because they touch the scheme manager and the open windows. Every path that changes fields ends
 * in UpdateSchemeFieldsAsync or UpdateSchemeAsync, which save the library and call
 * NotifyTablesRefresh to redraw open tables. Self-stock schemes are also pushed to the server
 * through NewProtocol.GroupHeader calls that are started but not awaited.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// 表头方案管理 MCP 工具
    /// 支持查询、添加、修改、删除表头方案
    /// </summary>
    public class TableHeadSchemeTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Bit flags OR-ed into TelsaTixData.Option by ParseField; each constant is a distinct power
        /// of two, so they combine without overlap (for example, Trace plus Detail gives 4 | 65536
        /// = 65540).
        /// </summary>
        private const int TelsaTixOptionTag = 1;
        private const int TelsaTixOptionTrace = 4;
        private const int TelsaTixOptionStatistic = 8;
        private const int TelsaTixOptionColor = 16;
        private const int TelsaTixOptionMark = 64;
        private const int TelsaTixOptionDetail = 65536;
        private const int TelsaTixOptionMore = 131072;

        /// <summary>
        /// Name under which the agent calls this tool; ExecuteOnUIThreadAsync also copies it into
        /// every response it builds as toolName.
        /// </summary>
        public override string ToolName => "tableHeadScheme";

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            try
            {
                // The action can sit at the top level or inside a "parameters" object, and the top
                // level wins. Lower-casing makes names case-insensitive, so "addField" reaches the
                // "addfield" case. A missing action is null and falls to the default branch.
                string action = input["action"]?.ToString()?.ToLower() ?? input["parameters"]?["action"]?.ToString()?.ToLower();

                // Handlers that never reach ExecuteOnUIThreadAsync, such as search, return plain
                // success or error objects without tool_id or toolName.
                switch (action)
                {
                    case "list":
                        return await ListSchemesAsync(input, toolId);
                    case "get":
                        return await GetSchemeAsync(input, toolId);
                    case "add":
                        return await AddSchemeAsync(input, toolId);
                    case "update":
                        return await UpdateSchemeAsync(input, toolId);
                    case "delete":
                        return await DeleteSchemeAsync(input, toolId);
                    case "addfield":
                        return await AddFieldAsync(input, toolId);
                    case "removefield":
                        return await RemoveFieldAsync(input, toolId);
                    case "reorder":
                        return await ReorderFieldsAsync(input, toolId);
                    case "gettypes":
                        return await GetFieldTypesAsync(input, toolId);
                    case "search":
                        return await SearchAvailableFieldsAsync(input, toolId);
                    case "switch":
                        return await SwitchSchemeAsync(input, toolId);
                    default:
                        return CreateErrorResponse($"未知操作: {action}");
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[TableHeadSchemeTool] 执行异常: {ex.Message}");
                return CreateErrorResponse($"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 列出所有表头方案的id与名字
        /// </summary>
        private async Task<JObject> ListSchemesAsync(JObject input, string toolId)
        {
            // Reads the user's scheme library on the UI thread and returns a short summary of each
            // scheme plus the scheme currently selected for self-stock.
            return await ExecuteOnUIThreadAsync(() =>
            {
                var schemes = new JArray();

                // When GetUserComm returns null or has no Schemes list, an empty list is used and
                // the response has an empty schemes array.
                var schemelist = list_head_scheme_manager.instance.GetUserComm()?.Schemes ?? new List<SchemeDto>();

                foreach (var scheme in schemelist)
                {
                    schemes.Add(new JObject
                    {
                        ["id"] = scheme.ID,
                        ["name"] = scheme.Name,
                        ["sourceType"] = scheme.SourceType,
                        ["fieldCount"] = scheme.IDDtos?.Count ?? 0
                    });
                }
                // favorite_type is turned into a string with ToString and reported as the current
                // self-stock scheme id.
                var current = list_head_scheme_manager.instance.favorite_type;
                return CreateSuccessResponse(new JObject
                {
                    ["currentSelfstockSchemeId"] = current.ToString(),
                    ["schemes"] = schemes
                });

            }, toolId);
        }

        /// <summary>
        /// 获取指定方案的详细信息
        /// </summary>
        private async Task<JObject> GetSchemeAsync(JObject input, string toolId)
        {
            // Resolves a scheme to its column definitions and returns each one in the shape built
            // by CreateFieldInfo.
            return await ExecuteOnUIThreadAsync(() =>
            {
                // Read through GetStringParam, so each value may come from the top level or from
                // "parameters".
                var schemeId = GetStringParam(input, "schemeId");
                var boardType = GetStringParam(input, "boardType");

                // When only boardType is given it is used as the scheme id, so a board-type name
                // such as "hq_type" is looked up through GetItemsDefs(string).
                if (string.IsNullOrEmpty(schemeId) && !string.IsNullOrEmpty(boardType))
                {
                    schemeId = boardType;
                }

                List<IDDtos> fields = null;

                // 优先用 schemeId 查找
                if (!string.IsNullOrEmpty(schemeId))
                {
                    // 判断是否为自选股方案ID
                    bool isSelfStockScheme = list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId);

                    if (isSelfStockScheme)
                    {
                        // 自选股交易板方案通过 schemeId 查找
                        fields = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
                    }
                    else
                    {
                        // 系统方案也支持 schemeId 查找（如 hq_type, cw_type 等）
                        fields = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
                    }
                }
                else
                {
                    // 没有 schemeId，用 boardType 查找系统方案
                    if (!string.IsNullOrEmpty(boardType) && Enum.TryParse<GridBoardTypes>(boardType, true, out var gridType))
                    {
                        fields = list_head_scheme_manager.instance.GetItemsSystemDefs(gridType);
                    }
                }

                // A null result and an empty column list are both reported as "not found".
                if (fields == null || fields.Count == 0)
                {
                    return CreateErrorResponse($"未找到方案: {schemeId ?? boardType}");
                }

                return CreateSuccessResponse(new JObject
                {
                    ["schemeId"] = schemeId ?? boardType,
                    ["fields"] = JArray.FromObject(fields.Select(f => CreateFieldInfo(f))),
                    ["fieldCount"] = fields.Count
                });

            }, toolId);
        }

        /// <summary>
        /// 获取可用的字段的类型
        /// </summary>
        private async Task<JObject> GetFieldTypesAsync(JObject input, string toolId)
        {
            // Returns the four fixed field categories every time. The lists of addable market and
            // financial fields are added only when boardType names a valid GridBoardTypes value.
            return await ExecuteOnUIThreadAsync(() =>
            {
                var boardType = GetStringParam(input, "boardType");

                var result = new JObject
                {
                    ["fieldTypes"] = new JArray
                    {
                        new JObject { ["type"] = "hq", ["name"] = "行情字段" },
                        new JObject { ["type"] = "iwc", ["name"] = "问财字段" },
                        new JObject { ["type"] = "telsatix", ["name"] = "扶摇字段" },
                        new JObject { ["type"] = "dataapi", ["name"] = "DataAPI字段" },
                    }
                };

                // Enum.TryParse with ignoreCase set accepts any casing of the enum name. An
                // unknown name silently leaves out hqFields and cwFields and does not cause an
                // error.
                if (!string.IsNullOrEmpty(boardType) && Enum.TryParse<GridBoardTypes>(boardType, true, out var gridType))
                {
                    var hqFields = list_head_scheme_manager.instance.GetItemsDefs(gridType, GridBoardTypes.hq_can_add);
                    var cwFields = list_head_scheme_manager.instance.GetItemsDefs(gridType, GridBoardTypes.cw_can_add);

                    if (hqFields != null)
                    {
                        result["hqFields"] = JArray.FromObject(hqFields.Select(f => CreateFieldInfo(f)));
                    }
                    if (cwFields != null)
                    {
                        result["cwFields"] = JArray.FromObject(cwFields.Select(f => CreateFieldInfo(f)));
                    }
                }

                return CreateSuccessResponse(result);

            }, toolId);
        }

        /// <summary>
        /// 切换当前表头方案（从方案库复用）
        /// </summary>
        private async Task<JObject> SwitchSchemeAsync(JObject input, string toolId)
        {
            // Makes a self-stock scheme the active header for a block. The favourites block and
            // other blocks are stored in different ways.
            return await ExecuteOnUIThreadAsync(() =>
            {
                var schemeId = GetStringParam(input, "schemeId");
                // When blockId is missing or not an integer, the favourites block id is used.
                int blockId = GetIntParam(input, "blockId", Weldalio.DataModel.Business.Blocks.my_favourite.id);
                if (string.IsNullOrEmpty(schemeId))
                {
                    return CreateErrorResponse("schemeId 不能为空");
                }

                // Only ids that IsSelfStockBoardType accepts can be switched, and the scheme must
                // also exist in the library.
                if (!list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId))
                {
                    return CreateErrorResponse("仅支持切换自选股表头方案");
                }

                var scheme = list_head_scheme_manager.instance.GetSchemeById(schemeId);
                if (scheme == null)
                {
                    return CreateErrorResponse($"方案不存在: {schemeId}");
                }
                // A blockId of 0 is treated like the favourites block. That choice is sent to the
                // server with SetInUsedId in a background task that is not awaited, so the
                // response does not wait for it or report its failure.
                if (blockId == 0|| blockId == Weldalio.DataModel.Business.Blocks.my_favourite.id)
                {
                    Task.Run(async () => { 
                    await NewProtocol.GroupHeader.SetInUsedId(schemeId).ConfigureAwait(false);
                    });
                    // Normalised so the response always shows the real favourites id, never 0.
                    blockId = Weldalio.DataModel.Business.Blocks.my_favourite.id;
                }
                else
                {
                    // Other blocks record their scheme through the manager. The scheme id is
                    // passed through unchanged.
                    list_head_scheme_manager.instance.SetBlockSchemeId(blockId, schemeId, true);
                }

                // Open tables are redrawn with reason "reload" only when the scheme's definitions
                // can be loaded. If they cannot, the switch still reports success.
                var fields = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
                if (fields != null)
                {
                    NotifyTablesRefresh(schemeId, fields, true);
                }

                return CreateSuccessResponse(new JObject
                {
                    ["schemeId"] = schemeId,
                    ["blockId"] = blockId,
                    ["message"] = "切换成功"
                });

            }, toolId);
        }

        /// <summary>
        /// 搜索可用字段
        /// </summary>
        /// <remarks>
        /// 支持在本地字段库和扶摇网站搜索可用字段
        /// </remarks>
        private async Task<JObject> SearchAvailableFieldsAsync(JObject input, string toolId)
        {
            // Runs on the calling thread rather than through ExecuteOnUIThreadAsync, because it
            // awaits a network search. boardType defaults to selfstock_type.
            var boardTypeStr = GetStringParam(input, "boardType") ?? "selfstock_type";
            var keyword = GetStringParam(input, "keyword") ?? "";
            // The limit is applied only when the result is built. totalCount still reports every
            // match; for example, 35 matches with maxResults 20 give totalCount 35 and 20 fields.
            var maxResults = GetIntParam(input, "maxResults", 20);

            if (string.IsNullOrEmpty(keyword))
            {
                return CreateErrorResponse("keyword 不能为空");
            }

            if (!Enum.TryParse<GridBoardTypes>(boardTypeStr, true, out var boardType))
            {
                return CreateErrorResponse($"无效的 boardType: {boardTypeStr}");
            }

            var result = new JObject();
            var matchedFields = new JArray();

            // 1. 搜索本地字段库 - 使用正则表达式模糊匹配
            string escapedKeyword;
            try
            {
                // Escaping makes the keyword match as literal text. A keyword such as "a+b"
                // matches the characters "a+b" and is not read as a pattern.
                escapedKeyword = System.Text.RegularExpressions.Regex.Escape(keyword);
            }
            catch
            {
                return CreateErrorResponse("无效的搜索关键字");
            }

            // Because the pattern is escaped and case is ignored, this is a case-insensitive
            // substring test: "ab" matches a field named "xABy".
            var fieldPattern = new System.Text.RegularExpressions.Regex(escapedKeyword, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            var hqFields = list_head_scheme_manager.instance.GetItemsDefs(boardType, GridBoardTypes.hq_can_add);
            if (hqFields != null)
            {
                foreach (var field in hqFields)
                {
                    // Market fields with id 0 or listed in UnSurportIds are left out. The
                    // financial list below has no such filter.
                    if (field.ID == 0 || list_head_scheme_manager.UnSurportIds.Contains((uint)field.ID))
                    {
                        continue;
                    }

                    var fieldName = field.FieldName ?? "";
                    if (fieldPattern.IsMatch(fieldName))
                    {
                        matchedFields.Add(new JObject
                        {
                            ["id"] = field.ID,
                            ["name"] = fieldName,
                            ["type"] = "hq",
                            ["category"] = "行情",
                            ["width"] = field.WeldalioWidth
                        });
                    }
                }
            }

            // Financial matches are added after market matches, and remote matches after both.
            // Take therefore keeps results in that order.
            var cwFields = list_head_scheme_manager.instance.GetItemsDefs(boardType, GridBoardTypes.cw_can_add);
            if (cwFields != null)
            {
                foreach (var field in cwFields)
                {
                    var fieldName = field.FieldName ?? "";
                    if (fieldPattern.IsMatch(fieldName))
                    {
                        matchedFields.Add(new JObject
                        {
                            ["id"] = field.ID,
                            ["name"] = fieldName,
                            ["type"] = "cw",
                            ["category"] = "财务",
                            ["width"] = field.WeldalioWidth
                        });
                    }
                }
            }

            // 2. 搜索扶摇网站
            var telsatixResults = await SearchTelsaTixFieldsAsync(keyword);
            // Remote results use "dataId" instead of "id", keep their source metadata, and always
            // get width 90. These keys match the ones ParseField reads, so an entry can be passed
            // back as a field to add.
            foreach (var telsatixField in telsatixResults)
            {
                matchedFields.Add(new JObject
                {
                    ["dataId"] = telsatixField.dataId,
                    ["name"] = telsatixField.showName,
                    ["indexName"] = telsatixField.indexName,
                    ["timestamp"] = telsatixField.timestamp,
                    ["telsaTixType"] = telsatixField.type,
                    ["unit"] = telsatixField.unit,
                    ["type"] = "telsatix",
                    ["category"] = "扶摇",
                    ["width"] = 90
                });
            }

            result["boardType"] = boardTypeStr;
            result["keyword"] = keyword;
            result["totalCount"] = matchedFields.Count;
            // A negative maxResults makes Take return no items, while totalCount stays unchanged.
            result["fields"] = JArray.FromObject(matchedFields.Take(maxResults));

            return CreateSuccessResponse(result);
        }

        /// <summary>
        /// 搜索扶摇字段
        /// </summary>
        private static async Task<List<TelsaTixFieldInfo>> SearchTelsaTixFieldsAsync(string keyword)
        {
            // Queries the remote header-list service for the keyword and turns each entry in
            // data.details into a TelsaTixFieldInfo.
            var result = new List<TelsaTixFieldInfo>();

            try
            {
                var url = $"https://apigate.example/d/platform/headerlist/new/v1/query?query={Uri.EscapeDataString(keyword)}";

                // A new client is created for each search and disposed when the search ends. The
                // request is given up after 10 seconds.
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    // The keyword was percent-encoded with Uri.EscapeDataString, so spaces and
                    // reserved characters cannot break the query string.
                    var response = await client.GetStringAsync(url);
                    dynamic json = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                    // The JSON is read dynamically. A response without data.details gives an empty
                    // list, and a missing property in an item becomes "".
                    if (json?.data?.details != null)
                    {
                        foreach (dynamic item in json.data.details)
                        {
                            result.Add(new TelsaTixFieldInfo
                            {
                                dataId = item.data_id?.ToString() ?? "",
                                showName = item.show_name?.ToString() ?? "",
                                indexName = item.index_name?.ToString() ?? "",
                                timestamp = item.timestamp?.ToString() ?? "",
                                type = item.type?.ToString() ?? "",
                                unit = item.unit?.ToString() ?? ""
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"[TableHeadSchemeTool] 查询扶摇字段失败: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// 添加新方案
        /// </summary>
        private async Task<JObject> AddSchemeAsync(JObject input, string toolId)
        {
            // Creates a user scheme for a board type from an optional list of fields, then saves
            // it locally and, for self-stock, on the server.
            return await ExecuteOnUIThreadAsync(() =>
            {
                var name = GetStringParam(input, "name");
                var boardTypeStr = GetStringParam(input, "boardType") ?? "selfstock_type";
                var fieldsArray = input["fields"] as JArray;
                if (string.IsNullOrEmpty(name))
                {
                    return CreateErrorResponse("方案名称不能为空");
                }

                if (!Enum.TryParse<GridBoardTypes>(boardTypeStr, true, out var boardType))
                {
                    return CreateErrorResponse($"无效的 boardType: {boardTypeStr}");
                }

                // A missing "fields" array gives an empty list, and entries that ParseField
                // rejects are dropped. A scheme can therefore be created with no columns.
                var fields = ParseFields(fieldsArray);

                // 生成方案ID
                var schemeId = list_head_scheme_manager.GetLocalId(name, boardType);

                // 创建方案
                var schemeDto = SchemeDto.CreateNewSchemeDto(schemeId, name, "-1", "user", fields);

                // The scheme id comes from GetLocalId using the name and board type. Whether
                // AddScheme accepts that id decides between success and the "creation failed"
                // error.
                if (list_head_scheme_manager.instance.AddScheme(schemeDto, boardType))
                {
                    // Only self-stock schemes are sent to the server, in a background task that is
                    // not awaited. Listeners are notified either way.
                    if (boardType == GridBoardTypes.selfstock_type)
                    {
                        Task.Run(async () =>
                        {
                            await NewProtocol.GroupHeader.AddScheme(schemeDto).ConfigureAwait(false);
                        }); ;
                    }

                    list_head_scheme_manager.instance.NotifySchemeChanged();
                    return CreateSuccessResponse(new JObject
                    {
                        ["schemeId"] = schemeId,
                        ["name"] = name
                    });
                }

                return CreateErrorResponse($"方案 '{name}' 创建失败");

            }, toolId);
        }

        /// <summary>
        /// 更新方案
        /// </summary>
        private async Task<JObject> UpdateSchemeAsync(JObject input, string toolId)
        {
            // Applies a new name, new columns, or both, to an existing scheme. Then it saves the
            // library and refreshes open tables with reason "reset".
            return await ExecuteOnUIThreadAsync(() =>
            {
                var schemeId = GetStringParam(input, "schemeId");
                var newName = GetStringParam(input, "name");
                // When fields is absent, the scheme's current columns are kept.
                var fieldsArray = input["fields"] as JArray;

                if (string.IsNullOrEmpty(schemeId))
                {
                    return CreateErrorResponse("schemeId 不能为空");
                }

                var fields = fieldsArray == null ? list_head_scheme_manager.instance.GetItemsDefs(schemeId) : ParseFields(fieldsArray);

                // 构建更新方案
                var updateScheme = new SchemeDto
                {
                    ID = schemeId,
                    IDDtos = fields
                };

                // Renaming goes through ReNameScheme as well as through the Name set on
                // updateScheme. An empty or missing name leaves the current name unchanged.
                if (!string.IsNullOrEmpty(newName))
                {
                    updateScheme.Name = newName;
                    list_head_scheme_manager.instance.ReNameScheme(schemeId, newName);
                }

                // save is called only after UpdateScheme succeeds. A failed update returns an
                // error and skips both saving and the table refresh.
                if (list_head_scheme_manager.instance.UpdateScheme(updateScheme))
                {
                    list_head_scheme_manager.instance.save();
                    NotifyTablesRefresh(schemeId, fields);

                    return CreateSuccessResponse(new JObject
                    {
                        ["schemeId"] = schemeId,
                        ["message"] = "更新成功"
                    });
                }

                return CreateErrorResponse($"更新方案失败: {schemeId}");

            }, toolId);
        }

        /// <summary>
        /// 通知已打开的表格方案已变更，按新列定义重新加载；
        /// 自选股方案同时同步到服务端。
        /// </summary>
        /// <param name="schemeId">方案ID</param>
        /// <param name="fields">新方案列定义</param>
        /// <param name="bReload">true 表示切换方案后重新加载，false 表示方案内容被重置</param>
        private void NotifyTablesRefresh(string schemeId, List<IDDtos> fields, bool bReload = false)
        {
            // Runs only on the UI thread, because it walks the main window's widget tree; every
            // caller reaches it from inside ExecuteOnUIThreadAsync.
            try
            {
                GridIdentity identity;
                // Picks the grid identity used to reach the right tables. A self-stock id or any
                // name that is not a board type becomes selfstock_type plus the scheme id. A
                // board-type name such as "hq_type" becomes that type with an empty scheme id.
                bool isSelfStockBoardType = list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId);
                if (isSelfStockBoardType)
                {
                    identity = GridIdentity.CreateGridIdentity(GridBoardTypes.selfstock_type, schemeId);
                }
                else if (Enum.TryParse<GridBoardTypes>(schemeId, true, out var boardType))
                {
                    identity = GridIdentity.CreateGridIdentity(boardType, string.Empty);
                }
                else
                {
                    identity = GridIdentity.CreateGridIdentity(GridBoardTypes.selfstock_type, schemeId);
                }

                // Each definition is copied once, and all widgets receive the same copied array.
                // Widgets never hold the caller's list objects.
                var fieldsCopy = fields.Select(f => f.Copy()).ToArray();
                var reason = bReload ? "reload" : "reset";
                // First pass: every IBoardTypeSettable under the main window receives the
                // GridIdentity and the reason string, "reload" or "reset".
                foreach (var child in LogicTreeHelpers.FindLogicWigetChildren<IBoardTypeSettable>(Application.Current.MainWindow))
                {
                    child.ReloadedType(identity, fieldsCopy, reason);
                }
                // Second pass: quotation tables use TableGridIdentity, which stores the board type
                // both as a name and as an int.
                var tables = LogicTreeHelpers.FindLogicWigetChildren<QuotationTableControl>(Application.Current.MainWindow);
          
                var identity2 = new Weldalio.Table.TableGridIdentity
                {
                    BoardTypeName = identity.BoardType.ToString(),
                    BoardType = (int)identity.BoardType.Value
                };
                // HeadGroupUniqueID is set only for self-stock schemes. System board types are
                // matched by board type alone.
                if (isSelfStockBoardType)
                {
                    identity2.HeadGroupUniqueID = schemeId;
                }
                foreach (var child in tables)
                {
                    child.ReloadedType(identity2,  fieldsCopy, reason);
                }
                // For self-stock schemes the stored scheme is sent to the server with
                // UpdateHeaderGroup, in a background task that is not awaited. This happens only
                // when the scheme is found.
                if(isSelfStockBoardType)
                {
                    var schemeDto = list_head_scheme_manager.instance.GetSchemeById(schemeId);
                    if (schemeDto != null)
                    {
                        Task.Run(async () =>
                        {
                            await NewProtocol.GroupHeader.UpdateHeaderGroup(schemeDto).ConfigureAwait(false);
                        });
                    }
                }
               

                // 通知方案已变更
                list_head_scheme_manager.instance.NotifySchemeChanged();
            }
            catch (Exception ex)
            {

                // Exceptions are logged and not rethrown, so the calling action still reports
                // success. Steps after the failing one, including NotifySchemeChanged, are
                // skipped.
                LoggerAi.Error($"[TableHeadSchemeTool] 通知刷新失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        private async Task<JObject> DeleteSchemeAsync(JObject input, string toolId)
        {
            // Removes a scheme from the library unless it is marked as default. Self-stock
            // removals are also sent to the server.
            return await ExecuteOnUIThreadAsync(() =>
            {
                var schemeId = GetStringParam(input, "schemeId");

                if (string.IsNullOrEmpty(schemeId))
                {
                    return CreateErrorResponse("schemeId 不能为空");
                }

                var scheme = list_head_scheme_manager.instance.GetSchemeById(schemeId);
                // A scheme that is not found passes this check. RemoveScheme then decides whether
                // to report success or failure.
                if (scheme?.IsDefault == true)
                {
                    return CreateErrorResponse("不能删除默认方案");
                }
                // The self-stock check runs before RemoveScheme, so it is answered while the
                // scheme still exists.
                bool mIsSelfStock = list_head_scheme_manager.instance.IsSelfStockBoardType(schemeId);
                if (list_head_scheme_manager.instance.RemoveScheme(schemeId))
                {

                    if (mIsSelfStock)
                    {
                        //移除分组
                        Task.Run(async () =>
                        {
                            await NewProtocol.GroupHeader.RemoveScheme(schemeId).ConfigureAwait(false);
                        }); ;

                    }
                    list_head_scheme_manager.instance.NotifySchemeChanged();
                    return CreateSuccessResponse(new JObject
                    {
                        ["schemeId"] = schemeId,
                        ["message"] = "删除成功"
                    });
                }

                return CreateErrorResponse($"删除方案失败: {schemeId}");

            }, toolId);
        }

        /// <summary>
        /// 添加字段到方案
        /// </summary>
        private async Task<JObject> AddFieldAsync(JObject input, string toolId)
        {
            // Inserts one parsed field into a scheme. The lookup and parsing run on the calling
            // thread; only the final update goes through UpdateSchemeFieldsAsync on the UI thread.
            var schemeId = GetStringParam(input, "schemeId");
            var fieldToken = input["field"];
            var position = GetIntParam(input, "position", -1);

            if (string.IsNullOrEmpty(schemeId))
            {
                return CreateErrorResponse("schemeId 不能为空");
            }

            var fields = list_head_scheme_manager.instance.GetItemsDefs(schemeId);

            if (fields == null)
            {
                return CreateErrorResponse($"未找到方案: {schemeId}");
            }

            // ParseField may return a field from the definition library, a remote field, or a new
            // custom or simple field. It returns null only when "field" is missing.
            var newField = ParseField(fieldToken);
            if (newField == null)
            {
                return CreateErrorResponse("无效的字段配置");
            }

            // 检查是否已存在
            if (fields.Any(f => f.ID == newField.ID && f.Type == newField.Type))
            {
                return CreateErrorResponse($"字段 {newField.FieldName} 已存在");
            }

            // A position that is negative or past the end appends the field. With 5 fields,
            // position 5 or -1 places it at index 5 and position 2 inserts it at index 2. The
            // response reports the index actually used.
            if (position < 0 || position >= fields.Count)
            {
                fields.Add(newField);
                position = fields.Count - 1;
            }
            else
            {
                fields.Insert(position, newField);
            }

            return await UpdateSchemeFieldsAsync(schemeId, fields, toolId, new JObject
            {
                ["position"] = position
            });
        }

        /// <summary>
        /// 从方案移除字段
        /// </summary>
        private async Task<JObject> RemoveFieldAsync(JObject input, string toolId)
        {
            // Finds one field by id or by name and saves the scheme without it. The removed field
            // is echoed back in the response.
            var schemeId = GetStringParam(input, "schemeId");
            var fieldId = GetIntParam(input, "fieldId", -1);
            var fieldName = GetStringParam(input, "fieldName");

            if (string.IsNullOrEmpty(schemeId))
            {
                return CreateErrorResponse("schemeId 不能为空");
            }

            var fields = list_head_scheme_manager.instance.GetItemsDefs(schemeId);

            if (fields == null)
            {
                return CreateErrorResponse($"未找到方案: {schemeId}");
            }

            IDDtos fieldToRemove = null;
            // A positive fieldId takes priority, and fieldName is used only when no positive id is
            // given. Only the first match is removed.
            if (fieldId > 0)
            {
                fieldToRemove = fields.FirstOrDefault(f => f.ID == fieldId);
            }
            else if (!string.IsNullOrEmpty(fieldName))
            {
                // Names are compared with ==, so the match is exact and case-sensitive.
                fieldToRemove = fields.FirstOrDefault(f => f.FieldName == fieldName);
            }

            if (fieldToRemove == null)
            {
                return CreateErrorResponse($"未找到指定字段");
            }

            fields.Remove(fieldToRemove);

            return await UpdateSchemeFieldsAsync(schemeId, fields, toolId, new JObject
            {
                ["removedField"] = CreateFieldInfo(fieldToRemove)
            });
        }

        /// <summary>
        /// 重排方案字段顺序
        /// </summary>
        private async Task<JObject> ReorderFieldsAsync(JObject input, string toolId)
        {
            // Builds a new column order from a list of ids or names. Named fields come first in
            // the order asked for, and every other field follows in its old order.
            var schemeId = GetStringParam(input, "schemeId");
            var fieldIds = input["fieldIds"]?.ToObject<List<int>>();
            var fieldNames = input["fieldNames"]?.ToObject<List<string>>();

            if (string.IsNullOrEmpty(schemeId))
            {
                return CreateErrorResponse("schemeId 不能为空");
            }

            // At least one of the two lists must be non-empty. When both are given, fieldIds is
            // used and fieldNames is ignored.
            if ((fieldIds == null || fieldIds.Count == 0) && (fieldNames == null || fieldNames.Count == 0))
            {
                return CreateErrorResponse("fieldIds 或 fieldNames 不能为空");
            }

            var items = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
            if (items == null)
            {
                return CreateErrorResponse($"未找到方案: {schemeId}");
            }

            // 重排
            var reordered = new List<IDDtos>();
            var usedIndexes = new HashSet<int>();

            // Repeated ids take the next unused occurrence, and unknown ids are skipped. For
            // example, fields A(1), B(2), C(3) with fieldIds [3, 1, 9] give C, A, B.
            if (fieldIds != null && fieldIds.Count > 0)
            {
                foreach (var id in fieldIds)
                {
                    // usedIndexes stops the same entry from being placed twice when an id or name
                    // is listed more than once.
                    int index = items.FindIndex(f => f.ID == id && !usedIndexes.Contains(items.IndexOf(f)));
                    if (index >= 0)
                    {
                        reordered.Add(items[index].Copy());
                        usedIndexes.Add(index);
                    }
                }
            }
            else if (fieldNames != null)
            {
                foreach (var name in fieldNames)
                {
                    int index = items.FindIndex(f => f.FieldName == name && !usedIndexes.Contains(items.IndexOf(f)));
                    if (index >= 0)
                    {
                        reordered.Add(items[index].Copy());
                        usedIndexes.Add(index);
                    }
                }
            }

            // 添加未排序的字段到末尾
            for (int i = 0; i < items.Count; i++)
            {
                // Fields not named in the request are appended here, so the reorder never drops a
                // column.
                if (!usedIndexes.Contains(i))
                {
                    reordered.Add(items[i].Copy());
                }
            }

            // Every entry is a Copy(), so the list that is saved is separate from the objects
            // returned by GetItemsDefs.
            return await UpdateSchemeFieldsAsync(schemeId, reordered, toolId, new JObject
            {
                ["newOrder"] = JArray.FromObject(reordered.Select(f => CreateFieldInfo(f)))
            });
        }

        /// <summary>
        /// 更新方案字段
        /// </summary>
        private async Task<JObject> UpdateSchemeFieldsAsync(string schemeId, List<IDDtos> fields, string toolId, JObject extraData)
        {
            // Shared last step of addfield, removefield and reorder. It replaces the scheme's
            // columns, saves the library, refreshes tables with reason "reset", and merges
            // extraData into the reply.
            return await ExecuteOnUIThreadAsync(() =>
            {
                // 构建更新方案
                var updateScheme = new SchemeDto
                {
                    ID = schemeId,
                    IDDtos = fields
                };

                // Only ID and IDDtos are set, so UpdateScheme receives no name. Failure skips
                // saving and the refresh.
                if (list_head_scheme_manager.instance.UpdateScheme(updateScheme))
                {
                    // 持久化方案库
                    list_head_scheme_manager.instance.save();

                    // 通知已打开的表格：方案已变更，按新列定义重新加载。
                    NotifyTablesRefresh(schemeId, fields);

                    // On success the reply is flat, with success, schemeId, message and the
                    // extraData keys at the top level. It does not wrap them in "data" as
                    // CreateSuccessResponse does.
                    var result = new JObject
                    {
                        ["schemeId"] = schemeId,
                        ["message"] = "操作成功",
                        ["success"] = true
                    };

                    // extraData keys are written after the fixed keys and overwrite any key with
                    // the same name.
                    foreach (var prop in extraData.Properties())
                    {
                        result[prop.Name] = prop.Value;
                    }

                    return result;
                }

                return CreateErrorResponse($"更新方案失败: {schemeId}");

            }, toolId);
        }

        // ==================== 辅助方法 ====================

        /// <summary>
        /// 调度 action() 到 UI 线程执行，异步等待结果，不阻塞调用线程；
        /// 30 秒内未完成则返回超时错误。
        /// </summary>
        private async Task<JObject> ExecuteOnUIThreadAsync(Func<JObject> action, string toolId)
        {
            // Queues the action on the WPF dispatcher and waits for its result without blocking
            // the caller.
            var tcs = new TaskCompletionSource<JObject>();

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var result = action();
                    // tool_id and toolName are added only when the action returns normally. The
                    // error objects from the catch below and from the timeout have neither.
                    result["tool_id"] = toolId;
                    result["toolName"] = ToolName;
                    tcs.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    // An exception thrown by the action is turned into an error object. The
                    // awaiting caller receives it as a normal result, never as an exception.
                    tcs.TrySetResult(CreateErrorResponse(ex.Message));
                }
            }));

            // 异步等待结果或超时，避免调用线程被阻塞
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30));
            // After 30 seconds the caller gets "操作超时". The queued action is not cancelled and may
            // still run later and change the schemes.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            return completedTask == timeoutTask
                ? CreateErrorResponse("操作超时")
                : await tcs.Task;
        }

        /// <summary>
        /// Standard success shape, with the payload under "data".
        /// </summary>
        private static JObject CreateSuccessResponse(JObject data)
        {
            return new JObject
            {
                ["success"] = true,
                ["data"] = data
            };
        }

        /// <summary>
        /// Standard failure shape, with a message and no payload.
        /// </summary>
        private static JObject CreateErrorResponse(string message)
        {
            return new JObject
            {
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// Turns a column definition into the JSON sent back to the agent. It always includes id,
        /// realId, name, type and width.
        /// </summary>
        private static JObject CreateFieldInfo(IDDtos field)
        {
            var info = new JObject
            {
                ["id"] = field.ID,
                ["realId"] = field.RealID,
                ["name"] = field.FieldName,
                ["type"] = field.Type.ToString(),
                ["width"] = field.WeldalioWidth
            };

            // The iwcData and telsaTixData blocks appear only when the type matches and the linked
            // data is non-null.
            if (field.Type == IDDtosTypes.IwencaiField && field.IWenCaiData != null)
            {
                info["iwcData"] = new JObject
                {
                    ["name"] = field.IWenCaiData.Name,
                    ["showName"] = field.IWenCaiData.ShowName
                };
            }

            if (field.Type == IDDtosTypes.TelsaTixField && field.TelsaTixData != null)
            {
                info["telsaTixData"] = new JObject
                {
                    ["dataId"] = field.TelsaTixData.DataId,
                    ["displayName"] = field.TelsaTixData.DisplayName
                };
            }

            return info;
        }

        /// <summary>
        /// The top-level key wins. The parameters object is checked only when the top-level value
        /// is missing, and null is returned when neither exists.
        /// </summary>
        private static string GetStringParam(JObject input, string key)
        {
            return input[key]?.ToString() ?? input["parameters"]?[key]?.ToString();
        }

        /// <summary>
        /// Accepts numbers or numeric strings. "12" gives 12, while "12.5", "abc" or a missing key
        /// give defaultValue.
        /// </summary>
        private static int GetIntParam(JObject input, string key, int defaultValue)
        {
            var value = input[key] ?? input["parameters"]?[key];
            if (value != null && int.TryParse(value.ToString(), out var result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// A null array gives an empty list. Items that parse to null are skipped, so the result
        /// can be shorter than the input.
        /// </summary>
        private static List<IDDtos> ParseFields(JArray fields)
        {
            if (fields == null)
            {
                return new List<IDDtos>();
            }

            var result = new List<IDDtos>();
            foreach (var f in fields)
            {
                var field = ParseField(f);
                if (field != null)
                {
                    result.Add(field);
                }
            }
            return result;
        }

        /// <summary>
        /// 从 JToken 解析字段
        /// </summary>
        /// <remarks>
        /// - 扶摇字段：telsatix 类型或有 dataId 参数
        /// - 行情/财务/特殊字段：从字段定义库按 ID 查找
        /// - 其余字段：按 type 解析字段类型后新建
        /// </remarks>
        private static IDDtos ParseField(JToken field)
        {
            // Only a missing token gives null. Every other input produces a field.
            if (field == null)
            {
                return null;
            }

            // type is lower-cased so that "TelsaTix" and "telsatix" are treated the same here.
            var typeStr = field["type"]?.ToString()?.ToLower();
            // Missing id gives 0 and missing width gives 90. A value that cannot be converted
            // makes Value<int> throw, and the caller's catch reports it as an error.
            var id = field["id"]?.Value<int>() ?? 0;
            var name = field["name"]?.ToString();
            var width = field["width"]?.Value<int>() ?? 90;


            // 扶摇字段解析

                if (typeStr == "telsatix" || field["dataId"] != null)
                {
                    // 扶摇字段：未指定 id 时生成新 id
                    var telsatixId = id > 0 ? id : IwencaiIdManager.CreateId();
                    // Remote fields keep their source keys: dataId, timestamp, indexName,
                    // telsaTixType, unit and displayName. Each missing one becomes "", except
                    // displayName, which falls back to showName.
                    var dataId = field["dataId"]?.ToString() ?? "";
                    var showName = field["name"]?.ToString() ?? name;
                    var timestamp = field["timestamp"]?.ToString() ?? "";

                    var telsatixField = new IDDtos(showName,
                        telsatixId,
                         FieldValueColor.Default,
                         FieldValueFormat.NoFormat,
                         width)
                    {
                        Type = IDDtosTypes.TelsaTixField,
                        WeldalioWidth = width,
                        TelsaTixData = new TelsaTixData()
                        {
                            DataId = dataId,
                            ShowName = showName,
                            IndexName = field["indexName"]?.ToString() ?? "",
                            TimeStamp = timestamp,
                            Type = field["telsaTixType"]?.ToString() ?? "",
                            Unit = field["unit"]?.ToString() ?? "",
                            DisplayName = field["displayName"]?.ToString() ?? showName
                        }
                    
                };
                    // Optional boolean flags: a key that is missing or false leaves Option
                    // unchanged, and true ORs in the matching bit.
                    var traceFlagToken = field["tracesource_flag"];
                    bool? tracesourceFlag = (traceFlagToken == null) ? null : traceFlagToken.Value<bool>();
                    if (tracesourceFlag == true)
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionTrace;
                    }
                    // Detail and More exclude each other; "detail" is checked first. The value is
                    // lower-cased, so "MORE" sets the More bit.
                    var showtype = field["show_type"]?.ToString()?.ToLower();
                    if (showtype == "detail")
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionDetail;
                    }
                    else
                    if (showtype == "more")
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionMore;
                    }

                    // partition_configuration maps to the Statistic bit, color_configuration to
                    // Color and show_mark to Mark.
                    var partitionConfigToken = field["partition_configuration"];
                    bool? partitionConfig = (partitionConfigToken == null) ? null : partitionConfigToken.Value<bool>();
                    if (partitionConfig == true)
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionStatistic;
                    }
                    var colorConfigToken = field["color_configuration"];
                    bool? colorConfig = (colorConfigToken == null) ? null : colorConfigToken.Value<bool>();
                    if (colorConfig == true)
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionColor;
                    }
                    var showMarkToken = field["show_mark"];
                    bool? showMark = (showMarkToken == null) ? null : showMarkToken.Value<bool>();
                    if (showMark == true)
                    {
                        telsatixField.TelsaTixData.Option |= TelsaTixOptionMark;
                    }

                    // The expected label is the show name, followed by "[timestamp]" when a
                    // timestamp is present. With name "X" and timestamp "T" it is "X[T]".
                    var shouldBeTag = string.IsNullOrEmpty(telsatixField.TelsaTixData.TimeStamp) ? showName : $"{showName}[{telsatixField.TelsaTixData.TimeStamp}]";
                    // When displayName differs from that label, the Tag bit is cleared. A missing
                    // displayName falls back to "X", so with a timestamp the labels differ and Tag
                    // is cleared; without one they are equal and Option keeps the bit unchanged.
                    if (shouldBeTag != telsatixField.TelsaTixData.DisplayName)
                    {
                        telsatixField.TelsaTixData.Option &= ~TelsaTixOptionTag;
                    }
       
                    // FieldName and ID are assigned only after the options are final, so
                    // RelatedObj is built from the completed TelsaTixData.
                    telsatixField.FieldName = telsatixField.TelsaTixData.DisplayName;
                    telsatixField.RelatedObj = telsatixField.TelsaTixData.ToTelsatixField((uint)telsatixId);
                    telsatixField.ID = telsatixId;
                    return telsatixField;
            }
            else
            {
                // Not a remote field: the addable market, financial and special definitions for
                // default_type are joined into one list to search.
                var allFieldList = list_head_scheme_manager.instance.GetItemsDefs(GridBoardTypes.default_type, GridBoardTypes.hq_can_add)
              ?? new List<IDDtos>();

                var cwFields = list_head_scheme_manager.instance.GetItemsDefs(GridBoardTypes.default_type, GridBoardTypes.cw_can_add)
                    ?? new List<IDDtos>();
                var specialFields = list_head_scheme_manager.instance.GetItemsDefs(GridBoardTypes.default_type, GridBoardTypes.special_can_add)
                    ?? new List<IDDtos>();

                allFieldList.AddRange(cwFields);
                allFieldList.AddRange(specialFields);

                // 1) 行情/财务/特殊字段：在字段定义库中按 ID 查找。
                var defField = id != 0 ? allFieldList.FirstOrDefault(item => item.ID == id || item.RealID == id) : null;
                // A match on ID or RealID returns the library entry itself, so name, width and
                // type from the input are ignored. Id 0 skips the search.
                if (defField != null)
                {
                    return defField;
                }

                // 2) 未命中字段定义库时：按 type 解析字段类型，新建字段。
                var type = System.Enum.TryParse<IDDtosTypes>(typeStr, true, out var parsedType)
                   ? parsedType
                   : (id > 0 ? IDDtosTypes.CustomField : IDDtosTypes.SimpleField);

                // A new field is built when the library has no match. An unknown or missing type
                // becomes CustomField for a positive id and SimpleField otherwise.
                return new IDDtos(name,
                    id,
                     FieldValueColor.Normal,
                     FieldValueFormat.NoFormat,
                     width)
                {
                    Type = type,
                    WeldalioWidth = width
                }
                ;
            }
        }

        /// <summary>
        /// One result from the remote field search. Every property holds the text from the
        /// response, or "" when the response lacks it.
        /// </summary>
        private class TelsaTixFieldInfo
        {
            public string dataId { get; set; }
            public string showName { get; set; }
            public string indexName { get; set; }
            public string timestamp { get; set; }
            public string type { get; set; }
            public string unit { get; set; }
        }
    }
}
