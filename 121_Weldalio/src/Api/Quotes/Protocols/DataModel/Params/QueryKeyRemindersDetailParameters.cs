/*
 * Holds the single security whose key reminders detail is queried.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryKeyRemindersDetailParameters : IQueryKeyRemindersDetailParameters
{
    public Security Security { get; set; }
}
