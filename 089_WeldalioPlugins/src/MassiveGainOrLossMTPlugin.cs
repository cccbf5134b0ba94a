/*
 * A WPF chart plugin that shows how many stocks meet large-gain and large-loss conditions, either
 * for the current day or as a history, and exposes the same data to MCP callers. It creates two
 * view models once and swaps them as the DataContext according to the persisted TimeRangeIndex. On
 * each swap the data feed is stopped on the old view model and started on the new one. A title-bar
 * combo box is bound two-way to that index, and a context-menu pair is bound to the IsAutoAuction
 * setting, whose change handler pushes the flag into the real-time view model. MCP actions read
 * and write these same two settings and turn the view models' OxyPlot line series into JSON.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json.Linq;
using OxyPlot;
using PrefabComponent.Business;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public class MassiveGainOrLossMTPlugin : MTPluginBase<MassiveGainOrLossMTOptions, MassiveGainOrLossMTGeneralSettings, MassiveGainOrLossMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
    {
        /// <summary>
        /// Help text for the about icon's tooltip, passed through the language lookup in Init; it
        /// describes the gain and loss thresholds, which nothing in this class computes.
        /// </summary>
        const string PLUGIN_TIPS = "大肉大面数量统计了当日买入后会产生大幅盈利或亏损的股票数量，可体现当日的赚钱效应和亏钱效应，反映市场的整体情绪。\r\n" +
            "大肉数量：沪深京股市中，盘前统计竞价涨幅较高的股票，盘中统计股票涨停或攻击波幅度满足条件的股票。" +
            "其中的竞价涨幅，沪深主板≥8%，非主板≥10%。攻击波=(收盘价-最低价)/最低价，沪深主板攻击波≥10%，非主板攻击波≥15%。" +
            "\r\n大面数量：沪深京股市中，盘前统计竞价跌幅较高的股票，盘中统计股票跌停或回头波幅度满足条件的股票。" +
            "其中的竞价涨幅，沪深主板≤-8%，非主板≤-10%。回头波=(收盘价-最高价)/最高价，沪深主板回头波≤-10%，非主板回头波≤-15%。" +
            "\r\n今日数据是指最新交易日的数据。";
        /// <summary>
        /// Backing field for ComponentId; it stays null until the first read generates a GUID.
        /// </summary>
        string _componentId;  // MCP 组件实例唯一 ID

        /// <summary>
        /// Adds a submenu at the top of the supplied menu with two checkable items bound to the
        /// same IsAutoAuction setting, one through InverseBooleanConverter, so one item shows
        /// checked when the flag is false and the other when it is true. It also subscribes the
        /// handler that copies the setting into the real-time view model, so later changes to the
        /// flag reach the chart only after this has run.
        /// </summary>
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            MenuItem menuItemParent = new MenuItem
            {
                Header = Languages.GetCurrentLanguageText("竞价数据显隐", false, false),
            };

            MenuItem menuItemAlways = new MenuItem
            {
                Header = Languages.GetCurrentLanguageText("始终显示", false, false),
                IsCheckable = true
            };
            MenuItem menuItemAuctionTime = new MenuItem
            {
                Header = Languages.GetCurrentLanguageText("竞价期间显示", false, false),
                IsCheckable = true
            };
            menuItemAlways.SetBinding(MenuItem.IsCheckedProperty, new Binding() { Path = new PropertyPath(nameof(MTOptions.GeneralSettings.IsAutoAuction)), Source = MTOptions.GeneralSettings, Converter = new InverseBooleanConverter() });
            menuItemAuctionTime.SetBinding(MenuItem.IsCheckedProperty, new Binding() { Path = new PropertyPath(nameof(MTOptions.GeneralSettings.IsAutoAuction)), Source = MTOptions.GeneralSettings });
            // This handler fires for any IsAutoAuction change, including one made by the
            // set_auction_visibility MCP action, so both paths update the real-time view model and
            // send the same tracking event.
            MTOptions.GeneralSettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(MTOptions.GeneralSettings.IsAutoAuction))
                {
                    RealTimeViewModel.IsAutoAuction = MTOptions.GeneralSettings.IsAutoAuction;

                    // 埋点
                    string showState = RealTimeViewModel.IsAutoAuction ? "竞价期间显示" : "始终显示";
                    WeldalioBratenor.Current.SendActionNew(25034, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, "组件库", "大肉大面", "竞价数据显隐", showState);
                }
            };

            menuItemParent.Items.Add(menuItemAlways);
            menuItemParent.Items.Add(menuItemAuctionTime);
            // Inserting at index 0 puts this submenu above the entries already in the menu.
            contextMenu.Items.Insert(0, menuItemParent);
        }

        public override bool isLogicSealMember { get; set; } = false;

        /// <summary>
        /// Index 0 is the current-day view and index 1 the history view; every check of
        /// TimeRangeIndex or SelectedIndex in this class treats 0 as real-time and anything else as
        /// history, so this order has to stay in step with those checks.
        /// </summary>
        protected ObservableCollection<string> TimeRangeItems { get; set; } = new ObservableCollection<string>() { Languages.GetCurrentLanguageText("当日", false, false), Languages.GetCurrentLanguageText("历史", false, false) };
        WeldalioBorderComboBox cbTimeRange { get; } = new WeldalioBorderComboBox();
        WeldalioIcon aboutButton { get; } = new WeldalioIcon() { IconGeometryKey = "Drawline.Tool.Tip", IconStretch = Stretch.None };
        /// <summary>
        /// Both view models live as long as the plugin; switching views only changes which one is
        /// the DataContext, so each keeps its own ChartModel.
        /// </summary>
        MassiveGainOrLossRealTimeViewModel RealTimeViewModel { get; } = new MassiveGainOrLossRealTimeViewModel();
        MassiveGainOrLossHistoryViewModel HistoryViewModel { get; } = new MassiveGainOrLossHistoryViewModel();

        /// <summary>
        /// The content control is assigned before Init, which then chooses the DataContext and adds
        /// the title-bar elements.
        /// </summary>
        public MassiveGainOrLossMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            MTPluginContent = new MarketAuctionChartVisual();
            Init();
        }

        /// <summary>
        /// Chooses the starting view model from the persisted TimeRangeIndex but starts no feed;
        /// the feed starts only through StartDataFeed.
        /// </summary>
        public void Init()
        {
            //设置初始数据源
            if (MTOptions.GeneralSettings.TimeRangeIndex == 0)
            {
                DataContext = RealTimeViewModel;
            }
            else
            {
                DataContext = HistoryViewModel;
            }
            // The flag is copied here as well because the PropertyChanged handler covers only
            // later changes.
            RealTimeViewModel.IsAutoAuction = MTOptions.GeneralSettings.IsAutoAuction;

            //标题栏数据类型选择
            MTPluginTitleBar.AddTailElements(aboutButton);
            MTPluginTitleBar.AddTailElements(cbTimeRange);
            cbTimeRange.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = TimeRangeItems });
            // With a two-way binding, a user selection writes TimeRangeIndex back to the settings,
            // and the combo box shows the stored index when it is set up.
            cbTimeRange.SetBinding(Selector.SelectedIndexProperty, new Binding(nameof(MTOptions.GeneralSettings.TimeRangeIndex)) { Source = MTOptions.GeneralSettings, Mode = BindingMode.TwoWay });

            cbTimeRange.Margin = new Thickness(0d, 0d, 8d, 0d);
            aboutButton.Margin = new Thickness(0d, 0d, 8d, 0d);
            cbTimeRange.SelectionChanged += (s, e) =>
            {
                // Stop runs while the old view model is still the DataContext, and Start runs
                // after the swap, because both act on the current DataContext. Reversing the order
                // would stop the new view model and leave the old one running.
                StopDataFeed();
                //数据类型
                var cb = s as ComboBox;
                if (cb.SelectedIndex == 0)
                {
                    DataContext = RealTimeViewModel;
                }
                else
                {
                    DataContext = HistoryViewModel;
                }
                StartDataFeed();

                // 埋点
                WeldalioBratenor.Current.SendActionNew(25034, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "组件库", "大肉大面", cbTimeRange.SelectedItem.ToString());
            };

            //提示语
            aboutButton.ToolTip = new ToolTip { Content = new TextBlock { Text = Languages.GetCurrentLanguageText(PLUGIN_TIPS, false, false), MaxWidth = 300, TextWrapping = TextWrapping.Wrap } };
            // ShowDuration is in milliseconds, so the tooltip stays up for 10 seconds, which
            // leaves time to read the multi-line help text.
            ToolTipService.SetShowDuration(aboutButton, 10000);
        }

        /// <summary>
        /// Both view models are told, not just the active one, so the hidden view is already
        /// translated when the user switches to it.
        /// </summary>
        public override bool LanguageChangedEvent(System.Type managerType, object sender, EventArgs e)
        {
            RealTimeViewModel.LanguageChanged(sender, e);
            HistoryViewModel.LanguageChanged(sender, e);
            return true;
        }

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
        /// Starts whichever view model is currently the DataContext, so it follows every view
        /// switch.
        /// </summary>
        public override void StartDataFeed()
        {
            (DataContext as PrefabComponent.Base.BaseViewModel).Start();
        }

        /// <summary>
        /// The counterpart of StartDataFeed, also resolved through the current DataContext.
        /// </summary>
        public override void StopDataFeed()
        {
            (DataContext as PrefabComponent.Base.BaseViewModel).Stop();
        }

        /// <summary>
        /// 获取当前OxyPlot曲线数据并转换为内容中心统一格式
        /// </summary>
        /// <param name="moduleName">模块名称，如："kline"等</param>
        /// <returns>内容中心统一格式的JArray结果</returns>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // Both views are exported regardless of which one is shown. Each plot's series are
            // flattened to the unified format, and the history array is then merged into the
            // real-time one; with Newtonsoft's default array handling, its items are appended
            // after the real-time items.
            var currentResult = BuildResultTool.ExtractFromOxyPlotSeries(RealTimeViewModel.ChartModel.PlotModel.Series);
            var JArray1 = Weldalio.Sdk.BuildPlotResultData.BuildResultFromUnifiedData(currentResult, moduleName);
            var currentResult2 = BuildResultTool.ExtractFromOxyPlotSeries(HistoryViewModel.ChartModel.PlotModel.Series);
            var JArray2 = Weldalio.Sdk.BuildPlotResultData.BuildResultFromUnifiedData(currentResult2, moduleName);
            JArray1.Merge(JArray2);
            return JArray1;
        }

        #region MCP 接口实现

        /// <summary>
        /// 组件实例唯一 ID
        /// </summary>
        public string ComponentId
        {
            get
            {
                // ??= generates the GUID on the first read only, so the ID stays fixed for this
                // instance, while a new plugin instance gets a new one.
                _componentId ??= Guid.NewGuid().ToString();
                return _componentId;
            }
        }

        /// <summary>
        /// 组件名称
        /// </summary>
        public string ComponentName { get; set; } = "MassiveGainOrLoss";

        /// <summary>
        /// 组件是否可见
        /// </summary>
        public bool IsCanVisble => IsVisible;

        /// <summary>
        /// 获取支持的操作列表
        /// </summary>
        public List<string> GetSupportedActions()
        {
            // These names must match the cases in GetActionSchema and ExecuteMcpAction; a name
            // listed here but missing there would get a null schema or an unknown-action error.
            return new List<string>
            {
                "get_component_data",   // 获取大肉大面图表数据
                "get_status",           // 获取组件状态
                "set_time_range",       // 设置实时/历史视图模式
                "set_auction_visibility" // 设置竞价数据显示模式
            };
        }

        /// <summary>
        /// 获取指定操作的参数结构
        /// </summary>
        /// <param name="action">操作名称</param>
        /// <returns>操作参数结构，如果操作不支持则返回 null</returns>
        public ActionSchema GetActionSchema(string action)
        {
            // The parameter enums mirror the literal string checks in ExecuteSetTimeRange and
            // ExecuteSetAuctionVisibility, so any value added here also needs handling there.
            switch (action)
            {
                case "get_component_data":
                    return new ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取大肉大面组件的图表渲染数据",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };
                case "get_status":
                    return new ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取大肉大面组件的当前状态和配置",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };
                case "set_time_range":
                    return new ActionSchema
                    {
                        Action = "set_time_range",
                        Description = "切换实时/历史视图模式",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            { "timeRange", new ParameterSchema
                                {
                                    Type = "string",
                                    Description = "时间范围：realtime（实时）或history（历史）",
                                    Enum = new List<string> { "realtime", "history" }
                                }
                            }
                        },
                        Required = new List<string> { "timeRange" }
                    };
                case "set_auction_visibility":
                    return new ActionSchema
                    {
                        Action = "set_auction_visibility",
                        Description = "设置竞价数据显示模式，控制竞价数据是始终显示还是在竞价期间才显示",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            { "visibilityMode", new ParameterSchema
                                {
                                    Type = "string",
                                    Description = "显示模式：show_always（始终显示）或 show_during_auction（竞价期间显示）",
                                    Enum = new List<string> { "show_always", "show_during_auction" }
                                }
                            }
                        },
                        Required = new List<string> { "visibilityMode" }
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="action">操作名称</param>
        /// <param name="parameters">操作参数</param>
        /// <returns>操作结果</returns>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            // Unknown actions come back as a failure object instead of an exception, in the same
            // success/error shape the Execute helpers return when they catch an error.
            switch (action)
            {
                case "get_component_data":
                    return ExecuteGetComponentData();
                case "get_status":
                    return ExecuteGetStatus();
                case "set_time_range":
                    return ExecuteSetTimeRange(parameters);
                case "set_auction_visibility":
                    return ExecuteSetAuctionVisibility(parameters);
                default:
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = $"未知操作: {action}"
                    };
            }
        }

        /// <summary>
        /// 执行 get_component_data 操作
        /// </summary>
        private JObject ExecuteGetComponentData()
        {
            try
            {
                JObject chartData;
                // Uses the stored TimeRangeIndex, not the current DataContext, to decide which
                // view to serialize, so the answer follows the setting even right after
                // set_time_range has changed it.
                if (MTOptions.GeneralSettings.TimeRangeIndex == 0)
                {
                    // 当日视图：横轴为具体时间点
                    chartData = BuildRealtimeData();
                }
                else
                {
                    // 历史视图：横轴为日期
                    chartData = BuildHistoryData();
                }

                return new JObject
                {
                    ["success"] = true,
                    ["data"] = chartData
                };
            }
            catch (Exception ex)
            {
                // Any exception from building the data, such as a series with a null Tag whose
                // ToString call throws, is returned as its message with success set to false.
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// 构建实时数据（当日视图）
        /// </summary>
        private JObject BuildRealtimeData()
        {
            // Maps each series Tag to its output name and key; series with other tags, or that are
            // not LineSeries, are left out of the result.
            var seriesMeta = new Dictionary<string, (string name, string key)>
            {
                { "MassiveGainToday", ("今日大肉", "massiveGainToday") },
                { "MassiveGainYesterday", ("昨日大肉", "massiveGainYesterday") },
                { "MassiveLossToday", ("今日大面", "massiveLossToday") },
                { "MassiveLossYesterday", ("昨日大面", "massiveLossYesterday") }
            };

            var xAxis = RealTimeViewModel.ChartModel.XAxis;
            var seriesArray = new JArray();
            foreach (var series in RealTimeViewModel.ChartModel.SeriesCollection)
            {
                if (!seriesMeta.TryGetValue(series.Tag.ToString(), out var meta)) continue;
                if (series is not OxyPlot.Series.LineSeries lineSeries) continue;
                var points = new JArray();
                foreach (var dp in lineSeries.Points)
                {
                    // X holds a category index into the axis labels, and the cast truncates it.
                    // With 5 labels, X = 3.0 becomes label 3, while X = 5 or X = -1 is dropped
                    // instead of throwing.
                    int idx = (int)dp.X;
                    if (idx >= 0 && idx < xAxis.ActualLabels.Count)
                    {
                        points.Add(new JObject { ["t"] = xAxis.ActualLabels[idx], ["value"] = dp.Y });
                    }
                }
                seriesArray.Add(new JObject { ["name"] = meta.name, ["key"] = meta.key, ["points"] = points });
            }

            // The axis description is fixed text; the 09:15 to 15:00 Shanghai-time range is not
            // derived from the labels actually emitted.
            return new JObject
            {
                ["displayType"] = "当日",
                ["axis"] = new JObject
                {
                    ["x"] = new JObject { ["name"] = "时间", ["type"] = "time", ["format"] = "HH:mm", ["range"] = new JObject { ["start"] = "09:15", ["end"] = "15:00", ["timezone"] = "Asia/Shanghai" } },
                    ["y"] = new JObject { ["name"] = "家数", ["type"] = "decimal" }
                },
                ["series"] = seriesArray,
                ["_meta"] = new JObject
                {
                    ["domain"] = "大肉大面：统计当日买入后会产生大幅盈利(大肉)或大幅亏损(大面)的股票数量，反映赚钱效应/亏钱效应与市场情绪",
                    ["value"] = new JObject { ["unit"] = "家", ["desc"] = "对应时刻满足大肉/大面条件的个股数量" }
                }
            };
        }

        /// <summary>
        /// 构建历史数据（历史视图）
        /// </summary>
        private JObject BuildHistoryData()
        {
            // History uses the same loop as the real-time build, with its own two series tags.
            var seriesMeta = new Dictionary<string, (string name, string key)>
            {
                { "MassiveGainHistory", ("大肉数量", "massiveGainCount") },
                { "MassiveLossHistory", ("大面数量", "massiveLossCount") }
            };

            var xAxis = HistoryViewModel.ChartModel.XAxis;
            var seriesArray = new JArray();
            foreach (var series in HistoryViewModel.ChartModel.SeriesCollection)
            {
                if (!seriesMeta.TryGetValue(series.Tag.ToString(), out var meta)) continue;
                if (series is not OxyPlot.Series.LineSeries lineSeries) continue;
                var points = new JArray();
                foreach (var dp in lineSeries.Points)
                {
                    int idx = (int)dp.X;
                    if (idx >= 0 && idx < xAxis.ActualLabels.Count)
                    {
                        points.Add(new JObject { ["t"] = xAxis.ActualLabels[idx], ["value"] = dp.Y });
                    }
                }
                seriesArray.Add(new JObject { ["name"] = meta.name, ["key"] = meta.key, ["points"] = points });
            }

            // Labels from the history axis are passed through unchanged; the MM-dd format only
            // describes them to the caller.
            return new JObject
            {
                ["displayType"] = "历史",
                ["axis"] = new JObject
                {
                    ["x"] = new JObject { ["name"] = "日期", ["type"] = "date", ["format"] = "MM-dd" },
                    ["y"] = new JObject { ["name"] = "家数", ["type"] = "decimal" }
                },
                ["series"] = seriesArray,
                ["_meta"] = new JObject
                {
                    ["domain"] = "大肉大面：统计当日买入后会产生大幅盈利(大肉)或大幅亏损(大面)的股票数量，反映赚钱效应/亏钱效应与市场情绪",
                    ["value"] = new JObject { ["unit"] = "家", ["desc"] = "对应日期满足大肉/大面条件的个股数量" }
                }
            };
        }

        /// <summary>
        /// 执行 get_status 操作
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            try
            {
                // Any index other than 0 is reported as history, matching how the view is chosen
                // elsewhere.
                int timeRangeIndex = MTOptions.GeneralSettings.TimeRangeIndex;
                string timeRangeName = timeRangeIndex == 0 ? "实时" : "历史";
                string currentTimeRange = timeRangeIndex == 0 ? "realtime" : "history";
                // IsAutoAuction true means auction data appears only during the auction, the same
                // mapping the context-menu items use.
                string visibilityMode = MTOptions.GeneralSettings.IsAutoAuction ? "show_during_auction" : "show_always";

                return new JObject
                {
                    ["success"] = true,
                    ["timeRangeIndex"] = timeRangeIndex,
                    ["timeRangeName"] = timeRangeName,
                    ["currentTimeRange"] = currentTimeRange,
                    ["auctionVisibilityMode"] = visibilityMode,
                    ["isVisible"] = IsVisible
                };
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// 执行 set_time_range 操作
        /// </summary>
        private JObject ExecuteSetTimeRange(JObject parameters)
        {
            try
            {
                // A null parameters object throws here and is reported through the catch below; a
                // missing key gives null and the explicit missing-parameter error.
                string timeRange = parameters["timeRange"]?.ToString();
                if (string.IsNullOrEmpty(timeRange))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: timeRange"
                    };
                }

                // Matching is exact and case-sensitive, so Realtime or HISTORY is rejected.
                if (timeRange != "realtime" && timeRange != "history")
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = $"无效的 timeRange 值: '{timeRange}'，可用值为: realtime（实时）或 history（历史）"
                    };
                }

                int timeRangeIndex = timeRange == "realtime" ? 0 : 1;
                // Only the setting is written here; swapping the DataContext and restarting the
                // feed are left to the combo box binding and its SelectionChanged handler.
                MTOptions.GeneralSettings.TimeRangeIndex = timeRangeIndex;

                return new JObject
                {
                    ["success"] = true,
                    ["timeRangeIndex"] = timeRangeIndex
                };
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }

        /// <summary>
        /// 执行 set_auction_visibility 操作
        /// </summary>
        private JObject ExecuteSetAuctionVisibility(JObject parameters)
        {
            try
            {
                string visibilityMode = parameters["visibilityMode"]?.ToString();
                if (string.IsNullOrEmpty(visibilityMode))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: visibilityMode"
                    };
                }

                if (visibilityMode != "show_always" && visibilityMode != "show_during_auction")
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = $"无效的 visibilityMode 值: '{visibilityMode}'，可用值为: show_always（始终显示）或 show_during_auction（竞价期间显示）"
                    };
                }

                // Writing the flag relies on the PropertyChanged handler added in
                // InitMTPluginContextMenu to update the real-time view model, and the menu checks
                // follow through their bindings.
                MTOptions.GeneralSettings.IsAutoAuction = (visibilityMode == "show_during_auction");

                return new JObject
                {
                    ["success"] = true,
                    ["auctionVisibilityMode"] = visibilityMode
                };
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = ex.Message
                };
            }
        }
        #endregion
        #region IClawContext 实现

        /// <summary>
        /// Reports a fixed display name rather than the ComponentName property, together with the
        /// same lazily generated ComponentId.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "大肉大面"
            };
        }

        #endregion
    }
}
