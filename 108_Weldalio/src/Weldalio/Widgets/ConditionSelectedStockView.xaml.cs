/*
 * Code-behind for a condition stock-pick panel bound to the shared SmartStockPickVM.CurIntance
 * instance. It mirrors the view model's unselect events onto the industry and market combo boxes,
 * and opens a condition popup whose arrow-shaped border is built by PopopHelper. It also shows a
 * tip popup that closes itself after five seconds. Several handlers send WeldalioBratenor actions,
 * each with its own numeric id and label path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;

namespace Weldalio.Widgets
{
    public partial class ConditionSelectedStockView
    {
        private DispatcherTimer dispatcherTimerfirst = new DispatcherTimer();

        public ConditionSelectedStockView()
        {
            InitializeComponent();
            // Every instance of this view binds to the same view model singleton, so state set
            // here is shared with any other view that uses it.
            this.DataContext = SmartStockPickVM.CurIntance;
            // These handlers are attached to the shared view model while the view is loaded and
            // detached when it is unloaded.
            this.Loaded += (s, e) =>
            {
                // Removing before adding keeps the handler attached only once, even if Loaded
                // fires again after the view is re-parented.
                SmartStockPickVM.CurIntance.UnselectionIndustryEvent -= OnUnselectionIndustry;
                SmartStockPickVM.CurIntance.UnselectionIndustryEvent += OnUnselectionIndustry;
                SmartStockPickVM.CurIntance.UnselectionMarketEvent -= OnUnselectionMarket;
                SmartStockPickVM.CurIntance.UnselectionMarketEvent += OnUnselectionMarket;
            };
            this.Unloaded += (s, e) =>
            {
                SmartStockPickVM.CurIntance.UnselectionIndustryEvent -= OnUnselectionIndustry;
                SmartStockPickVM.CurIntance.UnselectionMarketEvent -= OnUnselectionMarket;
            };

            InitTimer();
        }

        private void OnUnselectionIndustry(object s, EventArgs e)
        {
            this.IndustryCmb.UnselectAll();
        }

        private void OnUnselectionMarket(object s, EventArgs e)
        {
            this.MarketCmb.UnselectAll();
        }

        private void InitTimer()
        {

            // The timer runs only from TipPopup_Opened, and each tick closes the tip and stops the
            // timer, so it fires once per opening.
            dispatcherTimerfirst.Tick += (s, e) =>
            {
                this.TipPopup.IsOpen = false;
                dispatcherTimerfirst.Stop();
            };
            dispatcherTimerfirst.Interval = TimeSpan.FromSeconds(5);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (TipPopup.IsOpen)
            {
                TipPopup.IsOpen = false;
            }
            if (!ConditionPopup.IsOpen)
            {
                // The border path is recomputed only when the popup goes from closed to open,
                // using the grid's current ActualWidth and ActualHeight.
                ConditionPopup.IsOpen = true;
                //设置路径数值
                this.Popup_path.Data = PopopHelper.GetPathGeometry(this.Popup_grid.ActualWidth, this.Popup_grid.ActualHeight,
                                                        0, 7, 0.05, Direction.Up);
            }
            WeldalioBratenor.Current.SendActionNew(25013, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "选股", "智能选股", "条件选股", "选股范围", "添加条件");
        }

        private void WeldalioRange_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag is true from mouse-down until mouse-up on the range control, which marks
            // when the slider is being dragged.
            SmartStockPickVM.CurIntance.IsSilderRangeMove = false;
        }

        private void WeldalioRange_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SmartStockPickVM.CurIntance.IsSilderRangeMove = true;
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25012, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "选股", "智能选股", "条件选股", "热门指标");
        }

        private void IndustryCmb_DropDownOpened(object sender, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25011, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "选股", "智能选股", "条件选股", "选股范围", "行业");
        }

        private void MarketCmb_DropDownOpened(object sender, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25010, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "选股", "智能选股", "条件选股", "选股范围", "市场");
        }

        private void FilterPath_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The setting is read again on every visibility change, so a change made while the
            // view is open takes effect the next time it becomes visible.
            string tip = personal_center.instance.GetValue("function_set/information/smartpicktip_no_show");
            if ((bool)e.NewValue)
            {
                // The tip opens only when the setting's value equals "bad_value"; any other value
                // leaves it closed.
                if (tip == "bad_value")
                {
                    TipPopup.IsOpen = true;
                    // Unlike the condition popup, this path is sized from the grid's declared
                    // Width and Height rather than its ActualWidth and ActualHeight.
                    this.TipPath.Data = PopopHelper.GetPathGeometry(this.TipGrid.Width, this.TipGrid.Height, 0, 7, 0.5, Direction.Left);
                }
            }
            else
            {
                if (TipPopup.IsOpen)
                {
                    TipPopup.IsOpen = false;
                }
            }
        }

        private void TipPopup_Opened(object sender, EventArgs e)
        {
            dispatcherTimerfirst.Start();
        }

        private void IndustryCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so marking it handled keeps it from
            // reaching handlers on ancestor selectors.
            e.Handled = true;
        }

        private void MarketCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        private void ItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
