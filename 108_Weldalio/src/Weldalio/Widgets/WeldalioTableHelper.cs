/*
 * Sets up and drives the shared quotation-table infrastructure. It creates table widgets bound to
 * a StocksQuoteService, and once registers service wrappers, the mouse-event map and command
 * strategies with TableServiceProvider, while subscribing to application events. Mark,
 * sticky-note, alert, theme and list-setting changes are forwarded to the visible tables, most of
 * them through the UI dispatcher. Settings changes reach every table still alive in the
 * weak-reference list. It also passes a chosen security either to widgets in the same cast group
 * or to a custom callback, then refreshes the belongs window.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.Core.Rendering.Engine.Pool;
using Weldalio.Util;
using Weldalio.Widgets.WeldalioTableNuget.CommandFunctions;
using Weldalio.Widgets.WeldalioTableNuget.WeldalioTableAdapter.MouseEvent;
using Weldalio.Widgets.WeldalioTableNuget.MenuFunctions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public static class WeldalioTableHelper
    {
        #region 创建行情表格控件

        /// <summary>
        /// A single static list built once, handed to RegisterCommand during
        /// InitializeInfrastructure.
        /// </summary>
        private static List<ICommandFunctionStrategy> Commands = new List<ICommandFunctionStrategy>() {
            new AddToMyFavouriteStrategy(),
            new RemoveFromBlocksStrategy(),
            new DeleteMyFavouriteStrategy(),
            new DeleteFromCurrentBlockStrategy(),
            new GotoMultiStockPageStrategy(), // 分析排序模式
            new MultiStockPageStrategy(),
            new GoToQuotationPageStrategy(),
            new GoToQuotationF10PageStrategy(),
            new OpenStockWarnWindowStrategy(),
            new SecurityChangeToDownStrategy(),
            new SecurityChangeToUpStrategy(),
            new ShowBelongsStrategy(),
            new ShowStickyWindowStrategy(),
            new ShowSchemeWindowStrategy(),
            new AddStockStrategy()
        };

        /// <summary>
        /// Runs before any member of this class is first used. This puts the context on the
        /// provider ahead of both CreateTableWidget and InitializeInfrastructure.
        /// </summary>
        static WeldalioTableHelper()
        {
            TableServiceProvider.Instance.WeldalioContext = WeldalioContextHelper.WeldalioContext;
        }

        /// <summary>
        /// 创建行情表格Widget 
        /// 注意坑： enableHeaderSwitch 必须在 StocksQuoteService 初始化之前赋值
        /// </summary>
        /// <param name="type">板块类型</param>
        /// <param name="sortField">排序字段</param>
        /// <param name="sortOrder">排序方式</param>        
        /// <param name="enableHeaderSet">允许自定义表头</param>
        /// <param name="enableHeaderSwitch">允许切换表头</param>
        /// <returns></returns> 
        public static Widget CreateTableWidget(GridBoardTypes type, QuoteField sortField, SortOrder sortOrder,
            bool enableHeaderSet,
            bool enableHeaderSwitch,
            bool firstFocus, // 首次获取焦点标记
            bool floatHorizontalScrollbar = false) // 是否浮动水平滚动条
        {
            // The widget created for this key is used as an ITableWidgetInterface. If it did not
            // implement that interface, itable would be null and the GetInterface call below would
            // throw.
            Widget tableWidget = ModuleHost.CreateWidget(WidgetKeys.WeldalioTableWidget);
            tableWidget.CastGroup = WidgetGroups.InLayout;
            ITableWidgetInterface itable = tableWidget as ITableWidgetInterface;

            // The identity carries the enum member's name and its integer value. For example, a
            // member named A with value 3 gives BoardTypeName "A" and BoardType 3.
            TableGridIdentity indentity = new TableGridIdentity() { BoardTypeName = type.ToString(), BoardType = (int)type };
            var stockService = new StocksQuoteService(indentity, sortField, sortOrder, "", enableHeaderSet, null);
            // This is applied to the service before ConfigureQuoteService hands the service to the
            // table.
            if (enableHeaderSwitch)
            {
                stockService.EnableHeaderSwitch();
            }

            itable.GetInterface<IQuotationTableConfiguration>().ConfigureQuoteService(stockService);

            // 支持 Header 设置操作
            itable.GetInterface<IQuotationTableConfiguration>().QuoteService.HeaderSupportsSetting = true;
            return tableWidget;
        }

        /// <summary>
        /// Does nothing once TableServiceProvider reports IsInitialized. Each run that passes the
        /// check adds the subscriptions below again.
        /// </summary>
        public static void InitializeInfrastructure()
        {
            if (!TableServiceProvider.Instance.IsInitialized)
            {
                ColorKeyServiceWrapper colorkeyService = new ColorKeyServiceWrapper();
                TextServiceWrapper textService = new TextServiceWrapper();
                HeadSchemeWrapper schemeService = new HeadSchemeWrapper();
                CommonMenuWrapper commonMenu = new CommonMenuWrapper();

                // Disposes a wrapper left by an earlier run before it is replaced. On the first
                // run the field is null, so nothing is disposed.
                _stockWarnService?.Dispose();
                StockWarnWrapper stockWarnService = new StockWarnWrapper();
                _stockWarnService = stockWarnService;

                SelfStockWrapper selfStockService = new SelfStockWrapper();
                // The table's way out to the quotation page (a double-clicked row), handed on by InitConvert.
                TableInternalInstance.Instance.TableBussinessFunction = new TableBussinessFunction();
                TableServiceProvider.Instance.InitConvert(colorkeyService, textService, schemeService, selfStockService, stockWarnService, commonMenu);

                TableServiceProvider.Instance.SelfStockPinEnabled = false;
                // Puts the type-to-handler map from MouseEventWrapper in place, so search-header
                // clicks reach SearchHeaderHandler.
                TableServiceProvider.Instance.MouseEventService = new MouseEventWrapper();
                TableServiceProvider.Instance.RequestService = new Widgets.WeldalioTableAdapter.RequestWrapper();
                TableServiceProvider.Instance.RegisterCommand(Commands);
                #region 订阅消息

                AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);


                // Alerts restart the data feeds. Mark changes, single or all, and sticky-note
                // changes all end in the same full redraw through NotifyTableReplot.
                WarnController.Instance.WarnTriggered += Do_ResultTriggered;
                WeldalioContextHelper.MarkManager.AllMarkChanged += DoAllMarkUpdateData;
                WeldalioContextHelper.MarkManager.MarkChanged += DoMarkUpdateData;
                WeldalioContextHelper.StickyNoteManager.StickyNoteChanged += DoMarkUpdateData;

                ModuleHost.SettingsApplied += OnApplied;
                // System block updates are passed straight back to the provider through
                // OnHandleSystemBlockChanged.
                WeldalioContextHelper.WeldalioContext.GetInterface<IBlockManager>().SystemBlockUpdated += OnHandleSystemBlockChanged;
                #endregion
            }
        }

        /// <summary>
        /// 响应设置改变
        /// </summary>
        private static void OnApplied()
        {
            // The provider's own list is pruned in place of null or collected entries. The
            // settings are then applied to each table that is still alive.
            List<System.WeakReference<QuotationTableControl>> refListTable = TableServiceProvider.Instance.WeakReferencesListTable;
            refListTable.RemoveAll(wr => wr == null || !wr.TryGetTarget(out _));
            foreach (System.WeakReference<QuotationTableControl> wr in refListTable)
            {
                if (wr != null && wr.TryGetTarget(out QuotationTableControl control))
                {
                    HandleAppliedSetting(control);
                }
            }
        }

        private static void HandleAppliedSetting(QuotationTableControl quotationTable)
        {
            // Tables whose DataContext is not a QuotationTableViewModel are skipped.
            QuotationTableViewModel tableViewModel = quotationTable.DataContext as QuotationTableViewModel;
            if (tableViewModel is not null)
            {
                tableViewModel.InteractionProperties.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
                // True only when the configured scroll type is exactly ScrollWholePage; any other
                // type gives false.
                tableViewModel.InteractionProperties.ScrollWholePage = (SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.ScrollWholePage);
                tableViewModel.InteractionProperties.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
            }
        }
        /// <summary>
        /// The changed securities are ignored: any change redraws all visible tables.
        /// </summary>
        private static void DoMarkUpdateData(System.Collections.Generic.IReadOnlyList<Core.Security> list)
        {
            NotifyTableReplot();
        }

        private static void DoAllMarkUpdateData()
        {
            NotifyTableReplot();
        }

        private static void NotifyTableReplot()
        {
            // BeginInvoke queues the work on the application dispatcher and returns at once,
            // whatever thread raised the event.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // ToList takes a snapshot of the visible tables, then each one gets an
                // UpdateSelfAllData message.
                TableServiceProvider.Instance.VisibleTables.ToList().ForEach(a => a.OnWeldalioTableEventChanged(new WeldalioTableEventArgs() { Args1 = -1, Args2 = null, Args3 = null, MessageType = WeldalioTableEventMessageType.UpdateSelfAllData }));
            }));
        }

        /// <summary>
        /// Kept so that a later InitializeInfrastructure run can dispose the previous wrapper.
        /// </summary>
        private static StockWarnWrapper _stockWarnService;


        /// <summary>
        /// 主题色变化时调用
        /// </summary>
        public static void HandleThemeColorChanged()
        {
            // The pool is cleared on the calling thread, before the queued per-table theme updates
            // run.
            RenderingPool.ClearAll();
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                List<QuotationTableControl> des = TableServiceProvider.Instance.VisibleTables.ToList();
                des.ForEach(table => table.HandleThemeColorChanged());
            }));
        }

        #endregion


        #region 自选配置
        private static void OnHandleSystemBlockChanged()
        {
            TableServiceProvider.Instance.HandleSystemBlockChanged();
        }
        #endregion


        #region 预警

        /// <summary>
        /// 预警触发回调
        /// </summary>
        /// <param name="e"></param>
        public static void Do_ResultTriggered(AlertEventArgs e)
        {
            // An alert restarts the data feed of each table that is visible when the dispatcher
            // runs this.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                List<QuotationTableControl> des = TableServiceProvider.Instance.VisibleTables.ToList();
                des.ForEach(table => table.RestartDataFeed());
            }));
        }
        #endregion

        /// <summary>
        /// Unlike the other handlers, this restarts feeds on the publishing thread, with no
        /// dispatcher hop.
        /// </summary>
        private static void ListConfigChanged(ListSettingEvent argEvent)
        {
            List<QuotationTableControl> des = TableServiceProvider.Instance.VisibleTables.ToList();
            des.ForEach(table => table.RestartDataFeed());
        }

        #region 外部调用的方法集合
        /// <summary>
        /// Builds the same identity that CreateTableWidget gives its service, for the same board
        /// type.
        /// </summary>
        public static TableGridIdentity GetIndentity(GridBoardTypes boardType)
        {
            TableGridIdentity indentity = new TableGridIdentity() { BoardTypeName = boardType.ToString(), BoardType = (int)boardType };
            return indentity;
        }


        /// <summary>
        /// 代码切换 切换同组件的行情分析
        /// </summary>
        /// <param name="parentModuleGroupObject"></param>
        /// <param name="security"></param>
        public static void CastSecurityChanged(Security security, DependencyObject parentModuleGroupObject, WidgetGroup castGroup, bool IsCustomBusiness = false, Action<Object, Security> CustomBusinessSecurityChanged = null)
        {
            // In custom mode only the callback sees the security; otherwise grouped child widgets
            // and WarnController get it. Both paths then call NotifyOtherModules.
            if (IsCustomBusiness == true)//判断为定制组件事件
            {
                Helpers._Security = security;
                CustomBusinessSecurityChanged?.Invoke(parentModuleGroupObject, security);
            }
            else
            {
                CastSercurityInternal(parentModuleGroupObject.FindLogicWigetChildren<ISecuritySettable>(), castGroup, security);
                WarnController.Instance.Security = security;
            }
            NotifyOtherModules(security);
        }

        public static void NotifyOtherModules(Security security)
        {
            // A null or bad security stops here: neither Helpers._Security nor the belongs window
            // is touched.
            if (Security.IsNullOrBad(security)) return;
            Helpers._Security = security;
            // The belongs window update runs in the background; an exception it throws is logged.
            if (BelongsWindow.Current.CanEidt())
                SetBelongsHeader(false, security).ContinueWith(
                    t => Weldalio.Core.Protocols.Logger.Error(t.Exception.ToString()),
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// 标题的板块关系正常显示
        /// </summary>
        /// <param name="isExpose"></param>
        /// <param name="focusSecurity"></param>
        private static async Task SetBelongsHeader(bool isExpose, Security focusSecurity)
        {

            // The check inside repeats the caller's check, so this is also correct when called on
            // its own. Called from NotifyOtherModules, it sets IsExposed to false.
            if (focusSecurity != null && !Security.IsNullOrBad(focusSecurity))
                await BelongsWindow.Current.setContent(new BelongsConfiguare()
                {
                    IsExposed = isExpose,
                    securityName = "",
                    security = focusSecurity
                });
        }

        /// <summary>
        /// 正常的逻辑组件切换代码
        /// </summary>
        /// <param name="CastGroup"></param>
        /// <param name="security"></param>
        private static void CastSercurityInternal(IEnumerable<ISecuritySettable> securitySettables, WidgetGroup CastGroup, Security security)
        {
            // With NoGroup nothing happens, not even the user-action record.
            if (CastGroup == WidgetGroups.NoGroup)
                return;
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush($"自绘表格切换代码：{security}");
            foreach (ISecuritySettable securitySettable in securitySettables)
            {
                // Settables that are not IGroupable are skipped. Widgets of ControlCastGroup type
                // are skipped even when their group matches.
                if (securitySettable is IGroupable)
                {
                    if (securitySettable is Widget && (securitySettable as Widget).CastGroupType == WidgetGroupType.ControlCastGroup) continue;
                    // Only settables whose cast group equals the requested one change. For
                    // example, with CastGroup G, a widget in group G gets the security and one in
                    // group H keeps its own.
                    if ((securitySettable as IGroupable).CastGroup == CastGroup)
                    {
                        securitySettable.Security = security;
                        Helpers._Security = security;
                    }
                }
            }
        }
        #endregion
    }
}
