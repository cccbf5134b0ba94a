using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// 重点提醒首页查询参数(获取指定个股的重点提醒测评结果)
/// </summary>
internal class QueryKeyRemindersIndexParameters : IQueryKeyRemindersIndexParameters
{
    /// <summary>
    /// 证券信息
    /// </summary>
    public Security Security { get; set; }

    /// <summary>
    /// 页码
    /// </summary>
    public int Page { get; set; }

    /// <summary>
    /// 每页长度
    /// </summary>
    public int Size { get; set; }
}
