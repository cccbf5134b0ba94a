using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Hevo工具提供者实现类，负责提供常用的工具类实例
    /// 包括JSON序列化工具和XML序列化工具等
    /// 该类作为工具提供者的实现，为整个系统提供统一的工具访问接口
    /// </summary>
    internal class ToolsProviders : IToolsProviders
    {
        /// <summary>
        /// 获取JSON序列化工具提供者实例
        /// 返回一个新的JsonProvider实例，用于处理JSON格式的序列化和反序列化
        /// </summary>
        public IJsonProvider JsonProvider => new JsonProvider();
    }
}
