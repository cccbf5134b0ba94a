/*
 * Provides the shared toolbar behaviour for the analysis chart widgets: a period combo box, an
 * indicator button that opens a blurred popup of indicator choices, and a button that toggles a
 * zoom lock. InitView stores the view model and three callbacks, and it must run before the first
 * SyncStates(Period) call, because that call builds the controls from ViewDataContext and copies
 * the indicator callback. User actions go out through those callbacks, and SyncStates pushes
 * period and indicator state back in. Subclasses choose which of the three labels go into the
 * title bar and may react to view-model changes.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    public abstract class ChartBarBase : Widget
    {
        /// <summary>
        /// Set by InitView; MakeComboContext, IndexBtn_Click, GetIndicators and
        /// UpdateLockZoomButtonVisibility all read it and throw on a null reference if InitView has
        /// not run.
        /// </summary>
        protected SimpleChartGroupViewModel ViewDataContext;
        /// <summary>
        /// Null until the first SyncStates(Period) call builds the controls; SyncStates uses that
        /// null to decide whether to build or only reselect.
        /// </summary>
        WeldalioBorderComboBox PeriodCombox;
        /// <summary>
        /// Created lazily by MakeBlurryControl, one popup per chart family, and reused on later
        /// clicks.
        /// </summary>
        protected Popup TrendBlurry;
        protected Popup CandleBlurry;
        /// <summary>
        /// Copy of IndicatorSelectionChangedAction taken when the controls are built; each popup
        /// subscribes to this copy once, at creation, so a later InitView does not rewire popups
        /// that already exist.
        /// </summary>
        protected IndicatorSelectionChanged indicatorSelectionChanged;

        WeldalioIcon _lockIcon;
        WeldalioIcon _unlockIcon;
        /// <summary>
        /// Current lock state; SetZoomLockButtonState is its only writer and keeps the icon and
        /// tooltip in step with it.
        /// </summary>
        bool _isZoomLock;

        protected IndicatorSelectionChanged IndicatorSelectionChangedAction;
        protected SelectionChangedEventHandler SelectionChangedEventHandler;
        protected ZoomLockChanged ZoomLockChangedAction;

        /// <summary>
        /// The shown subclasses place a chosen subset of periodsLabel, indexLabel and LockZoomBtn
        /// into the title bar and wrap it as Child.
        /// </summary>
        public abstract ChartBarBase CreateMiniBar(PluginTitleBar pluginTitleBar);
        /// <summary>
        /// Must be assigned before the controls are built, since building fills its Content and the
        /// popups anchor to it.
        /// </summary>
        public Label indexLabel { get; set; }
        public Label periodsLabel { get; set; }
        public Label LockZoomBtn { get; set; }

        /// <summary>
        /// Builds the toolbar controls; its only caller is SyncStates(Period) while PeriodCombox is
        /// still null, so it runs once per instance.
        /// </summary>
        private void ChartBarBase_Loaded()
        {
            PeriodCombox = MakeComboContext();
            this.periodsLabel.Content = PeriodCombox;

            // The tunnelling Preview event fires before the combo box handles the click, so the
            // period list is refreshed before the drop-down opens.
            PeriodCombox.PreviewMouseLeftButtonDown += this.PeriodsLabel_MouseDown;
            var indexBtn = new WeldalioSecondaryBorderButton()
            {
                ContentKey = "SecurityGrid.MultiStockPage.Index",
                Size = WidgetSize.Small,
                Visibility = Visibility.Visible
            };
            this.indexLabel.Content = indexBtn;
            indexBtn.Click += this.IndexBtn_Click;
            indicatorSelectionChanged = IndicatorSelectionChangedAction;

            //锁定k线缩放级别
            LockZoomBtn.Content = _unlockIcon;
            LockZoomBtn.ToolTip = "锁定当前K线的缩放级别";
            LockZoomBtn.PreviewMouseLeftButtonDown += LockZoomBtn_ButtonDown;
        }

        /// <summary>
        /// Toggles through SetZoomLockButtonState first, so the callback receives the new state:
        /// unlocked becomes true.
        /// </summary>
        private void LockZoomBtn_ButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetZoomLockButtonState(!_isZoomLock);
            ZoomLockChangedAction?.Invoke(_isZoomLock);
        }

        /// <summary>
        /// Changes only the field and the button's look and does not raise ZoomLockChangedAction,
        /// so outside code can restore a state without the callback firing.
        /// </summary>
        public void SetZoomLockButtonState(bool isLock)
        {
            _isZoomLock = isLock;
            if (_isZoomLock)
            {
                LockZoomBtn.Content = _lockIcon;
                LockZoomBtn.ToolTip = "解除锁定K线的缩放级别";
            }
            else
            {
                LockZoomBtn.Content = _unlockIcon;
                LockZoomBtn.ToolTip = "锁定当前K线的缩放级别";
            }
        }

        /// <summary>
        /// Keeps the combo box's items in step with the shared
        /// SimpleChartGroupViewModel.PeriodsCollection before it opens.
        /// </summary>
        private void PeriodsLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Leaves the event unhandled so the combo box still receives the click and opens.
            e.Handled = false;
            var CurrentList = SimpleChartGroupViewModel.PeriodsCollection;
            var OriginList = (PeriodCombox.DataContext as PeriodsViewModel).Periods;
            var originWidth = this.PeriodCombox.ActualWidth;
            // SequenceEqual compares element by element in order, so a reordered list also
            // triggers the rebuild.
            if (!CurrentList.SequenceEqual(OriginList))
            {
                // Pins Width to the current rendered width while the items are swapped, then
                // returns it to auto (NaN) before EndInit; the swap is batched between BeginInit
                // and EndInit.
                this.PeriodCombox.Width = originWidth;
                this.PeriodCombox.BeginInit();
                (this.PeriodCombox.DataContext as PeriodsViewModel).Periods = CurrentList;
                (this.PeriodCombox.DataContext as PeriodsViewModel).SelectPeriod = ViewDataContext.module_period;
                this.PeriodCombox.Width = double.NaN;
                this.PeriodCombox.EndInit();
            }
            //Cbas事件上报
            if (BratenorData.FirstNavigationPathNodes.TryGetValue(ModuleHost.CurrentPageName, out var navigationInfo))
            {
                // Sent only when the current page has a navigation entry; other pages report
                // nothing.
                WeldalioBratenor.Current.SendActionNew(25169, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                    navigationInfo.DisplayName, "分析图", "周期");
            }
        }
        public ChartGroupBarTypes chartGroupBarTypes { get; set; }
        /// <summary>
        /// Stores the view model and callbacks and subscribes to the view model's PropertyChanged,
        /// returning this for chaining; each call adds another subscription.
        /// </summary>
        public ChartBarBase InitView(SimpleChartGroupViewModel ViewDataContext, IndicatorSelectionChanged action, SelectionChangedEventHandler selectionChangedEventHandler, ZoomLockChanged zoomLockAction)
        {
            this.ViewDataContext = ViewDataContext;
            IndicatorSelectionChangedAction = action;
            SelectionChangedEventHandler = selectionChangedEventHandler;
            ZoomLockChangedAction = zoomLockAction;
            ViewDataContext.PropertyChanged += ChartBarBase_PropertyChanged;
            return this;
        }

        public RoutedEventHandler contextMenuEventHandler { get; set; }

        /// <summary>
        /// Hook for subclasses; the base does nothing on view-model changes.
        /// </summary>
        internal virtual void ChartBarBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Creates the period combo box bound to a new PeriodsViewModel seeded with the current
        /// module_period.
        /// </summary>
        private WeldalioBorderComboBox MakeComboContext()
        {
            var combObxViewModel = new PeriodsViewModel(ViewDataContext.module_period);
            WeldalioBorderComboBox comboBox = new WeldalioBorderComboBox();
            comboBox.Focusable = false;
            comboBox.DataContext = combObxViewModel;
            // Items pass through Period2StringConverter for display; both bindings are
            // asynchronous, so values can arrive after this method returns.
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Periods") { Mode = BindingMode.TwoWay, IsAsync = true, Converter = new Period2StringConverter() });
            comboBox.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedIndex") { Mode = BindingMode.TwoWay, IsAsync = true });
            ScrollViewer.SetCanContentScroll(comboBox, false);
            combObxViewModel.PropertyChanged += (s, e) =>
            {
                // Only SelectedIndex changes are forwarded; the handler gets an empty removed list
                // and the newly selected period as the only added item.
                if (e.PropertyName == "SelectedIndex")
                {
                    // Dispatcher.Invoke runs the callback on the UI thread and blocks the raising
                    // thread until it finishes.
                    this.Dispatcher.Invoke(() =>
                    {
                        SelectionChangedEventHandler?.Invoke(e, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new List<Core.Period> { }, new List<Core.Period> { combObxViewModel.SelectPeriod }));
                    });
                }
            };
            return comboBox;
        }

        /// <summary>
        /// Any period other than trend is treated as a candle chart.
        /// </summary>
        void IndexBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ViewDataContext.module_period.Equals(Periods.trend))
            {
                // MakeBlurryControl builds the popup on first use and refreshes its default
                // selection on every call, so the popup opens with the latest synced indicators.
                MakeBlurryControl(chart_family.Trend);
                TrendBlurry.IsOpen = true;
            }
            else
            {
                MakeBlurryControl(chart_family.Candle);
                CandleBlurry.IsOpen = true;
            }
            //Cbas事件上报
            if (BratenorData.FirstNavigationPathNodes.TryGetValue(ModuleHost.CurrentPageName, out var navigationInfo))
            {
                WeldalioBratenor.Current.SendActionNew(25169, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                    navigationInfo.DisplayName, "分析图", "指标");
            }
        }

        /// <summary>
        /// Stores the indicator set for the trend or candle family and ignores other families; the
        /// stored set is applied the next time that family's popup is opened.
        /// </summary>
        public void SyncStates(HashSet<string> indicators, DataVisualization.Interface.ChartFamily chartFamily)
        {
            if (chartFamily == DataVisualization.Interface.ChartFamily.Trend)
            {
                MiniTrendIndicator = indicators;
            }
            else if (chartFamily == DataVisualization.Interface.ChartFamily.Candle)
            {
                MiniCandleIndicator = indicators;
            }
        }

        /// <summary>
        /// The first call builds the controls and returns without applying period, so the combo box
        /// starts at ViewDataContext.module_period; later calls set SelectPeriod on the existing
        /// combo view model.
        /// </summary>
        public void SyncStates(Period period)
        {
            if (PeriodCombox == null)
            {
                ChartBarBase_Loaded();
                return;
            }
            (this.PeriodCombox.DataContext as PeriodsViewModel).SelectPeriod = period;
        }


        /// <summary>
        /// Null means MakeBlurryControl falls back to ChartGroupFactory's default set.
        /// </summary>
        public HashSet<string> MiniCandleIndicator { get; set; } = null;

        public HashSet<string> MiniTrendIndicator { get; set; } = null;
        /// <summary>
        /// A popup is built on the first request for its family and subscribed to
        /// indicatorSelectionChanged once; DefaultSelectedIndicators is reassigned on every call.
        /// </summary>
        protected virtual void MakeBlurryControl(chart_family chart_Family)
        {
            switch (chart_Family)
            {
                case chart_family.Trend:
                    if (TrendBlurry == null)
                    {
                        var indexBox = new IndexBoxControl(chart_Family, true)
                        {
                            DefaultSelectedIndicators = MiniTrendIndicator == null ? ChartGroupFactory.GetIntance().MiniTrendIndicator : MiniTrendIndicator,
                            MainChartIndicators = GetIndicators(IndicatorType.Trend),
                        };
                        indexBox.OnSelectionChanged += indicatorSelectionChanged;
                        var p = MakeBluryPopUp(indexBox);
                        TrendBlurry = p;
                    }
                    ((TrendBlurry.Child as UserControl).Content as IndexBoxControl).DefaultSelectedIndicators = MiniTrendIndicator == null ? ChartGroupFactory.GetIntance().MiniTrendIndicator : MiniTrendIndicator;
                    break;
                case chart_family.Candle:
                    if (CandleBlurry == null)
                    {
                        // Candle popups get both the main-chart and Melvinex indicator sets, while
                        // trend popups get only the trend set.
                        var indexBoxViewModel = new IndexBoxControl(chart_Family, true)
                        {
                            DefaultSelectedIndicators = MiniCandleIndicator == null ? ChartGroupFactory.GetIntance().MiniCandleIndicator : MiniCandleIndicator,
                            MainChartIndicators = GetIndicators(IndicatorType.CandleMain),
                            MelvinexChartIndicators = GetIndicators(IndicatorType.CandleMelvinex)
                        };
                        indexBoxViewModel.OnSelectionChanged += indicatorSelectionChanged;
                        var p = MakeBluryPopUp(indexBoxViewModel);
                        CandleBlurry = p;
                    }
                    ((CandleBlurry.Child as UserControl).Content as IndexBoxControl).DefaultSelectedIndicators = MiniCandleIndicator == null ? ChartGroupFactory.GetIntance().MiniCandleIndicator : MiniCandleIndicator;
                    break;
            }
        }

        /// <summary>
        /// Wraps a child in a blurred, translucent container inside a popup that closes when the
        /// user clicks outside it.
        /// </summary>
        protected Popup MakeBluryPopUp(FrameworkElement child)
        {
            Popup popuppanel = new Popup()
            {
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                PopupAnimation = PopupAnimation.Fade,
                Margin = new Thickness(4)
            };
            var blur = new BlurryUserControl();
            blur.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            blur.BorderThickness = new Thickness(0);
            blur.Magnification = 0.25;
            blur.BlurRadius = 5;
            blur.Content = child;
            // The blur is taken from the main window's content.
            blur.BlurContainer = Application.Current.MainWindow.Content as UIElement;
            popuppanel.PlacementTarget = child;
            popuppanel.Child = blur;
            // The popup opens below indexLabel.
            popuppanel.PlacementTarget = indexLabel;
            return popuppanel;
        }

        /// <summary>
        /// Selects which of the view model's indicator sets GetIndicators returns.
        /// </summary>
        public enum IndicatorType
        {
            Trend,
            CandleMain,
            CandleMelvinex
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// The data-feed and header members are no-ops here, and subclasses override the ones they
        /// need.
        /// </summary>
        public override void StartDataFeed()
        {

        }

        public override void MarketChanged(string market)
        {

        }

        public override void StopDataFeed()
        {

        }

        public virtual void UpdateHeader<T>(T headerData)
            where T : class
        {

        }

        public virtual void HideHeader()
        {

        }

        public virtual void ShowHeader()
        {

        }

        /// <summary>
        /// Maps each enum value to the matching view-model set; the default branch returns null for
        /// values outside the enum.
        /// </summary>
        public virtual HashSet<string> GetIndicators(ChartBarBase.IndicatorType type)
        {
            switch (type)
            {
                case IndicatorType.Trend:
                    return ViewDataContext.TrendIndicators;
                case IndicatorType.CandleMain:
                    return ViewDataContext.CandleMainIndicators;
                case IndicatorType.CandleMelvinex:
                    return ViewDataContext.CandleMelvinexIndicators;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Hides the lock button for the trend period and shows it for every other period; nothing
        /// in this class calls it, so callers must run it after a period change.
        /// </summary>
        public void UpdateLockZoomButtonVisibility()
        {
            if (ViewDataContext.module_period.Equals(Periods.trend))
            {
                LockZoomBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                LockZoomBtn.Visibility = Visibility.Visible;
            }
        }
    }
}
