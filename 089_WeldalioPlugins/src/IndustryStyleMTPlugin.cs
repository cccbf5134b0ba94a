/*
 * Puts a multi-bar chart in a plugin panel and makes it reachable over MCP. The constructor sets
 * the chart as content and an IndustryStyleMultiBarChartViewModel, built from the general
 * settings, as DataContext. Data feed start and stop go to that view model. MCP action calls go to
 * the DataContext when it implements IMcpActionProvider, and their results are tagged with
 * ComponentName and a lazily made ComponentId. The data export reads the chart's series and title
 * into a JSON array. The message and market handlers do nothing.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Plugin.Interface;
using Weldalio.UGC.Service;
using Newtonsoft.Json.Linq;
using PrefabComponent.Base;
using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Business logic for a plugin.
    /// </summary>
    public class IndustryStyleMTPlugin : MTPluginBase<IndustryStyleMTOptions, IndustryStyleMTGeneralSettings, IndustryStyleMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// Backing field for ComponentId; it stays null until the first read makes a GUID for it.
        /// </summary>
        private string _componentId;
        /// <summary>
        /// 空分析图视图模型
        /// </summary>
        public BaseViewModel ViewModel
        {
            get
            {
                // Gives back the DataContext only when it is a BaseViewModel, otherwise null, so
                // callers use ?. and do nothing in that case.
                if (DataContext is BaseViewModel viewModel)
                {
                    return viewModel;
                }
                return null;
            }
        }
        public override bool isLogicSealMember { get; set; }
        protected override void InitTitleBar()
        {
            // Each call makes a new title bar and a new context menu, hooks the menu's Opened
            // handler and attaches the menu as the bar's plugin menu.
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        /// <summary>
        /// 组件名称
        /// </summary>
        public string ComponentName { get; set; } = "IndustryStyle";

        /// <summary>
        /// Initializes a new instance of the IndustryStyleMTPlugin class.
        /// </summary>
        public IndustryStyleMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            // The DataContext is set on the plugin itself; ViewModel, GetActionProvider and the
            // data export all read it back from there.
            MTPluginContent = new MultiBarChartVisual();
            // The explicit cast needs the general settings object to implement IPluginSetting.
            DataContext = new IndustryStyleMultiBarChartViewModel((IPluginSetting)MTOptions.GeneralSettings);
        }

        /// <summary>
        /// 响应插件的消息总线
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {

        }

        /// <summary>
        /// 开启数据推送
        /// </summary>
        public override void StartDataFeed()
        {
            // Does nothing when the DataContext is not a BaseViewModel.
            ViewModel?.Start();
        }

        /// <summary>
        /// 暂停数据推送
        /// </summary>
        public override void StopDataFeed()
        {
            ViewModel?.Stop();
        }
          
             #region IMcpComponentInstance 实现

        /// <summary>
        /// 实例唯一ID（自动生成，用于区分同一组件的多个实例）
        /// </summary>
        public string ComponentId
        {
            get
            {
                // The GUID is made on the first read and then kept, so one instance reports the
                // same id in every result.
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 组件是否可见（基于 Visibility 属性）
        /// </summary>
        public bool IsCanVisble => IsVisible;

        /// <summary>
        /// 获取具体的业务操作 Provider
        /// </summary>
        private IMcpActionProvider GetActionProvider()
        {
            // Gives null when the DataContext is not an action provider; each MCP member below
            // treats null as "no provider".
            return DataContext as IMcpActionProvider;
        }

        /// <summary>
        /// 获取当前控件支持的行为列表
        /// </summary>
        public List<string> GetSupportedActions()
        {
            // Gives an empty list rather than null when there is no provider.
            return GetActionProvider()?.GetSupportedActions() ?? new List<string>();
        }

        /// <summary>
        /// 获取指定行为的参数结构定义（Schema）
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            // Gives a null schema when there is no provider or the provider has none for this
            // action.
            return GetActionProvider()?.GetActionSchema(action);
        }

        /// <summary>
        /// 执行指定的行为
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            var provider = GetActionProvider();
            if (provider == null)
            {
                // With no provider, it returns a failure object with success false and a message
                // instead of throwing.
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "ViewModel 未初始化"
                };
            }

            var result = provider.ExecuteMcpAction(action, parameters);

            // 确保返回结果包含实例信息
            result["componentName"] = ComponentName;
            // These writes replace any componentName or instanceId keys that the provider's result
            // already has.
            result["instanceId"] = ComponentId;

            return result;
        }

        #endregion

        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // If the view model is not an IndustryStyleMultiBarChartViewModel, the ?. chain passes
            // null series to the extractor.
            var data = BuildResultTool.ExtractFromOxyPlotSeries((ViewModel as IndustryStyleMultiBarChartViewModel)?.BarChartViewModel.PlotModel.Series);

            // moduleName, "kline" by default, labels the built data; the two include flags are not
            // read here.
            var moduleData = Weldalio.Sdk.BuildPlotResultData.BuildResultFromUnifiedData(data, moduleName);

            var title = (ViewModel as IndustryStyleMultiBarChartViewModel)?.BarChartViewModel.PlotModel.Title;
            return new JArray
                {
                    new JObject
                    {
                        // Always one element; a missing title becomes an empty string.
                        ["title"] = title ?? "",
                        ["data"] = moduleData
                    }
                };
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // The name here is a fixed display string, not the ComponentName property.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = this.ComponentId,
                ["ComponentName"] = "行业风格",
            };
        }
    }
}
