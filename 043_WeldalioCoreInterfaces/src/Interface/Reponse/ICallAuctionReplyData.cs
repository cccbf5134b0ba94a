using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Call-auction reply that is also a business response.
    /// </summary>
    public interface ICallAuctionReplyData : IReplyData, IBusinessResponse
    {
        /// <summary>
        /// 响应数据列表
        /// </summary>
        List<Dictionary<Field, object>> ListDictionary { get; set; }

        /// <summary>
        /// 用于数据请求按照 Security 缓存数据 key=QuoteField
        /// </summary>
        IDictionary<QuoteField, object> DataEx { get; set; }

        /// <summary>
        /// 对应证券
        /// </summary>
        Security Security { get; }

        /// <summary>
        /// 判断结果是否为空
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// 判断是否被处理了
        /// </summary>
        bool IsBad { get; }

        /// <summary>
        /// 响应头
        /// </summary>
        IList<IResponseHeader> Headers { get; }
    }
}
