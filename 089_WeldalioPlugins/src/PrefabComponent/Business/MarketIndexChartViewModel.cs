using System;
using System.Threading.Tasks;
using System.Windows.Threading;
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
    public abstract class MarketIndexChartViewModel : BaseViewModel
    {
        private readonly QuoteField[] _fields;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };

        protected MarketIndexChartViewModel(params QuoteField[] fields)
        {
            _fields = fields;
            _timer.Tick += async (sender, e) => await RefreshAsync();
        }

        public BarChartViewModel ChartViewModel { get; } = new BarChartViewModel();

        public override void Start()
        {
            base.Start();
            _timer.Start();
            _ = RefreshAsync();
        }

        public override void Stop()
        {
            base.Stop();
            _timer.Stop();
        }

        public async Task RefreshAsync()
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
