/*
 * Lets an agent read and edit the sticky notes and the title attached to one security, answering
 * with a JSON object that carries tool_id, toolName, success and either data or message.
 * ExecuteAsync first checks action and code, then resolves the security, either by validating code
 * against a given market or by looking it up from code alone, and finds a display name. It then
 * dispatches on action to one of five handlers. Each handler fetches the shared StickyNoteManager,
 * validates its own parameters and applies writes through the WPF dispatcher. After a write it
 * publishes an AIToolCallEvent through the event aggregator. Notes are identified only by their
 * timeStamp string, which add creates and which update and delete match exactly.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.MCP.ToosEngine.Tools
{
    /// <summary>
    /// The colour whitelist below holds 11 colour families with shades 1 to 10, 110 names in all,
    /// compared case-insensitively, so "brush.red3" passes just as "Brush.Red3" does.
    /// </summary>
    public class ManageStickyNoteTool : AgentFunctionToolBase
    {
        /// <summary>
        /// Every response, success or failure, echoes this name as toolName.
        /// </summary>
        public override string ToolName => "manageStickyNote";

        /// <summary>
        /// 合法的标题颜色值集合
        /// </summary>
        private static readonly HashSet<string> ValidTitleColors = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            #region 合法的标题颜色值集合
            // 红
            "Brush.Red1", "Brush.Red2", "Brush.Red3", "Brush.Red4", "Brush.Red5",
            "Brush.Red6", "Brush.Red7", "Brush.Red8", "Brush.Red9", "Brush.Red10",

            // 绿
            "Brush.Green1", "Brush.Green2", "Brush.Green3", "Brush.Green4", "Brush.Green5",
            "Brush.Green6", "Brush.Green7", "Brush.Green8", "Brush.Green9", "Brush.Green10",

            // 蓝
            "Brush.Blue1", "Brush.Blue2", "Brush.Blue3", "Brush.Blue4", "Brush.Blue5",
            "Brush.Blue6", "Brush.Blue7", "Brush.Blue8", "Brush.Blue9", "Brush.Blue10",

            // 深蓝
            "Brush.DarkBlue1", "Brush.DarkBlue2", "Brush.DarkBlue3", "Brush.DarkBlue4", "Brush.DarkBlue5",
            "Brush.DarkBlue6", "Brush.DarkBlue7", "Brush.DarkBlue8", "Brush.DarkBlue9", "Brush.DarkBlue10",

            // 青
            "Brush.Cyan1", "Brush.Cyan2", "Brush.Cyan3", "Brush.Cyan4", "Brush.Cyan5",
            "Brush.Cyan6", "Brush.Cyan7", "Brush.Cyan8", "Brush.Cyan9", "Brush.Cyan10",

            // 黄
            "Brush.Yellow1", "Brush.Yellow2", "Brush.Yellow3", "Brush.Yellow4", "Brush.Yellow5",
            "Brush.Yellow6", "Brush.Yellow7", "Brush.Yellow8", "Brush.Yellow9", "Brush.Yellow10",

            // 金
            "Brush.Gold1", "Brush.Gold2", "Brush.Gold3", "Brush.Gold4", "Brush.Gold5",
            "Brush.Gold6", "Brush.Gold7", "Brush.Gold8", "Brush.Gold9", "Brush.Gold10",

            // 橙
            "Brush.Orange1", "Brush.Orange2", "Brush.Orange3", "Brush.Orange4", "Brush.Orange5",
            "Brush.Orange6", "Brush.Orange7", "Brush.Orange8", "Brush.Orange9", "Brush.Orange10",

            // 粉
            "Brush.Pink1", "Brush.Pink2", "Brush.Pink3", "Brush.Pink4", "Brush.Pink5",
            "Brush.Pink6", "Brush.Pink7", "Brush.Pink8", "Brush.Pink9", "Brush.Pink10",

            // 紫
            "Brush.Purple1", "Brush.Purple2", "Brush.Purple3", "Brush.Purple4", "Brush.Purple5",
            "Brush.Purple6", "Brush.Purple7", "Brush.Purple8", "Brush.Purple9", "Brush.Purple10",

            // 灰
            "Brush.Gray1", "Brush.Gray2", "Brush.Gray3", "Brush.Gray4", "Brush.Gray5",
            "Brush.Gray6", "Brush.Gray7", "Brush.Gray8", "Brush.Gray9", "Brush.Gray10"
            #endregion
        };

        public override async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // Logged before the try block, so it runs even for input that later fails validation.
            LoggerAi.Step($"manageStickyNote 入口 [toolId: {toolId}]");

            try
            {
                // Action and code are trimmed, so " add " dispatches as add; a missing key gives
                // null and a JSON null gives "", and both are rejected below.
                string action = input["action"]?.ToString()?.Trim();

                string code = input["code"]?.ToString()?.Trim();

                // 参数校验
                if (string.IsNullOrEmpty(action))
                {
                    // Checks run in order, action then code, so when both are missing only the
                    // action error is reported.
                    return CreateErrorResponse(toolId, "参数不完整，缺少: action");
                }

                if (string.IsNullOrEmpty(code))
                {
                    return CreateErrorResponse(toolId, "参数不完整，缺少: code");
                }

                // Market is optional and picks which of the two resolution paths below is used; an
                // empty or whitespace-only market counts as absent.
                string? market = input["market"]?.ToString()?.Trim();
                string? stockName = null;
                Security security;

                if (!string.IsNullOrEmpty(market))
                {
                    // 必填参数与类型校验
                    var validationResult = await StockValidationHelper.ValidateAndSearchAsync(code, market, 5);
                    // A failed validation may come with candidate stocks, which the three-argument
                    // CreateErrorResponse turns into a candidates array.
                    if (!validationResult.IsValid)
                    {
                        LoggerAi.Error("[manageStickyNote] [toolId: " + toolId + "] " + validationResult.ErrorMessage);
                        return CreateErrorResponse(toolId, validationResult.ErrorMessage!, validationResult.Candidates);
                    }

                    // The security is built from the market and code returned by the helper, not
                    // from the raw input.
                    security = new Security(Market.Parse(validationResult.Market!), validationResult.Code!);
                    stockName = validationResult.Name;
                }
                else
                {
                    // 根据 code 自动推断 market
                    try
                    {
                        // Without a market the security is looked up from code alone, and a null
                        // or bad result is reported as an invalid code instead of reaching the
                        // handlers.
                        security = await SecurityService.GetInstance().GetSecurityAsync("-1", code);

                        if (Security.IsNullOrBad(security))
                        {
                            return CreateErrorResponse(toolId, "无效的股票代码: " + code);
                        }

                        // The cache is tried first, and the asynchronous query runs only when the
                        // cache gives null or empty; the name may still be null, and the handlers
                        // send it as "".
                        stockName = Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(security, Weldalio.Sdk.StockNameType.SecurityName);
                        if (string.IsNullOrEmpty(stockName))
                            stockName = await CommonUtils.GetStockNameAsync(security);
                    }
                    catch (Exception ex)
                    {
                        // This inner catch covers only the lookup, so the log names the failed
                        // market inference while the caller gets the same execution-error wording
                        // as the outer catch.
                        LoggerAi.Error("[manageStickyNote] [toolId: " + toolId + "] 推断市场失败: " + ex.Message);
                        return CreateErrorResponse(toolId, "执行异常: " + ex.Message);
                    }
                }

                // Logged only after resolution, so this line appears only for calls whose security
                // was found.
                LoggerAi.Info($"[manageStickyNote] [toolId: {toolId}] action={action}, code={code}, market={market ?? "自动推断"}, name={stockName}");

                // The match is case-sensitive, so "Get" or "SETTITLE" falls to the default error.
                // An unknown action is reported only after the security has resolved, so a bad
                // code is reported first.
                return action switch
                {
                    "get" => ExecuteGet(security, stockName, toolId),
                    "add" => ExecuteAdd(security, stockName, input, toolId),
                    "update" => ExecuteUpdate(security, stockName, input, toolId),
                    "delete" => ExecuteDelete(security, stockName, input, toolId),
                    "setTitle" => ExecuteSetTitle(security, stockName, input, toolId),
                    _ => CreateErrorResponse(toolId, "无效的 action: " + action + "，有效值: get, add, update, delete, setTitle")
                };
            }
            catch (Exception ex)
            {
                // Any exception escaping a handler, including one thrown from the dispatcher call
                // or the event publish, becomes a failed response here instead of propagating to
                // the caller.
                LoggerAi.Error($"manageStickyNote 执行异常 [toolId: {toolId}]: {ex.Message}");
                return CreateErrorResponse(toolId, $"执行异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 获取便签接口（返回资金类型 + 便签列表）
        /// </summary>
        private JObject ExecuteGet(Security security, string stockName, string toolId)
        {
            // Each handler re-reads the manager and fails early when it is null, so no handler
            // touches notes without it.
            var noteManager = WeldalioContextHelper.StickyNoteManager;
            if (noteManager == null)
            {
                return CreateErrorResponse(toolId, "便签服务不可用");
            }

            // Reads run on the calling thread, unlike writes, which go through the dispatcher.
            var noteType = noteManager.GetStickyNote(security);

            // A security with no note record still succeeds, with hasNote false, JSON null title
            // and colour, and an empty list. An existing record instead reports a missing title or
            // colour as "".
            if (!noteManager.StickyNoteExist(security) || noteType == null)
            {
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
                        ["hasNote"] = false,
                        ["title"] = null,
                        ["titleColor"] = null,
                        ["titleVisible"] = false,
                        ["stickyNotes"] = new JArray()
                    }
                };
            }

            var stickyNotesArray = new JArray();
            // A null timestamp or content on a stored note is sent as "", so every entry carries
            // both fields as strings.
            if (noteType.StickyNotes != null)
            {
                foreach (var note in noteType.StickyNotes)
                {
                    stickyNotesArray.Add(new JObject
                    {
                        ["timeStamp"] = note.TimeStamp ?? string.Empty,
                        ["content"] = note.Content ?? string.Empty
                    });
                }
            }

            // hasNote compares a nullable count, so it is false both when the list is null and
            // when it is empty, yet title, titleColor and titleVisible are still taken from the
            // record.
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
                    ["hasNote"] = noteType.StickyNotes?.Count > 0,
                    ["title"] = noteType.Title ?? string.Empty,
                    ["titleColor"] = noteType.TitleColor ?? string.Empty,
                    ["titleVisible"] = noteType.TitleVisible,
                    ["stickyNotes"] = stickyNotesArray
                }
            };
        }

        /// <summary>
        /// 新增便签接口（参数：content）
        /// </summary>
        private JObject ExecuteAdd(Security security, string stockName, JObject input, string toolId)
        {
            var noteManager = WeldalioContextHelper.StickyNoteManager;
            if (noteManager == null)
            {
                return CreateErrorResponse(toolId, "便签服务不可用");
            }

            // Content is not trimmed: "" is rejected, but whitespace-only text is stored as given.
            string? content = input["content"]?.ToString();
            if (string.IsNullOrEmpty(content))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: content");
            }

            // This string is the note's only identifier for update and delete. It uses the zh-CN
            // culture and has second resolution, so two adds in the same second get equal strings,
            // and update then matches whichever comes first in the list.
            var timeStamp = DateTime.Now.ToString("yyyy年MM月dd日 tt HH:mm:ss", System.Globalization.CultureInfo.GetCultureInfo("zh-CN"));
            var notesToAdd = new List<StickyNote>
            {
                new StickyNote
                {
                    Content = content,
                    TimeStamp = timeStamp
                }
            };

            // Invoke runs the write synchronously on the WPF UI thread, so the event below is
            // published after the manager has been updated. When Application.Current or its
            // Dispatcher is null, the write is skipped and the method carries on.
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // With an empty delete list this call only inserts the one new note.
                noteManager.SetStickyNote(security, notesToAdd, Array.Empty<string>());
            });

            // 发送 AIToolCallEvent
            var toolCallEvent = new AIToolCallEvent(security,
                new PropertyChangingEventArgs(nameof(SecurityStickyNote.StickyNotes)))
            {
                // The args name the StickyNotes property, while setTitle sends Title instead;
                // EventType is the string form of the enum value.
                EventType = ToolCallType.StickyNote.ToString()
            };
            AggregatorInstance.EventAggregator.Publisher(toolCallEvent);

            LoggerAi.Info($"新增便签成功 [toolId: {toolId}]: {security}");
            // The generated timeStamp is echoed back because update and delete can address this
            // note only by that exact string.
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
                    ["timeStamp"] = timeStamp,
                    ["content"] = content
                }
            };
        }

        /// <summary>
        /// 修改便签接口（按时间戳，参数：timeStamp + content）
        /// </summary>
        private JObject ExecuteUpdate(Security security, string stockName, JObject input, string toolId)
        {
            var noteManager = WeldalioContextHelper.StickyNoteManager;
            if (noteManager == null)
            {
                return CreateErrorResponse(toolId, "便签服务不可用");
            }

            string? content = input["content"]?.ToString();
            // timeStamp is trimmed but content is not. timeStamp is checked first, so when both
            // are missing only the timeStamp error is returned.
            var timeStamp = input["timeStamp"]?.ToString()?.Trim();
            if (string.IsNullOrEmpty(timeStamp))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: timeStamp");
            }
            if (string.IsNullOrEmpty(content))
            {
                return CreateErrorResponse(toolId, "参数不完整，缺少: content");
            }

            var noteType = noteManager.GetStickyNote(security);
            // A missing record and an unmatched timestamp both give the same not-found message.
            if (noteType?.StickyNotes == null)
            {
                return CreateErrorResponse(toolId, $"未找到指定的便签: {timeStamp}");
            }

            // Matching is exact ordinal equality on the full formatted string, so the caller must
            // send the timestamp exactly as get or add returned it, apart from surrounding spaces.
            var existingNote = noteType.StickyNotes.FirstOrDefault(
                n => n.TimeStamp == timeStamp);
            if (existingNote == null)
            {
                return CreateErrorResponse(toolId, $"未找到指定的便签: {timeStamp}");
            }

            // 修改便签：先删除旧版本（TimeStamp匹配），再新增新版本
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // 删除旧便签
                noteManager.SetStickyNote(security, Array.Empty<StickyNote>(), new[] { timeStamp });

                // 添加新便签（保持原有时间戳）
                var newNote = new StickyNote
                {
                    Content = content,
                    TimeStamp = timeStamp
                };
                // Delete and re-add share one Invoke call, so no other dispatcher work can run
                // between them and see the note missing.
                noteManager.SetStickyNote(security, new[] { newNote }, Array.Empty<string>());
            });

            // 发送 AIToolCallEvent
            var toolCallEvent = new AIToolCallEvent(security,
                new PropertyChangingEventArgs(nameof(SecurityStickyNote.StickyNotes)))
            {
                EventType = ToolCallType.StickyNote.ToString()
            };
            // Update publishes the same StickyNotes event as add, after the dispatcher call has
            // returned.
            AggregatorInstance.EventAggregator.Publisher(toolCallEvent);

            LoggerAi.Info($"修改便签成功 [toolId: {toolId}]: {security}, timeStamp={timeStamp}");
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
                    ["timeStamp"] = timeStamp!,
                    ["content"] = content
                }
            };
        }

        /// <summary>
        /// 设置标题接口（参数：title + titleColor + visible）
        /// </summary>
        private JObject ExecuteSetTitle(Security security, string stockName, JObject input, string toolId)
        {
            var noteManager = WeldalioContextHelper.StickyNoteManager;
            if (noteManager == null)
            {
                return CreateErrorResponse(toolId, "便签服务不可用");
            }

            // Title is not trimmed. A missing title is stored as "", so omitting it clears the
            // title.
            string? title = input["title"]?.ToString();
            string titleColor = input["titleColor"]?.ToString()?.Trim() ?? string.Empty;
            var visibleToken = input["visible"];
            // visible is true by default only when the key is absent. Otherwise it is true only
            // for the text "true" in any case, so JSON true (text "True") passes, while "1", "yes"
            // or a JSON null give false.
            bool visible = visibleToken == null || visibleToken.ToString().Trim().ToLower() == "true";

            // Length counts UTF-16 code units, so an 8-character Chinese title passes and a
            // 9-character one fails; a null title skips the check.
            if (title != null && title.Length > 8)
            {
                return CreateErrorResponse(toolId, "标题字数不能超过8个字");
            }

            // An empty colour is allowed and stored as "". Any other value must be a whitelist
            // name, matched case-insensitively and stored in the caller's casing.
            if (!string.IsNullOrEmpty(titleColor) && !ValidTitleColors.Contains(titleColor))
            {
                return CreateErrorResponse(toolId, $"无效的 titleColor: {titleColor}，有效值: Brush.XXX 或 string.Empty");
            }

            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // The record is built fresh, with only the title fields set from this request, so
                // title, colour and visibility are all sent from this call's values rather than
                // from the stored ones.
                var securityNote = new SecurityStickyNote(security);
                securityNote.Title = title ?? string.Empty;
                securityNote.TitleColor = titleColor;
                securityNote.TitleVisible = visible;
                noteManager.SetStickyNoteTitles(new[] { securityNote }, true);
            });

            // 发送 AIToolCallEvent
            var toolCallEvent = new AIToolCallEvent(security,
                new PropertyChangingEventArgs(nameof(SecurityStickyNote.Title)))
            {
                // The event names the Title property, unlike the note handlers, which name
                // StickyNotes.
                EventType = ToolCallType.StickyNote.ToString()
            };
            AggregatorInstance.EventAggregator.Publisher(toolCallEvent);

            LoggerAi.Info($"设置标题成功 [toolId: {toolId}]: {security}");
            // This data object repeats success inside itself and uses the key visible, whereas get
            // reports the same flag as titleVisible.
            var data = new JObject
            {
                ["code"] = security.Code.ToString(),
                ["market"] = security.Market.ToString(),
                ["name"] = stockName ?? "",
                ["success"] = true,
                ["title"] = title ?? string.Empty,
                ["visible"] = visible
            };
            // titleColor appears in the response only when a non-empty colour was given.
            if (!string.IsNullOrEmpty(titleColor))
            {
                data["titleColor"] = titleColor;
            }

            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = data
            };
        }

        /// <summary>
        /// 删除便签接口（参数：timeStamp，不指定或传 all 时删除该股票全部便签）
        /// </summary>
        private JObject ExecuteDelete(Security security, string stockName, JObject input, string toolId)
        {
            var noteManager = WeldalioContextHelper.StickyNoteManager;
            if (noteManager == null)
            {
                return CreateErrorResponse(toolId, "便签服务不可用");
            }

            // timeStamp is trimmed. An absent, empty or "all" value, in any case, selects every
            // note of the security.
            var timeStamp = input["timeStamp"]?.ToString()?.Trim();
            var noteType = noteManager.GetStickyNote(security);

            var notesToAdd = new List<StickyNote>();
            var toDelete = new List<string>();
            // Holds the property name for the event, or stays empty when nothing was queued.
            var hasChange = string.Empty;

            // With no record or no list, nothing is queued, yet the call still reaches
            // SetStickyNote with two empty lists and returns success. Only a named timestamp
            // missing from an existing list fails.
            if (noteType != null && noteType.StickyNotes != null)
            {
                if (string.IsNullOrEmpty(timeStamp) || timeStamp.ToLower() == "all")
                {
                    // Every stored timestamp is queued as it stands, null ones included.
                    toDelete.AddRange(noteType.StickyNotes.Select(n => n.TimeStamp));
                }
                else
                {
                    var targetNote = noteType.StickyNotes.FirstOrDefault(
                        n => n.TimeStamp == timeStamp);
                    if (targetNote != null)
                    {
                        toDelete.Add(targetNote.TimeStamp);
                    }
                    else
                    {
                        // This return comes before any write, so a timestamp that matches nothing
                        // changes nothing.
                        return CreateErrorResponse(toolId, $"未找到指定的便签: {timeStamp}");
                    }
                }

                // For example, three notes with timeStamp "all" queue three timestamps and the
                // event is published, while an existing but empty list queues nothing and sends no
                // event.
                if (toDelete.Count > 0)
                {
                    hasChange = nameof(SecurityStickyNote.StickyNotes);
                }
            }

            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                // notesToAdd is always empty here, so this call only removes.
                noteManager.SetStickyNote(security, notesToAdd, toDelete);
            });

            // 发送 AIToolCallEvent
            if (!string.IsNullOrEmpty(hasChange))
            {
                // Published only when at least one timestamp was queued.
                var toolCallEvent = new AIToolCallEvent(security,
                    new PropertyChangingEventArgs(hasChange.ToString()))
                {
                    EventType = ToolCallType.StickyNote.ToString()
                };
                AggregatorInstance.EventAggregator.Publisher(toolCallEvent);
            }

            // Logged as a success even when nothing was removed.
            LoggerAi.Info($"删除便签成功 [toolId: {toolId}]: {security}");
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = true,
                ["data"] = new JObject
                {
                    ["code"] = security.Code.ToString(),
                    ["market"] = security.Market.ToString(),
                    ["name"] = stockName ?? ""
                }
            };
        }

        /// <summary>
        /// Used for every failure except market validation; it carries message instead of data and
        /// has no candidates key.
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
        /// Used only when market validation fails. candidates is an empty array when the list is
        /// null or empty, and each entry keeps just code, market and name.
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
