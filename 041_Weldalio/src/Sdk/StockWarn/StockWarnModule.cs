using System.Threading.Tasks;
using Weldalio.Sdk.StockWarn.App;
using Weldalio.Sdk.StockWarn.CloudSync;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.Host;
using Weldalio.Sdk.StockWarn.Integration;
using WarnWindow = Weldalio.Sdk.StockWarn.UI.Views.StockWarnWindow;

namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// 新版预警的模块入口：铃铛与预警窗口经它取预警服务。首次使用时装配 <see cref="WarnHost"/>
    /// （本地存储、行情监控、云同步与三种提醒通道）并启动。
    /// </summary>
    public static class StockWarnModule
    {
        private static readonly object Gate = new object();
        private static WarnHost _host;

        public static WarnHost Host
        {
            get
            {
                lock (Gate)
                {
                    if (_host != null) return _host;
                    var session = new CloudSession();
                    _host = new WarnHost(new WarnHostOptions
                    {
                        Sync = new CloudWarnSync(session),
                        Alerts = new IAlertChannel[] { new PopupAlert(e => WarnWindow.OpenForAlert(e.Security)), new SoundAlert(), new PushAlert() },
                    });
                    // Without the site cookie the session stays unavailable and only local rules run.
                    session.ConfigureCloud(CookieManager.GetOfficialSiteCookie());
                    _ = _host.StartAsync();
                    return _host;
                }
            }
        }

        public static IWarnService Warn => Host.Warn;

        public static IBellService Bell => Host.Bell;

        /// <summary>Opens the warn window; an Auto page is resolved by the service for the request's security.</summary>
        public static void ShowWindow(WarnWindowRequest request)
        {
            request ??= new WarnWindowRequest();
            if (request.Tab == WarnWindowTab.Auto)
                request.Tab = Warn.ResolveInitialTab(request.Security);
            WarnWindow.Open(request);
        }

        /// <summary>Saves pending changes; nothing to do before the module started.</summary>
        public static Task FlushAsync() => _host?.FlushAsync() ?? Task.CompletedTask;
    }
}
