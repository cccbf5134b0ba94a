using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Weldalio.Context.Interface.MCP
{
    /// <summary>
    /// Repeats the ComponentId, ComponentName and IsCanVisble members of IMcpGetDataInterface; a
    /// single class can satisfy both with one set of properties.
    /// </summary>
    public interface IConversationComponentDataProvider
    {
        /// <summary>
        /// 获取对话组件数据，供客户端聊天框使用
        /// 组件应返回足够的数据让客户端能够提供智能化响应
        /// </summary>
        /// <returns>组件数据的JObject，格式根据组件类型而定</returns>
        Task<JObject> GetConversationComponentDataAsync();

        /// <summary>
        /// 组件标识符
        /// </summary>
        string ComponentId { get; }

        /// <summary>
        /// 组件名称
        /// </summary>
        string ComponentName { get; }

        /// <summary>
        /// 组件是否可见
        /// </summary>
        bool IsCanVisble { get; }
    }
}
