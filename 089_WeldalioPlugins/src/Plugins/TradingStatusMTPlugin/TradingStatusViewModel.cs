using System;
using System.Globalization;
using System.Threading.Tasks;
using PrefabComponent.Base;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// 港股交易状态: the Hong Kong market's trading state (by the Hang Seng index, releated_securites.hongkong_index)
    /// as the SDK's IStockStatusQueryService gives it at the server's time: the market's name, the phase of the
    /// day (盘前集合竞价, 盘中交易, ...) and its message (交易中, 已收盘, 非交易日/休市, ...); asked on start and every 30
    /// seconds while running.
    /// </summary>
    public class TradingStatusViewModel : RefreshingViewModel
    {
        private const string None = "--";
        private string _marketName = None;
        private string _period = None;
        private string _message = None;
        private string _time = None;

        public TradingStatusViewModel() : base(TimeSpan.FromSeconds(30))
        {
        }

        public string MarketName { get => _marketName; private set => SetProperty(ref _marketName, value); }

        /// <summary>The phase of the day; "--" on a day without trading.</summary>
        public string Period { get => _period; private set => SetProperty(ref _period, value); }

        public string Message { get => _message; private set => SetProperty(ref _message, value); }

        /// <summary>The time the state is of (yyyy-MM-dd HH:mm).</summary>
        public string Time { get => _time; private set => SetProperty(ref _time, value); }

        public override async Task RefreshAsync()
        {
            var service = WeldalioContextHelper.WeldalioContext?.GetInterface<IStockStatusQueryService>();
            if (!IsRunning || service == null)
            {
                return;
            }
            var info = await service.GetTradeStatusAsync(releated_securites.hongkong_index, DataCenter.Current.ServerTimeV2);
            if (info != null && IsRunning)
            {
                Show(info);
            }
        }

        public void Show(StockTradeStatusInfo info)
        {
            MarketName = string.IsNullOrEmpty(info.MarketName) ? None : info.MarketName;
            Period = info.IsTradeDay && !string.IsNullOrEmpty(info.TradePeriod) ? info.TradePeriod : None;
            Message = string.IsNullOrEmpty(info.Message) ? None : info.Message;
            Time = info.CurrentTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
