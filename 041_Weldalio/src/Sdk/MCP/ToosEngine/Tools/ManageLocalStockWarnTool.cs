/*
 * Exposes the local stock warning list to an agent as one tool: it reads an action and its
 * parameters from a JSON input and returns a JSON object with tool_id, toolName and success, plus
 * either data or an error message. ExecuteAsync resolves the stock for every action except list,
 * then hands off to one Execute method per action. Individual warnings are addressed by warnIndex,
 * which is the position of a warning among the entries of WarnController.Instance.AddWarnDataList
 * that share the resolved security. ExecuteGet reports the same numbering. Changes to warnings run
 * inside the application dispatcher and are followed by SerializeWarnDataJson. The stored trigger
 * mode packs the notification choice into its low bits and continuous monitoring into the bit with
 * value 8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Context.Misc;
using Weldalio.Sdk.StockWarn;
using Weldalio.Util;
using Weldalio.Sdk.Util;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using WarnStatus = Weldalio.Sdk.Warn.WarnStatus;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// Tool registered under the name manageLocalStockWarn. Its only fields are static read-only
    /// lookup tables, and all warning data lives in WarnController.Instance.
    /// </summary>
    public class ManageLocalStockWarnTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Also echoed as toolName in every success and failure response this class builds.
        /// </summary>
        public override string ToolName => "manageLocalStockWarn";

        /// <summary>
        /// Validates action, resolves the security for non-list actions, and returns the result of
        /// the matching Execute method. Any exception escaping these steps becomes a failure
        /// response instead of propagating.
        /// </summary>
        public override async System.Threading.Tasks.Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            LoggerAi.Step($"manageLocalStockWarn 入口 [toolId: {toolId}]");

            try
            {
                // The value is only trimmed, not lower-cased, so action values are matched
                // case-sensitively both here and in the switch below.
                var action = input["action"]?.ToString()?.Trim();

                if (string.IsNullOrEmpty(action))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: action");
                }

                // Every action except exactly "list" needs a code and a resolved security. So an
                // unknown action such as "List" is only rejected after the code lookup succeeds.
                if (action != "list")
                {
                    var code = input["code"]?.ToString()?.Trim();
                    if (string.IsNullOrEmpty(code))
                    {
                        return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                    }

                    // With a market given, code and market are validated together and a failure
                    // can return candidate stocks. Without a market, the security is looked up
                    // from the code alone.
                    var market = input["market"]?.ToString()?.Trim();
                    string stockName = null;
                    Security security;

                    if (!string.IsNullOrEmpty(market))
                    {
                        // On success the Security is built from the market and code that
                        // validation returned, not from the raw input strings.
                        var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                        if (!validationResult.IsValid)
                        {
                            LoggerAi.Error($"[manageLocalStockWarn] [toolId: {toolId}] {validationResult.ErrorMessage}");
                            return CreateErrorResponse(toolId, validationResult.ErrorMessage, validationResult.Candidates);
                        }
                        security = new Security(Market.Parse(validationResult.Market), validationResult.Code);
                        stockName = validationResult.Name;
                    }
                    else
                    {
                        try
                        {
                            // A null or bad Security ends the call with an invalid-code error
                            // before any name lookup.
                            security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync("-1", code);
                            if (Security.IsNullOrBad(security))
                            {
                                return CreateErrorResponse(toolId, $"无效的股票代码: {code}");
                            }

                            // The name comes from the cache first and is fetched asynchronously
                            // only when the cache yields null or empty. The Execute methods still
                            // guard against a null name.
                            stockName = StockNameQuery.StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName);
                            if (string.IsNullOrEmpty(stockName))
                            {
                                stockName = await CommonUtils.GetStockNameAsync(security);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Lookup failures get their own log entry here but return the same
                            // 执行异常 message shape as the outer catch.
                            LoggerAi.Error($"[manageLocalStockWarn] [toolId: {toolId}] 推断市场失败: {ex.Message}");
                            return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
                        }
                    }

                    LoggerAi.Info($"[manageLocalStockWarn] [toolId: {toolId}] action={action}, code={code}, market={market ?? "自动推断"}");

                    // Every branch shares the security and name resolved above; list never reaches
                    // this switch.
                    return action switch
                    {
                        "get" => ExecuteGet(security, stockName, toolId),
                        "add" => ExecuteAdd(security, stockName, input, toolId),
                        "update" => ExecuteUpdate(security, stockName, input, toolId),
                        "delete" => ExecuteDelete(security, stockName, input, toolId),
                        "enable" => ExecuteEnable(security, stockName, input, toolId),
                        "disable" => ExecuteDisable(security, stockName, input, toolId),
                        _ => CreateErrorResponse(toolId, $"无效的 action: {action}，有效值: list, get, add, update, delete, enable, disable")
                    };
                }

                // status is read only on the list path; all other actions ignore it.
                var statusFilter = input["status"]?.ToString()?.Trim();
                LoggerAi.Info($"[manageLocalStockWarn] [toolId: {toolId}] action=list, status={statusFilter ?? "all"}");

                return ExecuteList(statusFilter, toolId);
            }
            catch (Exception ex)
            {
                // Catches exceptions from any branch and reports them as a failure response
                // carrying the exception message.
                LoggerAi.Error($"manageLocalStockWarn 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// Lists warnings across all stocks, filtered by status. Unlike ExecuteGet it adds no
        /// warnIndex, because indexes are only meaningful within one security.
        /// </summary>
        private JObject ExecuteList(string statusFilter, string toolId)
        {
            // Validation uses the case-insensitive ValidStatusValues set, so "Enabled" passes and
            // ShouldInclude also compares ignoring case. A null or empty filter means all.
            if (!string.IsNullOrEmpty(statusFilter) && !ValidStatusValues.Contains(statusFilter))
            {
                return CreateErrorResponse(toolId, $"无效的 status: {statusFilter}，有效值: all, enabled, disabled");
            }

            // Iterates the controller's list directly, in its stored order, without taking a
            // snapshot.
            var warnList = WarnController.Instance.AddWarnDataList;
            var result = new JArray();

            foreach (var warn in warnList)
            {
                if (!ShouldInclude(warn, statusFilter))
                {
                    continue;
                }

                result.Add(WarnDataToJson(warn));
            }

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["total"] = result.Count,
                    ["warnList"] = result
                }
            };
        }

        /// <summary>
        /// Maps enabled to WarnStatus.Open and disabled to WarnStatus.Close. An empty filter, all,
        /// or any other value includes the warning.
        /// </summary>
        private bool ShouldInclude(WarnData warn, string statusFilter)
        {
            if (string.IsNullOrEmpty(statusFilter) || statusFilter.Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (statusFilter.Equals("enabled", StringComparison.OrdinalIgnoreCase))
            {
                return warn.WarnStatus == WarnStatus.Open;
            }

            if (statusFilter.Equals("disabled", StringComparison.OrdinalIgnoreCase))
            {
                return warn.WarnStatus == WarnStatus.Close;
            }

            return true;
        }

        /// <summary>
        /// Returns the warnings of one security in AddWarnDataList order. The warnIndex numbers
        /// written here are the ones update, delete, enable and disable expect, provided the list
        /// does not change in between.
        /// </summary>
        private JObject ExecuteGet(Security security, string stockName, string toolId)
        {
            var warnList = WarnController.Instance.AddWarnDataList.Where(w => w.Security == security).ToList();

            var result = new JArray();
            // Example: a stock with three warnings yields warnIndex 0, 1 and 2 and a total of 3.
            int windex = 0;
            foreach (var warn in warnList)
            {
                var warnObj = WarnDataToJson(warn);
                warnObj["warnIndex"] = windex++;
                result.Add(warnObj);
            }

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? "",
                    ["total"] = result.Count,
                    ["warnList"] = result
                }
            };
        }

        /// <summary>
        /// Validates type, value and trigger options, then appends a new WarnData for the security
        /// on the dispatcher and echoes the stored values back.
        /// </summary>
        private JObject ExecuteAdd(Security security, string stockName, JObject input, string toolId)
        {
            var warnTypeStr = input["warnType"]?.ToString()?.Trim();
            var valueStr = input["value"]?.ToString()?.Trim();

            if (string.IsNullOrEmpty(warnTypeStr))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnType");
            }

            if (string.IsNullOrEmpty(valueStr))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: value");
            }

            // The type is checked before the value, so a request with both wrong reports only the
            // type.
            if (!TryParseWarnType(warnTypeStr, out var warnType))
            {
                return CreateErrorResponse(toolId, $"无效的 warnType: {warnTypeStr}，有效值: GJSZ, GJXD, RZF, RDF, KSZF, KSDF");
            }

            // The parsed number is used only for the range check. The trimmed string is what
            // WarnData stores and what the response echoes.
            if (!double.TryParse(valueStr, out var value))
            {
                return CreateErrorResponse(toolId, $"无效的 value: {valueStr}，请输入数字");
            }

            // Zero passes this check; only negative numbers are rejected.
            if (value < 0)
            {
                return CreateErrorResponse(toolId, $"无效的 value: {valueStr}，必须为正数");
            }

            // Both notificationMode and continuousMonitor are required. The returned value packs
            // the two into one integer.
            var (triggerMode, modeError) = GetTriggerModeWithValidation(input);
            if (!string.IsNullOrEmpty(modeError))
            {
                return CreateErrorResponse(toolId, modeError);
            }

            // Prefers the name resolved in ExecuteAsync, otherwise falls back to the quote pool
            // and then to the security's string form.
            var finalStockName = stockName ?? GetSecurityName(security);
            var warnData = new WarnData(security, finalStockName, warnType, valueStr, triggerMode);

            // The list add, serialization, watch-list update and event all run inside one
            // synchronous dispatcher call, before the response is built.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // Appending after the existing entries gives the new warning the highest warnIndex
                // for its security.
                WarnController.Instance.AddWarnDataList.Add(warnData);
                WarnController.Instance.SerializeWarnDataJson();

                // 将证券代码添加到监视列表
                if (WarnController.Instance.SecurityList.TryAddWithoutDuplicates(security))
                {
                    // FetchRealTimeQuoteData is called only when the security was newly added to
                    // SecurityList. A stock that already had a warning skips it.
                    WarnController.Instance.FetchRealTimeQuoteData();
                }
                // Raised on every add, whether or not the security was new to the watch list.
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(security, ImageType.Today));
            });

            LoggerAi.Info($"添加本地预警成功 [toolId: {toolId}]: {security}, warnType={warnType}, value={valueStr}");

            // warnType is echoed in upper case from the input string. continuousMonitor and
            // notificationMode are decoded back from the packed triggerMode: popup with continuous
            // monitoring packs to 9, which decodes to true and popup.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = finalStockName,
                    ["warnType"] = warnTypeStr.ToUpper(),
                    ["warnTypeText"] = WarnConstants.GetWarnTypeResourceString(warnType),
                    ["value"] = valueStr,
                    ["continuousMonitor"] = (triggerMode & 8) == 8,
                    ["notificationMode"] = GetNotificationModeStr(triggerMode)
                }
            };
        }

        /// <summary>
        /// Replaces the type, value and trigger mode of the warnIndex-th warning of this security
        /// in place. The warning keeps its status and its position in the list.
        /// </summary>
        private JObject ExecuteUpdate(Security security, string stockName, JObject input, string toolId)
        {
            var warnTypeStr = input["warnType"]?.ToString()?.Trim();
            var valueStr = input["value"]?.ToString()?.Trim();
            var warnIndexToken = input["warnIndex"];

            if (string.IsNullOrEmpty(warnTypeStr))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnType");
            }

            if (string.IsNullOrEmpty(valueStr))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: value");
            }

            // warnIndex is parsed from the token's text, so a JSON number or a numeric string both
            // work. A non-numeric value is reported as missing.
            if (warnIndexToken == null || !int.TryParse(warnIndexToken.ToString(), out var warnIndex))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnIndex");
            }

            if (!TryParseWarnType(warnTypeStr, out var warnType))
            {
                return CreateErrorResponse(toolId, $"无效的 warnType: {warnTypeStr}，有效值: GJSZ, GJXD, RZF, RDF, KSZF, KSDF");
            }

            if (!double.TryParse(valueStr, out var value))
            {
                return CreateErrorResponse(toolId, $"无效的 value: {valueStr}，请输入数字");
            }

            if (value < 0)
            {
                return CreateErrorResponse(toolId, $"无效的 value: {valueStr}，必须为正数");
            }

            var (triggerMode, triggerError) = GetTriggerModeWithValidation(input);
            if (!string.IsNullOrEmpty(triggerError))
            {
                return CreateErrorResponse(toolId, triggerError);
            }

            // The index is resolved against a fresh per-security snapshot taken after all input
            // checks, matching the numbering ExecuteGet reports.
            var warnList = WarnController.Instance.AddWarnDataList.Where(w => w.Security == security).ToList();

            if (warnList.Count == 0)
            {
                return CreateErrorResponse(toolId, "该股票没有预警记录");
            }

            // Example: with two warnings the valid range is 0-1, and warnIndex 2 is rejected.
            if (warnIndex < 0 || warnIndex >= warnList.Count)
            {
                return CreateErrorResponse(toolId, $"warnIndex 超出范围，有效范围: 0-{warnList.Count - 1}");
            }

            var targetWarn = warnList[warnIndex];
            // The old values are kept only for the log line below.
            var oldWarnType = targetWarn.warnType;
            var oldValue = targetWarn.value;

            // These fields are changed on the calling thread; only the serialization and data feed
            // restart below run on the dispatcher.
            targetWarn.warnType = warnType;
            targetWarn.value = valueStr;
            // Runs after the new type and value are assigned, so the comment is recomputed from
            // the updated warning.
            targetWarn.comment = targetWarn.GetComment();
            targetWarn.templates = WarnConstants.WarnTypeJsonMap[warnType];
            targetWarn.WarnMode = triggerMode;
            // Mode is rebuilt from the new trigger mode and the unchanged open or closed status.
            targetWarn.Mode = WarnController.TransferWarnModeString(triggerMode, targetWarn.WarnStatus == WarnStatus.Open);

            // Unlike add, update calls ReStartDataFeed rather than FetchRealTimeQuoteData and
            // raises no WarnTriggered event.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                WarnController.Instance.SerializeWarnDataJson();
                WarnController.Instance.ReStartDataFeed();
            });

            LoggerAi.Info($"更新本地预警成功 [toolId: {toolId}]: {security}, warnIndex={warnIndex}, warnType={oldWarnType}->{warnType}, value={oldValue}->{valueStr}");

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? "",
                    ["warnIndex"] = warnIndex,
                    ["warnType"] = warnTypeStr.ToUpper(),
                    ["warnTypeText"] = WarnConstants.GetWarnTypeResourceString(warnType),
                    ["value"] = valueStr,
                    ["continuousMonitor"] = (triggerMode & 8) == 8,
                    ["notificationMode"] = GetNotificationModeStr(triggerMode)
                }
            };
        }

        /// <summary>
        /// Removes either one warning by warnIndex or, when deleteAll is true, every warning of the
        /// security. When deleteAll is true, warnIndex is ignored.
        /// </summary>
        private JObject ExecuteDelete(Security security, string stockName, JObject input, string toolId)
        {
            var warnIndexToken = input["warnIndex"];
            var deleteAllToken = input["deleteAll"];
            bool deleteAll = false;

            if (deleteAllToken != null)
            {
                // deleteAll must be a real JSON boolean; the string "true" is rejected rather than
                // converted.
                if (deleteAllToken.Type != JTokenType.Boolean)
                {
                    return CreateErrorResponse(toolId, $"无效的 deleteAll: {deleteAllToken}，类型应为 boolean");
                }
                deleteAll = (bool)deleteAllToken;
            }

            var warnList = WarnController.Instance.AddWarnDataList.Where(w => w.Security == security).ToList();

            if (warnList.Count == 0)
            {
                // This check comes before the parameter checks below, so a stock with no warnings
                // fails here even when warnIndex is missing or invalid.
                return CreateErrorResponse(toolId, "该股票没有预警记录");
            }

            if (!deleteAll && warnIndexToken == null)
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnIndex 或 deleteAll");
            }

            int warnIndex = -1;
            if (!deleteAll)
            {
                // A non-numeric warnIndex or one outside 0 to count-1 is reported together with
                // the valid range.
                if (!int.TryParse(warnIndexToken.ToString(), out warnIndex) || warnIndex < 0 || warnIndex >= warnList.Count)
                {
                    return CreateErrorResponse(toolId, $"无效的 warnIndex: {warnIndexToken}，有效范围: 0-{warnList.Count - 1}");
                }
            }

            // Removal works from the snapshot taken above, so deleting several entries does not
            // shift the items still to be removed.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (deleteAll)
                {
                    foreach (var warn in warnList)
                    {
                        WarnController.Instance.RemoveLocalWarn(warn);
                    }
                    LoggerAi.Info($"删除全部本地预警 [toolId: {toolId}]: {security}");
                }
                else
                {
                    var targetWarn = warnList[warnIndex];
                    WarnController.Instance.RemoveLocalWarn(targetWarn);
                    LoggerAi.Info($"删除单个本地预警 [toolId: {toolId}]: {security}, warnIndex={warnIndex}");
                }

                // Serialization runs once, after all removals.
                WarnController.Instance.SerializeWarnDataJson();
            });

            // deletedCount is the snapshot size or 1. It is not taken from what RemoveLocalWarn
            // did.
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? "",
                    ["deletedCount"] = deleteAll ? warnList.Count : 1
                }
            };
        }

        /// <summary>
        /// Sets the warnIndex-th warning of the security to Open and rebuilds Mode with the open
        /// flag. The packed trigger mode itself is left unchanged.
        /// </summary>
        private JObject ExecuteEnable(Security security, string stockName, JObject input, string toolId)
        {
            var warnIndexToken = input["warnIndex"];

            if (warnIndexToken == null || !int.TryParse(warnIndexToken.ToString(), out var warnIndex))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnIndex");
            }

            var warnList = WarnController.Instance.AddWarnDataList.Where(w => w.Security == security).ToList();

            if (warnList.Count == 0)
            {
                return CreateErrorResponse(toolId, "该股票没有预警记录");
            }

            if (warnIndex < 0 || warnIndex >= warnList.Count)
            {
                return CreateErrorResponse(toolId, $"warnIndex 超出范围，有效范围: 0-{warnList.Count - 1}");
            }

            var targetWarn = warnList[warnIndex];

            // The status change, serialization, event and quote fetch run in one dispatcher call.
            // The event uses ImageType.Today, whereas disable uses ImageType.Old.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                targetWarn.WarnStatus = WarnStatus.Open;
                targetWarn.Mode = WarnController.TransferWarnModeString(targetWarn.WarnMode, true);

                WarnController.Instance.SerializeWarnDataJson();
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(security, ImageType.Today));
                WarnController.Instance.FetchRealTimeQuoteData();
            });

            LoggerAi.Info($"启用本地预警 [toolId: {toolId}]: {security}, warnIndex={warnIndex}");

            // Reuses the WarnDataToJson shape, replacing its name with the name resolved in
            // ExecuteAsync, or empty if there was none.
            var result = WarnDataToJson(targetWarn);
            result["name"] = stockName ?? "";
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = result
            };
        }

        /// <summary>
        /// Mirror of ExecuteEnable that sets WarnStatus.Close and rebuilds Mode with the open flag
        /// false. Its input checks and response shape are the same.
        /// </summary>
        private JObject ExecuteDisable(Security security, string stockName, JObject input, string toolId)
        {
            var warnIndexToken = input["warnIndex"];

            if (warnIndexToken == null || !int.TryParse(warnIndexToken.ToString(), out var warnIndex))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: warnIndex");
            }

            var warnList = WarnController.Instance.AddWarnDataList.Where(w => w.Security == security).ToList();

            if (warnList.Count == 0)
            {
                return CreateErrorResponse(toolId, "该股票没有预警记录");
            }

            if (warnIndex < 0 || warnIndex >= warnList.Count)
            {
                return CreateErrorResponse(toolId, $"warnIndex 超出范围，有效范围: 0-{warnList.Count - 1}");
            }

            var targetWarn = warnList[warnIndex];

            Application.Current?.Dispatcher?.Invoke(() =>
            {
                targetWarn.WarnStatus = WarnStatus.Close;
                targetWarn.Mode = WarnController.TransferWarnModeString(targetWarn.WarnMode, false);

                WarnController.Instance.SerializeWarnDataJson();
                WarnController.Instance.WarnTriggered?.Invoke(new AlertEventArgs(security, ImageType.Old));
                WarnController.Instance.FetchRealTimeQuoteData();
            });

            LoggerAi.Info($"停用本地预警 [toolId: {toolId}]: {security}, warnIndex={warnIndex}");

            var result = WarnDataToJson(targetWarn);
            result["name"] = stockName ?? "";

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = result
            };
        }

        /// <summary>
        /// Accepts only the six listed codes, case-insensitively and ignoring surrounding spaces.
        /// On failure, warnType stays WarnType.None.
        /// </summary>
        private bool TryParseWarnType(string input, out WarnType warnType)
        {
            warnType = WarnType.None;

            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            switch (input.ToUpper().Trim())
            {
                case "GJSZ":
                    warnType = WarnType.GJSZ;
                    return true;
                case "GJXD":
                    warnType = WarnType.GJXD;
                    return true;
                case "RZF":
                    warnType = WarnType.RZF;
                    return true;
                case "RDF":
                    warnType = WarnType.RDF;
                    return true;
                case "KSZF":
                    warnType = WarnType.KSZF;
                    return true;
                case "KSDF":
                    warnType = WarnType.KSDF;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps notification names to the low-bit values packed into a trigger mode, with lookups
        /// ignoring case. GetNotificationModeStr also walks this map in reverse.
        /// </summary>
        private readonly static Dictionary<string, int> NotificationModeMap = new(StringComparer.OrdinalIgnoreCase)
        {
            { "popup", 1 },
            { "alert", 2 },
            { "popup_and_alert", 3 },
            { "none", 0 }
        };

        /// <summary>
        /// Case-insensitive set of the status filters that list accepts.
        /// </summary>
        private readonly static HashSet<string> ValidStatusValues = new(StringComparer.OrdinalIgnoreCase)
        {
            "all", "enabled", "disabled"
        };

        /// <summary>
        /// Builds the packed trigger mode from the NotificationModeMap value, adding 8 when
        /// continuousMonitor is true. Example: alert with true gives 2 | 8 = 10, and none with
        /// false gives 0. Any problem returns 0 and a message, and callers test only the message.
        /// </summary>
        private (int triggerMode, string errorMessage) GetTriggerModeWithValidation(JObject input)
        {
            int triggerMode = 0;
            var notificationModeToken = input["notificationMode"];
            if (notificationModeToken == null)
            {
                return (0, "参数不完整，缺少: notificationMode");
            }
            var notificationModeStr = notificationModeToken.ToString()?.Trim();
            if (string.IsNullOrEmpty(notificationModeStr))
            {
                return (0, "参数不完整，缺少: notificationMode");
            }
            if (!NotificationModeMap.TryGetValue(notificationModeStr, out var mode))
            {
                return (0, $"无效的 notificationMode: {notificationModeStr}，有效值: popup, alert, popup_and_alert, none");
            }
            triggerMode = mode;

            var continuousMonitorToken = input["continuousMonitor"];
            if (continuousMonitorToken == null)
            {
                return (0, "参数不完整，缺少: continuousMonitor");
            }
            // A JSON boolean is required; strings such as "true" are rejected.
            if (continuousMonitorToken.Type != JTokenType.Boolean)
            {
                return (0, $"无效的 continuousMonitor: {continuousMonitorToken}，类型应为 boolean");
            }
            if ((bool)continuousMonitorToken)
            {
                triggerMode |= 8;
            }

            return (triggerMode, string.Empty);
        }

        /// <summary>
        /// Reverses the map using only bits 1, 2 and 4, so the continuous-monitor bit 8 is ignored.
        /// Example: 11 masks to 3 and yields popup_and_alert. A masked value the map lacks, 4
        /// through 7, falls back to popup.
        /// </summary>
        private string GetNotificationModeStr(int triggerMode)
        {
            int flagValue = triggerMode & (1 | 2 | 4);
            foreach (var kvp in NotificationModeMap)
            {
                if (kvp.Value == flagValue)
                    return kvp.Key;
            }
            return "popup";
        }

        /// <summary>
        /// Reads security_name from the controller's SecurityDataPool entry for this security.
        /// Falls back to the security's string form when the entry, field or value is absent.
        /// </summary>
        private string GetSecurityName(Security security)
        {
            var container = WarnController.Instance.SecurityDataPool;
            string stockName;
            if (container.TryGetValue(security, out var value) && value.TryGetValue((Field)Weldalio.Core.QuoteFields.security_name, out var nameValue))
            {
                stockName = nameValue?.ToString() ?? security.ToString();
            }
            else
            {
                stockName = security.ToString();
            }
            return stockName;
        }

        /// <summary>
        /// Shared JSON shape for list, get, enable and disable. status is the enum name, and the
        /// trigger mode is decoded into continuousMonitor and notificationMode.
        /// </summary>
        private JObject WarnDataToJson(WarnData warn)
        {
            var triggerMode = warn.WarnMode;
            var continuousMonitor = (triggerMode & 8) == 8;
            var notificationMode = GetNotificationModeStr(triggerMode);

            // triggeredTime is null when lasttime is empty or exactly 0:0:0:0; otherwise it is the
            // value from ParseLastTime, in the same format as createTime.
            return new JObject
            {
                ["code"] = warn.Security.Code.ToString(),
                ["market"] = warn.Security.Market.ToString(),
                ["name"] = warn.CodeName,
                ["warnType"] = warn.warnType.ToString(),
                ["warnTypeText"] = WarnConstants.GetWarnTypeResourceString(warn.warnType),
                ["value"] = warn.value,
                ["status"] = warn.WarnStatus.ToString(),
                ["continuousMonitor"] = continuousMonitor,
                ["notificationMode"] = notificationMode,
                ["createTime"] = warn.Time.ToString("yyyy-MM-dd HH:mm:ss"),
                ["triggeredTime"] = string.IsNullOrEmpty(warn.lasttime) || warn.lasttime == "0:0:0:0" ? null : ParseLastTime(warn.lasttime)
            };
        }

        /// <summary>
        /// Reads lasttime as colon-separated year, month and day, then optional hour, minute and
        /// second, with missing time parts set to 0. With fewer than three parts, a non-numeric
        /// part or an impossible date, the raw string is returned unchanged.
        /// </summary>
        private string ParseLastTime(string lasttime)
        {
            try
            {
                var parts = lasttime.Split(':');
                if (parts.Length >= 3)
                {
                    var dt = new DateTime(
                        int.Parse(parts[0]),
                        int.Parse(parts[1]),
                        int.Parse(parts[2]),
                        parts.Length > 3 ? int.Parse(parts[3]) : 0,
                        parts.Length > 4 ? int.Parse(parts[4]) : 0,
                        parts.Length > 5 ? int.Parse(parts[5]) : 0
                    );
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch { }
            return lasttime;
        }

        /// <summary>
        /// Failure response with a message and no data member. Every validation failure in this
        /// class is returned before any warning is changed.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
                ["message"] = message
            };
        }

        /// <summary>
        /// Used when market validation fails. candidates is always present, as an empty array when
        /// none were given, and each entry carries code, market and name.
        /// </summary>
        private JObject CreateErrorResponse(string toolId, string message, List<StockSearchResult> candidates)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = false,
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
