/*
 * Lets a component report the MCP tool names it supports.
 */
namespace Weldalio.Context.Interface.MCP
{
		public interface IMcpCapabilityProvider
		{
				/// <summary>
				/// 返回组件支持的MCP工具名称数组，用于组件命名空间标注
				/// </summary>
				string[] GetMcpTools();
		}
}
