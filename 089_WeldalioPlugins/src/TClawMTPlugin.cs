/*
 * The host-side plugin shell: its content is the TClaw download view, and it hides its own title
 * bar when it is not docked. The message, market and data-feed hooks do nothing. On close, it runs
 * the base close and then disposes its CEF browser.
 */
using System.Windows;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.Plugins
{
    public class TClawMTPlugin : MTPluginBase<TClawMTOptions, TClawMTGeneralSettings, TClawMTSecureSettings>
    {
        private readonly CefWinformBrowser _cefWinformBrowser = new CefWinformBrowser();

        public override bool isLogicSealMember { get; set; } = true;

        public TClawMTPlugin(IPluginDirectorCommon director, string pluginGuid = "") : base(director, pluginGuid)
        {
            // The download view starts its own run when it loads, so merely creating the plugin
            // does not start any network work.
            MTPluginContent = new TClawDownload();
            Loaded += TClawMTPlugin_Loaded;
        }

        private void TClawMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // With no docking layout, the title bar is collapsed.
            if (DockingLayout == null)
                MTPluginTitleBar.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// 市场发生了变化
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
        }


        /// <summary>
        /// 接受消息
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// 关闭时采取的动作
        /// </summary>
        public override void Closed()
        {
            // The base close runs before the browser is disposed.
            base.Closed();
            _cefWinformBrowser?.CefDisposed();
        }

        /// <summary>
        /// 开启数据推动 
        /// </summary>
        public override void StartDataFeed()
        {
        }

        /// <summary>
        /// 停止数据推动
        /// </summary>
        public override void StopDataFeed()
        {
        }
    }
}
