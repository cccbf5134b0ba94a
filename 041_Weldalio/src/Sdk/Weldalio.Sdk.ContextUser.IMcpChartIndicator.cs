/*
 * Chart controls exposed to MCP callers, most of them returning a bool success flag or JSON.
 * Indicators are addressed by uuid or name; only the PineScript addition is asynchronous, and it
 * yields a string.
 */
using Weldalio.Context.Interface.MCP;
using GalvoLin.Abstractions;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public interface IMcpChartIndicator
    {
        JObject GetTrendChartsInfo();

        JObject GetCandlestickChartsInfo();

        bool RemoveIndicator(string uuid, bool isRemove = true);

        bool OpenSystemIndicator(string indicatorName, string indicatorType);

        Task<string> AddPineScripIndicator(string indexName, bool isMain, string sourceCode);

        bool SwitchPeriod(string periodName);

        JArray GetListChartElements(string elementType);

        bool ReplotAllChart(string scope);

        bool ZoomChart(bool zoomIn);
    }
}
