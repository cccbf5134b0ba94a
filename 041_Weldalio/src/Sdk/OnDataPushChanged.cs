/*
 * Callback signature handing over a security and its trade-history reply data.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Sdk
{
    public delegate void OnDataPushChanged(Security code, Weldalio.Core.TradeHistoryReplyData data);
}
