using Newtonsoft.Json.Linq;

namespace Weldalio.Context.Interface.MCP
{
		/// <summary>
		/// 操作schema - 描述单个MCP操作需要的输入参数
		/// </summary>
		public interface ActionSchema
		{
				/// <summary>
				/// 操作名称：如 "display_block", "set_period"
				/// </summary>
				string action { get; }

				/// <summary>
				/// 操作描述：告诉AI这个操作是做什么的
				/// </summary>
				string description { get; }

				/// <summary>
				/// 参数要求：规定AI调用此操作时必须提供的参数格式
				/// </summary>
				JObject parameters { get; }
		}
}
