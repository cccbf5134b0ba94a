/*
 * Builds a quotation view for A-share blocks: a bar of block buttons in the title bar, an optional
 * filter box and a table widget as the content. A block button press goes through
 * ThirdBarBarRadioChanged, which sets the table's block and shows the plugin menu only for sh_sz_a
 * outside a docking layout. Filter edits are cast to plugins of the same PluginID and received
 * ones refresh the local filter box, while security changes raised by the table are cast to all
 * businesses once LayoutContentChanged wires the event. The same class answers MCP actions
 * (filter, status, listing, navigation) with JObjects carrying success, message and instance
 * identity, and runs UI changes on the WPF dispatcher.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.Widgets;
using Microsoft.Xaml.Behaviors.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Binding = System.Windows.Data.Binding;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Threading.Tasks;
using PrefabComponent.UI;
using plugin = Weldalio.Plugin.Interface.IPluginDirectorCommon;
using BlockThirdBar = Weldalio.CompositeControl.BlockThirdBar;
using BarEventArgs = Weldalio.CompositeControl.BarEventArgs;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.Plugins
{
    /// <summary>
    /// AllASharesMTPlugin is the main view model for the plugin's UI, which contains the title bar, 
    /// block bar, filter flags and quotation grid.
    /// </summary>
    public class AllASharesMTPlugin :
        MTPluginBase<AllASharesMTOptions, AllASharesMTGeneralSettings, AllASharesMTSecureSettings>, IMcpComponentInstance, IMcpGetDataInterface
    {
        /// <summary>
        /// 特殊证券过滤
        /// </summary>
        public IQuotationTableConfiguration FilterSpecialStocks
        {
            // The interface is looked up on the grid widget on every read instead of being cached,
            // so it always reflects what the current table widget exposes.
            get
            {
                return (_securityGridWidget as ITableWidgetInterface).GetInterface<IQuotationTableConfiguration>();
            }
        }

        public override bool isLogicSealMember { get; set; }

        #region 成员声明
        /// <summary>
        /// Assigned once in InitLayout and also set as MTPluginContent; block changes, the filter
        /// precondition and the MCP stock listing all reach the table through this field.
        /// </summary>
        private Widget _securityGridWidget;  // this widget will contain the weldalio table
        #endregion end
        /// <summary>
        /// Each button on this bar maps a tag key to a block; GetBlockTagKey and the switch in
        /// ExecuteNavigateToBlock repeat the same nine pairs, so a new button needs matching
        /// entries in both.
        /// </summary>
        public BlockThirdBar ABar { get; private set; } = new BlockThirdBar();

        /// <summary>
        /// Stays null when the StockFilter_Button special config is off; InitMTPluginContextMenu,
        /// ExecuteGetStatus and ExecuteFilterStocks all test for null before using it.
        /// </summary>
        private FilterBoxContent _filterBoxContent;

        public override PluginCastCapabilitys CastCapabilitys
        {
            get
            {
                // Adding CastSecurity declares that this plugin broadcasts security selections,
                // which matches the PluginSecurityArgs path in CastMessage.
                return base.CastCapabilitys | PluginCastCapabilitys.CastSecurity; // 这个插件要持续盘口等功能
            }
        }

        #region 构造函数
        public AllASharesMTPlugin(PluginDirectorBase director) : base(director)
        {
            // The whole layout is built during construction, so the bar, filter box and grid
            // fields are already set when any override is first called.
            InitLayout();
        }
        #endregion end

        #region UI render

        void InitLayout()
        {
            // When this config is false no filter box is created, which also removes the filter
            // menu item and leaves the MCP status action reporting an uninitialised filter.
            if (Helpers.GetSpecialConfig(Functions.StockFilter_Button, true))
            {
                // "WeldalioData/Config" @"StockFilter_Button", "0", "是否过滤股票开关，0: 关闭，1：开启，默认开启"
                // setting the filter
                _filterBoxContent = new FilterBoxContent(this) { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4, 0, 6, 0) };
                // User edits in the filter box are forwarded through CastMessage, so sibling
                // plugins of the same type receive the new filter.
                _filterBoxContent.OnUpdateFilterHandler += FileterBoxContent_OnUpdateFilterHandler;
                MTPluginTitleBar.AddTailElements(new FrameworkElement[] { _filterBoxContent });
            }

            // The handler is attached before the mappings and the initial tag selection, so any
            // RadioChanged raised during setup already reaches it.
            ABar.RadioChanged += ThirdBarBarRadioChanged;
            // Each mapping pairs a tag key with a block and the BlockChanged command, which is in
            // _listBlockBarCommands, so these buttons always change the table's block.
            ABar.AddButtonMapping(@"Product.HSJ", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sh_sz_bj);
            ABar.AddButtonMapping(@"Product.HsA", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sh_sz_a);
            ABar.AddButtonMapping(@"Product.HA", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sh_a);
            ABar.AddButtonMapping(@"Product.SA", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sz_a);
            ABar.AddButtonMapping(@"Product.BA", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.BeiJingA);
            ABar.AddButtonMapping(@"Product.StartUp", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.cyb);
            ABar.AddButtonMapping(@"Product.KCB", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.KCB);
            ABar.AddButtonMapping(@"Product.Risk", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sh_t);
            ABar.AddButtonMapping(@"Product.Delisting", BlockBarCommand.BlockChanged, Weldalio.DataModel.Business.Blocks.sz_t);

            // hide the head title label
            MTPluginTitleBar.TitleLabel.Visibility = Visibility.Collapsed;
            // The bar takes the place of the collapsed title label at the head of the title bar.
            MTPluginTitleBar.AddHeadElements(new FrameworkElement[] { ABar });

            // Create the grid
            _securityGridWidget = WeldalioTableHelper.CreateTableWidget(
                GridBoardTypes.SecurityBoard, QuoteFields.rise_percentage, SortOrder.Descending, true, true, true);

            // The grid is created before this initial selection, so if selecting the tag raises
            // RadioChanged the handler finds the widget in place; sh_sz_a is also the only block
            // that shows the plugin menu.
            ABar.SetTargetWeldalioThirdTag("Product.HsA");

            // Add the grid to the layout
            this.MTPluginContent = _securityGridWidget;
        }
        #endregion end of UI render

        #region PluginDirectorBase override method implement 

        /// <summary>
        /// Wraps the chosen flags and listed days into one message; for example choosing only ST
        /// with 5 days sends FilterBlock.StBlock and ListedDays 5 to plugins with the same
        /// PluginID.
        /// </summary>
        private void FileterBoxContent_OnUpdateFilterHandler(FilterBlock filterBlock, int listedDays)
        {
            var message = new PluginFilterBlockArgs(this, null)
            {
                FilterBlock = filterBlock,
                ListedDays = listedDays
            };
            CastMessage(message);
        }

        private void AllASharesMTPlugin_CustomBusinessSecurityChanged(object sender, Core.Security security)
        {
            // The table's selection is rebroadcast as a PluginSecurityArgs, which CastMessage
            // sends to every business rather than only same-type plugins.
            var message = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = security
            };
            this.CastMessage(message);
        }

        protected void ThirdBarBarRadioChanged(object sender, BarEventArgs args)
        {
            // If the widget does not expose IBlockSettable the block is left unchanged, but the
            // menu logic below still runs.
            var gridWidgetBlockSettable = (_securityGridWidget as ITableWidgetInterface)?.GetInterface<IBlockSettable>();
            if (gridWidgetBlockSettable != null)
            {
                // 首页没有这个类型的
                if (_listBlockBarCommands.Contains(args.type))
                {
                    // Only command types listed in _listBlockBarCommands move the table to the new
                    // block; any other type updates only the menu visibility.
                    gridWidgetBlockSettable.Block = args.block;
                }
            }

            // In a docking layout the plugin menu is left as it is; otherwise only the sh_sz_a
            // block gets MTPluginContextMenu and every other block gets no menu.
            if (!IsDockingLayout)
            {
                // 只有沪深A股才显示筛选
                if (args.block.Equals(Blocks.sh_sz_a))
                    this.MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
                else
                    this.MTPluginTitleBar.PluginMenu = null;
            }
        }

        /// <summary>
        /// Security messages are checked first and go to all businesses; filter messages go only to
        /// plugins sharing this Director's PluginID; any other message type is dropped without
        /// being sent.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            var securityCast = args as PluginSecurityArgs;
            if (securityCast != null)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
                return;
            }

            // 发送其他块的过滤配置
            var filterCast = args as PluginFilterBlockArgs;
            if (filterCast != null)
            {
                PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, filterCast);
            }
        }

        /// <summary>
        /// Only filter messages are acted on, by pushing the received flags and listed days into
        /// the local filter box; all other message types are ignored.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            var filterPushCast = args as PluginFilterBlockArgs;
            if (filterPushCast != null)
            {
                _filterBoxContent.RefreshFilter(filterPushCast.FilterBlock, filterPushCast.ListedDays);
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription even when the
        /// layout changes many times.
        /// </summary>
        public override void LayoutContentChanged()
        {
            // count the stocks, need to inform outside about the count
            var table = _securityGridWidget as ICustomBusinessCast;
            if (table != null)
            {
                table.IsCustomBusiness = true;
                table.CustomBusinessSecurityChanged -= AllASharesMTPlugin_CustomBusinessSecurityChanged;
                table.CustomBusinessSecurityChanged += AllASharesMTPlugin_CustomBusinessSecurityChanged;
            }
        }

        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            // The filter menu item exists only when the filter box was created in InitLayout.
            if (_filterBoxContent != null)
            {
                // add filter button
                contextMenu.Items.Add(_filterBoxContent.BlockFilterMenuItem);
            }
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        #endregion end of PluginDirectorBase override method implement

        #region stuff
        /// <summary>
        /// Market changes are ignored here; the block bar alone decides what the table shows.
        /// </summary>
        public override void MarketChanged(string market)
        {
            return;
        }
        #endregion end of stuff

        /// <summary>
        /// Fixed display name echoed in every MCP response and exposed through the
        /// IMcpGetDataInterface property below.
        /// </summary>
        public string ComponentName => "全部A股插件";

        /// <summary>
        /// Generated on first read and then reused, so all responses from one instance carry the
        /// same instanceId while separate instances get different ids.
        /// </summary>
        public string ComponentId => _componentId ??= Guid.NewGuid().ToString();

        public bool IsCanVisble => IsVisible;

        /// <summary>
        /// These four names must match the cases in GetActionSchema and ExecuteMcpAction; a name
        /// missing from either gets a null schema or the unsupported-action reply.
        /// </summary>
        public List<string> GetSupportedActions()
        {
            return new List<string>
            {
                "filter_stocks",
                "get_status",
                "get_component_data",
                "navigate_to_block"
            };
        }

        /// <summary>
        /// Returns a description of the action's parameters for callers, or null for any action
        /// name not listed in GetSupportedActions.
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            switch (action)
            {
                case "filter_stocks":
                    // The enum names and the 1 to 20 range here match the parsing and validation
                    // in ExecuteFilterStocks, and ExecuteGetStatus reports filters using the same
                    // names.
                    return new ActionSchema
                    {
                        Description = "按板块类型（创业板、科创板、ST板块、新股）和上市天数筛选A股股票。仅在沪深A股板块下可用。筛选条件会持久化保存。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["blocks"] = new ParameterSchema
                            {
                                Type = "array",
                                Description = "板块类型数组，不传或传空数组表示不过滤。可选值：cyb（创业板）、KCB（科创板）、st_block（ST板块）、newBlock（新股）。示例：[\"cyb\", \"KCB\"] 表示同时过滤创业板和科创板",
                                Enum = new List<string> { "cyb", "KCB", "st_block", "newBlock" }
                            },
                            ["listedDays"] = new ParameterSchema
                            {
                                Type = "integer",
                                Description = "上市天数筛选，范围1-20，不传则默认1"
                            }
                        }
                    };
                case "get_status":
                    return new ActionSchema
                    {
                        Description = "获取当前筛选配置和可用的板块列表。设置筛选条件前可先调用此工具确认当前状态。返回 activeFilters（当前选中的板块筛选）、listedDays（上市天数筛选）、availableBlocks（全部可用的板块标识及名称）。",
                        Parameters = new Dictionary<string, ParameterSchema>()
                    };
                case "get_component_data":
                    return new ActionSchema
                    {
                        Description = "获取当前板块下显示的股票列表，返回每只股票的 code 和 market。在需要获取当前显示股票数量或进行批量操作前调用此工具。",
                        Parameters = new Dictionary<string, ParameterSchema>()
                    };
                case "navigate_to_block":
                    // The ids listed here are matched without regard to case in
                    // ExecuteNavigateToBlock, since it lowercases the input before its switch.
                    return new ActionSchema
                    {
                        Description = "导航到指定的A股板块（支持9个板块）。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["block"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "板块标识",
                                Enum = new List<string> { "sh_sz_bj", "sh_sz_a", "sh_a", "sz_a", "BeiJingA", "cyb", "KCB", "sh_t", "sz_t" }
                            }
                        }
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Exceptions from the handlers, including a non-integer listedDays or a failed name
        /// request, are turned into a failure JObject whose error field holds the full exception
        /// text instead of being passed to the caller.
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            try
            {
                switch (action)
                {
                    case "filter_stocks":
                        return ExecuteFilterStocks(parameters);
                    case "get_status":
                        return ExecuteGetStatus();
                    case "get_component_data":
                        return ExecuteGetComponentData();
                    case "navigate_to_block":
                        return ExecuteNavigateToBlock(parameters);
                    default:
                        return new JObject
                        {
                            ["success"] = false,
                            ["message"] = $"不支持的操作: {action}",
                            ["componentName"] = ComponentName,
                            ["instanceId"] = ComponentId
                        };
                }
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = $"执行操作 {action} 时发生错误: {ex.Message}",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId,
                    ["error"] = ex.ToString()
                };
            }
        }

        /// <summary>
        /// The block check is skipped when the widget exposes no IBlockSettable; otherwise any
        /// block other than sh_sz_a is rejected before the parameters are read.
        /// </summary>
        private JObject ExecuteFilterStocks(JObject parameters)
        {
            var widgetBlockSettable = (_securityGridWidget as ITableWidgetInterface)?.GetInterface<IBlockSettable>();
            if (widgetBlockSettable != null && !widgetBlockSettable.Block.Equals(Blocks.sh_sz_a))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "筛选功能仅在沪深A股板块下可用",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId
                };
            }

            // 解析板块参数出FilterBlock
            var blocks = parameters["blocks"]?.ToObject<List<string>>() ?? new List<string>();
            // A missing blocks value becomes an empty list and a missing listedDays becomes 1, so
            // a call with no parameters clears every flag and sets one day.
            var listedDays = parameters["listedDays"]?.ToObject<int>() ?? 1; // 默认1

            // Values outside 1 to 20 are rejected before any filter state changes, so the box
            // never receives an out-of-range day count.
            if (listedDays < 1 || listedDays > 20)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "listedDays 参数超出范围，仅支持 1-20",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId
                };
            }

            // Names outside the four known values are ignored; for example blocks
            // ["cyb","st_block","xyz"] gives StartBlock | StBlock.
            var filterBlock = FilterBlock.None;

            if (blocks.Contains("cyb")) filterBlock |= FilterBlock.StartBlock;
            if (blocks.Contains("KCB")) filterBlock |= FilterBlock.ScienceAndTechnologyBlock;
            if (blocks.Contains("st_block")) filterBlock |= FilterBlock.StBlock;
            if (blocks.Contains("newBlock")) filterBlock |= FilterBlock.NewBlock;

            // The filter box is a WPF control, so it is updated through the application
            // dispatcher, which also lets the call come from a non-UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _filterBoxContent?.RefreshFilter(filterBlock, listedDays);
            });

            return new JObject
            {
                ["success"] = true,
                ["message"] = "筛选条件已应用",
                ["componentName"] = ComponentName,
                ["instanceId"] = ComponentId
            };
        }

        /// <summary>
        /// Reads the filter box state and converts the flags back into the names filter_stocks
        /// accepts, so the output can be passed straight back to it.
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            if (_filterBoxContent == null)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "筛选组件未初始化",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId
                };
            }

            var currentBlocks = new List<string>();
            var currentFilter = _filterBoxContent.GetCurrentFilterBlock();

            // Each flag is tested on its own; for example StartBlock | NewBlock produces
            // ["cyb","newBlock"].
            if (currentFilter.HasFlag(FilterBlock.StartBlock)) currentBlocks.Add("cyb");
            if (currentFilter.HasFlag(FilterBlock.ScienceAndTechnologyBlock)) currentBlocks.Add("KCB");
            if (currentFilter.HasFlag(FilterBlock.StBlock)) currentBlocks.Add("st_block");
            if (currentFilter.HasFlag(FilterBlock.NewBlock)) currentBlocks.Add("newBlock");

            // The ids here are the same nine accepted by navigate_to_block, each paired with a
            // display name.
            var availableBlocks = new List<JObject>
            {
                new JObject { ["id"] = "sh_sz_bj", ["name"] = "全部A股" },
                new JObject { ["id"] = "sh_sz_a", ["name"] = "沪深A股" },
                new JObject { ["id"] = "sh_a", ["name"] = "沪市A股" },
                new JObject { ["id"] = "sz_a", ["name"] = "深市A股" },
                new JObject { ["id"] = "BeiJingA", ["name"] = "北京A股" },
                new JObject { ["id"] = "cyb", ["name"] = "创业板" },
                new JObject { ["id"] = "KCB", ["name"] = "科创板" },
                new JObject { ["id"] = "sh_t", ["name"] = "风险警示" },
                new JObject { ["id"] = "sz_t", ["name"] = "退市整理" }
            };

            return new JObject
            {
                ["success"] = true,
                ["message"] = "获取筛选配置成功",
                ["activeFilters"] = JArray.FromObject(currentBlocks),
                ["listedDays"] = _filterBoxContent.GetCurrentListedDays(),
                ["availableBlocks"] = JArray.FromObject(availableBlocks),
                ["componentName"] = ComponentName,
                ["instanceId"] = ComponentId
            };
        }

        /// <summary>
        /// Names come from the local cache first and one blocking realtime request covers the rest;
        /// when the widget is not a WeldalioTableWidget the reply still reports success with an
        /// empty securities array.
        /// </summary>
        private JObject ExecuteGetComponentData()
        {
            var securitiesArray = new List<object>();

            // When the widget is not a WeldalioTableWidget, the result still reports success but
            // with an empty securities array.
            if (_securityGridWidget is WeldalioTableWidget tableWidget)
            {
                // A null CurrentSecurities is treated as an empty list, giving an empty result
                // rather than an error.
                var securities = tableWidget.CurrentSecurities?.ToList() ?? new List<Security>();
                
                // 从缓存获取股票名称，不触发网络请求
                var nameDict = new System.Collections.Generic.Dictionary<Security, string>();
                foreach (var security in securities)
                {
                    if (security == null)
                        continue;
                        
                    // 从缓存获取证券名称，SecurityName对应security_name字段
                    var name = Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(security, Weldalio.Sdk.StockNameType.SecurityName);
                    // Empty cache results are not stored, so those securities count as missing and
                    // go into the request below.
                    if (!string.IsNullOrEmpty(name))
                    {
                        nameDict[security] = name;
                    }
                }

                // 如果有任何一只股票的名称是缺失的，使用后台同步方式一次性拉取，阻塞当前请求
                var missingSecurities = securities.Where(s => s != null && !nameDict.ContainsKey(s)).ToList();
                // A request is sent only if at least one non-null security has no cached name, and
                // one request fetches all of them.
                if (missingSecurities.Any())
                {
                    // The request runs inside Task.Run and is blocked on with GetResult, so its
                    // await continues on a pool thread instead of the caller's context while the
                    // caller waits for the names.
                    var fetchedDict = Task.Run(async () =>
                    {
                        var fields = new List<QuoteField> { QuoteFields.security_name };
                        var parameter = WeldalioContextHelper.WeldalioContext.DataAccessor.ParameterFactory.Realtime.Create(missingSecurities, fields);
                        var data = await WeldalioContextHelper.WeldalioContext.DataAccessor.RequestRealtimeDataAsync(parameter);
                        
                        var tempDict = new Dictionary<Security, string>();
                        foreach (var security in missingSecurities)
                        {
                            if (data.IsExists(security))
                            {
                                var name = data.GetStringValue(security, QuoteFields.security_name);
                                // A "--" value is treated the same as no name and is not stored.
                                if (!string.IsNullOrEmpty(name) && name != "--")
                                {
                                    tempDict[security] = name;
                                }
                            }
                        }
                        return tempDict;
                    }).GetAwaiter().GetResult();

                    // Fetched names are merged into the cached ones; securities still without a
                    // name fall back to their code below.
                    foreach (var kvp in fetchedDict)
                    {
                        nameDict[kvp.Key] = kvp.Value;
                    }
                }

                // Output keeps the table's order and skips nulls; a security with code 600000 and
                // no name found is reported with name "600000".
                foreach (var security in securities)
                {
                    if (security == null)
                        continue;

                    nameDict.TryGetValue(security, out var name);

                    securitiesArray.Add(new JObject
                    {
                        ["code"] = security.Code?.ToString() ?? "",
                        ["name"] = string.IsNullOrEmpty(name) ? (security.Code?.ToString() ?? "") : name,
                        ["market"] = security.Market?.ToString() ?? ""
                    });
                }
            }

            return new JObject
            {
                ["success"] = true,
                ["message"] = "获取组件数据成功",
                ["componentName"] = ComponentName,
                ["instanceId"] = ComponentId,
                ["isVisible"] = IsVisible,
                ["securities"] = JArray.FromObject(securitiesArray)
            };
        }

        /// <summary>
        /// Resolves the block id, switches the table and then selects the matching bar button,
        /// reporting success once the dispatcher call has run.
        /// </summary>
        private JObject ExecuteNavigateToBlock(JObject parameters)
        {
            var blockStr = parameters["block"]?.ToString();
            // A missing or empty block parameter is rejected before any lookup.
            if (string.IsNullOrEmpty(blockStr))
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = "block 参数不能为空",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId
                };
            }

            Weldalio.Core.Block targetBlock = null;
            // Lowercasing makes matching case-insensitive, which is why BeiJingA and KCB are
            // matched as "beijinga" and "kcb".
            switch (blockStr.ToLower())
            {
                case "sh_sz_bj": targetBlock = Blocks.sh_sz_bj; break;
                case "sh_sz_a": targetBlock = Blocks.sh_sz_a; break;
                case "sh_a": targetBlock = Blocks.sh_a; break;
                case "sz_a": targetBlock = Blocks.sz_a; break;
                case "beijinga": targetBlock = Blocks.BeiJingA; break;
                case "cyb": targetBlock = Blocks.cyb; break;
                case "kcb": targetBlock = Blocks.KCB; break;
                case "sh_t": targetBlock = Blocks.sh_t; break;
                case "sz_t": targetBlock = Blocks.sz_t; break;
            }

            // Any id outside the nine cases leaves targetBlock null and returns a failure listing
            // the accepted ids.
            if (targetBlock == null)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["message"] = $"不支持的板块: {blockStr}，支持的板块: sh_sz_bj, sh_sz_a, sh_a, sz_a, BeiJingA, cyb, KCB, sh_t, sz_t",
                    ["componentName"] = ComponentName,
                    ["instanceId"] = ComponentId
                };
            }

            // Parsing by name yields BlockBarCommand.BlockChanged, which is in
            // _listBlockBarCommands, so the handler below does set the table's block.
            if (Enum.TryParse<BlockBarCommand>("BlockChanged", out var cmd))
            {
                // On the UI thread the handler is called directly to change the table and menu,
                // then the bar's tag is set so the highlighted button matches the new block.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var args = new BarEventArgs { type = cmd, block = targetBlock };
                    ThirdBarBarRadioChanged(this, args);
                    ABar.SetTargetWeldalioThirdTag(GetBlockTagKey(targetBlock));
                });
            }

            return new JObject
            {
                ["success"] = true,
                ["message"] = $"已导航到板块: {blockStr}",
                ["componentName"] = ComponentName,
                ["instanceId"] = ComponentId
            };
        }

        /// <summary>
        /// Reverses the button mappings from InitLayout; any block outside the nine falls back to
        /// the Product.HsA key.
        /// </summary>
        private string GetBlockTagKey(Block block)
        {
            if (block.Equals(Blocks.sh_sz_bj)) return "Product.HSJ";
            if (block.Equals(Blocks.sh_sz_a)) return "Product.HsA";
            if (block.Equals(Blocks.sh_a)) return "Product.HA";
            if (block.Equals(Blocks.sz_a)) return "Product.SA";
            if (block.Equals(Blocks.BeiJingA)) return "Product.BA";
            if (block.Equals(Blocks.cyb)) return "Product.StartUp";
            if (block.Equals(Blocks.KCB)) return "Product.KCB";
            if (block.Equals(Blocks.sh_t)) return "Product.Risk";
            if (block.Equals(Blocks.sz_t)) return "Product.Delisting";
            return "Product.HsA";
        }

        /// <summary>
        /// The setter discards its value, so the name seen through this interface always stays the
        /// fixed ComponentName.
        /// </summary>
        string IMcpGetDataInterface.ComponentName { get => ComponentName; set { } }
        private string _componentId;

        /// <summary>
        /// Returns an empty array for every argument combination; the module and include flags are
        /// not read.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            return await Task.FromResult(new JArray()); // 空的实现
        }
        
        /// <summary>
        /// Shared by all instances; ThirdBarBarRadioChanged changes the table's block only for bar
        /// commands found in this list.
        /// </summary>
        private static readonly List<BlockBarCommand> _listBlockBarCommands = new List<BlockBarCommand>()
        {
            BlockBarCommand.BlockChanged,       // 指数
            BlockBarCommand.PlateChanged,       // 板块
            BlockBarCommand.BondChanged,        // 债券
            BlockBarCommand.FundationsChanged,  // 公募基金
            BlockBarCommand.MarketChanged,      // 期权
        };
    }
}
