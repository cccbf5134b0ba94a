using System.Globalization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// 资讯筛选标签查询参数
/// </summary>
internal class QueryNewsConfigParameters : IQueryNewsConfigParameters
{
    /// <summary>
    /// 资讯分类
    /// </summary>
    public string Business { get; set; }

    /// <summary>
    /// 语言
    /// </summary>
    public CultureInfo CultureInfo { get; set; }
}
