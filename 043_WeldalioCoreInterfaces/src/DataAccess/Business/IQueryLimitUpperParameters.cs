/*
 * Input to QueryLimitUpperInfoAsync: a nullable date and a list of filter strings, both settable.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryLimitUpperParameters
    {
        DateTimeOffset? Date { get; set; }
        List<string> Filter { get; set; }
    }
}
