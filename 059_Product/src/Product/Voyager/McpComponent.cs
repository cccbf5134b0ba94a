/*
 * Exposes the desktop's components to MCP callers: it maps display names to plugin IDs, opens
 * floating plugin widgets, gathers data from visible data components, writes imported
 * configuration files into the current user's folder, lists function modules from an embedded JSON
 * resource, and finds or closes component panes. A static constructor builds the shared
 * name-to-plugin-ID map once, from a fixed table merged with the plugins listed in
 * CustomPlugins.xml or, failing that, the PluginIdManager defaults. OpenFloatComponent and
 * GetInstancesByType resolve names through that map. Data queries, instance lookups and closing
 * all work on the live layout, through LayoutAnalyzer's data component widgets and the main
 * window's WPF visual tree. Most public methods log through LoggerAi and report failure as a JSON
 * object, an "error:" string or null.
 */
using Weldalio.Context.Interface.MCP;
using Weldalio.Core.Protocols;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Controls;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Util;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;
using System.Text;
using Weldalio.Sdk.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace Product.Voyager
{
    /// <summary>
    /// 组件操作接口实现类
    /// McpComponent 的LLM调用工程
    /// </summary>
    public class McpComponent : IMcpComponent
    {
        /// <summary>
        /// Shared by every instance and filled only by the static constructor. Queries match keys
        /// by substring, so the dictionary's enumeration order decides which entry wins when a
        /// query fits several keys. GetLibraryComponentsList returns this same instance, so any
        /// change made through it also changes later lookups here.
        /// </summary>
        public static readonly Dictionary<string, string> ChineseToPluginID;
        /// <summary>
        /// Set by LoadPluginsConfig and not null once it returns, because each path ends by
        /// assigning either the deserialized file or a freshly built default.
        /// </summary>
        private static ValidePlugins _validPlugins;
        public static List<string> ListFunction = null;

        /// <summary>
        /// Order matters here. The fixed table is built first, then the configured plugin lists are
        /// loaded, and only then are they merged in, so that configured plugins can override fixed
        /// entries.
        /// </summary>
        static McpComponent()
        {
            ChineseToPluginID = new Dictionary<string, string>
            {
                { "融资买入净额", "NetDataAnalysisMT" },
                { "融资余额", "BalanceDataAnalysisMT" },
                { "陆股通累计持股", "LgtCumulativeDataAnalysisMT" },
                { "陆股通买入净额", "LgtMoneyDataAnalysisMT" },
                { "融券余额", "SellingShortDataAnalysisMT" },
                { "融券卖出净额", "MarginNetDataAnalysisMT" },
                { "财务解读", "FinancePageMT" },
                { "个股股性", "LimitupGeneMT" },
                { "智能诊股", "IntelligentDiagnosisMT" },
                { "短线精灵", "WatchAssistMT" },
                { "买卖档位", "NewBidAskBoardMT" },
                { "成交明细", "TradingHistoryMT" },
                { "资金分析", "CapitalFlowMT" },
                { "分析图(小图)", "MiniChartGroupMT" },
                { "自选股", "FavoriteBlockMT" },
                { "全部A股", "AllASharesMT" },
                { "逐笔成交", "TradingDetailsMT" },
                { "融资净买入", "FinanceNetBuyMT"},
                { "融券净卖出", "FinanceNetSellMT"},

                { "AIME网页插件", "AIMEWebMT" },
                { "论股堂网页插件", "LgtWebMT" },
                { "快讯插件", "FlashNewsMT" },
                { "涨跌幅插件", "SummaryRankMT" },
                { "涨停强度", "LimitupIntensityMT" },
                { "大盘异动", "MarketVolatilityMT" },
                { "指数热力图", "IndexHeatmapMT" },
                { "行业风格", "IndustryStyleMT" },
                { "业绩趋势", "PerformanceTrendMT" },
                { "大盘云图", "MarketCloudMapMT" },
                { "A股板块（港股板块）", "HotBlockMT" },
                { "人气排名", "PopularRankingMT" },
                { "关键数据", "KeyStatisticsMT" },
                { "持股股东", "ShareHoldInformationMT" },
                { "板块简介", "BlockIntroductionMT" },
                { "大肉大面", "MassiveGainOrLossMT" },
                { "委托明细", "WeituoDetailMTPluginMT" },
                { "强弱评级", "StrengthRatingMT" },
                { "涨跌统计", "RiseFallStatisticsMT" },
                { "市场成交额", "MarketTurnoverMT" },
                { "AI解盘", "AIInterpretationMT" },
                { "港股通净买入", "GgtNetBuyMT" },
                { "港股24小时热门", "HkHot24HMT" },
                { "港股涡轮牛熊", "HKWoLunMT" },
                { "港股领涨板块", "IndustryCardMT" },
                { "交易状态", "TradingStatusMT" },
                { "竞价数据", "AuctionDataMTPluginMT" },
                { "竞价监控", "AuctionMonitorMTPluginMT" },
                { "股票便签", "StockNoteMT" } 

            };

            // Must run before GetDynamicEnabledPlugins. That method reads _validPlugins and would
            // see null here, returning an empty list, so nothing configured would be merged.
            LoadPluginsConfig();

            var dynamicIds = GetDynamicEnabledPlugins();

            // Keyed by friendly name. If two configured IDs share a friendly name, the later one
            // wins. An ID with no registered plugin info, no Director or a blank FriendlyName is
            // dropped, and any fixed-table entry for it stays.
            var dynamicEntries = new Dictionary<string, string>();
            foreach (var id in dynamicIds)
            {
                var info = Weldalio.Plugin.Interface.PluginInfoFactory.GetPlugin(id);
                if (info?.Director != null)
                {
                    string chineseName = info.Director.FriendlyName;
                    if (!string.IsNullOrEmpty(chineseName))
                    {
                        dynamicEntries[chineseName] = id;
                    }
                }
            }

            // Any fixed key whose plugin ID is also configured is removed, so the plugin is listed
            // under its current friendly name only. Example: if the fixed table maps some label to
            // CapitalFlowMT and the configuration lists CapitalFlowMT with FriendlyName F, the old
            // label goes and F maps to CapitalFlowMT. ToList is needed because removing keys while
            // enumerating the dictionary would throw.
            var toRemove = ChineseToPluginID
                .Where(kv => dynamicEntries.ContainsValue(kv.Value))
                .Select(kv => kv.Key)
                .ToList();

            foreach (var key in toRemove)
            {
                ChineseToPluginID.Remove(key);
            }

            // The indexer also overwrites a fixed key that has the same name but a different ID,
            // so configured plugins take precedence on name clashes as well.
            foreach (var kv in dynamicEntries)
            {
                ChineseToPluginID[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// 从配置文件加载插件列表（优先 CustomPlugins.xml，其次默认值）
        /// </summary>
        private static void LoadPluginsConfig()
        {
            // Any failure here, such as an unreadable file or XML that doesn't fit ValidePlugins,
            // is logged and falls through to the defaults below instead of stopping the static
            // constructor.
            try
            {
                string configPath = Path.Combine(Weldalio.NanoApps.LegacyPages.CustomPageManager.SystemCustomPagePath, "CustomPlugins.xml");

                // A missing file is not an error: control skips to the defaults.
                if (File.Exists(configPath))
                {
                    using (XmlReader xmlReader = XmlReader.Create(configPath))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ValidePlugins));
                        // A root element that deserializes to null also falls through to the
                        // defaults.
                        var loaded = serializer.Deserialize(xmlReader) as ValidePlugins;
                        if (loaded != null)
                        {
                            _validPlugins = loaded;
                            Logger.Info($"CustomPlugins.xml 加载成功", true);
                            // Returning here is what keeps the defaults below from replacing a
                            // successfully loaded file.
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception While Load CustomPlugins.xml. {ex.Message}", true);
            }

            // The defaults are copied into new lists, so later changes to _validPlugins don't
            // touch PluginIdManager's collections.
            _validPlugins = new ValidePlugins
            {
                GeGuBaoJiaPlugins = new List<string>(PluginIdManager.GeGuBaoJiaPlugins),
                GeGuRentetiaXiBoxPlugins = new List<string>(PluginIdManager.GeGuRentetiaXiBoxPlugins),
                MarketIndexDataPlugins = new List<string>(PluginIdManager.MarketIndexDataPlugins),
                TongYongGongJuBoxPlugins = new List<string>(PluginIdManager.TongYongGongJuBoxPlugins),
            };
            Logger.Info("使用 PluginIdManager 默认插件配置", true);
        }

        /// <summary>
        /// 从 ValidePlugins 结构中收集所有"已启用插件"
        /// </summary>
        private static List<string> GetDynamicEnabledPlugins()
        {
            // Concatenates the four lists in a fixed order and keeps duplicates, which the
            // constructor collapses by name. The result is empty when nothing has been loaded.
            var allPlugins = new List<string>();
            if (_validPlugins != null)
            {
                allPlugins.AddRange(_validPlugins.GeGuBaoJiaPlugins);
                allPlugins.AddRange(_validPlugins.GeGuRentetiaXiBoxPlugins);
                allPlugins.AddRange(_validPlugins.MarketIndexDataPlugins);
                allPlugins.AddRange(_validPlugins.TongYongGongJuBoxPlugins);
            }
            return allPlugins;
        }

        /// <summary>
        /// 打开浮动组件
        /// </summary>
        /// <param name="componentName">组件名称</param>
        /// <returns></returns>
        public string OpenFloatComponent(string componentName)
        {
            // Null, empty and whitespace-only names are all rejected before any lookup.
            if (string.IsNullOrWhiteSpace(componentName))
            {
                LoggerAi.Error("OpenFloatComponent 组件名称不能为空");
                return "error:组件名称不能为空";
            }

            // Takes the first key that contains the query as an ordinal, case-sensitive substring,
            // so a short fragment can select an unintended entry. With no match, FirstOrDefault
            // yields a default pair whose Value is null, which the next check catches.
            var matchedPair = ChineseToPluginID.FirstOrDefault(kv => kv.Key.Contains(componentName));
            if (string.IsNullOrEmpty(matchedPair.Value))
            {
                LoggerAi.Error("OpenFloatComponent 未找到匹配组件: " + componentName);
                return "error:未找到匹配组件: " + componentName;
            }

            string pluginId = matchedPair.Value;

            // A name can be in the map while its plugin ID is not registered with
            // PluginInfoFactory, so a successful lookup alone does not guarantee the widget can be
            // created.
            IPluginInfo pluginInfo = PluginInfoFactory.GetPlugin(pluginId);
            if (pluginInfo == null)
            {
                LoggerAi.Error("OpenFloatComponent 插件未注册或不存在: " + pluginId);
                return "error:插件未注册或不存在: " + pluginId;
            }

            try
            {
                // The created widget is discarded here. OpenComponent keeps it instead so it can
                // read the instance GUID.
                PluginHelps.CreateFloatCustomWidget(pluginInfo, true);
                LoggerAi.Info($"OpenFloatComponent 成功打开浮动组件: {componentName} -> {pluginId}");
                // On success this returns the plugin ID, not an instance GUID. Callers can only
                // tell success from failure by the "error:" prefix on failure strings.
                return pluginId;
            }
            catch (Exception ex)
            {
                LoggerAi.Error("OpenFloatComponent 创建浮动组件失败: " + ex.Message);
                return "error:创建浮动组件失败: " + ex.Message;
            }
        }


        /// <summary>
        /// 打开组件（支持带参数）
        /// </summary>
        /// <param name="name">组件名称</param>
        /// <param name="pluginId">插件ID（输入输出参数）</param>
        /// <param name="symbol">股票代码（可选）</param>
        /// <param name="period">周期（可选）</param>
        /// <param name="additionalParams">其他参数（可选）</param>
        /// <returns></returns>
        public JObject OpenComponent(string name, ref string pluginId, string symbol = null, string period = null, JObject additionalParams = null)
        {
            // symbol, period and additionalParams end up only in this log line. The rest of the
            // method ignores them.
            string logMessage = $"打开组件: name={name}, pluginId={pluginId}";
            if (!string.IsNullOrEmpty(symbol)) logMessage += $", symbol={symbol}";
            if (!string.IsNullOrEmpty(period)) logMessage += $", period={period}";
            if (additionalParams != null) logMessage += $", params={additionalParams}";
            LoggerAi.Step(logMessage);

            // Only pluginId selects the plugin. name is echoed back in the response and used for
            // nothing else.
            if (string.IsNullOrWhiteSpace(pluginId))
            {
                LoggerAi.Error("OpenComponent pluginId 不能为空");
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "pluginId 不能为空"
                };
            }

            try
            {
                IPluginInfo pluginInfo = PluginInfoFactory.GetPlugin(pluginId);
                if (pluginInfo == null)
                {
                    LoggerAi.Error("OpenComponent 插件未注册或不存在: " + pluginId);
                    return new JObject
                    {
                        ["success"] = false,
                        ["message"] = "插件未注册或不存在: " + pluginId
                    };
                }

                // The cast yields null when the created widget does not implement IPluginBusiness.
                // In that case pluginId keeps its input value.
                var widget = PluginHelps.CreateFloatCustomWidget(pluginInfo, true) as Weldalio.Plugin.Interface.IPluginBusiness;
                if (widget != null && widget.PluginGuid != null)
                {
                    // The ref argument now carries the widget's instance GUID. CloseComponent
                    // matches this value against PluginGuid in the floating dock center, so
                    // callers should keep it to close the widget later.
                    pluginId = widget.PluginGuid;
                }

                LoggerAi.Info($"OpenComponent 组件已成功打开: {name} ({pluginId})");
                return new JObject
                {
                    ["success"] = true,
                    ["currentComponent"] = new JObject
                    {
                        ["name"] = name ?? string.Empty,
                        ["pluginId"] = pluginId
                    },
                    ["message"] = "组件已成功打开"
                };
            }
            catch (Exception ex)
            {
                LoggerAi.Error("OpenComponent 打开组件失败: " + ex.Message);
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = $"组件打开失败: {ex.Message}"
                };
            }
        }
        /// <summary>
        /// 获取指定数据组件的数据
        /// </summary>
        /// <param name="componentName">组件名称</param>
        /// <param name="includeDataConfig">包含数据配置</param>
        /// <param name="includeCurrentData">包含当前数据</param>
        /// <returns>JObject数组：第一个为标头（包含actualComponentName和actualComponentType），后续为数据</returns>
        public async Task<JArray> GetComponentDataAsync(string componentId, string componentName, string module, bool includeDataConfig, bool includeCurrentData)
        {
            // Returns a JArray whose first element is a header and whose remaining elements are
            // one data object per matching widget. Any failure instead returns a one-element error
            // array.
            LoggerAi.Step("GetComponentData start componentId=" + componentId + ", componentName=" + componentName + ", module=" + module);

            // A null or empty widget list ends the call with the same "not found" error as an
            // unmatched query.
            var dataComponentWidgets = LayoutAnalyzer.GetDataComponentWidgets();
            if (dataComponentWidgets == null || dataComponentWidgets.Count == 0)
            {
                LoggerAi.Error("GetComponentDataAsync 未找到任何数据组件");
                return CreateErrorArray("未找到对应组件");
            }

            // A non-empty componentId switches to exact ID matching and ignores componentName
            // entirely.
            bool useIdOnly = !string.IsNullOrEmpty(componentId);

            var result = new JArray();
            string actualComponentName = null;
            string actualComponentType = null;
            bool foundData = false;

            foreach (var widget in dataComponentWidgets)
            {
                // Hidden widgets are never matched, even by an exact ID.
                if (!widget.IsCanVisble)
                {
                    continue;
                }

                // The "strategy" module restricts matching to the single fixed K-line component
                // name. Every other widget is skipped before any ID or name test.
                if (module == "strategy" && widget.ComponentName != "K线分析图")
                {
                    continue;
                }

                bool isMatch = false;
                bool nameMatched = false;
                if (useIdOnly)
                {
                    isMatch = widget.ComponentId == componentId;
                }
                else
                {
                    // A name match is an ordinal substring test, so one query can match several
                    // widgets. An empty name matches nothing.
                    nameMatched = !string.IsNullOrEmpty(componentName) &&
                        widget.ComponentName.Contains(componentName);
                    isMatch = nameMatched;
                }

                if (!isMatch)
                {
                    continue;
                }

                // The header describes only the first matching widget: its ComponentName and its
                // runtime type name.
                if (actualComponentName == null)
                {
                    actualComponentName = widget.ComponentName;
                    actualComponentType = widget.GetType().Name;
                }

                // Widgets are queried one after another. A widget that throws is logged and
                // skipped, so the others still contribute.
                try
                {
                    var widgetData = await widget.GetDataToMcpServiceAsync(module, includeDataConfig, includeCurrentData);
                    result.Add(widgetData);
                    foundData = true;
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("GetComponentDataAsync 获取组件数据异常: widget=" + widget.ComponentName + ", error=" + ex.Message);
                }
            }


            // foundData is set only after a successful fetch. If every matching widget threw, the
            // caller gets the same "not found" error as when nothing matched.
            if (!foundData)
            {
                LoggerAi.Error("GetComponentDataAsync 未找到匹配组件: componentId=" + componentId + ", componentName=" + componentName);

                return CreateErrorArray("未找到对应组件");
            }
            // Example: two matching widgets that both succeed give a three-element array, the
            // header followed by their two data objects in widget order.
            var headerObject = new JObject
            {
                ["success"] = true,
                ["componentName"] = actualComponentName ?? componentName ?? string.Empty,
                ["componentType"] = actualComponentType ?? module ?? string.Empty
            };
            // The header goes in last but at index 0, so the logged count is the number of data
            // entries, excluding the header.
            result.Insert(0, headerObject);
            LoggerAi.Info(string.Format("GetComponentDataAsync 成功获取组件数据，数量: {0}", result.Count - 1));
            return result;
        }

        /// <summary>
        /// 导入组件配置文件
        /// </summary>
        /// <param name="componentId">组件ID</param>
        /// <param name="name">组件名称</param>
        /// <param name="configFiles">
        /// 配置文件列表，每个元素都是一个配置对象，必须包含以下字段：
        /// - filePath: 配置文件路径，须在当前用户目录内，否则不写入并计为失败
        /// - content: 配置文件内容
        /// </param>
        /// <returns>写入结果</returns>
        public async Task<JObject> ImportComponentConfigAsync(string componentId, string name, JArray configFiles)
        {
            // componentId is only checked for emptiness and logged, and name is only logged.
            // Neither decides which files are written, since each entry carries its own path.
            LoggerAi.Step("ImportComponentConfigAsync start componentId=" + componentId + ", name=" + name);
            if (string.IsNullOrWhiteSpace(componentId))
            {
                LoggerAi.Error("ImportComponentConfigAsync componentId 不能为空");
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "componentId 不能为空"
                };
            }

            // A null or empty array is rejected before any file work.
            if (configFiles == null || configFiles.Count == 0)
            {
                LoggerAi.Error("ImportComponentConfigAsync configFiles 为空");
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "configFiles 为空"
                };
            }

            try
            {
                int successCount = 0;
                var failedFiles = new List<string>();
                // Every target path must lie under <base directory>/users/<current user name>.
                string userFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName());
                foreach (var item in configFiles)
                {
                    // Entries that are not JObjects are skipped without being added to
                    // failedFiles, so they appear in no warning.
                    if (!(item is JObject configObj))
                    {
                        LoggerAi.Error("ImportComponentConfigAsync 跳过无效配置项：不是 JObject");
                        continue;
                    }
                    string filePath = configObj["filePath"]?.ToString();
                    string content = configObj["content"]?.ToString();
                    // Entries with no filePath are likewise skipped without a warning, since there
                    // is no path to report.
                    if (string.IsNullOrEmpty(filePath))
                    {
                        LoggerAi.Error("ImportComponentConfigAsync 跳过配置项：filePath 为空");
                        continue;
                    }
                    // Empty content counts as a failure and is reported by path, so an entry can
                    // never truncate a file to nothing.
                    if (string.IsNullOrEmpty(content))
                    {
                        LoggerAi.Error($"ImportComponentConfigAsync 跳过文件: {filePath}，content 为空");
                        failedFiles.Add(filePath);
                        continue;
                    }
                    try
                    {
                        // The folder check comes before directory creation, so no directory is
                        // created for a path that is then rejected.
                        if (!VoyagerMainWidget.IsPathInsideFolder(userFolder, filePath))
                        {
                            LoggerAi.Error($"ImportComponentConfigAsync 跳过文件: {filePath}，不在当前用户目录内");
                            failedFiles.Add(filePath);
                            continue;
                        }
                        // Missing parent directories are created so the write below can succeed.
                        // GetDirectoryName returns empty for a bare file name, and then no
                        // directory is created.
                        string directory = Path.GetDirectoryName(filePath);
                        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        // The write runs on the thread pool and replaces any existing file at the
                        // path.
                        await Task.Run(() => File.WriteAllText(filePath, content));
                        LoggerAi.Info($"ImportComponentConfigAsync 配置文件已写入: {filePath}");
                        successCount++;
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error($"ImportComponentConfigAsync 写入文件失败: {filePath}, error={ex.Message}");
                        failedFiles.Add(filePath);
                    }
                }

                // With no successful writes the call fails outright. No refresh runs and the
                // failed paths are not listed.
                if (successCount == 0)
                {
                    LoggerAi.Error("ImportComponentConfigAsync 没有成功写入任何配置文件");
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "没有成功写入任何配置文件"
                    };
                }

                // Runs only after at least one file was written. Its own errors are logged inside
                // it and never turn this result into a failure.
                RefreshWidgetsAfterConfigImport();

                var result = new JObject
                {
                    ["success"] = true,
                    ["message"] = $"成功写入 {successCount} 个配置文件"
                };
                // Example: with three entries where one is written, one lies outside the user
                // folder and one is not an object, the result is success, reports 1 file written,
                // and has a single warning for the rejected path.
                if (failedFiles.Count > 0)
                {
                    result["warnings"] = new JArray(failedFiles.Select(f => $"写入失败: {f}"));
                }

                LoggerAi.Info($"ImportComponentConfigAsync 完成，成功: {successCount}，失败: {failedFiles.Count}");
                return result;
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-file handler, such as resolving the current
                // user's folder.
                LoggerAi.Error("ImportComponentConfigAsync 执行异常: " + ex.Message);
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = $"写入配置文件失败: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// 获取可用组件清单
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetLibraryComponentsList()
        {
            // Returns the shared static map itself, not a copy.
            return ChineseToPluginID;
        }

        /// <summary>
        /// 获取可用功能模块清单（从嵌入的功能资源加载）
        /// </summary>
        public JObject GetGlobalFunctionsList()
        {
            // Reads the embedded function resource and returns its modules as objects with name,
            // functionId and description. A missing resource or a parse failure gives
            // success=false.
            LoggerAi.Step("GetGlobalFunctionsList start");

            var functions = new JArray();

            try
            {
                // The resource is looked up in LayoutAnalyzer's assembly under its full manifest
                // name. Renaming the file or its namespace folder makes GetManifestResourceStream
                // return null.
                var assembly = typeof(LayoutAnalyzer).Assembly;
                var resourceName = "Product.Voyager.McpServices.Atomic.Navigation.FunctionResource.json";
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        LoggerAi.Error("未找到嵌入的功能资源: " + resourceName);
                        return new JObject
                        {
                            ["success"] = false,
                            ["message"] = "未找到功能资源: " + resourceName
                        };
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        using var document = JsonDocument.Parse(json);
                        var root = document.RootElement;
                        // If the root is not an object or the module property is not an array,
                        // nothing is added and the method still reports success with an empty
                        // list.
                        if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("一级功能模块", out var modulesElement) && modulesElement.ValueKind == JsonValueKind.Array)
                        {
                            // Counts accepted modules only and is turned into the functionId
                            // values.
                            int index = 0;
                            foreach (var moduleElement in modulesElement.EnumerateArray())
                            {
                                if (moduleElement.ValueKind != JsonValueKind.Object)
                                {
                                    continue;
                                }

                                string name = null;
                                string description = string.Empty;

                                // GetString throws if the name is not a JSON string. The outer
                                // catch turns that into a failure response for the whole list.
                                if (moduleElement.TryGetProperty("名称", out var nameElement))
                                {
                                    name = nameElement.GetString();
                                }

                                if (moduleElement.TryGetProperty("描述", out var descElement))
                                {
                                    // A JSON null description yields null, which is replaced by an
                                    // empty string.
                                    description = descElement.GetString() ?? string.Empty;
                                }

                                // functionId increments only for accepted entries, so ids stay
                                // gap-free. Example: entries [A, entry with no name, B] give A the
                                // id "0" and B the id "1".
                                if (!string.IsNullOrWhiteSpace(name))
                                {
                                    var item = new JObject
                                    {
                                        ["name"] = name,
                                        ["functionId"] = (index++).ToString(),
                                        ["description"] = description
                                    };
                                    functions.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("GetGlobalFunctionsList 解析功能资源失败: " + ex.Message);
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "解析功能资源失败: " + ex.Message
                };
            }

            // FunctionsList holds only the modules accepted above, in resource order.
            return new JObject
            {
                ["success"] = true,
                ["FunctionsList"] = functions,
                ["message"] = string.Empty
            };
        }

        /// <summary>
        /// 从嵌入的功能资源 FunctionResource.json 加载可用的功能模块名称列表
        /// </summary>
        public List<string> LoadFunctionFromResource()
        {
            // Applies the same filtering as GetGlobalFunctionsList, non-object entries and blank
            // names, but keeps only the names. When both parse the resource successfully, position
            // i here matches functionId i there.
            try
            {
                var assembly = typeof(LayoutAnalyzer).Assembly;
                var resourceName = "Product.Voyager.McpServices.Atomic.Navigation.FunctionResource.json";
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        LoggerAi.Error("未找到嵌入页面的资源: " + resourceName);
                        return new List<string>();
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        var result = new List<string>();
                        using var document = JsonDocument.Parse(json);
                        var root = document.RootElement;
                        // As in GetGlobalFunctionsList, a root of an unexpected shape gives an
                        // empty list rather than an error.
                        if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("一级功能模块", out var modulesElement) && modulesElement.ValueKind == JsonValueKind.Array)
                        {
                            foreach (var moduleElement in modulesElement.EnumerateArray())
                            {
                                if (moduleElement.ValueKind == JsonValueKind.Object && moduleElement.TryGetProperty("名称", out var nameElement))
                                {
                                    var name = nameElement.GetString();
                                    if (!string.IsNullOrWhiteSpace(name))
                                    {
                                        result.Add(name);
                                    }
                                }
                            }
                        }

                        // Returned from inside the using blocks, so the document, reader and
                        // stream are all disposed on this path.
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure path returns an empty list, so callers cannot tell a missing or
                // broken resource from one that lists no modules.
                LoggerAi.Error("从资源加载 LayoutDescribe.json 失败: " + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// 创建标准化错误响应数组
        /// </summary>
        private static JArray CreateErrorArray(string message)
        {
            // The error array holds one object with success=false, the same shape callers of
            // GetComponentDataAsync check in the header position.
            return new JArray
            {
                new JObject
                {
                    ["success"] = false,
                    ["Message"] = message
                }
            };
        }

        /// <summary>
        /// 配置文件写入完成后，刷新所有受影响的组件（通过 ClearCache + RestartDataFeed）
        /// </summary>
        private static void RefreshWidgetsAfterConfigImport()
        {
            try
            {
                // The indicator parameter cache is cleared before any data feed restarts, so the
                // restarts below happen against an emptied cache.
                IndicatorParamterManager.GetInstance().ClearCache();

                // Application.Current or its MainWindow can be null, for example while the
                // application is shutting down. The refresh is then skipped, but the cache has
                // already been cleared.
                var window = Application.Current?.MainWindow;
                if (window == null)
                {
                    LoggerAi.Error("RefreshWidgetsAfterConfigImport MainWindow 不存在，跳过刷新");
                    return;
                }

                // Every Widget under the main window is collected from the visual tree, not just
                // the data components that LayoutAnalyzer reports.
                var widgets = VirtualTreeHelpers.FindVisualChildren<Widget>(window);
                if (widgets == null)
                {
                    LoggerAi.Error("RefreshWidgetsAfterConfigImport 未找到任何 Widget，跳过刷新");
                    return;
                }

                int refreshedCount = 0;
                foreach (var widget in widgets)
                {
                    // Only widgets currently visible in WPF have their feeds restarted. Hidden
                    // ones are left as they are.
                    if (widget.IsVisible)
                    {
                        widget.RestartDataFeed();
                        refreshedCount++;
                    }
                }

                LoggerAi.Info($"RefreshWidgetsAfterConfigImport 刷新完成，刷新组件数量: {refreshedCount}");
            }
            catch (Exception ex)
            {
                // All errors are swallowed here, so a refresh failure never affects the import
                // result that was already decided.
                LoggerAi.Error("RefreshWidgetsAfterConfigImport 刷新组件失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 根据组件 ID 获取 MCP 组件实例（Step 1: 实例查询）
        /// </summary>
        /// <param name="instanceId">组件ID</param>
        /// <returns>MCP组件实例，未找到时返回null</returns>
        public IMcpComponentInstance? GetInstanceService(string instanceId)
        {
            // Returns the first visible widget that implements IMcpComponentInstance and whose
            // ComponentId equals instanceId exactly, or null on empty input or when nothing
            // matches.
            if (string.IsNullOrEmpty(instanceId))
            {
                LoggerAi.Error("GetInstanceService instanceId 为空");
                return null;
            }

            var widgets = LayoutAnalyzer.GetDataComponentWidgets();
            foreach (var widget in widgets)
            {
                // The type test, the visibility test and the exact ID comparison must all pass.
                // Widgets of other types are ignored even if their ID matches.
                if (widget is IMcpComponentInstance instance &&
                    instance.IsCanVisble &&
                    instance.ComponentId == instanceId)
                {
                    LoggerAi.Info($"GetInstanceService 找到实例: {instanceId}, ComponentName={instance.ComponentName}");
                    return instance;
                }
            }

            LoggerAi.Error("GetInstanceService 未找到实例: " + instanceId);
            return null;
        }

        /// <summary>
        /// 根据组件 ID 获取 MCP 组件实例（Step 1: 实例查询）
        /// </summary>
        /// <param name="instanceId">组件ID</param>
        /// <returns>MCP组件实例，未找到时返回null</returns>
        public IMcpGetDataInterface? GetInstanceById(string instanceId)
        {
            // Same search as GetInstanceService, but it accepts any widget implementing
            // IMcpGetDataInterface, so it can find widgets that GetInstanceService skips.
            if (string.IsNullOrEmpty(instanceId))
            {
                LoggerAi.Error("GetInstanceService instanceId 为空");
                return null;
            }

            var widgets = LayoutAnalyzer.GetDataComponentWidgets();
            foreach (var widget in widgets)
            {
                if (widget is IMcpGetDataInterface gdbc &&
                    gdbc.IsCanVisble &&
                    gdbc.ComponentId == instanceId)
                {
                    LoggerAi.Info($"GetInstanceService 找到实例: {instanceId}, ComponentName={gdbc.ComponentName}");
                    return gdbc;
                }
            }

            LoggerAi.Error("GetInstanceService 未找到实例: " + instanceId);
            return null;
        }

        /// <summary>
        /// 根据组件类型获取所有 MCP 实例列表（Step 1: 实例查询）
        /// </summary>
        /// <param name="componentName">组件名称/类型</param>
        /// <returns>匹配的MCP组件实例列表</returns>
        public List<IMcpComponentInstance> GetInstancesByType(string componentName)
        {
            // An empty name gives an empty list rather than null, so callers can iterate the
            // result without a null check.
            var result = new List<IMcpComponentInstance>();

            if (string.IsNullOrEmpty(componentName))
            {
                LoggerAi.Error("GetInstancesByType componentName 为空");
                return result;
            }

            // 将输入的名称转换为插件ID
            var matchedPair = ChineseToPluginID.FirstOrDefault(kv => kv.Key.Contains(componentName));
            // If no display name contains the query, the query is used as-is, so passing a plugin
            // ID directly works unless some display name happens to contain it.
            string pluginId = matchedPair.Value ?? componentName;

            var widgets = LayoutAnalyzer.GetDataComponentWidgets();
            foreach (var widget in widgets)
            {
                // Only visible instances are considered.
                if (widget is IMcpComponentInstance instance && instance.IsCanVisble)
                {
                    // 检查是否是浮动组件：如果找到 LayoutAnchorable 父容器
                    LayoutAnchorable? parentAnchorable = FindParentAnchorable(widget as System.Windows.DependencyObject);
                    // A widget hosted in a layout pane is matched on the pane's ContentId. One
                    // with no such parent, or one that is not a DependencyObject, is compared by
                    // its ComponentName against the same resolved value.
                    if (parentAnchorable != null)
                    {
                        // 浮动组件：必须通过插件ID匹配（ContentId）
                        if (parentAnchorable.ContentId == pluginId)
                        {
                            result.Add(instance);
                        }
                    }
                    else
                    {
                        // 非浮动组件：通过ComponentName匹配（兼容）
                        if (instance.ComponentName == pluginId)
                        {
                            result.Add(instance);
                        }
                    }
                }
            }

            LoggerAi.Info($"GetInstancesByType 找到 {result.Count} 个 {componentName} 实例 (pluginId: {pluginId})");
            return result;
        }

        /// <summary>
        /// 获取所有可见的 MCP 组件实例列表（Step 1: 实例查询）
        /// </summary>
        /// <returns>所有可见的MCP组件实例列表</returns>
        public List<IMcpComponentInstance> GetAllVisibleInstances()
        {
            // Collects every visible widget that implements IMcpComponentInstance, in the order
            // LayoutAnalyzer returns them.
            var result = new List<IMcpComponentInstance>();

            var widgets = LayoutAnalyzer.GetDataComponentWidgets();
            foreach (var widget in widgets)
            {
                if (widget is IMcpComponentInstance instance && instance.IsCanVisble)
                {
                    result.Add(instance);
                }
            }

            LoggerAi.Info($"GetAllVisibleInstances 找到 {result.Count} 个可见组件实例");
            return result;
        }

        /// <summary>
        /// 关闭组件窗体
        /// </summary>
        /// <param name="instanceId">组件实例ID</param>
        /// <param name="checkFloating">是否检查为浮动组件（True则是浮动组件才允许关闭）</param>
        /// <returns>关闭结果，包含是否成功和组件信息</returns>
        public JObject CloseComponent(string instanceId, bool checkFloating = false)
        {
            // 参数验证
            if (string.IsNullOrEmpty(instanceId))
            {
                // A null or empty id ends the call before any layout search is done.
                LoggerAi.Error("CloseComponent instanceId 不能为空");
                return CreateCloseErrorResponse("instanceId 不能为空", "MISSING_PARAM");
            }

            // instanceId may be either a PluginGuid, as returned through OpenComponent's ref
            // argument, or a ComponentId. The floating dock center is searched first for a GUID
            // match, then the main window's visual tree for a ComponentId match.
            try
            {
                // 优先从浮动组件中心查找（浮动组件的 instanceId 是 PluginGuid）
                var floatingDockCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();
                // Stays null until one of the two searches succeeds. isFloating and componentName
                // are filled from the same pane.
                LayoutAnchorable targetAnchorable = null;
                bool isFloating = false;
                string componentName = string.Empty;

                if (floatingDockCenter != null)
                {
                    // 遍历浮动组件中心中的所有内容
                    foreach (var content in floatingDockCenter.GetContents())
                    {
                        if (content != null)
                        {
                            // The GUID is read by reflection, so any content type that exposes a
                            // string PluginGuid property can be matched.
                            var pluginGuid = GetPluginGuidFromContent(content);
                            if (pluginGuid == instanceId)
                            {
                                // 通过内容反向查找包含它的 LayoutAnchorable
                                var parentAnchorable = FindParentAnchorable(content as System.Windows.DependencyObject);
                                // Content that is not attached to the visual tree has no pane
                                // parent. The loop then keeps looking rather than stopping at that
                                // content.
                                if (parentAnchorable != null)
                                {
                                    targetAnchorable = parentAnchorable;
                                    isFloating = true;
                                    // Matches from the floating center always set isFloating to
                                    // true, so the checkFloating test below never rejects them.
                                    componentName = parentAnchorable.Title;
                                    break;
                                }
                            }
                        }
                    }
                }

                // 如果在浮动中心中找不到，再从可视树中查找（兼容普通面板类型）
                if (targetAnchorable == null)
                {
                    // The fallback runs only when the floating search found nothing. It needs a
                    // main window, and without one the result is "not found".
                    var window = Application.Current?.MainWindow;
                    if (window != null)
                    {
                        foreach (var anchorable in FindAllAnchorables(window))
                        {
                            // Panes whose content does not implement IMcpGetDataInterface give
                            // null here and never match.
                            if ((anchorable.Content as IMcpGetDataInterface)?.ComponentId == instanceId)
                            {
                                targetAnchorable = anchorable;
                                isFloating = IsFloatingAnchorable(anchorable);
                                componentName = anchorable.Title;
                                break;
                            }
                        }
                    }
                }

                // The checks run in a fixed order: not found, then not floating when checkFloating
                // is set, then default pane. The first one that fails sets the error code.
                if (targetAnchorable == null)
                {
                    LoggerAi.Error("CloseComponent 未找到组件实例: " + instanceId);
                    return CreateCloseErrorResponse("未找到组件实例: " + instanceId, "COMPONENT_NOT_FOUND");
                }

                // 检查是否必须为浮动组件
                if (checkFloating && !isFloating)
                {
                    // Only reached when the caller asked for floating-only closing.
                    LoggerAi.Error("CloseComponent 该组件不是浮动组件，无法关闭: " + instanceId);
                    return CreateCloseErrorResponse("该组件不是浮动组件，无法关闭", "NOT_FLOAT_COMPONENT");
                }

                // 检查是否为默认组件（不可关闭）
                if (targetAnchorable.IsDefault)
                {
                    // Default panes are never closed, even when they are floating.
                    LoggerAi.Error("CloseComponent 该组件是默认组件，无法关闭: " + instanceId);
                    return CreateCloseErrorResponse("该组件是默认组件，无法关闭", "IS_DEFAULT_COMPONENT");
                }

                // 执行关闭操作
                targetAnchorable.Close();
                // Logged after Close returns. Any exception thrown by Close goes to the catch
                // below instead.
                LoggerAi.Info($"CloseComponent 组件已关闭: {instanceId}, 名称: {componentName}, 是浮动组件: {isFloating}");

                // Reports whether the closed pane was floating and its title, which is empty if
                // the pane has none.
                return new JObject
                {
                    ["success"] = true,
                    ["instanceId"] = instanceId,
                    ["componentName"] = componentName ?? string.Empty,
                    ["isFloating"] = isFloating,
                    ["message"] = "组件已成功关闭"
                };
            }
            catch (Exception ex)
            {
                // Any unexpected failure during the search or the close is reported with the
                // EXECUTION_ERROR code.
                LoggerAi.Error("CloseComponent 执行异常: " + ex.Message);
                return CreateCloseErrorResponse("关闭组件异常: " + ex.Message, "EXECUTION_ERROR");
            }
        }

        /// <summary>
        /// 查找所有的 LayoutAnchorable 控件
        /// </summary>
        private static IEnumerable<LayoutAnchorable> FindAllAnchorables(DependencyObject parent)
        {
            // A lazy depth-first walk over the visual tree. A caller that stops early, as
            // CloseComponent does with break, also stops the traversal.
            if (parent == null) yield break;

            // Each child is checked as a pane itself, as a pane control and then as a subtree, so
            // panes nested in other panes are found too.
            int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child is LayoutAnchorable anchorable)
                {
                    yield return anchorable;
                }

                // This yields the control's DataContext cast to a pane, which is null when the
                // DataContext is something else, so consumers may receive null items.
                if (child is LayoutAnchorableControl control)
                {
                    yield return control.DataContext as LayoutAnchorable;
                }

                // Recursion continues below nodes that were already yielded, so nested panes and
                // pane controls are reported after their ancestors.
                foreach (var descendant in FindAllAnchorables(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// 从可视树向上查找父级 LayoutAnchorable（支持 ILayoutAnchorableControl）
        /// </summary>
        private static LayoutAnchorable? FindParentAnchorable(DependencyObject? child)
        {
            // A null start, including a failed cast by the caller, gives null without touching the
            // visual tree.
            if (child == null) return null;

            // 向上遍历可视树
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(child);
            // The walk begins at the parent, so an element that is itself a pane is not returned.
            // VisualTreeHelper.GetParent throws for objects that are not visuals, and callers
            // catch that or would fail.
            while (parent != null)
            {
                // 直接类型匹配
                if (parent is LayoutAnchorable anchorable)
                {
                    return anchorable;
                }

                // 控件类型匹配
                if (parent is LayoutAnchorableControl control)
                {
                    // The search stops at the first pane control even if its DataContext is not a
                    // pane, returning null rather than continuing upward.
                    return control.DataContext as LayoutAnchorable;
                }

                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        /// <summary>
        /// 从内容中获取 PluginGuid 属性值
        /// </summary>
        private static string? GetPluginGuidFromContent(object? content)
        {
            // Null content gives null, which never equals the non-empty instanceId that
            // CloseComponent requires.
            if (content == null) return null;

            var contentType = content.GetType();
            // Looks up a public instance property by name only. A property that exists but holds a
            // non-string value also gives null.
            var pluginGuidProperty = contentType.GetProperty("PluginGuid");
            if (pluginGuidProperty != null)
            {
                return pluginGuidProperty.GetValue(content) as string;
            }

            return null;
        }

        /// <summary>
        /// 判断 LayoutAnchorable 是否是浮动组件
        /// </summary>
        private static bool IsFloatingAnchorable(LayoutAnchorable anchorable)
        {
            // Reads the pane's own floating flag at call time.
            return anchorable.IsFloating;
        }

        /// <summary>
        /// 创建关闭组件的错误响应
        /// </summary>
        private static JObject CreateCloseErrorResponse(string message, string errorCode)
        {
            // The message is repeated in error.details. A null code is reported as UNKNOWN_ERROR.
            return new JObject
            {
                ["success"] = false,
                ["message"] = message,
                ["error"] = new JObject
                {
                    ["code"] = errorCode ?? "UNKNOWN_ERROR",
                    ["details"] = message
                }
            };
        }

        /// <summary>
        /// 可导入插件、脚本文件列表。优先使用官方提供的配置文件，如果没有则使用默认的内容。
        /// </summary>
        [Serializable]
        public class ValidePlugins
        {
            /// <summary>
            /// 个股报价插件列表。
            /// </summary>
            public List<string> GeGuBaoJiaPlugins { get; set; } = new List<string>();
            /// <summary>
            /// 个股资讯插件列表。
            /// </summary>
            public List<string> GeGuRentetiaXiBoxPlugins { get; set; } = new List<string>();
            /// <summary>
            /// 市场指数数据插件列表。
            /// </summary>
            public List<string> MarketIndexDataPlugins { get; set; } = new List<string>();
            /// <summary>
            /// 通用工具列表。
            /// </summary>
            public List<string> TongYongGongJuBoxPlugins { get; set; } = new List<string>();
        }
    }
}
