/*
 * Shared contract for components feeding the MCP service: a settable name, a read-only id and a
 * visibility flag, plus an async data call that defaults to module kline with both include options
 * off.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Weldalio.Context.Interface.MCP
{
		public interface IMcpGetDataInterface
		{
				string ComponentName { get; set; }

				string ComponentId { get; }

				bool IsCanVisble { get; }

				/// <param name="moduleName">调用模块名称</param>
				/// <param name="includeDataConfig">是否包含数据配置，一般自定义组件比较需要增加这个选项</param>
				/// <param name="includeCurrentData">是否包含当前组件的数据，一般自定义组件比较需要增加这个选项</param>
				/// <returns>是一个数组</returns>
				Task< JArray> GetDataToMcpServiceAsync(string moduleName = "kline",bool includeDataConfig=false,bool includeCurrentData = false);
		}
}
