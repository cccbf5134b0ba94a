/*
 * Hosts the strength rating view in the multi-tab plugin base and also exposes it to an MCP-style
 * service that reads its chart data, lists and runs actions, and asks for context. Almost every
 * call is forwarded to the DataContext, which the constructor sets to a StrengthRatingViewModel:
 * actions go through it as an IMcpActionProvider, feed control through it as a BaseViewModel, and
 * chart data through its plot series. Each instance gets a random GUID as its component id on
 * first access, and that id tags action results and the returned context.
 */
using Weldalio.Util;
using PrefabComponent.UI;
using Newtonsoft.Json.Linq;
using PrefabComponent.Base;
using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins {
    using Weldalio.Context.Interface.MCP;
    using Newtonsoft.Json.Linq;
    using System.Threading.Tasks;

    public class StrengthRatingMTPlugin : MTPluginBase<StrengthRatingMTOptions, StrengthRatingMTGeneralSettings, StrengthRatingMTSecureSettings>, Context.Interface.MCP.IMcpComponentInstance, IMcpGetDataInterface,Context.IClawContext
    {
        string _componentId;

        /// <summary>
        /// Gives null when the DataContext does not provide MCP actions, which the callers below
        /// turn into empty or failure results.
        /// </summary>
        private IMcpActionProvider GetActionProvider() => DataContext as IMcpActionProvider;
        /// <summary>
        /// 获取绘图视图模型
        /// </summary>
        public BaseViewModel ViewModel => DataContext is BaseViewModel vm ? vm : null;

        public override bool isLogicSealMember { get; set; }

        protected override void InitTitleBar() {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        /// <summary>
        /// 组件名称  大模型用
        /// </summary>
        public string ComponentName { get; set; } = "StrengthRating";

        /// <summary>
        /// 强弱评级
        /// </summary>
        public StrengthRatingMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid) {
            MTPluginContent = new StrengthRatingView();
            // The view model is built from the general settings, so those must be loaded before
            // this line runs.
            DataContext = new StrengthRatingViewModel(MTOptions.GeneralSettings);
        }

        public override void CastMessage(PluginMessageArgs args) {

        }

        public override void MarketChanged(string market) {
            // Restarts on any market code, without waiting for the start to finish.
            ViewModel?.StartAsync();
        }

        public override void ReceviceMessage(PluginMessageArgs args) {

        }

        public override async void StartDataFeed() {
            await ViewModel?.StartAsync();
        }

        public override async void StopDataFeed() {
            await ViewModel?.StopAsync();
        }

        public string ComponentId {
            get {
                // Generated on first read and kept for this instance's lifetime, so all results
                // from one plugin share the same id.
                if (_componentId == null) {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// Mirrors WPF's IsVisible for the current moment.
        /// </summary>
        public bool IsCanVisble => IsVisible;

        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline",
            bool includeDataConfig = false,
            bool includeCurrentData = false) {
            // Only a StrengthRatingViewModel supplies series; for any other DataContext null is
            // passed on.
            var SeriesCollection = (ViewModel as StrengthRatingViewModel)?.ChartViewModel.PlotModel.Series;
            var ls = BuildResultTool
                .ExtractFromOxyPlotSeries(SeriesCollection);//生成可访问格式（自定义用
            
            // The moduleName argument, "kline" by default, labels the converted result.
            return Weldalio.Sdk.BuildPlotResultData.BuildResultFromUnifiedData(ls, moduleName);//组件数据转为通用格式
        }

        public List<string> GetSupportedActions() =>
            GetActionProvider()?.GetSupportedActions() ?? new List<string>();

        public ActionSchema GetActionSchema(string action) =>
            GetActionProvider()?.GetActionSchema(action);

        public JObject ExecuteMcpAction(string action, JObject parameters) {
            // 获取 ViewModel
            IMcpActionProvider vm = GetActionProvider();
            if (vm == null) {
                // A missing provider is reported as a failure object instead of throwing.
                return new JObject { ["success"] = false, ["message"] = "ViewModel 未初始化" };
            }

            var result = vm.ExecuteMcpAction(action, parameters);
            // 添加插件信息
            result["componentName"] = ComponentName;
            result["instanceId"] = ComponentId;
            return result;
        }


        public async Task<Dictionary<string, object>> GetPluginContext() {
            // Built synchronously; the name given here is a fixed text, not the ComponentName
            // property.
            return new Dictionary<string, object>()
            {
                ["ComponentId"] = this.ComponentId,
                ["ComponentName"]= "强弱评级"
            };
        }
    }
}
