/*
 * Holds request context: a settable cookie, an app flag defaulting to "weldalio", and the server
 * time read fresh on each get.
 */
using Weldalio.Core.Interfaces.DataAccess;
using Weldalio.Core.Interfaces.DataAccess.Context;

namespace Weldalio.Api.Quotes.Protocols.DataAccess;

internal class DataContextProvider : IContextProvider
{
    public string Cookie { get; set ; }
    public string AppFlag { get; set; } = "weldalio";

    public System.DateTime ServerTime => Weldalio.Util.DateTimeService.ServerTime;
}
