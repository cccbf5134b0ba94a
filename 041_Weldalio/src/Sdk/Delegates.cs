/*
 * Declares delegate types used for event callbacks and hooks: handlers that take a sender and
 * event args, a no-argument level-2 notification, a message notifier with optional flags, a
 * string-to-string URL lookup, and a callback for resolved links.
 */
using System;
using System.Collections.Generic;
using Weldalio.Common;

namespace Weldalio.Sdk
{
    public delegate void BarEventHandler(object sender, FavoriteEventArgs e);

    public delegate void BuySalePriceSelectedEventHandler(object sender, BuySaleParceSelectedEventArgs e);

    public delegate void ChinaMarketL2FullHandler();

    public delegate void EventMessageNotify(MessageType type, bool visible = false, bool isWriteFile = true);

    public delegate string GetLimitUrlDelegate(string pram);

    public delegate void HoldStockSecuritiesChangedEventHandler(object sender, EventArgs args);

    public delegate void HttpGetEventHandler(List<Link> resolvedData);
}
