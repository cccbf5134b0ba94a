/*
 * Hosts the market turnover view as a plugin and exposes its view model to MCP clients. The
 * constructor sets the view as content and sets a MarketTurnoverViewModel, built from the general
 * settings, as DataContext. Each MCP member reaches that view model by casting DataContext, either
 * to the action provider interface or to the base view model, so each one sees null if the cast
 * fails. Data feed and market change events start or stop the view model, and
 * GetDataToMcpServiceAsync reads the chart's plot series back out as a JSON array.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using PrefabComponent.Plugin.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 市场成交额插件
    /// </summary>
    public class MarketTurnoverMTPlugin : MTPluginBase<MarketTurnoverMTOptions, MarketTurnoverMTGeneralSettings, MarketTurnoverMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
    {
        private string? _componentId;

        public override bool isLogicSealMember { get; set; } 
        #region MCP 协议方法

        /// <summary>
        /// 组件名称（用于MCP服务）
        /// </summary>
        public string ComponentName { get; set; } = "MarketTurnover";

        /// <summary>
        /// 获取 ViewModel 的动作提供者
        /// </summary>
        private IMcpActionProvider? GetActionProvider()
        {
            // Returns null when DataContext does not implement the provider interface; the MCP
            // members below turn that null into an empty list, a null schema or a failure object.
            return this.DataContext as IMcpActionProvider;
        }

        /// <summary>
        /// 获取 ViewModel 实例（用于MCP服务访问）
        /// </summary>
        public PrefabComponent.Base.BaseViewModel? ViewModel
        {
            get
            {
                return this.DataContext as PrefabComponent.Base.BaseViewModel;
            }
        }

        /// <summary>
        /// 初始化标题栏
        /// </summary>
        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PrefabComponent.UI.PluginTitleCommonBar();
            //右击出菜单
            MTPluginContextMenu = new System.Windows.Controls.ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            // The context menu is shared with the title bar, so opening it from the title bar
            // raises the Opened handler attached above.
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        #endregion
        public MarketTurnoverMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector,
            pluginGuid)
        {
            this.MTPluginContent = new MarketTurnover.Views.MarketTurnoverView();
            // The general settings come from MTOptions, which the base constructor provides, and
            // are cast to IPluginSetting for the view model.
            this.DataContext = new MarketTurnoverViewModel((IPluginSetting)MTOptions.GeneralSettings);
        }

       

        /// <summary>
        /// 插件消息发送
        /// </summary>
        /// <param name="args"></param>
        public override void CastMessage(PluginMessageArgs args)
        {
            //发送消息

        }

        /// <summary>
        /// 一级市场发生变化后的处理
        /// </summary>
        public override void MarketChanged(string market)
        {
            // A change of primary market restarts loading through StartAsync without waiting for
            // it to finish.
            ViewModel?.StartAsync();
        }

        /// <summary>
        /// 插件消息接收
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            //接收消息
        }

        //服务请求前事件发生时的处理,开始接收数据
        public override async void StartDataFeed()
        {
            await ViewModel?.StartAsync();
        }

        //服务开始发行前事件发生时的处理,停止接收数据
        public override async void StopDataFeed()
        {
            await ViewModel?.StopAsync();
        }

        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false,
            bool includeCurrentData = false)
        {
            // Pulls the series from the chart's PlotModel and packs them under moduleName; for
            // example, the default "kline" labels the output as kline data.
            var result =
                Weldalio.Sdk.BuildPlotResultData.BuildResultFromUnifiedData(BuildResultTool.ExtractFromOxyPlotSeries((this.ViewModel as MarketTurnoverViewModel)?.ChartViewModel.PlotModel.Series), moduleName);
            return result;
        }

        #region IMcpComponentInstance 实现

        /// <summary>
        /// 组件ID（唯一标识符）
        /// </summary>
        public string ComponentId
        {
            get
            {
                // Generated lazily on first read and then reused, so one plugin instance reports
                // the same ID for its whole lifetime, while a new instance gets a new GUID.
                if (_componentId == null)
                {
                    _componentId = System.Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsCanVisble => this.IsVisible;


        /// <summary>
        /// 获取组件支持的动作列表
        /// </summary>
        public List<string> GetSupportedActions()
        {
            var provider = GetActionProvider();
            return provider?.GetSupportedActions() ?? new List<string>();
        }

        /// <summary>
        /// 获取指定动作的Schema
        /// </summary>
        public Weldalio.Context.Interface.MCP.ActionSchema? GetActionSchema(string action)
        {
            var provider = GetActionProvider();
            return provider?.GetActionSchema(action);
        }

        /// <summary>
        /// 执行 MCP 动作
        /// </summary>
        /// <param name="action">动作名称</param>
        /// <param name="parameters">动作参数</param>
        /// <returns>JSON 格式的动作执行结果</returns>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            var provider = GetActionProvider();
            // With no provider, a fixed failure object is returned instead of throwing, so callers
            // always get a JObject.
            if (provider == null)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "ViewModel 未初始化"
                };
            }

            var result = provider.ExecuteMcpAction(action, parameters);

            // 添加组件名和实例信息
            result["componentName"] = ComponentName;
            // The component name and instance ID are written into the provider's result, so
            // callers can tell which plugin instance answered.
            result["instanceId"] = ComponentId;

            return result;
        }

        /// <summary>
        /// 获取插件上下文信息
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // Completes synchronously with the component ID and a fixed display name.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "市场成交额"
            };
        }

        #endregion
    }
}
