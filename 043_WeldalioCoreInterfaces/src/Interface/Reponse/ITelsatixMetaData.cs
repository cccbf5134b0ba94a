#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Metadata for one DataId in a reply.
    /// </summary>
    public interface ITelsatixMetaData
    {
        /// <summary>
        /// 用于确认数据正确性的 id, 由请求方生成并装配进请求, 服务器会将这个 id 填入响应中, 方便请求方找对应的数据
        /// </summary>
        string DataId { get; set; }

        /// <summary>
        /// 一个三元组的数组, 表示这个 id 对应的数据匹配的筛选项是哪些
        /// </summary>
        IWencaiMetaDataInfo GetWencaiMetaDataInfo(Market market);

        /// <summary>
        /// 表示本次标签处理器的执行状态, 服务器在处理失败时会返回一个 非 OK 的值
        /// </summary>
        string Status { get; set; }
    }
}
