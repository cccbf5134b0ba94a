/*
 * Supplies session context: an application flag defaulting to "QUOTES.API", a settable cookie that
 * starts as null, and server time read from DataCenter.Current on every access.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Context;

namespace Api.Quotes.OrdersLevel;

internal class SessionContextProvider : IContextProvider
{
    public string AppFlag { get => _appFlag;
        set => _appFlag = value; }
    string _appFlag = "QUOTES.API";

    public DateTime ServerTime => DataCenter.Current.ServerTimeV2;

    public string Cookie { get => _cookie; set => _cookie = value; }
    string _cookie = null;
}
