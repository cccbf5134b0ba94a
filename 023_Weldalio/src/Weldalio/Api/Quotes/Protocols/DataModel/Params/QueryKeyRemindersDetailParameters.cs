using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// 重点提醒详情查询参数(重点提醒的详细信息)
/// </summary>
internal class QueryKeyRemindersDetailParameters: IQueryKeyRemindersDetailParameters
{
    /// <summary>
    /// 证券信息
    /// </summary>
    public Security Security { get; set; }
}
