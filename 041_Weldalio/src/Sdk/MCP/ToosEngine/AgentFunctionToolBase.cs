/*
 * Supplies the shared plumbing for agent tools: two ExecuteAsync overloads that convert between
 * JObject and JSON string input, plus helpers that build the common response shape of tool_id,
 * toolName and success. Each base overload converts its input and forwards to the other. A derived
 * tool must override one of them to do the real work, and that override is then reached from
 * either entry point. Serialization or parse failures come back as an error JObject instead of an
 * exception.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk.MCP.ToosEngine
{
    /// <summary>
    /// 工具基类，提供共用的JSON解析和响应构造逻辑
    /// </summary>
    public abstract class AgentFunctionToolBase : IAgentFunctionTool
    {
        public abstract string ToolName { get; }
        /// <summary>
        /// Null by default; when a derived tool sets it, the engine also registers the tool under
        /// this lower-cased second name.
        /// </summary>
        public virtual string OldName => null;

        /// <summary>
        /// 执行工具逻辑（JObject输入版本）
        /// </summary>
        public virtual async Task<JObject> ExecuteAsync(JObject input, string toolId)
        {
            // Stays null when input is null, and the string overload then turns that into an empty
            // JObject.
            string inputString = null;
            if (input != null)
            {
                try
                {
                    inputString = input.ToString(Newtonsoft.Json.Formatting.None);
                }
                catch (Exception ex)
                {
                    return new JObject 
                    { 
                        ["tool_id"] = toolId, 
                        ["toolName"] = ToolName, 
                        ["success"] = false, 
                        ["error"] = $"JObject 序列化失败: {ex.Message}" 
                    };
                }
            }
            
            return await ExecuteAsync(inputString, toolId);
        }

        /// <summary>
        /// 执行工具逻辑（字符串输入版本）
        /// </summary>
        public virtual async Task<JObject> ExecuteAsync(string input, string toolId)
        {
            try
            {
                // Null or empty input becomes an empty object, so a tool sees {} instead of a
                // parse error; malformed JSON throws here and lands in the catch below.
                var jInput = !string.IsNullOrEmpty(input) ? JObject.Parse(input) : new JObject();
                // Exceptions thrown by a derived JObject override also surface through this catch,
                // reported with the same parse-failure prefix.
                return await ExecuteAsync(jInput, toolId);
            }
            catch (Exception ex)
            {
                return new JObject 
                { 
                    ["tool_id"] = toolId, 
                    ["toolName"] = ToolName, 
                    ["success"] = false, 
                    ["error"] = $"JSON 解析失败: {ex.Message}" 
                };
            }
        }

        /// <summary>
        /// 构造基础工具响应
        /// </summary>
        protected JObject CreateBaseResponse(string toolId, bool success)
        {
            return new JObject
            {
                ["tool_id"] = toolId,
                ["toolName"] = ToolName,
                ["success"] = success
            };
        }

        /// <summary>
        /// 构造成功响应
        /// </summary>
        protected JObject CreateSuccessResponse(string toolId, JObject data)
        {
            var result = CreateBaseResponse(toolId, true);
            result["data"] = data;
            return result;
        }

        /// <summary>
        /// 构造错误响应
        /// </summary>
        protected JObject CreateErrorResponse(string toolId, string message)
        {
            var result = CreateBaseResponse(toolId, false);
            result["error"] = message;
            // The same text goes under both error and message, so readers of either key see it.
            result["message"] = message;
            return result;
        }
    }
}
