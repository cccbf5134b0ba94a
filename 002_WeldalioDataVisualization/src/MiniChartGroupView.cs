/*
 * Hosts a trend chart and a candle chart in one grid. The view model's IsShowTrend and
 * IsShowCandle flags, bound to the charts' Visibility, decide which chart is shown, and a
 * mode-specific chart bar sits with them. Setting CurrentChartTypes gives both charts their
 * indicator catalogues, function components and context menus and creates the bar. Setting
 * module_period routes the period to the matching chart, stops the hidden chart's feed and
 * reapplies the indicator list of the family on screen. The two indicator lists are shared by the
 * bar, the charts and sibling views: user toggles change them and are broadcast through
 * ActionIndicator, while IndicatorChange takes lists from siblings. Crosshair events update the
 * bar header, and when this view is under the mouse they are passed on through ActionCross.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.UI.Tools;
using Weldalio.Context.Misc;
using Microsoft.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.DataVisualization
{
    public class MiniChartGroupView : UserControl, IPeriodSettable, IIndicatorSettable, IChartGroupForMultiChart, IChangeTrendCanldeSettable, IChartGroupGetable, IMiniBarSettable
    {

        #region module_period
        /// <summary>
        /// Indicator keys shown on the trend chart. It stays null until a mode set-up,
        /// IndicatorChange or a toggle path assigns it. The setter may filter the caller's list in
        /// place.
        /// </summary>
        private List<string> _MiniTrendIndicator = null;
        /// <summary>
        /// Indicator keys shown on the candle chart, under the same rules as the trend list.
        /// </summary>
        private List<string> _MiniCandleIndicator = null;

        /// <summary>
        /// Mode chosen through CurrentChartTypes. Both indicator setters read it to decide whether
        /// to filter against the security's page.
        /// </summary>
        private ChartGroupBarTypes _CurrentChartTypes;
        /// <summary>
        /// Bar created for the current mode by ChartBarFactory. It may be null for some modes,
        /// which is why it is always called with the null-conditional operator.
        /// </summary>
        ChartBarBase ChartBarBase;

        /// <summary>
        /// Trend chart host. Its Content is cast to the chart-group interfaces this view drives.
        /// </summary>
        private TrendSimple tChart;
        /// <summary>
        /// Candle chart host. Its Content is cast the same way as the trend chart's.
        /// </summary>
        private CandleSimple cChart;

        /// <summary>
        /// Layout with an auto-height first row and a star-sized second row. The charts, the chart
        /// bar and any plug-in title bar are added to it.
        /// </summary>
        private Grid GridLayout;

        // The component sets of the mini modes; a product's view (032's B2B) puts its own.
        protected virtual TrendComponentTypes _trendMiniType => TrendComponentTypes.MiniTrendWithoutTool;
        protected virtual TrendComponentTypes _trendMiniWithoutFloatType => TrendComponentTypes.MiniTrendWithoutFloatWindow;
        protected virtual TrendComponentTypes _trendMiniMultiStockType => TrendComponentTypes.Win17;
        protected virtual CandleComponentTypes _candleMiniWithoutFloatType => CandleComponentTypes.MiniCandleWithoutFloatWindow;

        // A plug-in's title bar that this view shows in place of the plug-in's own layout (null: none).
        private readonly Weldalio.Plugins.PluginTitleBar _pluginTitleBar;
        /// <summary>
        /// The period is stored on the view model. The setter also decides which chart receives it
        /// and which chart stops feeding.
        /// </summary>
        public Period module_period
        {
            get { return (DataContext as SimpleChartGroupViewModel).module_period; }
            set
            {

                //如果不是新的module_period，则不刷新当前界面
                if (!module_period.IsBad && value == module_period)
                {
                    // The period is valid and unchanged, so no chart switch happens. The lists may
                    // still have changed since the last switch, so they are reapplied.
                    SyncIndicatorStates();
                    return;
                }

                // The trend period goes only to the trend chart, and every other period goes to
                // the candle chart. The other chart keeps its old period.
                if (value.Equals(Periods.trend))
                {
                    (tChart.Content as IRefactoryChartGroup).module_period = value;

                }
                else
                {
                    (cChart.Content as IRefactoryChartGroup).module_period = value;


                }


                (DataContext as SimpleChartGroupViewModel).module_period = value;




                // This is read after the view model holds the new period. The chart that is now
                // hidden has its data feed stopped.
                if ((DataContext as SimpleChartGroupViewModel).IsShowTrend)
                {
                    (cChart.Content as Widget).StopDataFeed();

                }
                else
                {
                    (tChart.Content as Widget).StopDataFeed();

                }

                // The bar's period selector follows the new period, also when the change came from
                // code rather than from the combo box.
                ChartBarBase?.SyncStates(value);


                // Reapplies the indicator list of whichever family is now on screen.
                SyncIndicatorStates();
            }

        }



        /// <summary>
        /// Makes the displayed family's chart match its list. It shows every listed key, removes
        /// catalogue keys that are not listed, then hands the list over as ShowIndicatorKeys. It
        /// works on CurrentChartGroup, so the view model flags pick the family. The list must be
        /// non-null, because it is iterated first.
        /// </summary>
        private void SyncIndicatorStates()
        {
            if ((DataContext as SimpleChartGroupViewModel).IsShowTrend)
            {
                foreach (var key in MiniTrendIndicator)
                {
                    // Trend panes open as non-main, under the mapped pack name, or under the key
                    // itself when no mapping exists.
                    if (system_variable_instance.instance.DicKeyToPackName.TryGetValue(key, out string name))
                    {
                        this.CurrentChartGroup.ShowChart(key, name, false);
                    }
                    else
                    {
                        this.CurrentChartGroup.ShowChart(key, key, false);
                    }

                }

                // Removal walks the factory's trend catalogue, so a key outside that catalogue is
                // never removed here.
                foreach (var key in (ChartGroupFactory.GetIntance()).Trendindicators)
                {
                    if (MiniTrendIndicator?.Contains(key) == false)
                    {
                        this.CurrentChartGroup.RemoveChart(key, key);
                    }

                }
                (this.CurrentChartGroup as IindictorKeysSettable).ShowIndicatorKeys = MiniTrendIndicator.ToHashSet();


            }
            else
            {

                foreach (var key in MiniCandleIndicator)
                {
                    // A candle key with a main pack name opens on the main pane only if
                    // GuestIndicatorPolicy allows it. Otherwise it falls back to the key as its
                    // name and the chart group's default pane.
                    if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string mainName) && GuestIndicatorPolicy.IsAllowOpenIndicator(key))
                    {
                        this.CurrentChartGroup.ShowChart(key, mainName, true);//需要区分main
                    }
                    else
                    {
                        this.CurrentChartGroup.ShowChart(key, key);
                    }

                }

                foreach (var key in (ChartGroupFactory.GetIntance()).Candleindicators)
                {
                    // Removal mirrors the show step: a key with a main pack name is removed from
                    // the main pane under that name, others under the key.
                    if (!MiniCandleIndicator.Contains(key))
                    {
                        if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string mainName))
                        {
                            this.CurrentChartGroup.RemoveChart(key, mainName, true);
                        }
                        else
                        {
                            this.CurrentChartGroup.RemoveChart(key, key);
                        }
                    }

                }
                (this.CurrentChartGroup as IindictorKeysSettable).ShowIndicatorKeys = MiniCandleIndicator.ToHashSet();



            }
        }


        /// <summary>
        /// The setter stores the list, possibly filtered, and mirrors it onto the bar's check
        /// states. A non-null value is required, because ToHashSet is called on it.
        /// </summary>
        public List<string> MiniTrendIndicator
        {
            get
            {
                return _MiniTrendIndicator;
            }
            set
            {


                // Only in MiniMultiPeriod with a valid security is the list restricted to the
                // indicators configured for that security's page. Example: the page gives {A, B}
                // and value is [B, C]. A is removed from the chart because it is not chosen, C is
                // removed because the page does not allow it, and the list becomes [B].
                if (Security.IsGood(Helpers._Security) && _CurrentChartTypes == ChartGroupBarTypes.MiniMultiPeriod)
                {

                    //处理主力，副力指标
                    var indicatorNames = IndicatorConfigManager.Instance.GetTrendIndicators(FutureHelper.GetPageNameBySecury(Helpers._Security));
                    HashSet<string> realIndicators = new HashSet<string>();
                    foreach (var iname in indicatorNames)
                    {
                        // Configured names are mapped to the keys the charts use before any
                        // comparison.
                        realIndicators.Add(MultiPeriodMiniBar.GetRealIndicator(iname));
                    }
                    //遍历传入趋势
                    var newlist = value;
                    // Each removal is sent for the main pane and for the sub pane with an empty
                    // name, so the key leaves whichever pane holds it.
                    foreach (var iname in realIndicators)
                    {
                        if (!newlist.Contains(iname))
                        {
                            this.CurrentChartGroup.RemoveChart(iname, "", true);
                            this.CurrentChartGroup.RemoveChart(iname, "");
                        }

                    }
                    foreach (var iname in newlist)
                    {
                        if (!realIndicators.Contains(iname))
                        {
                            this.CurrentChartGroup.RemoveChart(iname, "", true);
                            this.CurrentChartGroup.RemoveChart(iname, "");
                        }

                    }


                    // newlist is the same object as value, so RemoveAll edits the caller's list.
                    // Callers that keep their list should pass a copy, as IndicatorChange and the
                    // mode set-up do.
                    newlist.RemoveAll(x => { return !realIndicators.Contains(x); });
                    _MiniTrendIndicator = newlist;


                }
                else
                {


                    _MiniTrendIndicator = value;
                }


                // value is the same list as newlist, so in the filtered case the bar receives the
                // filtered list.
                ChartBarBase?.SyncStates(value.ToHashSet(), ChartFamily.TrendChart);
            }
        }

        /// <summary>
        /// Same filtering and bar sync as MiniTrendIndicator, against the page's candle indicators.
        /// </summary>
        public List<string> MiniCandleIndicator
        {
            get
            {
                return _MiniCandleIndicator;
            }
            set
            {
                // Example as for trend: with page candle indicators {A, B} and value [B, C], A and
                // C are removed from the chart and the list becomes [B].
                if (Security.IsGood(Helpers._Security) && _CurrentChartTypes == ChartGroupBarTypes.MiniMultiPeriod)
                {

                    //处理主力，副力指标
                    var indicatorNames = IndicatorConfigManager.Instance.GetCandleIndicators(FutureHelper.GetPageNameBySecury(Helpers._Security));
                    HashSet<string> realIndicators = new HashSet<string>();
                    foreach (var iname in indicatorNames)
                    {
                        realIndicators.Add(MultiPeriodMiniBar.GetRealIndicator(iname));
                    }
                    var newlist = value;
                    foreach (var iname in realIndicators)
                    {
                        if (!newlist.Contains(iname))
                        {
                            this.CurrentChartGroup.RemoveChart(iname, "", true);
                            this.CurrentChartGroup.RemoveChart(iname, "");
                        }

                    }
                    foreach (var iname in newlist)
                    {
                        if (!realIndicators.Contains(iname))
                        {
                            this.CurrentChartGroup.RemoveChart(iname, "", true);
                            this.CurrentChartGroup.RemoveChart(iname, "");
                        }

                    }
                    // Also edits the caller's list in place, since newlist and value are the same
                    // object.
                    newlist.RemoveAll(x => { return !realIndicators.Contains(x); });
                    _MiniCandleIndicator = newlist;


                }
                else
                {


                    _MiniCandleIndicator = value;
                }

                ChartBarBase?.SyncStates(value.ToHashSet(), ChartFamily.CandleChart);



            }
        }

        /// <summary>
        /// Setting the mode rebuilds the bar and the chart configuration for that mode.
        /// </summary>
        public ChartGroupBarTypes CurrentChartTypes
        {
            get
            {
                return _CurrentChartTypes;
            }
            set
            {
                // Stored before the set-up, so the indicator setters called from
                // InitChartFunAndBar already see the new mode.
                _CurrentChartTypes = value;
                InitChartFunAndBar();

            }
        }
        /// <summary>
        /// Builds the mode's chart bar. Then, per mode, it sets each chart's indicator catalogue,
        /// function components, menus and starting indicators, and finally places the bar. Each
        /// call creates and adds a new bar.
        /// </summary>
        void InitChartFunAndBar()
        {

            // The bar is wired to this view's indicator and period handlers and is bound to the
            // same view model. The factory may return null.
            ChartBarBase = ChartBarFactory.CreateChartBar(_CurrentChartTypes)?.InitView((DataContext as SimpleChartGroupViewModel), Indicatro_OnSelectionChanged, ComboBox_SelectionChanged).CreateMiniBar();

            (tChart.Content as IRefactoryChartGroup).MiniChartGroupBarTypes = _CurrentChartTypes;

            switch (_CurrentChartTypes)
            {
                case ChartGroupBarTypes.TrendInCandle:
                    (tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Trendindicators;
                    (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
                    // Components must be registered before RegistryContext, because the menus are
                    // built from each chart's function list.
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(_trendMiniType));
                    this.cChart.RegisterFunction(ChartFamily.CandleChart, ChartGroupFactory.GetIntance().MiniCandleComponents);
                    RegistryContext();
                    break;
                // Here the starting lists are not set. Only the catalogues, components and menus
                // are configured.
                case ChartGroupBarTypes.MiniMultiPeriod:
                    (tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = IndicatorConfigManager.Instance.GetTrendIndicators(FutureHelper.GetPageNameBySecury(Helpers._Security));

                    // With a MultiPeriodMiniBar, the candle catalogue comes from the security's
                    // page. The two candle keys are skipped and a MAIN_ prefix is stripped, so
                    // MAIN_X and X collapse into one entry X in the set.
                    if (ChartBarBase is MultiPeriodMiniBar)
                    {
                        var pagekeys = system_variable_instance.instance.DicPageNameToIndicator[FutureHelper.GetPageNameBySecury(Helpers._Security)];
                        HashSet<string> showPackKeys = new HashSet<string>();
                        foreach (var key in pagekeys)
                        {
                            if (key.Equals(IndicatorKeys.CandlePack) || key.Equals(IndicatorKeys.CandleCFQSet))
                            {
                                continue;
                            }

                            var realpacney = key;
                            if (key.StartsWith("MAIN_"))
                            {
                                realpacney = key.Substring("MAIN_".Length);
                            }
                            showPackKeys.Add(realpacney);
                        }
                        (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = showPackKeys;
                    }
                    else
                    {
                        (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;

                    }
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(_trendMiniWithoutFloatType));
                    this.cChart.RegisterFunction(ChartFamily.CandleChart, FuncComponentConfigManager.Instance.GetCandleComponents(_candleMiniWithoutFloatType));
                    RegistryContext();
                    break;
                // The shown indicators come from the saved multi-stock user config instead of the
                // factory defaults.
                case ChartGroupBarTypes.SoloMultiPeriod:
                    (this.tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Trendindicators;
                    (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentTypes.SoloMultiPeriod));
                    this.cChart.RegisterFunction(ChartFamily.CandleChart, ChartGroupFactory.GetIntance().MiniCandleComponents);

                    (this.tChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = XmlManagerObject.Instance.userconfig.multiStockModel.TrendChecked;
                    (this.cChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = XmlManagerObject.Instance.userconfig.multiStockModel.CandleChecked;
                    RegistryContext();
                    break;
                // This mode uses fixed component sets and never calls RegistryContext, so no
                // context menus are built for it.
                case ChartGroupBarTypes.CandleInTrend:
                    (this.tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Trendindicators;
                    (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentTypes.Win20));
                    this.cChart.RegisterFunction(ChartFamily.CandleChart, FuncComponentConfigManager.Instance.GetCandleComponents(CandleComponentTypes.Asset));
                    (this.tChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniCandleIndicator;
                    (this.cChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniTrendIndicator;
                    // The lists are copies, so the setters' in-place filtering and the user's
                    // toggles leave the factory sets untouched.
                    MiniCandleIndicator = ChartGroupFactory.GetIntance().MiniCandleIndicator.ToList();
                    MiniTrendIndicator = ChartGroupFactory.GetIntance().MiniTrendIndicator.ToList();
                    break;
                case ChartGroupBarTypes.MultiStockGroup:
                    (this.tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Trendindicators;
                    (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
                    // In this mode only the trend chart registers components, and no menus are
                    // built.
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(_trendMiniMultiStockType));
                    (this.tChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniCandleIndicator;
                    (this.cChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniTrendIndicator;
                    MiniCandleIndicator = ChartGroupFactory.GetIntance().MiniCandleIndicator.ToList();
                    MiniTrendIndicator = ChartGroupFactory.GetIntance().MiniTrendIndicator.ToList();
                    break;
                case ChartGroupBarTypes.SoloTrend:
                    // Assigning a local Visibility replaces the IsShowCandle binding set in the
                    // constructor, so the candle chart stays collapsed whatever the view model
                    // says.
                    cChart.Visibility = Visibility.Collapsed;
                    InitDefaultComponent();
                    break;
                // Playback marks the trend group, hides its refresh label and swaps its data
                // handler factory for one that creates TrendDetailsDataHandler.
                case ChartGroupBarTypes.TrendPlayback:
                    (this.tChart.Content as BaseChartGroup).IsTrendPlayback = true;
                    (this.tChart.Content as TrendChartGroup).SetRefreshLabelVisable(Visibility.Collapsed);
                    (this.tChart.Content as ICreateTrendDataHandler).CreateTrendDataHandler = new CreateDataHandlerDelegate(() => { return new TrendDetailsDataHandler(); });


                    (this.tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = TrendPlaybackManager.Instance.AllIndicatorKeys;
                    (this.tChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = TrendPlaybackManager.Instance.SelectedIndicators.ToHashSet();
                    // A copy, so toggles here do not alter the playback manager's selection.
                    MiniTrendIndicator = TrendPlaybackManager.Instance.SelectedIndicators.ToList();

                    (this.cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
                    (this.cChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniCandleIndicator;
                    MiniCandleIndicator = ChartGroupFactory.GetIntance().MiniCandleIndicator.ToList();

                    // Trend components are registered last in this mode, and no menus are built.
                    this.tChart.RegisterFunction(ChartFamily.TrendChart, FuncComponentConfigManager.Instance.GetTrendComponents(TrendComponentTypes.TrendPlayback));
                    break;
                default:
                    // Unlisted modes get factory defaults, with no components and no menus.
                    InitDefaultComponent();


                    break;
            }

            // The bar goes into the plug-in title bar when one was given, else into the grid.
            // _pluginTitleBar is only set after the parameterless constructor has run, so the mode
            // must be set after construction for this choice to see it.
            if (ChartBarBase != null)
            {
                if (_pluginTitleBar != null)
                    _pluginTitleBar.AddTitleBarTailElement(ChartBarBase);
                else
                    GridLayout.AddChild(ChartBarBase);
            }

        }
        /// <summary>
        /// Builds each chart's context menu from the functions registered on it. It must follow
        /// RegisterFunction.
        /// </summary>
        private void RegistryContext()
        {
            tChart.ContextMenu = ChartGroupFactory.InitCandleMenuItems((tChart.Content as IChartRegisterable), ChartGroupFactory.GetIntance().MiniTrendMunuItems((tChart.Content as IChartRegisterable).ListFunc));
            cChart.ContextMenu = ChartGroupFactory.InitCandleMenuItems((cChart.Content as IChartRegisterable), ChartGroupFactory.GetIntance().MiniCandleMunuItems((cChart.Content as IChartRegisterable).ListFunc));
        }

        /// <summary>
        /// Applies factory defaults to both catalogues and both shown sets. The lists are copies,
        /// so later edits do not touch the factory.
        /// </summary>
        private void InitDefaultComponent()
        {
            (this.tChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Trendindicators;
            (cChart.Content as IRefactoryChartGroup).AllIndicatorKeys = ChartGroupFactory.GetIntance().Candleindicators;
            (this.tChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniTrendIndicator;
            (this.cChart.Content as IRefactoryChartGroup).ShowIndicatorKeys = ChartGroupFactory.GetIntance().MiniCandleIndicator;
            MiniCandleIndicator = ChartGroupFactory.GetIntance().MiniCandleIndicator.ToList();
            MiniTrendIndicator = ChartGroupFactory.GetIntance().MiniTrendIndicator.ToList();
        }
        #endregion
        /// <summary>
        /// Creates the view model, both charts and the grid, binds the charts and wires their
        /// events. The mode and the period are left for callers to set afterwards.
        /// </summary>
        public MiniChartGroupView()
        {


            SimpleChartGroupViewModel ViewModel = new SimpleChartGroupViewModel();


            // The view model is this control's DataContext, and every access below casts it back.
            base.DataContext = ViewModel;

            tChart = new TrendSimple();
            cChart = new CandleSimple();
            GridLayout = new Grid();
            var row1s = new RowDefinition() { Height = GridLength.Auto };
            var row2s = new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) };
            GridLayout.RowDefinitions.Add(row1s);
            GridLayout.RowDefinitions.Add(row2s);


            // Both charts follow the view model's Security one way.
            var tchartBinding = new Binding("Security") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = ViewModel };
            tChart.SetBinding(ControlBase.SecurityProperty, tchartBinding);
            // IsShowTrend and IsShowCandle, through the converter, decide which chart is visible.
            var trendVisibleBinding = new Binding("IsShowTrend") { Converter = new BoolToVisibilityConverter(), Mode = BindingMode.OneWay, Source = ViewModel };
            tChart.SetBinding(Widget.VisibilityProperty, trendVisibleBinding);


            var cchartBinding = new Binding("Security") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Source = ViewModel };
            cChart.SetBinding(ControlBase.SecurityProperty, cchartBinding);
            var candleVisibleBinding = new Binding("IsShowCandle") { Converter = new BoolToVisibilityConverter(), Mode = BindingMode.OneWay, Source = ViewModel };
            cChart.SetBinding(Widget.VisibilityProperty, candleVisibleBinding);

            // A double click is detected on the preview left-button-down through ClickCount. Only
            // the trend chart is wired for it.
            tChart.PreviewMouseLeftButtonDown += tChart_MouseDoubleClick;


            // Both charts share one handler that prepares or suppresses their context menus.
            tChart.ContextMenuOpening += Chart_ContextMenuOpening;
            cChart.ContextMenuOpening += Chart_ContextMenuOpening;



            GridLayout.AddChild(tChart, 0, 1);
            // After adding the charts, crosshair moves are routed to the header update. Time-area
            // shadowing and hiding the cross line both hide the header.
            GridLayout.AddChild(cChart, 0, 1);
            (tChart.Content as BaseChartGroup).CrossTimeChangedNotify += MiniChartGroupView_CrossTimeChangedNotify;
            (cChart.Content as BaseChartGroup).CrossTimeChangedNotify += MiniChartGroupView_CrossTimeChangedNotify;
            (tChart.Content as BaseChartGroup).TimeAreaShadowed += MiniChartGroupView_TimeAreaShadowed;
            (cChart.Content as BaseChartGroup).TimeAreaShadowed += MiniChartGroupView_TimeAreaShadowed;
            (tChart.Content as BaseChartGroup).HideCrossLineNotify += MiniChartGroupView_TimeAreaShadowed;
            (cChart.Content as BaseChartGroup).HideCrossLineNotify += MiniChartGroupView_TimeAreaShadowed;
            base.Content = GridLayout;






        }


        /// <summary>
        /// The view of a plug-in that hands it its title bar: the title bar takes the first row and holds the chart bar.
        /// </summary>
        public MiniChartGroupView(Weldalio.Plugins.PluginTitleBar pluginTitleBar) : this()
        {
            // Kept for InitChartFunAndBar, which places the chart bar into this title bar instead
            // of the grid.
            _pluginTitleBar = pluginTitleBar;
            GridLayout.AddChild(pluginTitleBar);
        }

        private RoutedEventHandler _ContextMenuEventHandler;
        /// <summary>
        /// The setter forwards the handler to the current bar, so a bar must already exist, which
        /// means a mode that creates one was set before.
        /// </summary>
        public RoutedEventHandler ContextMenuEventHandler
        {
            get
            { return _ContextMenuEventHandler; }
            set
            {
                _ContextMenuEventHandler = value;
                this.ChartBarBase.contextMenuEventHandler = _ContextMenuEventHandler;
            }
        }
        /// <summary>
        /// Refreshes the bar header from the data at the crosshair time and shares the time with
        /// other views.
        /// </summary>
        private void MiniChartGroupView_CrossTimeChangedNotify(EventType type, EventArgs e)
        {
            if (e is CrossDateChangedArgs args)
            {

                if (this.CurrentChartTypes == ChartGroupBarTypes.MiniMultiPeriod)
                {
                    // IsTrend reads the chart's actual visibility, which picks the float-window
                    // data set or the field dictionary for the header.
                    if (IsTrend)
                    {
                        var fws = this.GetCurrentData<FloatWindowDataSet>(args.time);
                        ChartBarBase?.UpdateHeader<FloatWindowDataSet>(fws);

                    }
                    else
                    {
                        var fws = this.GetCurrentData<Dictionary<Field, FieldValue>>(args.time);
                        ChartBarBase?.UpdateHeader<Dictionary<Field, FieldValue>>(fws);
                    }


                }
                // Only the view under the mouse passes the time and price on through ActionCross.
                if (this.IsMouseOver)
                {
                    ActionCross?.Invoke(args.time, args.PriceValue);
                }

            }



            // Runs for any event arg. The header is shown only while the cross line is visible and
            // no simple title was asked for.
            if (!this.ShowSimpleTrendTitle && (CurrentChartGroup as BaseChartGroup).IsShowCrossLine())
            {

                ChartBarBase?.ShowHeader();
            }



        }

        /// <summary>
        /// Shared by shadowing and cross-line hiding. Both only hide the header.
        /// </summary>
        private void MiniChartGroupView_TimeAreaShadowed(EventType type, EventArgs e)
        {

            ChartBarBase?.HideHeader();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The selected item's Tag carries the Period. Assigning it runs the full
                // module_period switch.
                module_period = (e.AddedItems[0] as ComboBoxItem).Tag as Period;

                // A period restored by the page (IsPeriodInit) selects the box too; it is not a choice to save.
                if (!IsPeriodInit)
                    OnConfigChanged?.Invoke();
            }


        }

        /// <summary>
        /// Raised after a user's period choice and after each indicator toggle.
        /// </summary>
        public Action OnConfigChanged { get; set; }

        /// <summary>
        /// The flag lives on the view model. ComboBox_SelectionChanged reads it to avoid raising
        /// OnConfigChanged for a restored period.
        /// </summary>
        public bool IsPeriodInit
        {
            get => (DataContext as SimpleChartGroupViewModel).IsPeriodInit;
            set => (DataContext as SimpleChartGroupViewModel).IsPeriodInit = value;
        }

        /// <summary>
        /// A chart other than the source takes the edited list for the period's family (a copy: the setters filter in place)
        /// and shows it when that family is on screen.
        /// </summary>
        public void IndicatorChange(Period period, List<string> indicators, object source)
        {
            // Ignores its own broadcast, because Indicatro_OnSelectionChanged has already applied
            // the change here.
            if (ReferenceEquals(source, this))
                return;
            var isTrend = period.Equals(Periods.trend);
            if (isTrend)
                MiniTrendIndicator = indicators.ToList();
            else
                MiniCandleIndicator = indicators.ToList();
            // A list for the hidden family is only stored. It is applied when module_period next
            // switches, through SyncIndicatorStates.
            if (isTrend == (DataContext as SimpleChartGroupViewModel).IsShowTrend)
                SyncIndicatorStates();
        }

        /// <summary>
        /// Handles a check or uncheck in the bar for the family of the current period. It updates
        /// the chart, the list and the bar, then notifies siblings and the owner.
        /// </summary>
        private void Indicatro_OnSelectionChanged(bool IsChecked, string PackKey, string PackName, bool isMain)
        {

            if ((DataContext as SimpleChartGroupViewModel).module_period.Equals(Periods.trend))
            {
                if (IsChecked)
                {
                    //在Main或者副地方都可以打开
                    this.CurrentChartGroup.ShowChart(PackKey, PackName, isMain);

                    // The list is edited through the getter, so the setter's page filtering does
                    // not run for toggles.
                    MiniTrendIndicator.Add(PackKey);

                }
                else
                {

                    this.CurrentChartGroup.RemoveChart(PackKey, PackName, isMain);

                    MiniTrendIndicator.Remove(PackKey);
                    //除去对应的值
                }

                ChartBarBase?.SyncStates(MiniTrendIndicator.ToHashSet(), ChartFamily.TrendChart); ;
            }
            else
            {
                // A checked key the guest policy refuses goes to the removal branch, so it is
                // removed rather than opened.
                if (IsChecked && GuestIndicatorPolicy.IsAllowOpenIndicator(PackKey))
                {

                    this.CurrentChartGroup.ShowChart(PackKey, PackName, isMain);



                    MiniCandleIndicator.Add(PackKey);


                }
                else
                {
                    this.CurrentChartGroup.RemoveChart(PackKey, PackName, isMain);
                    MiniCandleIndicator.Remove(PackKey);
                }


                ChartBarBase?.SyncStates(MiniCandleIndicator.ToHashSet(), ChartFamily.CandleChart);
            }
            var period = (DataContext as SimpleChartGroupViewModel).module_period;
            // Siblings receive the live list with this view as the source. IndicatorChange copies
            // it and skips the source.
            ActionIndicator?.Invoke(period, period.Equals(Periods.trend) ? MiniTrendIndicator : MiniCandleIndicator, this);
            OnConfigChanged?.Invoke();
        }

        /// <summary>
        /// Returns the candle group if both flags are set, and null if neither is. The
        /// null-conditional forwarders below then do nothing or return defaults.
        /// </summary>
        public IRefactoryChartGroup CurrentChartGroup
        {
            get
            {
                if ((DataContext as SimpleChartGroupViewModel).IsShowCandle)
                {
                    return cChart.Content as IRefactoryChartGroup;
                }
                if ((DataContext as SimpleChartGroupViewModel).IsShowTrend)
                {
                    return tChart.Content as IRefactoryChartGroup;
                }
                return null;
            }
        }

        /// <summary>
        /// Based on the actual visibility of the trend chart, not the view model flag.
        /// </summary>
        private bool IsTrend => tChart.Visibility == Visibility.Visible;
        /// <summary>
        /// Prepares each menu item with the current security and period before the menu opens.
        /// </summary>
        private void Chart_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var contextMenu = (sender as System.Windows.Controls.Control).ContextMenu;
            if (contextMenu != null)
            {
                var CurrentPerio = (DataContext as SimpleChartGroupViewModel).module_period;
                foreach (var item in contextMenu.Items)
                {

                    if (!(item is Separator))
                    {
                        if (item is IMenuItem i)
                        {
                            // With no valid security, marking the event handled keeps WPF from
                            // opening the menu.
                            if ((DataContext as SimpleChartGroupViewModel).Security == null || (DataContext as SimpleChartGroupViewModel).Security.IsBad)
                            {
                                e.Handled = true;
                                return;
                            }
                            i.OnNotifyContextMenuOpening((DataContext as SimpleChartGroupViewModel).Security, CurrentPerio);
                        }
                        else
                        {
                            // Any other non-separator item also marks the event handled, which
                            // suppresses the menu. The loop still notifies the items that follow.
                            e.Handled = true;

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Backing field for ShowSimpleTrendTitle, which the crosshair handler checks before
        /// showing the header.
        /// </summary>
        private bool _showSimpleTrendTitle;

        /// <summary>
        /// A simple title keeps the bar without the crosshair's quote header.
        /// </summary>
        public bool ShowSimpleTrendTitle
        {
            get => _showSimpleTrendTitle;
            set
            {
                _showSimpleTrendTitle = value;
                // This only hides the header. Turning the option off does not re-show it; the
                // header returns on the next crosshair event.
                if (value)
                {
                    ChartBarBase?.HideHeader();
                }
            }
        }

        /// <summary>
        /// Sets the bar's left or right margin to width and leaves the other side unchanged.
        /// Nothing happens without a bar.
        /// </summary>
        public void SetTitleEmptyWidth(double width, bool isLeft)
        {
            if (ChartBarBase == null)
            {
                return;
            }
            // Thickness is a struct, so it is copied, changed and assigned back.
            var margin = ChartBarBase.Margin;
            if (isLeft)
            {
                margin.Left = width;
            }
            else
            {
                margin.Right = width;
            }
            ChartBarBase.Margin = margin;
        }

        public bool IsOutPlotRange()
        {

            // True when there is no chart group.
            return (CurrentChartGroup as BaseChartGroup)?.IsOutRange(Mouse.GetPosition(this)) ?? true;
        }
        public DateTime GetCrossDateTime()
        {
            // Gives default(DateTime) when there is no chart group.
            return ((CurrentChartGroup as BaseChartGroup)?.GetCrossLineDate()).GetValueOrDefault();
        }

        public void SetShadowEnable(bool enable)
        {

        }


        /// <summary>
        /// Moves the shown chart's cross line to a time taken from another view. Nothing happens
        /// without a chart group.
        /// </summary>
        public void MoveToDate(DateTime dateTime, DateTime preDateTime, Period OriginPeriod, bool isShowCorssLine, double priceValue)
        {
            (CurrentChartGroup as BaseChartGroup)?.UpdateCrossLine(dateTime, preDateTime, OriginPeriod, isShowCorssLine, priceValue);

        }
        /// <summary>
        /// Moves the shown chart's cross line to a time and a vertical pixel position.
        /// </summary>
        public void MoveToDateAndPointY(DateTime dateTime, double pointY)
        {
            (CurrentChartGroup as BaseChartGroup)?.UpdateCrossLine(dateTime, pointY);
        }

        /// <summary>
        /// Both lookups give default values when there is no chart group.
        /// </summary>
        public DateTime GetPreCrossDatetime(DateTime CurTime) => (CurrentChartGroup as BaseChartGroup)?.GetPreCrossDatetime(CurTime) ?? default(DateTime);
        public T GetCurrentData<T>(DateTime CurTime) where T : class => (CurrentChartGroup as BaseChartGroup)?.GetCurrentData<T>(CurTime) ?? default(T);

        /// <summary>
        /// On a double click with a valid security, it navigates to the quotation page for that
        /// security.
        /// </summary>
        private void tChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2 && !Security.IsNullOrBad((DataContext as SimpleChartGroupViewModel).Security))
            {

                // The chart group may consume the click at this point first, in which case no
                // navigation happens.
                if (CurrentChartGroup.OnAddtionalEventSolution<Point>(e.GetPosition(this)))
                {
                    e.Handled = true;
                    return;
                }
                var result_parms = new KeyboardElfResultCastArgs()
                {
                    new_security = (DataContext as SimpleChartGroupViewModel).Security,
                    from_type = where_from_type.f_k_m_o_t_c_cx

                };
                // The page change and the command both get the same args, which carry the view
                // model's security.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, result_parms);

                System.Windows.Input.RoutedCommand command = ConsoleCommands.keyboard_elf_result_cast.command;
                // Runs the keyboard elf result command against the main window with the same args.
                command.Execute(result_parms, System.Windows.Application.Current.MainWindow);

                e.Handled = true;
            }

        }
        /// <summary>
        /// MiniCanldeGroup可见时刷新Bar
        /// </summary>
        public void RefreshBar()
        {
            // Restarts the bar's feed only while the view is visible.
            if (IsVisible)
            {
                ChartBarBase?.RestartDataFeed();
            }
        }

        /// <summary>
        /// Receives the crosshair time and price when this view is under the mouse.
        /// </summary>
        private Action<DateTime, double> ActionCross { get; set; }

        /// <summary>
        /// Receives the period, the live indicator list and this view after each toggle.
        /// </summary>
        private Action<Period, List<string>, object> ActionIndicator { get; set; }

        /// <summary>
        /// One callback is kept, and a later registration replaces the earlier one.
        /// </summary>
        public void RegistryFuncCallBack(Action<DateTime, double> action)
        {

            ActionCross = action;
        }

        /// <summary>
        /// Told the period and the edited indicator list each time the user checks or unchecks an
        /// indicator here; one callback is kept.
        /// </summary>
        public void RegistryIndicatorCallBack(Action<Period, List<string>, object> action)
        {
            ActionIndicator = action;
        }

        /// <summary>
        /// Forwards to the shown chart group and does nothing, or returns a default, when there is
        /// none.
        /// </summary>
        public void SetIntermediateTime(Period period, DateTime intermediateDate) => (CurrentChartGroup as BaseChartGroup)?.SetIntermediateTime(period, intermediateDate);

        public void SetDateRange(DateTime preDate, Period period, DateTime beginDate, DateTime endDate) => (CurrentChartGroup as BaseChartGroup)?.SetDateRange(preDate, period, beginDate, endDate);

        public DateTime GetPreDatetimeInCache(DateTime CurTime) => (CurrentChartGroup as BaseChartGroup)?.GetPreDatetimeInCache(CurTime) ?? default(DateTime);

    }
}
