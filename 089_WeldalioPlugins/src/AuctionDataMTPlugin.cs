/*
 * Hosts the auction-data view as a plug-in. It builds a view model from the general settings and a
 * view, wires them together, and forwards host lifecycle calls (start, stop, market change,
 * incoming messages) to the view model. The selected security arrives through ReceviceMessage or
 * the Security setter and is pushed to the view model, which also gets a live visibility check and
 * the language callback. It also exports the bar chart's series as JSON for the MCP service, and
 * reports a small context dictionary with a lazily created component id.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Newtonsoft.Json.Linq;
using PrefabComponent.Base;
using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 竞价数据插件
    /// </summary>
    public class AuctionDataMTPlugin : MTPluginBase<AuctionDataMTOptions, AuctionDataMTGeneralSettings, AuctionDataMTSecureSettings>, ISecuritySettable, IMcpGetDataInterface, IClawContext
    {
        private readonly AuctionDataViewModel _auctionDataViewModel;
        private readonly AuctionDataView _auctionDataView;

        /// <summary>
        /// 股票
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// 安全属性
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Bad or unchanged securities are ignored, so a repeated message for the same
                // stock neither updates the view model nor refreshes the title.
                if (Security.IsNullOrBad(value) || value.Equals(_security))
                    return;
                _security = value;
                _auctionDataViewModel.Security = value;
                //这是标题显示股票名称
                IDockingWidgetExtension.DefaultGetNameAsync(this);
            }
        }

        /// <summary>
        /// 是否被锁定
        /// </summary>
        public override bool isLogicSealMember { get; set; } = true;

        private string _componentId;

        /// <summary>
        /// 组件唯一 Id
        /// </summary>
        public string ComponentId
        {
            // A GUID is generated on the first read and kept, so every later read, including the
            // one in GetPluginContext, returns the same id.
            get { return _componentId = _componentId ?? Guid.NewGuid().ToString(); }
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsCanVisble
        {
            get { return IsVisible; }
        }

        /// <summary>
        /// 组件名称
        /// </summary>
        public string ComponentName { get; set; } = "AuctionData";

        /// <summary>
        /// 当前缓存的主题
        /// </summary>
        private string _lastTheme = Weldalio.UI.Theme.LastThemeName;

        public AuctionDataMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "")
          : base(pluginDirector, pluginGuid)
        {
            // The visibility check is a delegate, so the view model reads IsVisible at the moment
            // it asks rather than a value captured here.
            _auctionDataViewModel = new AuctionDataViewModel(MTOptions.GeneralSettings)
            {
                IsPluginVisible = () => { return IsVisible; },
                OnLanguageChanged = this.OnLanguageChanged
            };

            _auctionDataView = new AuctionDataView();
            MTPluginContent = _auctionDataView;
            DataContext = _auctionDataViewModel;
        }

        /// <summary>
        /// 设置竞价数据行情榜索引
        /// </summary>
        /// <param name="selectedIndex"></param>
        public void SetAuctionDataSelectedIndex(int selectedIndex)
        {
            _auctionDataViewModel.SelectedIndex = selectedIndex;
        }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        /// <summary>
        /// 语言改变
        /// </summary>
        public void OnLanguageChanged()
        {
            // Returns early until all three menu items exist; the pop and remove headers join the
            // environment's text with the director's friendly name before translation.
            if (_popMenuItem is null || _deleteMenuItem is null || _groupSettingMenuItem is null)
                return;
            _popMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginPopup"] + " " + Director.FriendlyName, false, false);
            _deleteMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginRemove"] + " " + Director.FriendlyName, false, false);
            _groupSettingMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginGroupset"], false, false);
        }


        /// <summary>
        /// 市场变化
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
            // Only two-character market codes are checked, and only when a valid security is set.
            // The feed restarts when the code's first match in the security's market text is at
            // index 1: with market text xAB and code AB, IndexOf gives 1 and the feed restarts,
            // while ABx gives 0 and nothing happens.
            if (market.Length == 2 && !Security.IsNullOrBad(_security))
            {
                if (_security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// 开始获取数据
        /// </summary>
        public override void StartDataFeed()
        {
            _auctionDataViewModel.Start();
            // Compares the theme cached at the last start with the current one, so a theme switch
            // made while the feed was stopped is applied to the view on the next start.
            if (_lastTheme != Weldalio.UI.Theme.LastThemeName)
            {
                _lastTheme = Weldalio.UI.Theme.LastThemeName;
                _auctionDataView.OnThemeChanged();
            }
        }

        /// <summary>
        /// 停止获取数据
        /// </summary>
        public override void StopDataFeed()
        {
            _auctionDataViewModel.Stop();
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Only security messages are handled; assigning through the Security property keeps
            // its checks against bad and duplicate values.
            if (args is PluginSecurityArgs pluginSecurityArgs)
            {
                Security = pluginSecurityArgs.CastSecurity;
            }
        }

        /// <summary>
        /// 获取Mcp需要的数据
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="includeDataConfig"></param>
        /// <param name="includeCurrentData"></param>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // The result is built from whatever series the bar chart's plot model holds at call
            // time, tagged with moduleName.
            var list = BuildResultTool.ExtractFromOxyPlotSeries(_auctionDataViewModel.BarChartViewModel.PlotModel.Series);
            return BuildPlotResultData.BuildResultFromUnifiedData(list, moduleName);
        }

        /// <summary>
        /// 获取插件上下文上线文
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // Security is reported as the text null, not a null reference, when no valid security
            // is set.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "竞价数据",
                ["Security"] = Security.IsNullOrBad(Security) ? "null" : Security.ToString(),
            };
        }
    }
}
