/*
 * Bridges calls from script in the embedded Chromium browser to native work.
 * callExternalCapabilities reads a dictionary from script, turns its functionCallAction entry into
 * a JArray, acknowledges the call, and passes the array with a per-browser event callback to
 * ExecuteToolCallsAsync. ProcessToolCalls runs tool calls one at a time through the
 * AgentFunctionToolEngine singleton. It pushes each result to a script callback as it finishes and
 * gathers all results into a summary. openCreateOrEditMetricDialog fills a dialog view model from
 * script arguments, shows the dialog modally on the WPF UI thread, and returns the edited values
 * to script.
 */
using CefSharp;
using Weldalio.Sdk.MCP.ToosEngine;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Formatting = Newtonsoft.Json.Formatting;


namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Reports success false only for a null or empty array. Otherwise success is true even
        /// when calls fail, because each failure becomes a {success:false,error} entry. For
        /// example, three calls where the second throws give count 3.
        /// </summary>
        private async Task<JObject> ProcessToolCalls(JArray functionCallAction, IJavascriptCallback callback)
        {
            LoggerAi.Step("ProcessToolCalls入口");
            var results = new JArray();

            if (functionCallAction == null || functionCallAction.Count == 0)
            {
                LoggerAi.Error("警告: functionCallAction 为空");
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "functionCallAction 不能为空",
                    ["results"] = results
                };
            }

            foreach (var callAction in functionCallAction)
            {
                try
                {
                    // If the entry has no "function" object, indexing it throws. The catch below
                    // turns that into an error entry, so the remaining calls still run.
                    var function = callAction["function"];
                    var functionName = function[_name]?.ToString();

                    // Arguments are read from the first key present among input, arguments and
                    // args. A non-object value such as a JSON string becomes a null input through
                    // the as cast.
                    var input = (function["input"] ?? function["arguments"] ?? function["args"]) as JObject;
                    var toolId = function["tool_id"]?.ToString();
                    // A missing is_external flag defaults to false.
                    var isExternal = function["is_external"]?.Value<bool>() ?? false;
                    string uuid = callAction["uuid"]?.ToString();

                    LoggerAi.Info($"执行工具: {functionName} (tool_id: {toolId}, is_external: {isExternal})");
                    LoggerAi.Info($"工具参数: {input?.ToString(Formatting.Indented)}");

                    // 执行工具调用
                    var result = await Singleton<AgentFunctionToolEngine>.GetInstance()
                        .ExecuteToolAsync(functionName, input, toolId, isExternal)
                        .ConfigureAwait(false);
                    // The uuid is echoed back as toolCallId so the page can match this result to
                    // its request.
                    var callResult = new JObject
                    {
                        ["toolCallId"] = uuid,
                        ["toolResult"] = result,
                        ["toolCallTimeOut"] = false
                    }.ToString(Formatting.None);
                    LoggerAi.Info($"call result is {callResult}");
                    // If the callback throws, the finished result is not added. An error entry
                    // takes its place instead.
                    await callback.ExecuteAsync(callResult);
                    results.Add(result);
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"工具调用失败: {ex.Message}");
                    results.Add(new JObject
                    {
                        ["success"] = false,
                        ["error"] = ex.Message
                    });
                }
            }

            var response = new JObject
            {
                ["success"] = true,
                ["results"] = results,
                ["count"] = results.Count
            };
            var resResult = response.ToString(Formatting.None);

            LoggerAi.Step($"ProcessToolCalls return:{resResult}");

            return response;
        }

        public void callExternalCapabilities(object param)
        {
            LoggerAi.Step("callExternalCapabilities  JavaScript 调用入口");
            try
            {
                // Arguments that are not a dictionary return silently, without acknowledging the
                // call.
                var dictionary = param as IDictionary<string, object>;
                if (dictionary == null)
                {
                    return;
                }

                JArray functionCallAction = null;
                if (dictionary.ContainsKey("functionCallAction"))
                {
                    var fuction = dictionary["functionCallAction"];
                    // A value that is already a JArray is used as is. Any other value, such as a
                    // list of dictionaries, is converted by a JSON round trip. A missing key
                    // leaves the array null.
                    functionCallAction = fuction as JArray ?? JArray.Parse(JsonConvert.SerializeObject(fuction));
                }

                // Script gets its acknowledgement before any tool runs. Results arrive later
                // through the externalCapabilityResults event callback, which is looked up by the
                // browser's hash code.
                cefWebCenter.CallSuccess(dictionary, true);
                LoggerAi.Info($"[JS入口] callExternalCapabilities 被调用，工具数量: {functionCallAction?.Count ?? 0}");
                //处理完后调JS 回传结果
                var eventCallback = cefWebCenter.get_instance().getEventCallback(this.m_CefWinformBrowser.GetHashCode().ToString(), "externalCapabilityResults");
                // Started without being awaited, so the finally log can run while tool calls are
                // still in progress.
                ExecuteToolCallsAsync(functionCallAction, eventCallback);
            }
            catch (Exception ex)
            {
                LoggerAi.Error($"callExternalCapabilities 错误: {ex.Message}");
            }
            finally
            {
                LoggerAi.Step("callExternalCapabilities  执行完毕\r\n\r\n");
            }
        }

        public void openCreateOrEditMetricDialog(object dic = null)
        {
            var param = dic as IDictionary<string, object>;
            if (param == null)
            {
                return;
            }
            var viewModel = new AigcCreateIndicatorDialogViewModel();
            if (param.TryGetValue("type", out var fuction) && fuction is string typeString)
            {
                // Any type string other than "strategy", compared case-insensitively, selects
                // Indicator.
                viewModel.Type = string.Equals(typeString, "strategy", StringComparison.OrdinalIgnoreCase) ? IndicatorType.Strategy : IndicatorType.Indicator;
            }
            if (param.TryGetValue(_name, out var fucName) && fucName is string nameValue)
            {
                // The name is cut to 20 characters and the description to 1000. For example, a
                // 25-character name keeps its first 20.
                viewModel.IndicatorName = nameValue.Length > 20 ? nameValue[..20] : nameValue;
            }
            if (param.TryGetValue("description", out var fucDes) && fucDes is string descriptionValue)
            {
                viewModel.IndicatorDescription = descriptionValue.Length > 1000 ? descriptionValue[..1000] : descriptionValue;
            }
            // If isCreate is absent or not a bool, both IsCreate and the button key keep their
            // defaults.
            if (param.TryGetValue("isCreate", out var createObj) && createObj is bool createValue)
            {
                viewModel.IsCreate = createValue;
                viewModel.ConfirmButtonKey = createValue ? "BackText.ConfirmCreate" : "ShowImportWindows.confirm";
            }
            // Invoke blocks the calling thread until the modal dialog closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var modelWindow = AigcCreateIndicatorWindow.MakeEditWindow(viewModel);
                var reslut = modelWindow.ShowDialog();
                modelWindow.Close();
                // A null dialog result counts as a cancel.
                bool isOk = reslut.HasValue && reslut.Value;
                var json = JsonConvert.SerializeObject(new
                {
                    name = viewModel.IndicatorName ?? "",
                    description = viewModel.IndicatorDescription ?? "",
                    isOk
                });
                // The edited values are returned even on cancel, with isOk false. Null fields are
                // sent as empty strings.
                cefWebCenter.CallSuccess((dynamic)dic, json);
            });
        }
    }
}
