using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Weldalio.Context.Interface.MCP
{

		/// <summary>
		/// MCP组件实例接口 - 为具体组件实例提供MCP服务
		/// 每个实现此接口的对象代表一个具体的组件实例（如某个特定的K线图）
		/// </summary>
		public interface IMcpComponentInstance : IMcpGetDataInterface
		{
				/// <summary>
				/// 获取组件支持的所有操作列表
				/// </summary>
				/// <returns>支持的操作名称列表</returns>
				List<string> GetSupportedActions();
				/// <summary>
				/// 获取指定操作的schema表述
				/// </summary>
				/// <param name="action">操作名称</param>
				/// <returns>操作schema，如果操作不支持则返回null</returns>
				ActionSchema GetActionSchema(string action);
				/// <summary>
				/// 执行操作（由注册中心调用）
				/// </summary>
				/// <param name="action">操作名称</param>
				/// <param name="parameters">操作参数</param>
				/// <returns>操作结果</returns>
				JObject ExecuteMcpAction(string action, JObject parameters);
		}
}
