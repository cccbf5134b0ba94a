/*
 * Coordinates the multi-stock comparison view through one shared instance that holds the period,
 * grid size, indicator selections and display toggles. Each setter saves its value into the user
 * config's multiStockModel and pushes it by reflection onto the current StockCompareWidget's
 * observed chart models and its Bar. Two widgets register: the one named "window", shown in a
 * pop-out window, and the one embedded in the main page. Switching between them changes
 * CurStockCompareWidget and then calls DataSyncHoronization, which copies the stock selection and
 * re-runs the setters so the newly current widget gets the same settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Input;
using System.Windows.Interop;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using System.Linq.Expressions;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using static Weldalio.Sdk.Helpers;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;

namespace Weldalio.Widgets
{
    public class CompareManager : IGridMultiStockCompareSettable,IChartGroupDataViewModel
    {

        static CompareManager _Instance = null;
        public static CompareManager Instance
        {
            get
            {
                // Besides creating the instance, makes sure the persisted multiStockModel exists,
                // because every setter below writes into it.
                if (_Instance == null)
                {
                    _Instance = new CompareManager();
                    if (XmlManagerObject.Instance.userconfig.multiStockModel == null)
                        XmlManagerObject.Instance.userconfig.multiStockModel = MultiStockModel.Init();
                }
                return _Instance;
            }
        }

    


        /// <summary>
        /// Takes the column first and the row second, and passes them to the widget in that same
        /// order. The values are saved to the config before the current widget re-lays out, and the
        /// pop-out window, if it has been created, is then activated.
        /// </summary>
        public void SetColumnAndRow(int col, int row)
        {
            this.Rows = row;
            this.Columns = col;
            XmlManagerObject.Instance.userconfig.multiStockModel.RowCount = Rows;
            XmlManagerObject.Instance.userconfig.multiStockModel.ColumnCount = Columns;
            CurStockCompareWidget?.SetColumnAndRow(Columns, Rows);
            window?.Activate();
        }

        Period _Period;
        public Period CurPeriod
        {
            get
            {
                return _Period;
            }
            set
            {
                _Period = value;
                // Both the id and the name are persisted so that RegistryWidget can rebuild the
                // Period from them on the next registration.
                XmlManagerObject.Instance.userconfig.multiStockModel.PeriodId = _Period.Id();
                XmlManagerObject.Instance.userconfig.multiStockModel.PeriodName = value.name;
                UpdateObserve(value, nameof(CurPeriod));
            }
        }

        bool _IsShowWatchTools;
        public bool IsShowWatchTools
        {
            get { return _IsShowWatchTools; }
            set
            {
                _IsShowWatchTools = value;
                XmlManagerObject.Instance.userconfig.multiStockModel.IsShowWatchTools = value;
                UpdateObserve(value, nameof(IsShowWatchTools));
            }
        }


        bool _IsLinkageCrossLine;
        public bool IsLinkageCrossLine
        {
            get { return _IsLinkageCrossLine; }
            set
            {
                _IsLinkageCrossLine = value;
                XmlManagerObject.Instance.userconfig.multiStockModel.IsLinkedCross = value;
                UpdateObserve(value, nameof(IsLinkageCrossLine));
            }
        }

        bool _IsShowFloatWindow;
        public bool IsShowFloatWindow
        {
            get { return _IsShowFloatWindow; }
            set
            {
                _IsShowFloatWindow = value;
                XmlManagerObject.Instance.userconfig.multiStockModel.IsShowFloatWindow = value;
                UpdateObserve(value, nameof(IsShowFloatWindow));
            }
        }




        public int Rows { get; set; }
        public int Columns { get; set; }
        /// <summary>
        /// Looks up the property with the same name on IChartGroupDataViewModel, so every caller
        /// must pass a nameof that matches a settable property of that interface. The value is set
        /// on each observed chart model and then on the widget's Bar.
        /// </summary>
        private void UpdateObserve(object obj,string PropName)
        {

            foreach (var item in CurStockCompareWidget?.ObserveCollections)
            {
                var prop = typeof(IChartGroupDataViewModel).GetProperty(PropName);
                prop.SetValue(item, obj);
            }

            var prop1 = typeof(IChartGroupDataViewModel).GetProperty(PropName);
            prop1.SetValue(CurStockCompareWidget?.Bar, obj);
        }

        public StockCompareWidget CurStockCompareWidget { get; set; }

        StockCompareWidget WindowStockCompareWidget;
        StockCompareWidget MainChartStockCompareWidget;
        /// <summary>
        /// A widget whose Name is "window" is kept as the pop-out widget, and any other name is
        /// kept as the main-page widget. Either way, the registered widget becomes current and the
        /// persisted settings are reloaded through the setters, so the widget receives them at
        /// once.
        /// </summary>
        public void RegistryWidget(StockCompareWidget obj)
        {
            if(obj.Name.Equals("window"))
            {
                WindowStockCompareWidget = obj;
            }
            else
            {
                MainChartStockCompareWidget = obj;
            }
            CurStockCompareWidget = obj;
            var PeriodId = XmlManagerObject.Instance.userconfig.multiStockModel.PeriodId;
            var PeriodName = XmlManagerObject.Instance.userconfig.multiStockModel.PeriodName;
            _Instance.TrendHasSetUpIndicator = XmlManagerObject.Instance.userconfig.multiStockModel.TrendChecked;
            _Instance.CandleHasSetUpIndicator = XmlManagerObject.Instance.userconfig.multiStockModel.CandleChecked;
            _Instance.CurPeriod = new Period(PeriodId, PeriodName);
            _Instance.SetColumnAndRow(XmlManagerObject.Instance.userconfig.multiStockModel.ColumnCount, XmlManagerObject.Instance.userconfig.multiStockModel.RowCount);
            _Instance.Columns = XmlManagerObject.Instance.userconfig.multiStockModel.ColumnCount;
            _Instance.IsShowWatchTools = XmlManagerObject.Instance.userconfig.multiStockModel.IsShowWatchTools;
            _Instance.IsLinkageCrossLine = XmlManagerObject.Instance.userconfig.multiStockModel.IsLinkedCross;
            _Instance.IsShowFloatWindow = XmlManagerObject.Instance.userconfig.multiStockModel.IsShowFloatWindow;
        }
        public void UpdateSecurity(Security security)
        {
        }
        /// <summary>
        /// Called after CurStockCompareWidget has been switched, with the widget that was current
        /// before. With null it only re-lays out the current widget using the stored Columns and
        /// Rows.
        /// </summary>
        public void DataSyncHoronization(StockCompareWidget prewidget)
        {
            if (prewidget == null)
            {
                CurStockCompareWidget?.SetColumnAndRow(Columns, Rows);
                return;
            }

            int rows = prewidget._Row;
            int cols = prewidget._Column;

            // Assumes a current widget exists. The securities, block and index are shared from the
            // previous widget so both views show the same selection.
            CurStockCompareWidget.Securities = prewidget.Securities;
            CurStockCompareWidget.Block = prewidget.Block;
            CurStockCompareWidget.Index = prewidget.Index;
            // Each self-assignment re-runs the setter, which saves the value again and pushes it
            // to the new current widget's observers.
            CurPeriod = CurPeriod;

            IsShowWatchTools = IsShowWatchTools;
            IsLinkageCrossLine = IsLinkageCrossLine;
            IsShowFloatWindow = IsShowFloatWindow;
            // The grid size comes from the previous widget and is clamped to at least 1: for
            // example, a _Row of 0 becomes 1 row. Rows and Columns are set directly, so they
            // bypass the config writes that SetColumnAndRow performs.
            Rows = Math.Max(1, rows);
            Columns = Math.Max(1, cols);
            CurStockCompareWidget?.SetColumnAndRow(Columns, Rows);
            TrendHasSetUpIndicator = TrendHasSetUpIndicator;
            CandleHasSetUpIndicator = CandleHasSetUpIndicator;
        }
        /// <summary>
        /// Only acts on a minimized window, restoring it to its normal state; a hidden or absent
        /// window is left alone.
        /// </summary>
        public void ShowWindow()
        {
            if (window != null && window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
                window.Show();
            }
        }

        /// <summary>
        /// The button's Tag picks the direction: "up" pops the view out into its own window, and
        /// any other tag hides that window and returns to the multi-stock page in the main widget.
        /// </summary>
        public void OnClickPopup(object sender, RoutedEventArgs args)
        {
            if((sender as Button).Tag.ToString() == "up")
            {
                // If the main-page widget sits inside a ProductWidget, that ancestor's
                // CallReturnBack runs before the pop-out is shown.
                var mw = get_nearest_parent_with_type<ProductWidget>(MainChartStockCompareWidget);
                if (mw is not null)
                    mw.CallReturnBack();
                // The window is built only once. The button text and tag are switched to the
                // full-screen variant at that moment, and later pops reuse the hidden window.
                if (window == null)
                {
                    Instance.PopupButtonContent = "SecurityGrid.MultiStockPage.FullScreen";
                    Instance.PopupButtonTag = "down";
                    WindowStockCompareWidget = new StockCompareWidget("window", MainChartStockCompareWidget?.ParentModule);
                    window = MakeWindow();

                    // Re-raises text typed in the pop-out on its owner window, so handlers on the
                    // main window still receive keyboard text input.
                    window.PreviewTextInput += (s, e) =>
                    {
                        var window = (s as Window)?.Owner;
                        window?.RaiseEvent(e);
                    };

                    window.Content = WindowStockCompareWidget;
                }
                // The current widget must be switched before syncing, because DataSyncHoronization
                // copies from its argument into CurStockCompareWidget.
                CurStockCompareWidget = WindowStockCompareWidget;
                DataSyncHoronization(MainChartStockCompareWidget);
                window.Show();
                CurStockCompareWidget.Focusable = true;
                CurStockCompareWidget.Focus();
            }
            else
            {
                // Hides the window instead of closing it, so the instance stays available for the
                // next pop-out.
                window?.HideLayer();
                window?.Hide();

                ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            }

        }

        /// <summary>
        /// Runs the same path as the window's Esc event, including clearing the crosshair first.
        /// </summary>
        public void OnEscCloseWindow()
        {
            if (window != null)
            {
                OnEscOrQuitHandler(window, new System.ComponentModel.CancelEventArgs(true));
            }
        }

        WeldalioWindow window;
        WeldalioWindow TipsWindow = null;
        /// <summary>
        /// Builds a 726 by 528 window owned by the main window and places it at the main window's
        /// bottom-right corner. When the main window is maximized, the screen working area, which
        /// is in device pixels, is divided by dpi_scale. For example, a right edge of 1920 at a
        /// scale of 1.5 gives Left = 1280 - 726 - 1 = 553.
        /// </summary>
        WeldalioWindow MakeWindow()
        {
            TipsWindow = new WeldalioWindow(false, false) { Title = "多股同列", ShowInTaskbar = true, Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.Manual, Height = 528, Width = 726 };
            TipsWindow.Loaded += TipsWindow_Loaded;

            var dpi_scale = Weldalio.Sdk.Misc.OS.dpi_scale;
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                TipsWindow.Left = screen.WorkingArea.Right / dpi_scale - TipsWindow.Width - 1;
                TipsWindow.Top = screen.WorkingArea.Bottom / dpi_scale - TipsWindow.Height;
            }
            else
            {
                TipsWindow.Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.Width - TipsWindow.Width - 1;
                TipsWindow.Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height - TipsWindow.Height;
            }

            return TipsWindow;
        }

        /// <summary>
        /// Wires the close, Esc and close-button handlers once and then unsubscribes itself, so
        /// later Loaded events add no duplicate handlers.
        /// </summary>
        private void TipsWindow_Loaded(object sender, RoutedEventArgs e)
        {

            TipsWindow.Closing += TipsWindow_Closing;
            TipsWindow.EscCloseWindowEvent += OnEscOrQuitHandler;
            TipsWindow.CloseButton.PreviewMouseLeftButtonDown += CloseButton_PreviewMouseLeftButtonDown;
            TipsWindow.Loaded -= TipsWindow_Loaded;
        }

        /// <summary>
        /// Every close request is cancelled, so the window is only ever hidden and the reused field
        /// stays valid.
        /// </summary>
        private void TipsWindow_Closing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            if (args != null)
                args.Cancel = true;
        }

        /// <summary>
        /// Does nothing unless the pop-out widget is visible. Otherwise it hides the window and
        /// hands state back to the main-page widget.
        /// </summary>
        private void CloseButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (WindowStockCompareWidget.IsVisible == false)
                return;

            window?.HideLayer();

            window?.Hide();
            CurStockCompareWidget = MainChartStockCompareWidget;
            DataSyncHoronization(WindowStockCompareWidget);
        }

        /// <summary>
        /// Esc is handled in two steps. If any chart group in the pop-out shows a crosshair, all
        /// crosshairs are turned off and the window stays open; only a later Esc with no crosshair
        /// hides the window and syncs back to the main-page widget.
        /// </summary>
        private void OnEscOrQuitHandler(object sender, EventArgs e)
        {
            if (WindowStockCompareWidget.IsVisible == false)
                return;

            IEnumerable<IChartGroupGetable> it = WindowStockCompareWidget.FindLogicChildren<IChartGroupGetable>();
            if (it.Any(it => it.CurrentChartGroup.menu_is_show_cross_line))
            {
                it.ToList().ForEach(it =>
                {
                    it.CurrentChartGroup.menu_is_show_cross_line = false;
                });
                return;
            }

            window?.HideLayer();
            window?.Hide();
            CurStockCompareWidget = MainChartStockCompareWidget;
            DataSyncHoronization(WindowStockCompareWidget);
        }

        public ChartCoupleView CurMouseOverGroupView {get;set;}

        public string DisplayName => "";

  
        /// <summary>
        /// Maps indicator keys to display labels. The initializer calls Add, so if two keys are
        /// equal, construction throws.
        /// </summary>
        public Dictionary<string, string> IndicatorKeyNamePair { get; set; } = new()
        {
            {indictorskeys.VolumePack,"成交量" },
            {indictorskeys.YestodayVolumePack,"成交对比" },
            {indictorskeys.TrendBigMoneyPack,"主力净额" },
            {indictorskeys.MacdPack,"MACD" },
            {indictorskeys.KdjPack,"KDJ" },
            {"fenshi9zhuan","分时九转" },
            {indictorskeys.CandleMaPack,"均线" },
            {indictorskeys.CandleBollPack,"Boll" },
            {indictorskeys.CandleBollMelviNexPack,"Boll" },
            {indictorskeys.Candle9ZhuanPack,"神奇九转" },
            {indictorskeys.candle_volume_pack,"成交量" },
            {indictorskeys.candle_amount_pack,"成交额" },
            {indictorskeys.CandleMacdPack,"MACD" },
            {indictorskeys.CandleKdjPack,"KDJ" },
            {indictorskeys.BigMoneyPack,"主力净额" },
        };
        HashSet<string> _TrendHasSetUpIndicator = new HashSet<string>();
        HashSet<string> _CandleHasSetUpIndicator = new HashSet<string>();
        public string PopupButtonContent { get; set; } = "SecurityGrid.MultiStockPage.PopupWindow";
        public string PopupButtonTag { get; set; } = "up";
        /// <summary>
        /// Shows or removes the indicator on every observed chart group by unwrapping each
        /// ChartGroup as a Decorator whose Child is an IChartGroupGetable. The key is then recorded
        /// in the trend set when the current period is Periods.trend, and in the candle set
        /// otherwise.
        /// </summary>
        public void indicatorSelectionChanged(bool isChecked, string key, string name, bool isMain)
        {
            if (isChecked == true)
            {

                CurStockCompareWidget.ObserveCollections.ForEach(it =>
                {
                    
                    ((it.ChartGroup as Decorator).Child as IChartGroupGetable).CurrentChartGroup.ShowChart(key, name, isMain);
                });

                if (CurPeriod.Equals(Periods.trend))
                {
                    // Because HashSet ignores a duplicate Add, checking the same key twice leaves
                    // one entry. Mutating the set directly does not run the property setter, so
                    // nothing is pushed to the observers here.
                    TrendHasSetUpIndicator.Add(key);
                }
                else
                {
                    CandleHasSetUpIndicator.Add(key);
                }
            }
            else
            {
                CurStockCompareWidget.ObserveCollections.ForEach(it =>
                {
                    ((it.ChartGroup as Decorator).Child as IChartGroupGetable).CurrentChartGroup.RemoveChart(key, name, isMain);
                });
                if (CurPeriod.Equals(Periods.trend))
                {
                   // Removing a key that was never added is a no-op.
                   TrendHasSetUpIndicator.Remove(key);
                }
                else
                {
                    CandleHasSetUpIndicator.Remove(key);
                }
            }

        }

        /// <summary>
        /// Forwards the key event to the current widget through its IGridMultiStockCompareSettable
        /// implementation.
        /// </summary>
        public void OnKeyDownHappend(KeyEventArgs e)
        {
           ((IGridMultiStockCompareSettable)CurStockCompareWidget).OnKeyDownHappend(e);

        }

        /// <summary>
        /// Replacing the whole set saves it to the config's TrendChecked and pushes it to the
        /// observers; the candle set below does the same with CandleChecked.
        /// </summary>
        public HashSet<string> TrendHasSetUpIndicator {
            get
            {
                return _TrendHasSetUpIndicator;
            }
            set
            {
                _TrendHasSetUpIndicator = value;
                XmlManagerObject.Instance.userconfig.multiStockModel.TrendChecked = value;
                UpdateObserve(value, nameof(TrendHasSetUpIndicator));
            }
        }
        public HashSet<string> CandleHasSetUpIndicator
        {
            get
            {
                return _CandleHasSetUpIndicator;
            }
            set
            {
                _CandleHasSetUpIndicator = value;
                XmlManagerObject.Instance.userconfig.multiStockModel.CandleChecked = value;
                UpdateObserve(value, nameof(CandleHasSetUpIndicator));
            }
        }
    }
}
