using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;

namespace Weldalio.Table
{
    /// <summary>
    /// The quote table as an MCP component: 041's tableAction tool finds the shown tables through
    /// <see cref="TableServiceProvider.VisibleTables"/> and runs their actions. A table offers the
    /// one every component offers, get_component_data: the securities it lists,
    /// in the form the favourites component gives them.
    /// </summary>
    public partial class QuotationTableControl : IMcpComponentInstance
    {
        private const string GetComponentDataAction = "get_component_data";

        private string _componentId;

        public string ComponentName { get; set; } = "行情表格";

        /// <summary>Made on first use and kept, so that one table always answers to the same id.</summary>
        public string ComponentId => _componentId ??= Guid.NewGuid().ToString();

        public bool IsCanVisble => IsVisible;

        /// <summary>The table's id and name; its listed securities too when the current data is asked for.</summary>
        public Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var item = new JObject { ["componentId"] = ComponentId, ["componentName"] = ComponentName };
            if (includeCurrentData)
            {
                item["data"] = ExecuteMcpAction(GetComponentDataAction, new JObject());
            }
            return Task.FromResult(new JArray { item });
        }

        public List<string> GetSupportedActions() => new List<string> { GetComponentDataAction };

        public ActionSchema GetActionSchema(string action)
        {
            return string.Equals(action, GetComponentDataAction, StringComparison.OrdinalIgnoreCase)
                ? new ActionSchema { Action = GetComponentDataAction, Description = "获取行情表格当前列出的股票（市场、代码、名称）。" }
                : null;
        }

        /// <summary>The action by its name in any case; an unknown one answers an error.</summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            if (!string.Equals(action, GetComponentDataAction, StringComparison.OrdinalIgnoreCase))
            {
                return new JObject { ["success"] = false, ["error"] = $"未知操作: {action}" };
            }
            var stocks = new JArray((TableMediator?.GetListSecurities() ?? new List<Security>())
                .Where(security => !Security.IsNullOrBad(security))
                .Select(security => new JObject
                {
                    ["market"] = security.Market.ToString(),
                    ["code"] = security.Code.ToString(),
                    ["name"] = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) ?? security.Code.ToString()
                }));
            return new JObject { ["success"] = true, ["stockCount"] = stocks.Count, ["stockList"] = stocks };
        }
    }
}
