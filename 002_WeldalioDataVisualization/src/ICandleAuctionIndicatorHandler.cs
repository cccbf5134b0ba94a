using System;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A candle auction indicator's handler (deal volume, yesterday ratio): it asks its pack to
    /// rebuild the title once its auction data arrives, and the pack reads the date at the right
    /// end of the visible range from its x axis.
    /// </summary>
    public interface ICandleAuctionIndicatorHandler
    {
        event Action TitleUpdateRequestedEvent;

        XAxisHandler BaseXAxisHandler { get; }
    }
}
