/*
 * Three events for starting and stopping a data feed and for announcing a market string.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Sdk
{
    public interface ILocalDataChanged
    {
        event Action StartDataFeedDelegate;
        event Action StopDataFeedDelegate;
        event Action<string> MarketChangedDelegate;
    }
}
