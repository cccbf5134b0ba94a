using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Widgets.BidAskBoard;

namespace Weldalio.Plugins;

/// <summary>
/// The bid/ask board as an MCP component, answering in the form of 089's other plug-ins: its data are the
/// levels it shows, each side's price and volume
/// from the last quote it drew.
/// </summary>
public partial class NewBidAskBoardMTPlugin
{
    private const string GetComponentDataAction = "get_component_data";

    public string ComponentName { get; set; } = "买卖档位";

    public string ComponentId => _componentId ??= Guid.NewGuid().ToString();

    public bool IsCanVisble => IsVisible;

    public string[] GetMcpTools()
    {
        return new[] { "getComponentData", "componentAction" };
    }

    public List<string> GetSupportedActions()
    {
        return new List<string> { GetComponentDataAction };
    }

    public ActionSchema GetActionSchema(string action)
    {
        return action == GetComponentDataAction
            ? new ActionSchema { Action = action, Description = "获取当前证券的买卖档位：每档的价格和数量（卖档 ask，买档 bid，第 1 档在前）。" }
            : null;
    }

    public JObject ExecuteMcpAction(string action, JObject parameters)
    {
        var result = action == GetComponentDataAction
            ? new JObject { ["success"] = true, ["data"] = LevelsToJson() }
            : new JObject { ["success"] = false, ["message"] = $"不支持的操作: {action}" };
        result["componentName"] = ComponentName;
        result["instanceId"] = ComponentId;
        return result;
    }

    public Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
    {
        return Task.FromResult(new JArray { LevelsToJson() });
    }

    public Task<Dictionary<string, object>> GetPluginContext()
    {
        return Task.FromResult(new Dictionary<string, object>
        {
            ["ComponentId"] = ComponentId,
            ["ComponentName"] = ComponentName,
            ["Security"] = Security.IsNullOrBad(Security) ? "null" : Security.ToString(),
        });
    }

    /// <summary>The security and its levels (level, price, volume; "--" where the quote had none).</summary>
    private JObject LevelsToJson()
    {
        var cache = lastedCache;
        return new JObject
        {
            ["security"] = Security.IsNullOrBad(Security) ? null : Security.ToString(),
            ["ask"] = BidAskLevels(cache, BidAskConstDefine.ask_price_filed_id, BidAskConstDefine.ask_count_filed_id),
            ["bid"] = BidAskLevels(cache, BidAskConstDefine.bid_price_filed_id, BidAskConstDefine.bid_count_filed_id),
        };
    }

    internal static JArray BidAskLevels(IDictionary<Field, object> data, QuoteField[] price_fields, QuoteField[] count_fields)
    {
        var levels = new JArray();
        for (var i = 0; i < price_fields.Length; i++)
        {
            if (!data.TryGetValue(price_fields[i], out var price) && !data.TryGetValue(count_fields[i], out _))
            {
                continue;
            }
            data.TryGetValue(count_fields[i], out var count);
            levels.Add(new JObject
            {
                ["level"] = i + 1,
                ["price"] = price == null || price.IsBad() ? "--" : price.ValueAsString(),
                ["volume"] = count == null || count.IsBad() ? "--" : count.ValueAsString(),
            });
        }
        return levels;
    }
}
