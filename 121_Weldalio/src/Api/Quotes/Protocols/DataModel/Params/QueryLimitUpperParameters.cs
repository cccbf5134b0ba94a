/*
 * Holds an optional date and a list of filter strings for a limit-upper query.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryLimitUpperParameters : IQueryLimitUpperParameters
{
    public DateTimeOffset? Date { get; set ; }
    public List<string> Filter { get; set; }
}
