using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Base for dynamically loaded subscription types; SharedKey selects the shared serializer
    /// helper.
    /// </summary>
    public interface ISubscribe
    {
        /// <summary>
        /// 序列化辅助类的共享键
        /// </summary>
        string SharedKey { get; }

        /// <summary>
        /// 序列化订阅操作接口
        /// </summary>
        ISubscribeOperation SubscribeOperation { get; }

    }

    /// <summary>
    /// 分时订阅
    /// </summary>
    public interface ISubscribeV1 : ISubscribe
    {
        /// <summary>
        /// 订阅服务器Tag
        /// </summary>
        string ServerTag { get; set; }

        /// <summary>
        /// 订阅类型 0 个股订阅，1 非个股订阅 的基础服务类型
        /// </summary>
        int ServiceType { get; }
    }

    /// <summary>
    /// 分时订阅
    /// </summary>
    public interface ISubscribeV2 : ISubscribe
    {
        /// <summary>
        /// 订阅服务器Tag
        /// </summary>
        string ServerTag { get; set; }

        /// <summary>
        /// 订阅类型 0 个股订阅，1 非个股订阅 的基础服务类型
        /// </summary>
        int ServiceType { get; }
    }

    /// <summary>
    /// V4版本的订阅
    /// </summary>
    public interface ISubscribeV4 : ISubscribe
    {
        /// <summary>
        /// 订阅服务器Tag
        /// </summary>
        string ServerTag { get; }

        /// <summary>
        /// 订阅类型 0 个股订阅，1 非个股订阅 的基础服务类型
        /// </summary>
        int ServiceType { get; }
    }
}
