using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.DataModel.Business;

namespace PrefabComponent.Base
{
    /// <summary>
    /// A component's view model whose data is asked on start and again at an interval while it runs (OnTimer
    /// decides whether a tick asks).
    /// </summary>
    public abstract class RefreshingViewModel : BaseViewModel
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        protected RefreshingViewModel(TimeSpan interval)
        {
            _timer.Interval = interval;
            _timer.Tick += (sender, e) => OnTimer();
        }

        protected TimeSpan RefreshInterval => _timer.Interval;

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

        /// <summary>Asks the data and shows it (running only).</summary>
        public abstract Task RefreshAsync();

        protected virtual void OnTimer()
        {
            _ = RefreshAsync();
        }

        /// <summary>The securities' realtime values of the fields (null when nothing is replied).</summary>
        protected static Task<IRealtimeReplyData> RequestQuotesAsync(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var accessor = DataCenter.DataAccessor;
            return accessor.RequestRealtimeDataAsync(accessor.ParameterFactory.Realtime.Create(securities, fields));
        }

        /// <summary>The block's first count securities sorted by the field, the largest first; empty when none is replied.</summary>
        protected static async Task<List<Security>> RequestTopAsync(Block block, QuoteField field, int count)
        {
            var accessor = DataCenter.DataAccessor;
            var sorted = await accessor.RequestSortDataAsync(accessor.ParameterFactory.Sort.Create(block, field, SortOrder.Desc, 0, count));
            return sorted?.securities?.Take(count).ToList() ?? new List<Security>();
        }
    }
}
