using System;
using System.Collections.Generic;
using System.Globalization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// 资讯列表查询参数
/// </summary>
internal class QueryNewsFlashParameters : IQueryNewsFlashParameters
{
    /// <summary>
    /// 资讯分类
    /// </summary>
    public string BusinessType { get; set; }

    /// <summary>
    /// 标签
    /// </summary>
    public IReadOnlyCollection<string> Tabs { get; set; }

    /// <summary>
    /// 语言
    /// </summary>
    public CultureInfo Culture { get; set; }

    /// <summary>
    /// 本次资讯列表刷新时的ID
    /// </summary>
    public string StartNewsId { get; set; }

    /// <summary>
    /// 获取本次资讯列表刷新时拉取的资讯列表数量
    /// </summary>
    public int InfoListCount { get; set; }

    /// <summary>
    /// 最新汇总行情日期
    /// </summary>
    public DateTimeOffset? TradeTime { get; set; }
}
