/*
 * Hosts a watch-list panel inside a plugin frame: a block selector bar sits in the title bar and a
 * stock grid fills the content area. When the bar or a scheme change picks a block, ChangeBlock
 * points the grid and bar at it, and the caller saves its id to GeneralSettings.BlockId. That
 * saved id is restored into the bar on first load. A security picked in the grid is broadcast to
 * every business plugin through CastMessage. The same grid state is exposed as a context
 * dictionary and as MCP actions (read the list, read status, switch block). A single static
 * star-sky window is also shared by every instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.EventAggragetor;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Widgets;
using Weldalio.Util;
using Weldalio.UI.Controls;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json.Linq;
using System;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Plugins
{
    public class FavoriteBlockMTPlugin : MTPluginBase<
        FavoriteBlockMTOptions,
        FavoriteBlockMTGeneralSettings,
        FavoriteBlockMTSecureSettings>,
        IFavoriteBlockSettable, ISecuritySettable, IBelongsLocation, IClawContext,
        IMcpCapabilityProvider, IMcpComponentInstance, IMcpGetDataInterface
    {
        /// <summary>
        /// Block selector created in InitLayout and placed in the title bar; it is cast on demand
        /// to IBolckStockSelectable, IBolockStockChangeable, IBlock or BlockStockBarWidget, and
        /// each cast site depends on the widget implementing that type.
        /// </summary>
        private Widget bar;
        /// <summary>
        /// Grid that shows the stocks of the current block; its BlockStockId is the source of truth
        /// for which block is displayed.
        /// </summary>
        private FavoriteStockWidget _favoriteGrid;


        private Security _security;
        public override bool isLogicSealMember { get; set; }
        /// <summary>
        /// Adds the CastSecurity flag to whatever the base class reports, so the host knows this
        /// plugin can send security messages.
        /// </summary>
        public override PluginCastCapabilitys CastCapabilitys
        {
            get
            {
                return base.CastCapabilitys | PluginCastCapabilitys.CastSecurity;
            }
        }
        /// <summary>
        /// Setting the security also pushes it to the nearest enclosing WidgetLayout, if there is
        /// one, so the surrounding layout shares the same security.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                _security = value;
                var widgetLayout = Helpers.get_nearest_parent_with_type<WidgetLayout>(this);
                if (widgetLayout != null)
                {
                    widgetLayout.LayoutSecurity = value;
                }
            }
        }

        /// <summary>
        /// Acts only when the bar supports item selection: it highlights the block in the bar,
        /// switches the grid, then persists the block id; if the bar does not support selection,
        /// nothing changes.
        /// </summary>
        public void SelectedBlock(Block block)
        {
            if (bar is IBolckStockSelectable plugin)
            {
                plugin.SelectItem(block);
                ChangeBlock(block); //通知自选股
                MTOptions.GeneralSettings.BlockId = block.id;
                SaveSettings();
            }
        }

        public string ComponentName { get; set; } = "FavoriteBlock";

        /// <summary>
        /// InitLayout must run in the constructor so the grid and bar exist before any settings,
        /// events or context queries reach them.
        /// </summary>
        public FavoriteBlockMTPlugin(PluginDirectorBase director) : base(director)
        {
            InitLayout();
            IsPopDelEnabled = false;
        }

        /// <summary>
        /// Detaching before attaching keeps exactly one handler subscribed even when
        /// LayoutContentChanged calls this repeatedly for the same cast object; a null cast is
        /// skipped.
        /// </summary>
        private void InitCustomBusinessCast(ICustomBusinessCast customBusinessCast)
        {
            if (customBusinessCast != null)
            {
                customBusinessCast.IsCustomBusiness = true;
                customBusinessCast.CustomBusinessSecurityChanged -= FavoriteBlockMTPlugin_CustomBusinessSecurityChanged;
                customBusinessCast.CustomBusinessSecurityChanged += FavoriteBlockMTPlugin_CustomBusinessSecurityChanged;
            }
        }

        /// <summary>
        /// Wraps the security in PluginSecurityArgs with ConditionCallBack and hands it to
        /// CastMessage, which broadcasts it to all businesses.
        /// </summary>
        private void FavoriteBlockMTPlugin_CustomBusinessSecurityChanged(object sender, Core.Security security)
        {
            PluginSecurityArgs args = new(this, PluginSecurityArgs.ConditionCallBack) { CastSecurity = security };
            CastMessage(args);
        }

        private void InitLayout()
        {
            // The grid starts on the default favourites block with the favourites board type,
            // until OnLoaded restores the saved block.
            _favoriteGrid = ModuleHost.CreateWidget(WidgetKeys.FavoriteStockWidget) as FavoriteStockWidget;
            _favoriteGrid.BoardType = list_head_scheme_manager.instance.favorite_type;
            _favoriteGrid.IsDefault = true;
            _favoriteGrid.BlockStockId = Blocks.my_favourite;
            // FirstOrDefault takes only the first security of the reported set; a null or empty
            // set yields a null security, which is still broadcast.
            _favoriteGrid.SecurityInGridChanged += (se) =>
            {
                FavoriteBlockMTPlugin_CustomBusinessSecurityChanged(this, se?.FirstOrDefault());
            };
            // Subscribes to the process-wide scheme manager so header scheme changes re-apply the
            // current block.
            list_head_scheme_manager.instance.SchemeChanged += OnSchemeChangeHander;
            bar = ModuleHost.CreateWidget(WidgetKeys.BlockStockBar);
            (bar as IBolockStockChangeable).BlockSelectionChanged += FavoriteBlockPageWidget_RadioChanged;
            // The text title is hidden so the title bar shows the block selector added next in its
            // place.
            MTPluginTitleBar.TitleLabel.Visibility = Visibility.Collapsed;
            MTPluginTitleBar.AddHeadElements(bar);
            bar.Margin = new Thickness(4, 0, 0, 0);
            bar.HorizontalAlignment = HorizontalAlignment.Left;
            MTPluginContent = _favoriteGrid;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs once: the handler unsubscribes itself first, so later Loaded events do not reset
        /// the bar to the saved block again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            (bar as BlockStockBarWidget).InitBlock(MTOptions.GeneralSettings.BlockId);
        }

        /// <summary>
        /// Adds a single star-sky entry to the plugin context menu; its header comes from the
        /// resource key rather than literal text.
        /// </summary>
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            MenuItem item = new MenuItem
            {
                VerticalContentAlignment = VerticalAlignment.Center
            };
            item.set_header_text("Product.StarsSky");
            item.Click += HandleStarsSkyClick;
            contextMenu.Items.Add(item);
        }
        /// <summary>
        /// 星空图窗口实例
        /// </summary>
        private static WeldalioWindow _starsSkyWindow;
        /// <summary>
        /// Opens the star-sky window for the bar's current block; if the bar is not an IBlock the
        /// argument is null and ShowStarsSkyWindow returns without doing anything.
        /// </summary>
        private void HandleStarsSkyClick(object sender, RoutedEventArgs e)
        {
            ShowStarsSkyWindow((bar as IBlock)?.block);
        }

        /// <summary>
        /// Only ChangeBlock commands from the bar are handled; the grid is switched first and the
        /// new id is then persisted, so a restart reopens the same block.
        /// </summary>
        private void FavoriteBlockPageWidget_RadioChanged(object sender, FavoriteEventArgs e)
        {
            if (e.type == FavoriteCommand.ChangeBlock)
            {
                ChangeBlock(e.block);
                MTOptions.GeneralSettings.BlockId = e.block.id;
                SaveSettings();
            }
        }


        /// <summary>
        /// Marshals to the UI thread with InvokeAsync, because the scheme event may be raised off
        /// it and the grid must only be touched on the dispatcher thread.
        /// </summary>
        private void OnSchemeChangeHander(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // Recomputes the board type for the block already shown, then replays a
                // ChangeBlock for that same block; the event is flagged as a cloud update when the
                // event args are CloundUpdateSchemeChangedArgs.
                _favoriteGrid.BoardType = list_head_scheme_manager.instance.get_block_type(_favoriteGrid.BlockStockId.id);
                OnBarEventHander(this, new FavoriteEventArgs { type = FavoriteCommand.ChangeBlock, block = _favoriteGrid.BlockStockId, IsCloudUpdateEvent = e is CloundUpdateSchemeChangedArgs});
            });
        }

        /// <summary>
        /// Same flow as the bar handler, but it passes the cloud-update flag on to ChangeBlock.
        /// </summary>
        private void OnBarEventHander(object sender, FavoriteEventArgs e)
        {

            if (e.type == FavoriteCommand.ChangeBlock)
            {
                ChangeBlock(e.block, "", e.IsCloudUpdateEvent);
                MTOptions.GeneralSettings.BlockId = e.block.id;
                SaveSettings();
            }
        }
        /// <summary>
        /// Switches the grid and the bar to the block without saving; every caller persists BlockId
        /// itself afterwards. Favourites and recently viewed each report their own page action
        /// here; other blocks report none.
        /// </summary>
        private void ChangeBlock(Block changedBlock, string favoriteType = "", bool IsCloundUpdated = false)
        {
            if (changedBlock.Equals(Blocks.my_favourite))
            {
                WeldalioBratenor.Current.SendActionInPage(25076, default, default, default, "自选股");
            }
            else if (changedBlock.Equals(Blocks.my_recent))
            {
                WeldalioBratenor.Current.SendActionInPage(25072, default, default, default, "最近浏览");
            }
            // The board type is looked up from the new block id and set on the grid, then the
            // grid's block is replaced, and finally the bar's block is updated so both stay in
            // step.
            _favoriteGrid.BoardType = list_head_scheme_manager.instance.get_block_type(changedBlock.id);
            _favoriteGrid.BlockStockId = changedBlock;
            (bar as IBlock).block = changedBlock;
        }

        /// <summary>
        /// Forwards a keyboard-search result to the grid, which does the actual locating.
        /// </summary>
        public void DealLocation(KeyboardElfResultCastArgs args)
        {
            _favoriteGrid.DealLocation(args);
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

        /// <summary>
        /// Only PluginSecurityArgs are forwarded, and they go to all businesses through
        /// PluginsManagerCenter; every other message type is dropped here.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }

        /// <summary>
        /// Builds a flat string map describing the panel. List values are joined with "、" inside
        /// brackets, e.g. two securities A and B give "[A、B]" and none gives "[]". The
        /// visible-block list always starts with favourites (-1) and holdings (-60) before the
        /// bar's visible blocks.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "自选股",
                ["VisibleSecurites"] = _favoriteGrid.Securities?.Any() == true ? $"[{string.Join("、", _favoriteGrid.Securities.Select(item => item.ToString()))}]" : "[]",
                ["SelectedSecurity"] = _favoriteGrid.LastSecurity?.ToString() ?? "",
                ["SelectedHeaderScheme"] = _favoriteGrid.HeaderSchemeIdentityName,
                ["SortField"] = _favoriteGrid.SortField.ToString(),
                ["SortOrder"] = _favoriteGrid.SortOrder.ToString(),
                ["AwitchableScheme"] = $"[{string.Join("、", TableServiceProvider.Instance.HeadSchemeService.GetFavoriteSchemes().Keys)}]",
                ["AllHeaderDefs"] = $"[{string.Join("、", TableServiceProvider.Instance.HeadSchemeService.GetItemsDefs(_favoriteGrid.HeaderSchemeIdentity).Select(item => item.FieldName))}]",
                ["SelectedBlock"] = _favoriteGrid.BlockStockId.id,
                ["VisibleAwitchableBlocks"] = $"[BlockID:-1 BlockName:自选股、BlockID:-60 BlockName:我的持仓、{string.Join("、", (bar as BlockStockBarWidget).GetVisibleBlocks())}]",
                ["MarketGroup"] = "",
                ["News"] = "",
                ["Announcements"] = "",
                ["Couriers"] = "",
                ["TradePeriod"] = "IStockStatusQueryService",
                ["TradeStatus"] = "IStockStatusQueryService",
                ["MarketIndex"] = Security.IsNullOrBad(_favoriteGrid.LastSecurity) || _favoriteGrid.LastSecurity.IsMaketIndex() ? "" : releted_security_manager.get_releated_security(_favoriteGrid.LastSecurity).ToString(),
                ["CurrentGroup"] = MTOptions.GeneralSettings.PluginGroupID.ToString(),
                ["SecurityStatistics"] = $"{string.Join("、", _favoriteGrid.SecurityStatistics.ToDescending().Select(x => $"{x.Item2}: {x.Item1:hh\\:mm\\:ss}"))}",
                ["BlockStatistics"] = $"{string.Join("、", _favoriteGrid.BlockStatistics.ToDescending().Select(x => $"{x.Item2}: {x.Item1:hh\\:mm\\:ss}"))}"
            };
        }

        /// <summary>
        /// Re-hooks the grid's custom business cast each time the layout content changes;
        /// InitCustomBusinessCast's detach-then-attach prevents duplicate subscriptions.
        /// </summary>
        public override void LayoutContentChanged()
        {
            InitCustomBusinessCast(_favoriteGrid.CustomBusinessCast);
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        { }

        /// <summary>
        /// Created lazily on first read and then reused, so one plugin instance reports the same id
        /// for its whole lifetime.
        /// </summary>
        public string ComponentId
        {
            get
            {
                _componentId ??= Guid.NewGuid().ToString();
                return _componentId;
            }
        }

        /// <summary>
        /// 显示星空图窗口
        /// </summary>

        private void ShowStarsSkyWindow(Block blockStockId)
        {
            // A null or bad block means there is nothing to chart, so the window is neither
            // created nor shown.
            if (blockStockId == null || blockStockId.IsBad)
            {
                return;
            }

            // The window is static, so one instance is shared by every plugin of this type and
            // built only on first use; later calls reuse it.
            if (_starsSkyWindow == null)
            {
                _starsSkyWindow = new(false, false)
                {
                    Width = 1000,
                    Height = 625,
                };
                _starsSkyWindow.Owner = Application.Current.MainWindow;
                Widget starsSkyPictureWidget = ModuleHost.CreateWidget(WidgetKeys.StarsSkyPicture);
                _starsSkyWindow.Content = starsSkyPictureWidget;
                _starsSkyWindow.Title = "星空雷达";
                _starsSkyWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The close button and the Closing event both hide the window instead of closing
                // it, so the shared static instance stays usable. The close button also returns
                // focus to the main window and marks the mouse event handled.
                _starsSkyWindow.Loaded += (sender2, e2) =>
                {
                    _starsSkyWindow.SetTitleContent("星空雷达");
                    _starsSkyWindow.CloseButton.PreviewMouseLeftButtonDown += (sender1, e1) =>
                    {
                        Application.Current.MainWindow.Focus();
                        _starsSkyWindow.Hide();
                        e1.Handled = true;
                    };
                    _starsSkyWindow.Closing += (sender1, e1) =>
                    {
                        e1.Cancel = true;
                        _starsSkyWindow.Hide();
                    };
                };
            }

            // An already visible window is left as it is; its content is not reloaded for the new
            // block.
            if (_starsSkyWindow.IsVisible)
            {
                return;
            }

            // A user-defined block charts its own children under its own name; any other block
            // falls back to the favourites block.
            if (blockStockId.IsSelfDefineBlock())
            {
                (_starsSkyWindow.Content as StarsSkyPictureWidget).DiyChildrenHandle(blockStockId.name, "自定义板块", blockStockId);
            }
            else
            {
                (_starsSkyWindow.Content as StarsSkyPictureWidget).DiyChildrenHandle("自选股", "自选股", Blocks.my_favourite);
            }
            // Show followed by Activate brings the reused window to the front even if it was
            // hidden behind the main window.
            _starsSkyWindow.Show();
            _starsSkyWindow.Activate();

            // BeginInvoke queues the action report on the application dispatcher, so it runs after
            // the current click handling finishes.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                WeldalioBratenor.Current.SendActionNew(24842, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "自选股", "星空图" });
            });
        }

        #region KlineDataInterface

        private string _componentId;

        /// <summary>
        /// Mirrors the control's IsVisible state.
        /// </summary>
        public bool IsCanVisble => IsVisible;

        /// <summary>
        /// Returns a one-element array whose single object uses the current block's name as its key
        /// and an empty string as its value.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var result = new JArray
            {
                new JObject { [_favoriteGrid.BlockStockId.name] = "" }
            };
            return result;
        }

        #endregion KlineDataInterface

        #region IMcpCapabilityProvider + IMcpComponentInstance

        /// <summary>
        /// Lists the tool names this component advertises; these are separate from the action names
        /// that ExecuteMcpAction dispatches.
        /// </summary>
        public string[] GetMcpTools()
        {
            return new string[] { "manageSector", "updateSectorStocks", "tableHeadScheme", "tableAction", "getComponentData" };
        }

        /// <summary>
        /// These three names are exactly the ones GetActionSchema and ExecuteMcpAction recognise.
        /// </summary>
        public List<string> GetSupportedActions()
        {
            return new List<string> { "get_component_data", "get_status", "switch_block" };
        }

        /// <summary>
        /// Returns null for any action outside the supported three, so callers must check before
        /// using the schema.
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            return action switch
            {
                "get_component_data" => new ActionSchema
                {
                    Action = "get_component_data",
                    Description = "获取自选股组件当前显示的股票列表数据，包含股票代码、名称、当前价、涨跌幅等关键信息。",
                    Parameters = new Dictionary<string, ParameterSchema>(),
                    Required = new List<string>()
                },
                "get_status" => new ActionSchema
                {
                    Action = "get_status",
                    Description = "获取自选股组件的完整状态，包含：当前板块ID、当前板块名称、可切换的板块列表、可见股票数量。",
                    Parameters = new Dictionary<string, ParameterSchema>(),
                    Required = new List<string>()
                },
                "switch_block" => new ActionSchema
                {
                    Action = "switch_block",
                    Description = "切换自选股组件显示的板块。先调用 getStatus 获取可选板块列表。",
                    Parameters = new Dictionary<string, ParameterSchema>
                    {
                        ["blockId"] = new ParameterSchema { Type = "string", Description = "目标板块ID，从 get_status 接口返回的 availableBlocks 中的 blockId 字段获取，或使用预定义值：my_favourite(自选股)、my_recent(最近浏览)" }
                    },
                    Required = new List<string> { "blockId" }
                },
                _ => null
            };
        }

        /// <summary>
        /// Unknown actions do not throw; they return a JSON object with success false and the
        /// action name in the error text.
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            return action switch
            {
                "get_component_data" => ExecuteGetComponentData(),
                "get_status" => ExecuteGetStatus(),
                "switch_block" => ExecuteSwitchBlock(parameters),
                _ => new JObject { ["success"] = false, ["error"] = $"未知操作: {action}" }
            };
        }

        /// <summary>
        /// Resolves a display name for every security in the grid. Cached names are used first,
        /// then all misses are fetched in one realtime request. Any exception turns into a
        /// success-false result.
        /// </summary>
        private JObject ExecuteGetComponentData()
        {
            try
            {
                var securities = _favoriteGrid.Securities;
                var stockList = new JArray();
                if (securities != null && securities.Any())
                {
                    // 优先批量查缓存（不走 HTTP WebSocket），避免 Block 切换时大量并发 HTTP 请求挤占 MCP 服务通道
                    var nameDict = new Dictionary<Security, string>();
                    // Null entries are skipped here and again in the output loop, so they never
                    // appear in the result.
                    foreach (var s in securities)
                    {
                        if (s == null) continue;
                        var cached = Weldalio.Sdk.StockNameQuery.StockNameCache.instance.GetStockNameByType(s, Weldalio.Sdk.StockNameType.FullName);
                        if (!string.IsNullOrEmpty(cached))
                        {
                            nameDict[s] = cached;
                        }
                    }

                    // 对缓存未命中的股票批量查询（一个请求）
                    var missingSecurities = securities.Where(s => s != null && !nameDict.ContainsKey(s)).ToList();
                    if (missingSecurities.Any())
                    {
                        // The request runs on the thread pool, and GetResult then blocks the
                        // calling thread until the names dictionary is returned.
                        var result = Task.Run(async () =>
                        {
                            var nameFields = new System.Collections.Generic.List<QuoteField> { QuoteFields.security_name };
                            IRealtimeQuoteParameters parameters = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.DataAccessor.ParameterFactory.Realtime.
                                Create(missingSecurities,
                                       nameFields);
                            var realtimeData = await Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.DataAccessor.RequestRealtimeDataAsync(parameters);

                            var dict = new Dictionary<Security, string>();
                            foreach (var s in missingSecurities)
                            {
                                if (realtimeData.IsExists(s))
                                {
                                    var name = realtimeData.GetStringValue(s, QuoteFields.security_name);
                                    // Empty names and the "--" placeholder count as no name, so
                                    // those securities fall back to their code below.
                                    if (!string.IsNullOrEmpty(name) && name != "--")
                                    {
                                        dict[s] = name;
                                    }
                                }
                            }
                            return dict;
                        }).GetAwaiter();

                        foreach (var kv in result.GetResult())
                        {
                            nameDict[kv.Key] = kv.Value;
                        }
                    }

                    // Output keeps the grid's order; a security with no resolved name gets its
                    // code in the name field.
                    foreach (var security in securities)
                    {
                        if (security == null) continue;
                        nameDict.TryGetValue(security, out var name);
                        stockList.Add(new JObject
                        {
                            ["market"] = security.Market.ToString(),
                            ["code"] = security.Code.ToString(),
                            ["name"] = !string.IsNullOrEmpty(name) ? name : security.Code.ToString()
                        });
                    }
                }

                return new JObject
                {
                    ["success"] = true,
                    ["blockName"] = _favoriteGrid.BlockStockId?.name ?? "",
                    ["stockCount"] = stockList.Count,
                    ["stockList"] = stockList
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Reports the current block, the selected security, the visible stock count and every
        /// block known to BlockStockManager; a null block list gives an empty availableBlocks
        /// array.
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            try
            {
                var blockList = new JArray();
                var allBlocks = BlockStockManager.current.GetBlockList();
                if (allBlocks != null)
                {
                    foreach (var block in allBlocks)
                    {
                        blockList.Add(new JObject
                        {
                            ["blockId"] = block.id.ToString(),
                            ["blockName"] = block.name
                        });
                    }
                }

                return new JObject
                {
                    ["success"] = true,
                    ["currentBlockId"] = _favoriteGrid.BlockStockId.id.ToString(),
                    ["currentBlockName"] = _favoriteGrid.BlockStockId.name,
                    ["selectedSecurity"] = _favoriteGrid.LastSecurity?.ToString() ?? "",
                    ["visibleStockCount"] = _favoriteGrid.Securities?.Count() ?? 0,
                    ["availableBlocks"] = blockList,
                    ["headerSchemeIdentity"] = _favoriteGrid.HeaderSchemeIdentityName ?? ""
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        /// <summary>
        /// Resolves blockId in order: favourites by "my_favourite" or "-1", recently viewed by
        /// "my_recent" or "-2", then any integer, then a match in the bar's visible blocks, and
        /// finally int.Parse.
        /// </summary>
        private JObject ExecuteSwitchBlock(JObject parameters)
        {
            try
            {
                var blockIdStr = parameters["blockId"]?.ToString();
                if (string.IsNullOrEmpty(blockIdStr))
                {
                    return new JObject { ["success"] = false, ["error"] = "缺少必填参数: blockId" };
                }

                // 支持 blockId 和 blockName 两种匹配方式
                Block targetBlock = null;

                // 先尝试由 blockId 匹配预定义板块
                if (blockIdStr == "my_favourite" || blockIdStr == "-1")
                {
                    targetBlock = Blocks.my_favourite;
                }
                else if (blockIdStr == "my_recent" || blockIdStr == "-2")
                {
                    targetBlock = Blocks.my_recent;
                }
                else if (int.TryParse(blockIdStr, out int blockIdInt))
                {
                    // Any other integer becomes a block with an empty name; its validity is judged
                    // only by IsBad below.
                    targetBlock = new Block(blockIdInt, "");
                }
                else
                {
                    // 尝试从可见板块列表中查找
                    var visibleBlocks = (bar as BlockStockBarWidget)?.GetVisibleBlocks();
                    if (visibleBlocks != null)
                    {
                        foreach (var b in visibleBlocks)
                        {
                            // Example: an entry "BlockId:5 BlockName:Tech" splits into "5" and
                            // "Tech", so the input "Tech" or "Tec" matches and gives block 5.
                            // Matching on the name is a substring test, and the first match wins.
                            var parts = b.Split(new[] { "BlockId:", " BlockName:" }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length >= 2)
                            {
                                var bId = parts[0].Trim();
                                var bName = parts[1].Trim();
                                if (bId == blockIdStr || bName.Contains(blockIdStr))
                                {
                                    if (int.TryParse(bId, out int parsedId))
                                    {
                                        targetBlock = new Block(parsedId, "");
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // 如果在预定义和可见列表中都没找到，直接用 blockId 创建 Block
                    if (targetBlock == null)
                    {
                        // A non-numeric input that matched nothing makes int.Parse throw; the
                        // catch below turns that into a success-false result carrying the
                        // exception message.
                        targetBlock = new Block(int.Parse(blockIdStr), "");
                    }
                }

                if (targetBlock == null || targetBlock.IsBad)
                {
                    return new JObject { ["success"] = false, ["error"] = $"无效的板块ID: {blockIdStr}" };
                }

                // 执行切换
                ChangeBlock(targetBlock);
                (bar as BlockStockBarWidget)?.SelectItem(targetBlock);
                MTOptions.GeneralSettings.BlockId = targetBlock.id;
                SaveSettings();

                return new JObject
                {
                    ["success"] = true,
                    ["message"] = $"已切换到板块: {targetBlock.name}"
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = ex.Message };
            }
        }

        #endregion IMcpCapabilityProvider + IMcpComponentInstance
    }
}
