/*
 * Builds a table model with a caller-supplied sort and menu configuration. When a security search
 * component is given, it adds a search icon to the order panel that opens a popup hosting that
 * component. Opening sets the popup open, shows the search history and animates the popup width
 * from 0 to ExpandWidth; when the animation completes, the search box gets focus. Hiding animates
 * the width back to 0 and closes the popup when that animation completes.
 * TableAnimationCacheHelper returns shared DoubleAnimation instances keyed by their parameters, so
 * each Completed handler removes itself to keep repeated opens and closes from stacking handlers.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Widgets.WeldalioTable.InternalModule;
using Weldalio.UI;
using Weldalio.UI.Attach;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
namespace Weldalio.Table
{
    public class HotBlockBusiness : TableBusinessBase
    {
        /// <summary>
        /// 构建业务模型
        /// </summary>
        /// <param name="boardTypeName">板块唯一的标识名</param>
        /// <param name="boardTypeID">链接ID唯一的标识</param>
        public HotBlockBusiness(string boardTypeName, int boardTypeID,
            QuoteField sortField, SortOrder sortOrder, string menuContent,
            ISecuritySearchInterface securitySearch, bool enableHeaderMenu = true,
            bool enableHeaderSwitch = false)
        {
            this.SortOrder = sortOrder;
            this.SortField = sortField;


            this.SetGridIdentity(boardTypeName, boardTypeID);

            CommonMenus commenMenu = new CommonMenus(menuContent);
            this.SetMenuBussiness(commenMenu);
            this.HeaderSupportsSetting = enableHeaderMenu;
            if(enableHeaderMenu)
            {
                this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }

            // Without a search component, _popupSearch stays null, and SetOrderPanelAndMenu then
            // leaves the order panel untouched.
            if (securitySearch != null)
            {
                _securitySearch = securitySearch;
                // Width 0 keeps the popup collapsed until the show animation widens it.
                _popupSearch = new TopMostPopup
                {
                    Width = 0,
                    Focusable = true,
                    IsActiovePop = false,
                    Topmost = false,
                    Child = securitySearch.UserControl,
                };

                securitySearch.SearchSecurity = new SelectedSecurity(SelectedSecurity);
            }
        }

        public TextBlock CountTextBlock { get; set; }

        private TopMostPopup _popupSearch { get; set; }
        private ISecuritySearchInterface _securitySearch { get; set; }
        private Label _labelSearch { get; set; }

        private DoubleAnimation _showSearchAnimation { get; set; }
        private DoubleAnimation _hideSearchAnimation { get; set; }
        #region Table各种设置


        public override void SetOrderPanelAndMenu(IMenuFunctionHandler iMenuFunctionHandler)
        {
            // The panel is rebuilt only when a search popup exists.
            if (_popupSearch != null)
            {
                this._labelSearch = new Label
                {
                    Height = 15,
                    Width = 15,
                    Name = "hotpage_search_lb"
                };
                WeldalioIcon img3 = new WeldalioIcon("DrawingGroup.Search")
                {
                    Name = "hotpage_search_image"
                };

                this._labelSearch.Content = img3;

                this.OrderPanel = new DockPanel();

                this.OrderPanel.Children.Add(this._labelSearch);
                this._labelSearch.MouseLeftButtonUp += LabelSearch_MouseLeftButtonUp;

            }

        }

        public override void SetOrderPanelAndMenuFinished(IMenuFunctionHandler iMenuFunctionHandler)
        {
        }
        #endregion

        #region event

        private void OnTableWidgetLoaded(object sender, RoutedEventArgs e)
        {
            QuotationTableControl weldalioTable1 = sender as QuotationTableControl;
            if (weldalioTable1 != null)
            {
                weldalioTable1.Loaded -= OnTableWidgetLoaded;
                WeldalioWindow parent = WeldalioWindow.GetParentWindow(weldalioTable1);
                if (parent == null) return;
            
                parent.PreviewMouseDown += HotPageMouseDown;
            }
        }

        private void HotPageMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this._labelSearch == null|| !this._labelSearch.IsVisible)
            {
                return;
            }
            //判断该点是否是labelsearch或labelsearch下面的control
            var point = e.GetPosition(_labelSearch);
            //判断当前点是否有元素
            var list = this._labelSearch.InputHitTest(point);
            bool hit = false;
            if (list != null)
            {
                // The result counts as a hit only when it matches one of the two names set in
                // SetOrderPanelAndMenu.
                if (list is System.Windows.Controls.Label && (list as System.Windows.Controls.Label).Name == "hotpage_search_lb" ||
                    list is System.Windows.Controls.Image && (list as System.Windows.Controls.Image).Name == "hotpage_search_image")
                {
                    hit = true;
                }
            }
            // A press on the icon is not treated as outside, so it does not hide the popup the
            // icon is about to handle.
            if (_securitySearch.IsFocus() && !hit)
            {
                HideSearchPopup();
            }
        }

        #endregion

        #region securitySearch event

        private void SelectedSecurity(Security newSecurity, Block block, bool locationByBlock)
        {
        }

        #endregion

        #region TableView event

        private void TableView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnSecuritySearchLostFocus(e);
        }
        private void OnSecuritySearchLostFocus(MouseButtonEventArgs e)
        {
            if (_securitySearch.IsFocus())
            {
                this.HideSearchPopup();
                e.Handled = true;
            }
        }
        private void HideSearchPopup()
        {
            
            // Animates from ExpandWidth to 0 over 200 ms. For an ExpandWidth of 180, the cache key
            // is "180:0:200:False", so every hide at that width reuses one unfrozen instance.
            this._hideSearchAnimation = TableAnimationCacheHelper.GetDoubleAnimation(_securitySearch.ExpandWidth, 0, 200, false);
            // HideComplete removes this handler, so each hide adds and clears exactly one
            // subscription.
            this._hideSearchAnimation.Completed += HideComplete;
            this._popupSearch.BeginAnimation(FrameworkElement.WidthProperty, this._hideSearchAnimation);
            // The text is cleared at once, while the width animation is still running.
            _securitySearch.SetText("");
        }
        private void HideComplete(object sender, EventArgs e)
        {
            this._hideSearchAnimation.Completed -= HideComplete;

            // The popup closes only after its width has reached 0.
            this._popupSearch.IsOpen = false;

        }
        #endregion

        #region label event

        private void LabelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click while the popup is open does nothing. Only the hide paths close it.
            if (!this._popupSearch.IsOpen)
            {
                this._popupSearch.IsOpen = true;
                // Scopes the search to the current block before the history is shown.
                _securitySearch.block = this.Block;
                _securitySearch.ShowHistoryData();
                this._showSearchAnimation = TableAnimationCacheHelper.GetDoubleAnimation(0, _securitySearch.ExpandWidth, 200, false);
                this._showSearchAnimation.Completed += ExpandComplete;
                this._popupSearch.BeginAnimation(FrameworkElement.WidthProperty, _showSearchAnimation);
            }
        }
        private void ExpandComplete(object sender, EventArgs e)
        {
            this._showSearchAnimation.Completed -= ExpandComplete;
            // Focus is set only after the expansion finishes, and the text is cleared again.
            _securitySearch.SetFocus();
            _securitySearch.SetText("");
        }
        #endregion

    }

    public static class TableAnimationCacheHelper
    {
        public static System.Windows.Media.Animation.DoubleAnimation GetDoubleAnimation(double from_value, double to_value, double timeSpan, bool isFreeze)
        {
            
            // For example, from 0 to 180 over 200 ms with no freeze gives the key
            // "0:180:200:False". Equal arguments return the same instance.
            var key = string.Format("{0}:{1}:{2}:{3}",from_value,to_value,timeSpan,isFreeze);
            
            if (DoubleAnimationsCache.ContainsKey(key))
            {
                return DoubleAnimationsCache[key];
            }
            var doubleAnimaion = new System.Windows.Media.Animation.DoubleAnimation(from_value,to_value,new Duration(TimeSpan.FromMilliseconds(timeSpan)));
            // Freezing happens only when the caller asks and the animation allows it. Unfrozen
            // instances are shared between callers too, so handlers attached by one caller are
            // seen by all users of the same key.
            if (doubleAnimaion.CanFreeze && isFreeze)
            {
                doubleAnimaion.Freeze();
            }
            DoubleAnimationsCache[key] = doubleAnimaion;
            return doubleAnimaion;
        }


        /// <summary>
        /// Entries are added for each new parameter combination and never removed.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string,DoubleAnimation> DoubleAnimationsCache = new System.Collections.Generic.Dictionary<string, DoubleAnimation>();
    }
}
