/*
 * Shows an introduction panel for a block-type security, including its lead stocks, and exposes
 * that panel to an MCP service. A security that is set directly or received through
 * ReceviceMessage is accepted only when its market maps to the "Block" quotation layout. It is
 * then pushed into the view model, but only while the plugin is visible. StartDataFeed and
 * StopDataFeed attach and detach handlers for mouse actions on the stock list and for self-stock,
 * position and mark changes. Those change handlers refresh the lead-stock tags only when the
 * changed securities overlap the lead stocks. Hovering over a stock opens a chart popup that is
 * built on first use, and clicking a stock opens the quotation page. MCP data and actions come
 * from the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Misc;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.TradeData;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;
using PrefabComponent.UI;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Plugins
{
    public class BlockIntroductionMTPlugin : MTPluginBase<BlockIntroductionMTOptions, BlockIntroductionMTGeneralSettings, BlockIntroductionMTSecureSettings>, ICellMouseOverShow, ISecuritySettable, IMcpComponentInstance, IMcpGetDataInterface
    {
        /// <summary>
        /// Holds the last security accepted by the Security setter. Only values that pass
        /// IsRightSecurity are stored here.
        /// </summary>
        Core.Security _security;
        private string _componentId;

        #region 属性与字段
        public override bool isLogicSealMember { get; set; }
        public bool ShowCurrentTrend { get; set; }
        public BubbleWrapper NoteBubble { get; set; }
        public Timer MouseOverTimer { get; set; }
        public WeldalioPopUp chartTipPopup { get; set; }
        public Widget chartWidget { get; set; }

        /// <summary>
        /// Show and Hide hand over to CellMouseOverShowExtensions, which works with the NoteBubble,
        /// MouseOverTimer and popup properties above.
        /// </summary>
        public void Show(FrameworkElement TargetUIElement, System.Windows.Input.MouseEventArgs e) => CellMouseOverShowExtensions.Show(this, TargetUIElement, e);

        public void Hide(UIElement TargetUIElement, System.Windows.Input.MouseEventArgs e) => CellMouseOverShowExtensions.Hide(this, TargetUIElement, e);
        #endregion

        public Core.Security Security
        {
            get
            {
                return _security; 
            }
            set
            {
                // Setting the same value returns at once. A value that fails IsRightSecurity is
                // ignored, and the previous security is kept.
                if (_security != value)
                {
                    if (IsRightSecurity(value))
                    {
                        _security = value;
                        // SetContentSecurity does nothing while the plugin is hidden.
                        // StartDataFeed calls it again, so a security set while hidden can still
                        // reach the view model.
                        SetContentSecurity();
                        // The name refresh is queued at Background priority, so it runs after the
                        // dispatcher work that is already pending.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            IDockingWidgetExtension.DefaultGetNameAsync(this);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
        }

        /// <summary>
        /// 组件实例唯一标识，用于 MCP 服务区分同一组件的多个实例
        /// 首次调用时自动生成 GUID
        /// </summary>
        public string ComponentId
        {
            get
            {
                // The GUID is created on first access and then returned unchanged for the life of
                // this instance.
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        /// <summary>
        /// 检查组件实例是否可用（用于 MCP 服务判断实例状态）
        /// </summary>
        public bool IsCanVisble => this.IsVisible;
        
        /// <summary>
        /// 获取用于 MCP 服务的组件数据，输出为 JArray 格式
        /// </summary>
        /// <param name="moduleName">模块标识</param>
        /// <param name="includeDataConfig">是否包含当前数据配置</param>
        /// <param name="includeCurrentData">是否包含当前数据</param>
        /// <returns>组件数据（JArray 格式）</returns>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "blockIntroduction", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // Each lead stock becomes an object holding its ToString text as symbol and its code
            // as stockCode. A null entry or null code gives empty strings. If the view model or
            // its LeadStocks is null, an empty array is returned.
            JArray securitiesJsonArray = new JArray();

            try
            {
                // 通过 _contentDataContext.LeadStocks 获取龙头股列表
                if (_contentDataContext?.LeadStocks is { } leadStocks)
                {
                    foreach (var security in leadStocks)
                    {
                        var securityJson = new JObject
                        {
                            ["symbol"] = security?.ToString() ?? "",
                            ["stockCode"] = security?.Code?.ToString() ?? ""
                        };
                        securitiesJsonArray.Add(securityJson);
                    }
                }
            }
            catch
            {
                // Any exception ends the loop, and the array built so far is returned.
                ;
            }

            return securitiesJsonArray;
        }

        /// <summary>
        /// Field initializers run before the base constructor, so both the view and its view model
        /// already exist when MTPluginBase's constructor runs.
        /// </summary>
        BlockIntroduction _content = new BlockIntroduction();
        BlockIntroductionViewModel _contentDataContext = new BlockIntroductionViewModel();

        public string ComponentName { get; set; } = "BlockIntroduction";

        public BlockIntroductionMTPlugin(IPluginDirectorCommon pluginDirector)
            : base(pluginDirector)
        {
            this.MTPluginTitleBar.TitleLabel.SetContentKey("BlcokIntroduction.Title");
            MTPluginContent = _content;
            _content.DataContext = _contentDataContext;
        }

        private bool IsRightSecurity(Security security)
        {
            // A null security or one with a bad market is rejected. Otherwise it is accepted only
            // when FutureHelper maps its market to the layout key "Block"; a market missing from
            // that map is rejected.
            if (security == null || security.Market.IsBad)
                return false;
            else if (FutureHelper.MarketToQuotationLayoutKey.TryGetValue(security.Market, out string quotationLayoutkey) && quotationLayoutkey == "Block")
                return true;
            else
                return false;
        }

        private void PositionManager_PositionChanged(object sender, EventArgs e)
        {
            if (!this.IsVisible) return;

            // Nothing happens while the plugin is hidden. The position list is fetched on a
            // thread-pool task, so UpdateLeadStocksBrush is called from that task rather than from
            // the dispatcher.
            Task.Run(async () =>
            {
                var result = await PositionManager.ToSecurities();
                this.UpdateLeadStocksBrush(result);
            });
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            this.UpdateLeadStocksBrush(NewProtocol.SelfStock.SelfSecuities);
        }

        private void MarkManager_MarkChanged(IReadOnlyList<Security> obj)
        {
            this.UpdateLeadStocksBrush(obj);
        }

        private void UpdateLeadStocksBrush(IReadOnlyList<Security> securities)
        {
            // A null or empty change list cannot overlap the lead stocks, so it returns early.
            if (securities == null || securities.Count == 0)
                return;

            if (_contentDataContext == null)
                return;

            // Intersect compares with Security equality. For example, lead stocks {A, B} and
            // changed securities {C} give false and no refresh, while {B, C} gives true.
            bool isUpdate = _contentDataContext.LeadStocks.Intersect(securities).Any();
            if (isUpdate)
            {
                _contentDataContext.UpdateMultiTagsViewModel();
            }
        }

        private void BindingHandlers(bool flag)
        {
            // Every handler is removed first, so repeated calls with true never subscribe twice,
            // and false only detaches.
            _contentDataContext.KeyMouseEnterAction -= StockList_KeyMouseEnter;
            _contentDataContext.KeyMouseLeaveAction -= StockList_KeyMouseLeave;
            _contentDataContext.KeyMouseDownAction -= StockList_KeyMouseDown;
            NewProtocol.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            PositionManager.PositionChanged -= PositionManager_PositionChanged;
            WeldalioContextHelper.MarkManager.MarkChanged -= MarkManager_MarkChanged;

            if (flag)
            {
                _contentDataContext.KeyMouseEnterAction += StockList_KeyMouseEnter;
                _contentDataContext.KeyMouseLeaveAction += StockList_KeyMouseLeave;
                _contentDataContext.KeyMouseDownAction += StockList_KeyMouseDown;
                NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
                PositionManager.PositionChanged += PositionManager_PositionChanged;
                WeldalioContextHelper.MarkManager.MarkChanged += MarkManager_MarkChanged;
            }
        }

        private void StockList_KeyMouseDown(string obj)
        {
            if (String.IsNullOrEmpty(obj))
            {
                return;
            }
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            // The string is parsed with Security.FromString. If the result is null or bad, no
            // navigation happens.
            args.new_security = Security.FromString(obj);

            if (!Security.IsNullOrBad(args.new_security))
            {
                // The app switches to the quotation page first, and then the keyboard-elf result
                // carrying the security is executed against the main window.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }

        private void SetContentSecurity()
        {
            if (this.IsVisible)
            {
                // When _security is null or bad, the view model falls back to
                // Sdk.Helpers._Security. That is the shared security set by the auction monitor
                // when its focus changes.
                _contentDataContext.Security = Security.IsNullOrBad(_security) ? Sdk.Helpers._Security : _security;
            }
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
            // _security is checked for null or bad before its Market is read. A match on the
            // second character reloads the view model rather than rebinding handlers.
            if (market.Length == 2 && !Core.Security.IsNullOrBad(this._security)&&
                this._security.Market.ToString().IndexOf(market) == 1)
            {
                Logger.Info(market + "板块发生切换",true);
                this._contentDataContext.Update();
            }
        }


        public override void ReceviceMessage(PluginMessageArgs args)
        {

            PluginSecurityArgs securityArgs = args as PluginSecurityArgs;
            // Non-security messages are ignored. The Security setter still applies its
            // block-market filter.
            if (securityArgs != null) this.Security = securityArgs.CastSecurity;
        }

        public override void StartDataFeed()
        {
            SetContentSecurity();
            BindingHandlers(true);
        }

        public override void StopDataFeed()
        {
            BindingHandlers(false);
            // Handlers are detached before the view model stops, so no change events reach a
            // stopped view model.
            _contentDataContext?.Stop();
        }


        /// <summary>
        /// 鼠标移出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="securityStr"></param>
        private void StockList_KeyMouseLeave(object sender, string securityStr)
        {
           chartTipPopup.IsOpen = false;
           (sender as FrameworkElement).Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// 鼠标移入触发k线弹出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="securityStr"></param>
        private void StockList_KeyMouseEnter(object sender, string securityStr)
        {
            (sender as FrameworkElement).Cursor = System.Windows.Input.Cursors.Hand;
            // The chart widget and popup are built once, on the first hover, and reused for every
            // later hover.
            if (chartWidget == null)
            {
                chartWidget = CellMouseOverShowExtensions.TipChart();
            }
            if (chartTipPopup == null)
            {
                chartTipPopup = CellMouseOverShowExtensions.MakeChartTipPopup(chartWidget);
            }
            UIElement uiele = sender as UIElement;
            // For a UIElement sender, the chart gets the hovered security and its current chart
            // group restarts its feed before the popup opens next to that element.
            if (uiele != null)
            {
                (chartWidget as ISecuritySettable).Security = Core.Security.FromString(securityStr);

                (((chartWidget as Widget).Child as IChartGroupGetable).CurrentChartGroup as Widget).RestartDataFeed();

                chartTipPopup.PlacementTarget = uiele;
                chartTipPopup.IsOpen = true;
            }
        }

        #region MCP功能支持
        /// <summary>
        /// 通过 ViewModel 代理获取 MCP Action 提供者
        /// BlockIntroductionMTPlugin 没有独立实现 IMcpActionProvider，而是委托给 ViewModel
        /// </summary>
        private IMcpActionProvider GetActionProvider()
        {
            // The as cast yields null when the view model does not implement IMcpActionProvider.
            // The callers then return an empty list, a null schema or a failure object.
            return _contentDataContext as IMcpActionProvider;
        }

        /// <summary>
        /// 获取支持的 Action 列表（委托给 ViewModel）
        /// </summary>
        public List<string> GetSupportedActions()
        {
            return GetActionProvider()?.GetSupportedActions() ?? new List<string>();
        }

        /// <summary>
        /// 获取 Action 的 Schema（委托给 ViewModel）
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            return GetActionProvider()?.GetActionSchema(action);
        }

        /// <summary>
        /// 执行 MCP Action（委托给 ViewModel）
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExecuteMcpAction(string action, Newtonsoft.Json.Linq.JObject parameters)
        {
            var provider = GetActionProvider();
            if (provider == null)
            {
                // A provider that is missing produces a failure object with success set to false
                // instead of an exception.
                return new Newtonsoft.Json.Linq.JObject
                {
                    ["success"] = false,
                    ["message"] = "ViewModel 未初始化"
                };
            }

            Newtonsoft.Json.Linq.JObject result = provider.ExecuteMcpAction(action, parameters);
            // The view model's result is tagged with this plugin's name and instance id, replacing
            // any keys of the same name.
            result["componentName"] = this.ComponentName;
            result["instanceId"] = this.ComponentId;
            return result;
        }

        #endregion
    }
}
