/*
 * Wraps a data-analysis widget as a dockable plug-in whose chart kind is fixed by SetAnalysis and
 * whose security follows security broadcasts. The constructor lays the widget out as a single cell
 * without margins or borders and repeats that layout on every resize. Setting Security pushes the
 * value to each chart, clearing chart packs first, and then refreshes the docking name. MCP calls
 * are answered by two fixed actions, which wrap the widget's data and this instance's state in
 * JSON replies.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 数据分析
    /// </summary>
    public class DataAnalysisMTPlugin<TOptions, TGeneralSettings, TSecureSettings> : MTPluginBase<TOptions, TGeneralSettings, TSecureSettings>, ISecuritySettable, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
      where TOptions : PluginSettingsObject<TGeneralSettings, TSecureSettings>
      where TGeneralSettings : IPluginGroupSettings, new()
      where TSecureSettings : new()
    {

        /// <summary>
        /// Starts as BadSecurity, so status replies carry that value until the first security
        /// broadcast arrives.
        /// </summary>
        Core.Security _security = Core.Security.BadSecurity;
        /// <summary>
        /// Created once in the constructor and used as the frame content. It is also reached
        /// through IDataAnalysisConfigurable and IMcpGetDataInterface casts.
        /// </summary>
        readonly Sdk.ModuleModel.Widget widget;
        private string _componentId;

        public override bool isLogicSealMember { get; set; }
        public string ComponentName { get; set; } = "DataAnalysis";
        public Core.Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // The value is stored first and then passed to every chart the widget holds at
                // this moment; charts added later do not receive it from here.
                _security = value;
                foreach (var chart in (widget as IDataAnalysisConfigurable).Charts)
                {
                    CharSecurityChanged(chart, value);
                }
                // The docking name is refreshed only after every chart has been handed the new
                // value.
                IDockingWidgetExtension.DefaultGetNameAsync(this);
            }
        }
        /// <summary>
        /// 组件唯一标识，用于在多组件场景下区分不同实例
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    // Generated on the first read and reused for the life of this instance.
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 组件是否可见
        /// </summary>
        public bool IsCanVisble => IsVisible;
        public DataAnalysisMTPlugin(PluginDirectorBase director) : base(director)
        {
            // The widget is set to no cell margin, no border and Resize(1, 1) before it becomes
            // the frame content.
            widget = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            (widget as IDataAnalysisConfigurable).CellMargin = new GridLength(0);
            (widget as IDataAnalysisConfigurable).CellBorderThickness = new Thickness(0);
            (widget as IDataAnalysisConfigurable).Resize(1, 1);
            // Every size change calls Resize(1, 1) again on the widget.
            SizeChanged += DataAnalysisDockWidget_SizeChanged;
            MTPluginContent = widget;
        }

        private void DataAnalysisDockWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (widget as IDataAnalysisConfigurable).Resize(1, 1);
        }

        /// <summary>The chart this plug-in shows (its director chooses it).</summary>
        public void SetAnalysis(DataAnalysis analysis)
        {
            (widget as IDataAnalysisConfigurable).DataAnalysisTypes = new[] { analysis };
        }

        /// <summary>
        /// Because this is async void, the setter does not wait. For a ChartPack, the assignment
        /// happens only after ClearData finishes, which may be after the setter has returned; other
        /// charts get the value before the call returns.
        /// </summary>
        static async void CharSecurityChanged(Chart chart, Core.Security value)
        {
            var chartSettable = chart as ISecuritySettable;
            if (chart is ChartPack chartPack)
            {
                await chartPack.ClearData();
            }
            chartSettable.Security = value;
        }
        public override void CastMessage(PluginMessageArgs args)
        {

        }



        public override void ReceviceMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs securityArgs)
            {
                // Security broadcasts go through the Security setter, so every chart is updated;
                // all other messages are ignored.
                Security = securityArgs.CastSecurity;
            }


        }


        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

        public Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // Forwards to the widget through its IMcpGetDataInterface.
            return (widget as IMcpGetDataInterface)?.GetDataToMcpServiceAsync(moduleName, includeDataConfig, includeCurrentData);
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // A fixed display name plus this instance's ID.
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "数据分析"
            };
        }

        public List<string> GetSupportedActions()
        {
            // These two names are the only ones GetActionSchema and ExecuteMcpAction handle, and
            // neither action takes parameters.
            return new List<string> { "get_component_data", "get_status" };
        }

        public ActionSchema GetActionSchema(string action)
        {
            switch (action)
            {
                case "get_component_data":
                    return new ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取分析组件的当前渲染数据，包含时间序列上的数据点及坐标轴范围。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>(),
                        Required = new List<string>()
                    };

                case "get_status":
                    return new ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取分析组件的状态信息。包括当前绑定的股票代码、组件可见性。",
                        Parameters = new Dictionary<string, Context.Interface.MCP.ParameterSchema>(),
                        Required = new List<string>()
                    };

                // Unknown action names get no schema.
                default:
                    return null;
            }
        }

        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            switch (action)
            {
                case "get_component_data":
                    return ExecuteGetComponentData();

                case "get_status":
                    return ExecuteGetStatus();

                // Unknown actions return success false, with the action name in the error text.
                default:
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "未知操作: " + action
                    };
            }
        }

        /// <summary>
        /// 执行获取组件数据
        /// </summary>
        private JObject ExecuteGetComponentData()
        {
            try
            {
                // Runs the async data call on a thread-pool thread and blocks until it finishes,
                // so this synchronous action can return the data. The arguments are fixed,
                // whatever parameters ExecuteMcpAction received.
                var dataArray = Task.Run(async () =>
                    await this.GetDataToMcpServiceAsync(
                        moduleName: "kline",
                        includeDataConfig: false,
                        includeCurrentData: false)
                ).GetAwaiter().GetResult();

                // A null Security gives a null security entry, and a missing market or code
                // becomes an empty string.
                return new JObject
                {
                    ["success"] = true,
                    ["data"] = dataArray,
                    ["security"] = Security == null ? null : new JObject
                    {
                        ["market"] = Security.Market?.ToString() ?? "",
                        ["code"] = Security.Code?.ToString() ?? ""
                    }
                };
            }
            catch (Exception ex)
            {
                // Any failure, including one from the data call, becomes success false with the
                // exception's message.
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "获取组件数据失败: " + ex.Message
                };
            }
        }

        /// <summary>
        /// 执行获取状态
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            try
            {
                // Reports the security plus the base element's visibility and loaded state,
                // alongside this instance's ID and name.
                return new JObject
                {
                    ["success"] = true,
                    ["security"] = Security == null ? null : new JObject
                    {
                        ["market"] = Security.Market?.ToString() ?? "",
                        ["code"] = Security.Code?.ToString() ?? ""
                    },
                    ["isVisible"] = IsVisible,
                    ["isLoaded"] = IsLoaded,
                    ["componentId"] = ComponentId,
                    ["componentName"] = ComponentName
                };
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "获取状态失败: " + ex.Message
                };
            }
        }
    }
}
