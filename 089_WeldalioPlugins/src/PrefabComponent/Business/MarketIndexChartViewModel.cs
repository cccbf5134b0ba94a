using System;
using System.Threading.Tasks;
using PrefabComponent.Base;
using PrefabComponent.ViewModel;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;

namespace PrefabComponent.Business
{
    /// <summary>
    /// A market board's chart made from the A-share markets' index quotes (MarketIndexQuotes): the fields given
    /// are asked on start and every minute while running, and each reply is shown (Show).
    /// </summary>
    public abstract class MarketIndexChartViewModel : RefreshingViewModel
    {
        private readonly QuoteField[] _fields;

        protected MarketIndexChartViewModel(params QuoteField[] fields) : base(TimeSpan.FromMinutes(1))
        {
            _fields = fields;
        }

        public BarChartViewModel ChartViewModel { get; } = new BarChartViewModel();

        public override async Task RefreshAsync()
        {
            if (!IsRunning)
            {
                return;
            }
            var reply = await MarketIndexQuotes.RequestAsync(_fields);
            if (reply != null)
            {
                Show(reply);
            }
        }

        /// <summary>Shows a realtime reply of the markets' indexes.</summary>
        public abstract void Show(IQuerySecurityData reply);
    }
}
