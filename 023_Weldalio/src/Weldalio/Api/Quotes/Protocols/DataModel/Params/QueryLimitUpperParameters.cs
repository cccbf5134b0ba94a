/*
 * Carries a nullable date and a list of filter strings for an IQueryLimitUpperParameters query.
 * Neither has an initializer, so both stay null unless set.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;
internal class QueryLimitUpperParameters : IQueryLimitUpperParameters
{
    /// <summary>
    /// 行情日期（年-月-日-时-分-秒）
    /// </summary>
    public DateTimeOffset? Date { get; set; }

    /// <summary>
    /// 过滤项
    /// </summary>
    public List<string> Filter { get; set; }

}
