namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using System.Collections.Generic;

/// <summary>
/// 股票池监听订阅响应
/// </summary>
public class StockWatchSubScribeData : ISubscribeDataBase
{
    /// <summary>
    /// 订阅数据
    /// </summary>
    public IList<StockWatchSecuritySubscribeData> Data { get; private set; } = new List<StockWatchSecuritySubscribeData>();
}

/// <summary>
/// 监听股票池 - 证券订阅数据
/// </summary>
public class StockWatchSecuritySubscribeData : Dictionary<string, object>
{
    /// <summary>
    /// 证券信息
    /// </summary>
    public Security Security { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="capacity"></param>
    public StockWatchSecuritySubscribeData(int capacity = 20):base(capacity)
    {

    }
}
