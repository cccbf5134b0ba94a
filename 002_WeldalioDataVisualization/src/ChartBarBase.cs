/*
 * Base class for compact chart header bars. Each bar offers a period drop-down, an indicator
 * button that opens a blurred pop-up picker, and a settings icon that opens a context menu. A
 * caller first hands over the view model and callbacks through InitView. The label contents are
 * built once, the first time SyncStates(Period) runs, because that is where ChartBarBase_Loaded is
 * called. Period choices come from SimpleChartGroupViewModel.PeriodsCollection and are re-synced
 * into the combo box each time it is pressed, while indicator sets come from SyncStates or factory
 * defaults. Subclasses lay out the shared labels in CreateMiniBar and may react to view-model
 * property changes.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BratenorHelper = Weldalio.Sdk.BratenorData;
using chart_family = Weldalio.Sdk.chart_family;

namespace Weldalio.DataVisualization
{
    public abstract class ChartBarBase :  Widget
    {
        #region Fields

        /// <summary>
        /// View model shared with the owning chart group, set by InitView. It supplies the current
        /// period and the indicator sets, so InitView must run before any of the bar's controls are
        /// built.
        /// </summary>
        protected SimpleChartGroupViewModel ViewDataContext;

        /// <summary>
        /// Host whose content becomes the indicator button; it is also the placement target of both
        /// indicator pop-ups.
        /// </summary>
        public Label indexLabel;

        /// <summary>
        /// Host whose content becomes the period combo box once ChartBarBase_Loaded has run.
        /// </summary>
        public Label periodsLabel;

        /// <summary>
        /// Null until ChartBarBase_Loaded runs; SyncStates(Period) tests it to trigger that
        /// one-time build.
        /// </summary>
        private TransparentCombobox PeriodCombox;

        /// <summary>
        /// Indicator pop-ups, one per chart family, created on first use by MakeBlurryControl and
        /// reused on later clicks.
        /// </summary>
        protected Popup TrendBlurry;

        protected Popup CandleBlurry;

        protected IndicatorSelectionChanged indicatorSelectionChanged;

        private WeldalioIcon settingIcon;


        /// <summary>
        /// Host for the settings icon; a mouse press on it opens MenuContextMenu.
        /// </summary>
        internal Label dockLabel;

        #endregion

        #region Properties
        /// <summary>
        /// Set by ChartBarFactory to the type the bar was created for.
        /// </summary>
        public ChartGroupBarTypes chartGroupBarTypes { get; set; }
        protected IndicatorSelectionChanged IndicatorSelectionChangedAction;

        protected SelectionChangedEventHandler SelectionChangedEventHandler;


        /// <summary>
        /// Created on the first press of the settings icon and kept for every later press.
        /// </summary>
        private ContextMenu MenuContextMenu;

        #endregion

        #region Abstract Method
        /// <summary>
        /// Builds the subclass's layout from the shared labels and returns this bar.
        /// </summary>
        public abstract ChartBarBase CreateMiniBar();
        #endregion

        #region Constructer

        /// <summary>
        /// Creates only the empty label hosts and the settings icon. Their contents are filled
        /// later by ChartBarBase_Loaded, which needs the view model from InitView.
        /// </summary>
        public ChartBarBase()
        {
            indexLabel = new Label
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            periodsLabel = new Label
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            settingIcon = new WeldalioIcon("System.NewMenu");
            dockLabel = new Label { VerticalAlignment = VerticalAlignment.Center };
        }

        #endregion


        #region Init
        /// <summary>
        /// Fills the three label hosts once. MakeComboContext reads ViewDataContext.module_period
        /// and subscribes SelectionChangedEventHandler, so InitView must have run first or those
        /// reads hit a null reference.
        /// </summary>
        private void ChartBarBase_Loaded()
        {
            #region  周期下拉框初始化
            PeriodCombox = MakeComboContext();
            periodsLabel.Content = PeriodCombox;
            // The tunnelling PreviewMouseDown re-syncs the items when the box is pressed, ahead of
            // the box's own mouse handling.
            PeriodCombox.PreviewMouseDown += PeriodsLabel_MouseDown;
            #endregion

            #region 指标下拉框初始化
            var borderAndIndexBtn = new WindowButton
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Visible,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            indexLabel.Content = borderAndIndexBtn;
            borderAndIndexBtn.set_ui_text("SecurityGrid.MultiStockPage.Index");
            borderAndIndexBtn.Click += IndexBtn_Click;
            #endregion

            #region 指标框初始化
            // The callback is copied here, once. Pop-ups created later subscribe this copy, so an
            // action passed to InitView after this first build does not reach them.
            indicatorSelectionChanged = this.IndicatorSelectionChangedAction;
            #endregion

            #region setting
            dockLabel.Content = settingIcon;
            dockLabel.MouseDown += DockLabel_MouseDown;
            #endregion

        }

        #endregion

        #region periodsLabel

        /// <summary>
        /// Reconciles the combo items with PeriodsCollection by index. Existing items are reused
        /// and relabelled when their Tag differs, missing ones are appended, surplus ones are
        /// trimmed from the end, and the item matching module_period is selected. Example: with 5
        /// periods and 7 items, items 0 to 4 are refreshed and items 6 then 5 are removed. If no
        /// period matches, Idx stays 0 and the first item is selected.
        /// </summary>
        private void PeriodsLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int Idx = 0;
            var coll = SimpleChartGroupViewModel.PeriodsCollection;
            for (int i = 0; i < coll.Count; i++)
            {
                if (i >= PeriodCombox.Items.Count)
                {
                    var item = new ComboBoxItem()
                    {
                        Tag = coll[i],
                        Content = coll[i].ToString(),
                        Focusable = false,
                        IsTabStop = false
                    };
                    PeriodCombox.Items.Add(item);
                    item.IsSelected = ViewDataContext.module_period == coll[i];
                }
                else
                {
                    if (!(PeriodCombox.Items[i] as ComboBoxItem).Tag.Equals(coll[i]))
                    {
                        (PeriodCombox.Items[i] as ComboBoxItem).Content = coll[i].ToString();
                        (PeriodCombox.Items[i] as ComboBoxItem).Tag = coll[i];
                    }

                    (PeriodCombox.Items[i] as ComboBoxItem).IsSelected = ViewDataContext.module_period == (PeriodCombox.Items[i] as ComboBoxItem).Tag as Period;
                }
                // This compares against the Tag after any relabelling above, so it reflects the
                // current collection entry.
                if (ViewDataContext.module_period == (PeriodCombox.Items[i] as ComboBoxItem).Tag as Period)
                {
                    Idx = i;
                }
            }
            if (coll.Count < PeriodCombox.Items.Count)
            {
                while (PeriodCombox.Items.Count > coll.Count)
                {
                    PeriodCombox.Items.RemoveAt(PeriodCombox.Items.Count - 1);
                }
            }
            // When the index actually changes, this raises SelectionChanged, which is wired to the
            // handler passed to InitView.
            PeriodCombox.SelectedIndex = Idx;

            // The action is sent only when the current page name has an entry in
            // FirstNavigationPathNodes. That entry's DisplayName is passed together with fixed
            // label strings.
            if (BratenorHelper.FirstNavigationPathNodes.TryGetValue(ModuleHost.CurrentPageName, out Info parentTopic))
            {
                WeldalioBratenor.Current.SendActionNew(25169, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, parentTopic.DisplayName, "分析图", "周期");
            }


        }
        #endregion

        #region Sync message
        /// <summary>
        /// Stores the view model and callbacks, and subscribes to PropertyChanged so subclasses can
        /// react through ChartBarBase_PropertyChanged. It builds no controls and returns this for
        /// chaining; each call adds another subscription.
        /// </summary>
        public ChartBarBase InitView(SimpleChartGroupViewModel ViewDataContext, IndicatorSelectionChanged action, SelectionChangedEventHandler selectionChangedEventHandler)
        {
            this.ViewDataContext = ViewDataContext;
            this.IndicatorSelectionChangedAction = action;
            SelectionChangedEventHandler = selectionChangedEventHandler;
            ViewDataContext.PropertyChanged += ChartBarBase_PropertyChanged;
            return this;
        }



        #endregion
        #region Setting
        /// <summary>
        /// The menu is created once, and contextMenuEventHandler is attached to Opened at that
        /// moment. A handler assigned after the first press is therefore not used, and a null one
        /// adds nothing.
        /// </summary>
        private void DockLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MenuContextMenu == null)
            {
                MenuContextMenu = new ContextMenu();
                dockLabel.ContextMenu = MenuContextMenu;
                MenuContextMenu.PlacementTarget = dockLabel;
                MenuContextMenu.Placement = PlacementMode.Bottom;
                MenuContextMenu.Opened += contextMenuEventHandler;
            }
            MenuContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The bar itself adds no items to the menu; this handler runs each time the menu opens.
        /// </summary>
        public RoutedEventHandler contextMenuEventHandler { get; set; }
        #endregion

        /// <summary>
        /// Empty hook; MiniChartBarWithMenu overrides it to refresh its title.
        /// </summary>
        internal virtual void ChartBarBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }


        /// <summary>
        /// Builds the period box with one item per period. Each item's Tag holds its Period so
        /// selection can later be matched by value. The view model's current period is preselected,
        /// and the caller's SelectionChanged handler is attached.
        /// </summary>
        private TransparentCombobox MakeComboContext()
        {
            TransparentCombobox _comboBox = new TransparentCombobox
            {
                Focusable = false,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0)
            };
            ControlExtension.SetBorderBrushKey(_comboBox, BrushKeys.L3);
            ControlExtension.SetFontSizeKey(_comboBox, FontKeys.Smaller);

            foreach (Period period in SimpleChartGroupViewModel.PeriodsCollection)
            {
                ComboBoxItem _item = new ComboBoxItem
                {
                    Tag = period,
                    Content = period.ToString(),
                    Focusable = false,
                    IsTabStop = false,
                    IsSelected = (ViewDataContext.module_period == period)
                };
                _comboBox.Items.Add(_item);

            }
            _comboBox.SelectionChanged += SelectionChangedEventHandler;

            return _comboBox;
        }

        /// <summary>
        /// Opens the trend picker when the current period equals Periods.trend and the candle
        /// picker for every other period, building the picker first if needed.
        /// </summary>
        private void IndexBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ViewDataContext.module_period.Equals(Periods.trend))
            {
                MakeBlurryControl(chart_family.trend);
                TrendBlurry.IsOpen = true;
            }
            else
            {
                MakeBlurryControl(chart_family.candle);
                CandleBlurry.IsOpen = true;
            }
            if (BratenorHelper.FirstNavigationPathNodes.TryGetValue(ModuleHost.CurrentPageName, out Info parentTopic))
            {
                WeldalioBratenor.Current.SendActionNew(25169, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, parentTopic.DisplayName, "分析图", "指标");
            }

        }

        /// <summary>
        /// Stores the indicator set for one family; the next MakeBlurryControl call pushes it into
        /// that family's picker. Families other than Trend and Candle are ignored.
        /// </summary>
        public void SyncStates(HashSet<string> indicators, ChartFamily chartFamily)
        {
            switch (chartFamily)
            {
                case ChartFamily.Trend:
                    MiniTrendIndicator = indicators;
                    return;
                case ChartFamily.Candle:
                    MiniCandleIndicator = indicators;
                    return;
            }
        }
        /// <summary>
        /// Builds the bar's controls on the first call, then marks the item whose Tag equals period
        /// as selected. An item that is already selected is left alone, and if nothing matches, the
        /// selection is unchanged.
        /// </summary>
        public void SyncStates(Period period)
        {
            if (PeriodCombox == null)
            {
                ChartBarBase_Loaded();
            }
            foreach (var item in PeriodCombox.Items)
            {

                var combItem = item as ComboBoxItem;
                if (combItem != null)
                {
                    if (combItem.Tag as Period == period)
                    {
                        if (!combItem.IsSelected)
                            (item as ComboBoxItem).IsSelected = true;

                    }
                }
            }
        }
        /// <summary>
        /// Null until SyncStates sets them; MakeBlurryControl then falls back to the
        /// ChartGroupFactory defaults.
        /// </summary>
        public HashSet<string> MiniCandleIndicator { get; set; }
        public HashSet<string> MiniTrendIndicator { get; set; }
        /// <summary>
        /// Creates each family's pop-up once and subscribes the indicator callback only at
        /// creation. On every call it reassigns DefaultSelectedIndicators, so a set stored by
        /// SyncStates after creation appears on the next opening. Trend passes one main list;
        /// candle also passes the Melvinex list.
        /// </summary>
        protected virtual void MakeBlurryControl(chart_family chart_Family)
        {
            switch (chart_Family)
            {
                case chart_family.trend:
                    if (TrendBlurry == null)
                    {
                        IndexBoxControl indexBox = new IndexBoxControl(chart_Family) { DefaultSelectedIndicators = MiniTrendIndicator ?? ChartGroupFactory.GetIntance().MiniTrendIndicator, MainChartIndicators = GetIndicators(IndicatorType.Trend), };
                        indexBox.OnSelectionChanged += indicatorSelectionChanged;
                        Popup blurryPopUp = MakeBluryPopUp(indexBox);
                        TrendBlurry = blurryPopUp;
                    }
                    (((TrendBlurry.Child as UserControl).Content as IndexBoxControl)).DefaultSelectedIndicators = MiniTrendIndicator ?? ChartGroupFactory.GetIntance().MiniTrendIndicator;
                    break;
                case chart_family.candle:
                    if (this.CandleBlurry == null)
                    {
                        IndexBoxControl indexBox = new IndexBoxControl(chart_Family) { DefaultSelectedIndicators = MiniCandleIndicator ?? ChartGroupFactory.GetIntance().MiniCandleIndicator, MainChartIndicators = GetIndicators(IndicatorType.CandleMain), MelvinexChartIndicators = GetIndicators(IndicatorType.CandleMelvinex) };
                        indexBox.OnSelectionChanged += indicatorSelectionChanged;
                        Popup blurryPopUp = MakeBluryPopUp(indexBox);
                        this.CandleBlurry = blurryPopUp;
                    }
                    (((CandleBlurry.Child as UserControl).Content as IndexBoxControl)).DefaultSelectedIndicators = MiniCandleIndicator ?? ChartGroupFactory.GetIntance().MiniCandleIndicator;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wraps child in a blurred background control inside a pop-up that closes on an outside
        /// click. PlacementTarget is assigned twice, and the last assignment anchors the pop-up
        /// below indexLabel.
        /// </summary>
        protected Popup MakeBluryPopUp(FrameworkElement child)
        {
            Popup popup = new Popup()
            {
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                PopupAnimation = PopupAnimation.Scroll,
                Margin = new Thickness(4),

            };
            // The blur source is the main window's content, so Application.Current.MainWindow must
            // exist when the pop-up is built.
            BlurryUserControl blurry = new BlurryUserControl
            {
                BorderThickness = new Thickness(0),
                Magnification = 0.25,
                BlurRadius = 5,
                Content = child,
                BlurContainer = Application.Current.MainWindow.Content as UIElement,
            };
            UserControlExtension.SetBackgroundKey(blurry, SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            popup.PlacementTarget = child;
            popup.Child = blurry;
            popup.PlacementTarget = indexLabel;
            return popup;
        }

        #region ModuleBase

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Data-feed hooks of the base widget; this bar does nothing in them.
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

        #endregion
        /// <summary>
        /// No-op header hooks for subclasses to override.
        /// </summary>
        public virtual void UpdateHeader<T>(T data)
            where T : class
        { }

        public virtual void HideHeader()
        { }
        public virtual void ShowHeader()
        { }
        #region IndicatorType
        public enum IndicatorType
        {
            Trend, CandleMain, CandleMelvinex
        }

        /// <summary>
        /// Returns the view model's set for the given type, or null for an unknown value;
        /// subclasses may override it to supply other lists.
        /// </summary>
        public virtual HashSet<string> GetIndicators(IndicatorType type)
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

        #endregion
    }
}
