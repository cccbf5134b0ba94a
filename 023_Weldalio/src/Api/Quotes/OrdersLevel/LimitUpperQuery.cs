/*
 * Parameters for a limit-up query: an optional date plus filter strings, both null until set.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Api.Quotes.OrdersLevel
{
    class LimitUpperQuery : IQueryLimitUpperParameters
    {
        public DateTimeOffset? Date { get; set; }

        public List<string> Filter { get; set; }
    }
}
