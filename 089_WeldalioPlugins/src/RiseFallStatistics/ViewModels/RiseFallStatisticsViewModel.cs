using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Plugins;

namespace RiseFallStatistics.ViewModels
{
    /// <summary>
    /// 涨跌统计: how many A shares rise and how many fall, the counts of the markets' composite indexes summed
    /// (a market the reply lacks adds nothing), as a rise bar and a fall bar.
    /// </summary>
    public class RiseFallStatisticsViewModel : MarketIndexChartViewModel
    {
        /// <param name="settings">The plug-in's group settings (the market boards follow no security).</param>
        public RiseFallStatisticsViewModel(RiseFallStatisticsMTGeneralSettings settings) : base(QuoteFields.rise_count, QuoteFields.fall_count)
        {
        }

        public override void Show(IQuerySecurityData reply)
        {
            double Sum(QuoteField field) => MarketIndexQuotes.Markets.Where(market => reply.IsExists(market.Index))
                .Select(market => reply.GetDoubleValue(market.Index, field)).Where(count => !double.IsNaN(count)).Sum();
            ChartViewModel.ShowBars("涨跌统计", new[] { "上涨", "下跌" }, new[] { Sum(QuoteFields.rise_count), Sum(QuoteFields.fall_count) }, "0", new[] { false, true });
        }
    }
}
