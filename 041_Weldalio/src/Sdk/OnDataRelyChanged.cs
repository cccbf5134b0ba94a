/*
 * Callback signature handing over a security, a date string and trade-history reply data.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Sdk
{
    public delegate void OnDataRelyChanged(Security code, string Date, Weldalio.Core.TradeHistoryReplyData data);
}
