/*
 * Response to an order queue subscription, carrying an error code where 0 means success, plus the
 * reply items. IsBad is fixed at false and Headers at null, so neither reflects the response.
 */
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

/// <summary>
/// 队列订阅响应
/// </summary>
public class OrderSubscribeData : IOrderSubscribeData
{
    /// <summary>
    /// 错误码
    /// 请求响应结果(0:成功，其他详见error-code.md)  
    /// </summary>
    public int ErrorCode { get; set; }


    /// <summary>
    /// broker信息
    /// </summary>
    public List<IOrderReplyItem> Data { get; set; }

    public bool IsBad => false;

    public IList<IResponseHeader> Headers => null;
}
