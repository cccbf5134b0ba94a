/*
 * Holds the business name and culture for a news configuration query; both start null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Globalization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryNewsConfigParameters : IQueryNewsConfigParameters
{
    public string Business { get; set; }
    public CultureInfo CultureInfo { set; get; }
}
