/*
 * Holds the security, plus Page and Size, for a paged key reminders index query.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryKeyRemindersIndexParameters : IQueryKeyRemindersIndexParameters
{
    public Security Security { get; set; }
    public int Page { get; set; }
    public int Size { get; set; }
}
