/*
 * Handles the search button in a quotation table header. A hit on the button opens a popup under
 * it holding a SecuritySearch control, grows the popup's width from default_width to
 * SecuritySearch.expand_width, and focuses the input once the growth ends. A security picked in
 * the control goes to the nearest QuotationTableControl through DealLocation. The popup then
 * shrinks back and closes when the hide animation completes; losing keyboard focus, or the host
 * window going inactive, starts the same hide. Only the SearchPopup getter creates _searchPopup
 * and _serchControl, so it must run before the other members use them, as ShowCellTip does.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Table;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    internal class SearchHeaderHandler : IMouseEventHandler
    {
        private SecuritySearch _serchControl;
        private Weldalio.Sdk.TopMostPopup _searchPopup;
        /// <summary>
        /// The window whose focus events were last used to rewire the handlers. It is null until
        /// the first search-button hit, and while it is null HandleLostKeyBoardFocus does nothing.
        /// </summary>
        private Window _targetWindow;
        /// <summary>
        /// The collapsed width: the start of the show animation and the end of the hide animation.
        /// Nothing in this class assigns it, so it stays 0.
        /// </summary>
        private double default_width = 0;
        /// <summary>
        /// Both animations are kept in fields so that their Completed handler can be detached
        /// before a replacement animation is wired up.
        /// </summary>
        private DoubleAnimation ShowSearchAnimation;
        private DoubleAnimation _hideSearchAnimation { get; set; }

        /// <summary>
        /// The static event holds a reference to this handler, so the instance stays reachable for
        /// as long as Languages keeps the subscription.
        /// </summary>
        public SearchHeaderHandler()
        {
            Languages.LanguageChanged += OnLanguageChanged;
        }

        private void OnLanguageChanged(string lang_id)
        {
            // The null-conditional call covers a language change that happens before the popup,
            // and with it the search control, has been built.
            _serchControl?.LanguageChangedEvent();
        }

        #region 自选股编辑按钮
        /// <summary>
        /// Builds the popup and its search control together on first read and returns the same
        /// popup afterwards. The control's search result is routed to SelectedSecurity.
        /// </summary>
        internal Weldalio.Sdk.TopMostPopup SearchPopup
        {
            get
            {
                if (_searchPopup == null)
                {
                    _serchControl = new SecuritySearch()
                    {
                        Focusable = true,
                    };
                    _serchControl.SearchSecurity = new SelectedSecurity(SelectedSecurity);
                    _searchPopup = new TopMostPopup()
                    {
                        Width = default_width,
                        Focusable = true,
                        IsActiovePop = false,
                        Topmost = false,
                    };
                    _searchPopup.Child = _serchControl;
                    _searchPopup.Placement = PlacementMode.Bottom;
                    // The popup is placed below its PlacementTarget and moved down a further 30
                    // from there.
                    _searchPopup.VerticalOffset = 30;
                }
                return _searchPopup;
            }
        }
        #endregion
        /// <summary>
        /// Focus can leave from either the whole search control or its input box, so both raise the
        /// hide check.
        /// </summary>
        void AddHotBlockPageEvent(Window weldalio)
        {
            _serchControl.LostKeyboardFocus += HandleLostKeyBoardFocus;
            _serchControl.search_input_box.LostKeyboardFocus += HandleLostKeyBoardFocus;
        }

        /// <summary>
        /// Always called just before AddHotBlockPageEvent. Removing first keeps each handler
        /// attached at most once when the target window changes, and removing a handler that was
        /// never attached does nothing.
        /// </summary>
        void DeleteHotBlockPageEvent(Window weldalio)
        {
            _serchControl.LostKeyboardFocus -= HandleLostKeyBoardFocus;
            _serchControl.search_input_box.LostKeyboardFocus -= HandleLostKeyBoardFocus;
        }

        void HandleLostKeyBoardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_targetWindow != null)
            {
                // Hides when the search control itself does not hold focus, or when the target
                // window is no longer the active window.
                if (!_serchControl.IsFocused || (_targetWindow != null && !_targetWindow.IsActive))
                {
                    hide_search_popup(sender, e);
                }
            }
        }
        /// <summary>
        /// Runs when the shrink ends, so the popup stays visible while its width goes down. The
        /// handler detaches itself first so that a reused animation does not call it again.
        /// </summary>
        void hide_complete(object sender, EventArgs e)
        {
            _hideSearchAnimation.Completed -= hide_complete;
            _searchPopup.IsOpen = false;
        }

        /// <summary>
        /// Detaching from the previous hide animation means only the newest one closes the popup.
        /// The sender and e arguments are not read, which is why SelectedSecurity can pass nulls.
        /// </summary>
        void hide_search_popup(object sender, RoutedEventArgs e)
        {
            if (_hideSearchAnimation != null)
                _hideSearchAnimation.Completed -= hide_complete;
            // Animates from SecuritySearch.expand_width back to default_width, with a duration
            // argument of 200.
            _hideSearchAnimation = AnimationCacheHelper.GetDoubleAnimation(SecuritySearch.expand_width, default_width, 200, false);
            _hideSearchAnimation.Completed += hide_complete;
            _searchPopup.BeginAnimation(FrameworkElement.WidthProperty, _hideSearchAnimation);
            _serchControl.search_input_box.Text = "";
        }

        /// <summary>
        /// Focus is given to the input only after the popup has fully expanded, and any text left
        /// from earlier is cleared.
        /// </summary>
        void expand_complete(object sender, EventArgs e)
        {
            ShowSearchAnimation.Completed -= expand_complete;
            _serchControl.search_input_box.Focus();
            _serchControl.search_input_box.Text = "";
        }


        /// <summary>
        /// PlacementTarget is the header view set in ShowCellTip. From it the code walks up to the
        /// owning table, which jumps to the chosen security. The popup hides whether or not a table
        /// was found.
        /// </summary>
        void SelectedSecurity(KeyboardElfResultCastArgs args)
        {
            var stock_keybord_tip = _searchPopup.PlacementTarget as FrameworkElement;
            if (stock_keybord_tip is not null)
            {
                QuotationTableControl parent = Helpers.get_nearest_parent_with_type<QuotationTableControl>(stock_keybord_tip);
                if (parent is not null)
                {
                    parent.DealLocation(args.new_security, args.block, true);
                }
            }
            hide_search_popup(null, null);
        }

        /// <summary>
        /// Does nothing if the popup is already open. ShowCellTip closes the popup just before
        /// calling this, so every button hit replays the opening.
        /// </summary>
        void SearchPopupShow(Block Block)
        {
            if (!_searchPopup.IsOpen)
            {
                // For five specific blocks, an action with a fixed id and a fixed text path is
                // sent through WeldalioBratenor before the popup opens. Any other block opens
                // without sending anything.
                if (Block.Equals(Blocks.jalsavan_hs_bk))
                {
                    WeldalioBratenor.Current.SendActionNew(25261, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "沪深", "沪深板块", "同花顺指数", "搜索" });
                }
                else if (Block.Equals(Blocks.hy_index_bk))
                {
                    WeldalioBratenor.Current.SendActionNew(25262, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "沪深", "沪深板块", "行业指数", "搜索" });
                }
                else if (Block.Equals(Blocks.gn_index_bk))
                {
                    WeldalioBratenor.Current.SendActionNew(25263, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "沪深", "沪深板块", "概念指数", "搜索" });
                }
                else if (Block.Equals(Blocks.dp_fx_bk))
                {
                    WeldalioBratenor.Current.SendActionNew(25265, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "沪深", "沪深板块", "大盘风向", "搜索" });
                }
                else if (Block.Equals(Blocks.dy_index_bk))
                {
                    WeldalioBratenor.Current.SendActionNew(25266, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "沪深", "沪深板块", "地域指数", "搜索" });
                }
                _searchPopup.IsOpen = true;
                // The search control learns the current block before it shows its history, so the
                // history can depend on the block.
                _serchControl.block = Block;
                _serchControl.show_history_data();
                if (ShowSearchAnimation != null)
                    ShowSearchAnimation.Completed -= expand_complete;
                ShowSearchAnimation = AnimationCacheHelper.GetDoubleAnimation(default_width, SecuritySearch.expand_width, 200, false);
                ShowSearchAnimation.Completed += expand_complete;
                _searchPopup.BeginAnimation(FrameworkElement.WidthProperty, ShowSearchAnimation);
            }
        }

        /// <summary>
        /// Closes at once, with no animation, and leaves the input text as it is.
        /// </summary>
        public void CloseTip()
        {
            if (_searchPopup != null)
                _searchPopup.IsOpen = false;
        }

        /// <summary>
        /// The remaining interface members return fixed answers: tips may always show, the mouse
        /// never counts as inside a tip, and a hit change never forces a redraw.
        /// </summary>
        public bool IsCanShowTip(HitTestResult posision)
        {
            return true;
        }

        public bool IsMouseInToolTip()
        {
            return false;
        }

        public bool NeedRedraw(HitTestResult hitPostion, HitTestResult preHitTestResult)
        {
            return false;
        }

        /// <summary>
        /// Reacts only to HitTestResult.SearchBtn, and only when the view sits inside a
        /// QuotationTableControl. Reading SearchPopup here is what creates the popup on first use.
        /// </summary>
        public void ShowCellTip(HitTestResult hitPostion, System.Windows.Controls.Panel view, CellDataBase cellDataBase)
        {
            if (hitPostion == HitTestResult.SearchBtn)
            {
                var table = Helpers.get_nearest_parent_with_type<QuotationTableControl>(view);
                if (table != null)
                {
                    var window = Window.GetWindow(view);

                    // Closing first makes SearchPopupShow's IsOpen check pass, so the width
                    // animation restarts from default_width on each click.
                    SearchPopup.IsOpen = false;
                    SearchPopup.PlacementTarget = view;

                    // The focus handlers are rewired on the first hit, or when the table now lives
                    // in a different window than before.
                    if (_targetWindow == null || window != _targetWindow)
                    {
                        DeleteHotBlockPageEvent(window);
                        AddHotBlockPageEvent(window);
                        _targetWindow = window;
                    }
                    SearchPopupShow(table.QuoteService.Block);
                }
            }

        }
    }
}
