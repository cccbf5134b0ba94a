using System.Collections.Generic;
using System.Net;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface ITelsatixReplyData : IReplyData
    {
        /// <summary>
        /// 对应数据
        /// </summary>
        IDictionary<Security, IDictionary<string, object>> Data { get; set; }
        
        /// <summary>
        /// Keyed by string; presumably the DataId.
        /// </summary>
        IDictionary<string,ITelsatixMetaData> MetaDataInfos { get; set; }

        /// <summary>
        /// 根据请求方请求的 SortColumns 返回的一个有序 key 数组, 允许空 (具体是否有效需要请求方自行判定)
        /// <example>['301175', '300209', '301362', '301090']</example>
        /// </summary>
        IList<Security> SortedSecurities { get; set; }

        /// <summary>
        /// 处理状态, 如果格式错误, 这个值等于请求中给出的状态; 如果数据处理错误, 会返回一个非 200 的状态码, 且 status 会是一个错误信息
        /// </summary>
        HttpStatusCode StatusCode { get; }
        
        /// <summary>
        /// 表示本次请求所匹配的符合条件的总股票个数
        /// </summary>
        int Count { get; set; }
    }
}
