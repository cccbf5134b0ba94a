using System.Linq;
using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 市场成交额: the turnover of each A-share market so far today (its composite index's transaction amount), in
    /// 亿, one bar a market.
    /// </summary>
    public class MarketTurnoverViewModel : MarketIndexChartViewModel
    {
        /// <param name="settings">The plug-in's group settings (the market boards follow no security).</param>
        public MarketTurnoverViewModel(IPluginSetting settings) : base(QuoteFields.transaction_amount)
        {
        }

        /// <summary>A market the reply lacks is left out.</summary>
        public override void Show(IQuerySecurityData reply)
        {
            var markets = MarketIndexQuotes.Markets
                .Select(market => (market.Name, Amount: reply.IsExists(market.Index) ? reply.GetDoubleValue(market.Index, QuoteFields.transaction_amount) : double.NaN))
                .Where(market => !double.IsNaN(market.Amount)).ToList();
            ChartViewModel.ShowBars("市场成交额(亿)", markets.Select(market => market.Name).ToList(), markets.Select(market => market.Amount / 1e8).ToList(), "0.00");
        }
    }
}
