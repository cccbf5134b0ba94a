// Members of the trend pack that 108's TrendAndMaPack partials and the chart group call and no shipped
// partial declares; written from those callers, 051's TrendAndMaPack and 108's TickPack as the guide
// (README, issue 26 w9a).
namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
        /// <summary>
        /// While the pack shows the auction, the opening-auction area and the bid bars are shown when the
        /// security's market has an auction and a single day is drawn; a multi-day trend hides them.
        /// </summary>
        /// <summary>
        /// The chart group's indicator toggle turned the trend pane on: it asks for its data again (the
        /// group's callers mark this as the fix for a pane set while hidden that never requested).
        /// </summary>
        public void OnButtonCheck()
        {
            StartDataFeed();
        }

        private void is_show_jihe_area()
        {
            if (!is_need_actuion)
                return;
            bool show = is_need_bid_by_market(_security) && mulity_day_trend_count <= 1;
            parent_canvas.has_jihe = show;
            is_need_bid = show;
        }
    }
}
