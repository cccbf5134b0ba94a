/*
 * Shows option kinds grouped by market in a popup, ordered by a market sort list kept in the app
 * config, and lets the user pick one kind or reorder markets in a modal sort window.
 * InitOptionItemSource and SetDefaultMarketSortList both rebuild AllOptionCollection by walking
 * the saved order, so a market missing from that order is not shown. A drag in the sort control is
 * written back to config. The subscription made in the constructor then re-sorts the popup and the
 * sort control. Dispose removes that subscription and closes the sort window for good.
 * ExerciseKeyComparer orders strike keys by their parsed price.
 */
using Flight.Base;
using Weldalio.UI;
using Weldalio.UI.StandardWindows;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Expression = System.Linq.Expressions.Expression;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// ExchangeTitlePopup.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeTitlePopup : Weldalio.Sdk.TopMostPopup, IDisposable
    {
        #region 交易所市场排序
        public ObservableCollection<OptionInfo> AllOptionCollection { get; set; } = new ObservableCollection<OptionInfo>();
        /// <summary>
        /// The kind currently shown as selected. A click clears its flag before setting the new
        /// one, so at most one click-selected kind stays highlighted.
        /// </summary>
        private Jalsavan.Sdk.OptionKind _lastSelectedKind = null;

        private BusinessWindow _marketSortWindow = null;
        private readonly string _sortWindowTitle = "交易所排序";
        public event Action<Jalsavan.Sdk.OptionKind> ItemSelectedEvent; 

        private MartketSortCtl _martketSortCtl = null;

        public ExchangeTitlePopup() : base(true)
        {
            // Registers the app's ScrollViewer style as the implicit style before
            // InitializeComponent, so scroll viewers built from the XAML pick it up.
            var backStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            this.Resources.Add(typeof(ScrollViewer), backStyle);

            InitializeComponent();
            DataContext = this;

           // Any saved change to MarketSortList calls SetDefaultMarketSortList, which reorders
           // this popup.
           AppService.ConfigAccessor.Subscribe((OptionMarketConfigModel s) => s.MarketSortList, SetDefaultMarketSortList);
        }
        /// <summary>
        /// Fills AllOptionCollection in saved market order, matching entries by MarketName. It also
        /// records the first selected kind of each market it finds; when several markets hold one,
        /// the last market wins.
        /// </summary>
        public void InitOptionItemSource(List<OptionInfo> allOption)
        {
            AllOptionCollection.Clear();
            List<string> sortList = AppService.ConfigAccessor.GetProperty((OptionMarketConfigModel s) => s.MarketSortList);
            foreach (var item in sortList)
            {
                OptionInfo optionInfo = allOption.FirstOrDefault(x => x.MarketName == item);
                if (optionInfo != null)
                {
                    foreach (var option in optionInfo.OptionKindList)
                    {
                        if (option.IsSelected)
                        {
                            _lastSelectedKind = option;
                            break;
                        }
                    }
                    AllOptionCollection.Add(optionInfo);
                }
            }
        }
        /// <summary>
        /// Matches on display name alone, across every market. Each kind with that name is flagged
        /// selected and every other kind is cleared.
        /// </summary>
        public void SetOptionSelectedItem(string kindName)
        {
            foreach (var optionInfo in AllOptionCollection)
            {
                foreach (var option in optionInfo.OptionKindList)
                {
                    if (option.display_name == kindName)
                    {
                        _lastSelectedKind = option;
                        option.IsSelected = true;
                    }
                    else
                    {
                        option.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the previous selection, flags the clicked item (the Border's DataContext) and
        /// raises ItemSelectedEvent. The owning button then closes the popup.
        /// </summary>
        private void KindBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_lastSelectedKind != null)
            {
                _lastSelectedKind.IsSelected = false;
            }
            var optionkind = (sender as Border)?.DataContext as Jalsavan.Sdk.OptionKind;
            if (optionkind != null)
            {
                optionkind.IsSelected = true;
                _lastSelectedKind = optionkind;
                ItemSelectedEvent?.Invoke(optionkind);
            }
        }

        private void WrapPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Keeps the popup open while the modal sort window has focus. Light dismiss comes back
            // after ShowDialog returns.
            StaysOpen = true;            
            // The sort window and its control are built once, from the saved order, and reused on
            // later opens.
            if(_marketSortWindow == null)
            {
                List<string> sortList = AppService.ConfigAccessor.GetProperty((OptionMarketConfigModel s) => s.MarketSortList);
                _martketSortCtl = new MartketSortCtl(sortList);
                _martketSortCtl.MarketSortedChangedEvent += MartketSortCtl_MarketSortedChangedEvent;
                _marketSortWindow = new BusinessWindow(_martketSortCtl, BottomBarType.RecoverAndCancelAndConfirm);
                _marketSortWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                _marketSortWindow.Title = _sortWindowTitle;
                _marketSortWindow.OnIconCloseMouseDown += MarketSortWindow_OnClose;
                _marketSortWindow.OnLeftButtonClick += MarketSortWindow_OnClose;
                _marketSortWindow.OnRightButtonClick += MarketSortWindow_OnClose;
                _marketSortWindow.Closing += _marketSortWindow_Closing;
                // Recover writes a new default OptionMarketConfigModel as the whole config.
                _marketSortWindow.OnRecoverButtonClick += ()=> 
                {
                   AppService.ConfigAccessor.Set(new OptionMarketConfigModel());
                };
            }
            
            // Blocks until the window is hidden by one of the close handlers.
            _marketSortWindow.ShowDialog();
            StaysOpen = false;
        }

        /// <summary>
        /// Cancels the close and hides the window instead, so the same instance can be shown again.
        /// Dispose detaches this handler before calling Close.
        /// </summary>
        private void _marketSortWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _marketSortWindow?.Hide();
            e.Cancel = true;
        }

        private void MarketSortWindow_OnClose()
        {
            _marketSortWindow?.Hide();
        }

        /// <summary>
        /// The indexes come from the sort control and refer to the full saved market order.
        /// </summary>
        private void MartketSortCtl_MarketSortedChangedEvent(int oldIndex, int newIndex)//弹框内部拖拽排序
        {
            // Works on a copy of the saved list. Example: order [A, B, C] with oldIndex 0 and
            // newIndex 2 removes A to give [B, C], then inserts it at 2, giving [B, C, A].
            var listKey = new List<string>(AppService.ConfigAccessor.GetProperty((OptionMarketConfigModel s) => s.MarketSortList));
            var movedKey = listKey[oldIndex];
            listKey.RemoveAt(oldIndex);
            listKey.Insert(newIndex, movedKey);
            // Saving the new order triggers SetDefaultMarketSortList through the
            // subscription, which reorders the popup to the same order.
            AppService.ConfigAccessor.SetProperty((OptionMarketConfigModel s) => s.MarketSortList, listKey);
        }

        private void UpdateMarketSortOfPopup(int oldIndex, int newIndex)//弹框排序更新
        {
            // ObservableCollection.Move shifts the one entry and raises a single move
            // notification.
            AllOptionCollection.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Rebuilds AllOptionCollection by taking its existing entries in the saved order. Entries
        /// whose market no longer appears in that order are dropped. The same order is then pushed
        /// to the sort control if it exists.
        /// </summary>
        public void SetDefaultMarketSortList()
        {
            List<OptionInfo> dataList = new List<OptionInfo>();
            List<string> sortList = AppService.ConfigAccessor.GetProperty((OptionMarketConfigModel s) => s.MarketSortList);
            foreach (var item in sortList)
            {
                OptionInfo optionInfo = AllOptionCollection.FirstOrDefault(x => x.MarketName == item);
                if (optionInfo != null)
                {
                    dataList.Add(optionInfo);
                }
            }
            AllOptionCollection.Clear();
            foreach (var item in dataList)
            {
                AllOptionCollection.Add(item);
            }
            if (_martketSortCtl != null)
            {
                _martketSortCtl.SetDefaultMarketList(sortList);
            }
        }
        /// <summary>
        /// Moves the popup entry and the sort control's entry by the same indexes, so both keep one
        /// order.
        /// </summary>
        public void UpdateMarketSort(int oldIndex, int newIndex)
        {
            UpdateMarketSortOfPopup(oldIndex, newIndex);
            if (_martketSortCtl != null)
            {
                _martketSortCtl.UpdateMarketSortList(oldIndex,newIndex);
            }
        }
        public void Dispose()
        {
            AppService.ConfigAccessor.Unsubscribe((OptionMarketConfigModel s) => s.MarketSortList, SetDefaultMarketSortList);
            if (_marketSortWindow != null)
            {
                _marketSortWindow.Closing -= _marketSortWindow_Closing;
                _marketSortWindow.Close();
                _marketSortWindow = null;
            }
        }
        #endregion
    }
    /// <summary>
    /// One market name and the option kinds listed under it in the popup.
    /// </summary>
    public class OptionInfo
    {
        public string MarketName { get; set; }
        public ObservableCollection<Jalsavan.Sdk.OptionKind> OptionKindList { get; set; } = new ObservableCollection<Jalsavan.Sdk.OptionKind>();
    }

    public class ExerciseKeyComparer : IComparer<string>
    {
        /// <summary>
        /// Returns 0 when either key is null or empty. Otherwise keys compare by the price
        /// OptionCommon.GetExercisePrice parses. When either key is flagged as a year and both
        /// prices are equal, the shorter key sorts first.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (string.IsNullOrEmpty(x) || string.IsNullOrEmpty(y))
            {
                return 0;
            }
            double xv, yv;
            bool isXyear = false, isYyear = false;
            xv = OptionCommon.GetExercisePrice(x, out isXyear);
            yv = OptionCommon.GetExercisePrice(y, out isYyear);

            if (isYyear || isXyear)
            {
                if (xv == yv)
                {
                    return x.Length.CompareTo(y.Length);
                }
            }
            return xv.CompareTo(yv);
        }
    }
}
