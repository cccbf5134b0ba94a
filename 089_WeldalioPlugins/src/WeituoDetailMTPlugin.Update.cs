/*
 * Turns cache pushes into scroll and view updates, draws the rows and applies a few smaller UI
 * rules. The push handlers merge bursts on the dispatcher and call UpdateWeiTuoPushUI or
 * UpdateCheDanPushUI. Those either follow the new rows or, when the user has scrolled back, only
 * raise the maximum and show a pause tip. ShowDataToView maps each panel to a row of the list for
 * the current filter, using FirstOrderIndex or FirstCheDanIndex and, in the order grid, each
 * panel's Index. Clear resets the caches, panels, managers and progress when the feed stops.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.LayoutManager.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace Weldalio.Plugins
{
    public partial class WeiTuoDetailMTPlugin
    {
        #region UI
        /// <summary>
        /// The latest DataCount from a push, read when the pending dispatcher operation finally
        /// runs.
        /// </summary>
        private int _latestWeiTuoPushCount;
        private int _latestCheDanPushCount;

        /// <summary>
        /// Coalesces pushes. While one redraw is still pending, later pushes are merged into it,
        /// and the pending one shows the latest count.
        /// </summary>
        private void UpdateWeiTuoUIPushChangedHandle(PushArgs args)
        {
            this._latestWeiTuoPushCount = args.DataCount;
            if (this._updateWeiTuoUIPushChangedDisOp != null && this._updateWeiTuoUIPushChangedDisOp.Status == DispatcherOperationStatus.Pending)
                return;

            this._updateWeiTuoUIPushChangedDisOp = Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.UpdateWeiTuoPushUI(this._latestWeiTuoPushCount);
                UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Merges CheDan pushes the same way as UpdateWeiTuoUIPushChangedHandle does for the order
        /// list.
        /// </summary>
        private void UpdateCheDanUIPushChangedHandle(PushArgs args)
        {
            this._latestCheDanPushCount = args.DataCount;
            if (this._updateCheDanUIPushChangedDisOp != null && this._updateCheDanUIPushChangedDisOp.Status == DispatcherOperationStatus.Pending)
                return;

            this._updateCheDanUIPushChangedDisOp = Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.UpdateCheDanPushUI(this._latestCheDanPushCount);
                UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
            }), DispatcherPriority.Background);
        }

        private void UpdateWeiTuoPushUI(int count)
        {
            UpdateProgress(_caches.LastTopTime, _orderProgressBar);
            // dvCount is the first row that shows the newest rows. For example, 300 rows with
            // _orderViewCount 10 give 290.
            int dvCount = count - _orderViewCount;
            // A first row below the maximum means the user has scrolled back. The maximum grows
            // but the view stays put, and a tip offers a jump to the end; the tip is skipped when
            // there are 0 or 1 rows.
            if (FirstOrderIndex < WTManger.maximum)
            {
                WTManger.maximum = count;

                if (count <= 1)
                {
                    return;
                }
                WeldalioLinkButton pauseTipButton = MakeTipButton("WeiTuoDetail.PauseTipOrder", WTManger, WrapModes.WeiTuo);
                ShowTipMessage(_orderUniformGrid, pauseTipButton, WrapModes.WeiTuo);
            }
            else
            {
                // At or past the maximum the view follows the new rows. If the first row already
                // equals the new maximum it is only redrawn.
                WTManger.maximum = count;
                if (FirstOrderIndex == (int)WTManger.maximum)
                {
                    FirstOrderIndex = (int)WTManger.maximum;
                }
                else
                {
                    WTManger.value = dvCount;
                }
            }
        }

        private void UpdateCheDanPushUI(int count)
        {
            UpdateProgress(_caches.LastTopTimeCD, _cdProgressBar);
            int dvCount = count - _viewCount;

            // Follows the same rules for the CheDan list, with _viewCount as the page size, and
            // shows the tip whatever the count.
            if (FirstCheDanIndex < CDManger.maximum)
            {
                CDManger.maximum = count;
                WeldalioLinkButton pauseTipButton = MakeTipButton("WeiTuoDetail.PauseTipCheDan", CDManger, WrapModes.CheDan);
                ShowTipMessage(_cdPanel, pauseTipButton, WrapModes.CheDan);
            }
            else
            {
                CDManger.maximum = count;
                if (FirstCheDanIndex == (int)CDManger.maximum)
                {
                    FirstCheDanIndex = (int)CDManger.maximum;
                }
                else
                {
                    CDManger.value = dvCount;
                }
            }
        }

        /// <summary>
        /// Any click first unfocuses the previous order selection. A single click selects the
        /// panel. A double click opens its track window at the screen point, except for Shanghai
        /// stocks, where a double click only clears the old selection.
        /// </summary>
        private void OrderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is OrderPanel orderPanel)
            {
                _lastSelectOrderPanel?.UnFocus();

                Point point = Mouse.GetPosition(this);
                Point screenPoint = this.PointToScreen(point);
                if (e.ClickCount == 1)
                {
                    orderPanel.SetFocus();
                    _lastSelectOrderPanel = orderPanel;
                }
                else if (e.ClickCount >= 2 && !Security.Market.IsOneOfShanghaiStock())
                {
                    orderPanel.ShowTrackWindow(this, screenPoint);
                    e.Handled = true;

                    WeldalioBratenor.Current.SendActionInPage(24961, BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.Click, "个股页面", "委托明细", "追踪弹窗");
                }
            }
        }
        #endregion

        #region text
        private void UpdateUintLabelText()
        {
            UpdateHandNumText(_filterComboBox);
            UpdateHandNumText(_markComboBox);
        }

        /// <summary>
        /// Item 0 of the combo gets the DenominationHand text for bond markets and HandNum
        /// otherwise, while item 1 keeps its text. Nothing changes without a usable Security or
        /// items.
        /// </summary>
        private void UpdateHandNumText(ComboBox comboBox)
        {
            if (!Security.IsNullOrBad(Security))
            {
                if (comboBox.Items.Count > 0)
                {
                    if (comboBox.Items[0] is ComboBoxItem item)
                    {
                        if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
                        {
                            item.set_ui_text("WeiTuoDetailWidget.DenominationHand");
                        }
                        else
                            item.set_ui_text("WeiTuoDetailWidget.HandNum");
                    }

                }
            }

        }
        #endregion

        #region tip
        private MildTip _pauseWeiTuoTip;
        private MildTip _pauseCheDanTip;

        /// <summary>
        /// Keeps at most one tip per list. A visible tip is left alone; otherwise a new bubble is
        /// shown at the panel's bottom left, closing on a click or mouse move.
        /// </summary>
        private void ShowTipMessage(FrameworkElement panel, Button button, WrapModes mode)
        {

            var tip = mode == WrapModes.WeiTuo ? _pauseWeiTuoTip : _pauseCheDanTip;
            if (tip != null && tip.IsVisible)
            {
                return;
            }

            tip?.Close();
            tip = null;
            Window floatParent = this.GetFloatLayoutParentWindow();

            tip = panel.ShowOnlyButtonTipUseOneWindow(Weldalio.UI.Controls.DirectionType.BottomLeft, floatParent, button, BubbleCloseType.Click | BubbleCloseType.MouseMove);
            if (mode == WrapModes.WeiTuo)
                _pauseWeiTuoTip = tip;
            else
                _pauseCheDanTip = tip;

        }


        #endregion

        public bool LanguageChangedEvent(System.Type managerType, object sender, System.EventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Resets everything tied to the current security.
        /// </summary>
        private void Clear()
        {
            _caches.Clear();

            foreach (var child in WTPanelsList)
            {
                child.ClearAll();
            }

            foreach (var child in CDPanelsList)
            {
                child.ClearAll();
            }

            // _isSettingValue stays raised while the maximums drop to 0. Scroll-bar value changes
            // caused by that reset then do not start Load More from OnWTScrollBarChanged or
            // OnCancelOrderScrollBarChanged.
            _isSettingValue = true;

            WTManger.maximum = 0;
            CDManger.maximum = 0;
            _lastTotalCount = 0;
            _lastTotalCountCheDan = 0;
            _isTopToEnd = false;
            _isTopToEndCheDan = false;

            _isSettingValue = false;

            // Both progress bars are emptied and the pause tips closed, so a new security starts
            // with no leftover state.
            _cdProgressBar.Percentage = 0;
            _orderProgressBar.Percentage = 0;

            ClosePauseTip(WrapModes.None);

            _bidPrice = Double.NaN;
            _askPrice = Double.NaN;
        }


        private void ShowDataToView(int value, BidMode mode, bool isOrder)
        {
            var listData = isOrder ? GetOrderListData(mode) : GetCheDanListData(mode);
            // Price decimals come from the security's profile, or are 2 without a usable Security.
            uint uCodeDecimal = Security.IsNullOrBad(Security) ? 2 : collection_profile.GetCodeDecimal(Security);

            // The order loop starts at child 1, skipping the header; the CheDan loop covers
            // CDPanelsList from 0.
            for (int i = isOrder ? 1 : 0; i < (isOrder ? _orderUniformGrid.Children.Count : this.CDPanelsList.Count); i++)
            {
                var listCount = listData.Count;
                var panel = isOrder ? _orderUniformGrid.Children[i] as OrderPanel : this.CDPanelsList[i];
                // An order panel shows list row value + Index − 1, so with value 10 the panel with
                // Index 1 shows row 10 and Index 3 shows row 12. A CheDan panel at position i
                // shows row value + i. Panels past the end of the list are cleared.
                var relativeValue = (isOrder && panel.Index >= 0 ? panel.Index : i) + value;
                if (panel != null)
                {
                    if (isOrder ? (relativeValue - 1 < listCount) : (relativeValue < listCount))
                    {
                        if (isOrder)
                        {
                            if (relativeValue >= 1 && relativeValue <= listCount)
                            {
                                panel.SetOrderData(Security, listData[relativeValue - 1], this._preClose, _upperLimit, this._lowerLimit, _bidPrice, _askPrice, true);
                            }
                        }
                        else if (relativeValue >= 0 && relativeValue <= listCount)
                        {
                            panel.SetChedanData(listData[relativeValue], _preClose, uCodeDecimal, _upperLimit, this._lowerLimit);
                        }
                    }
                    else
                    {
                        panel.ClearAll();
                    }
                }
            }

            // Reaching the end of the list closes that list's pause tip.
            if (isOrder && FirstOrderIndex == (int)WTManger.maximum)
            {
                ClosePauseTip(WrapModes.WeiTuo);
            }
            else if (!isOrder && FirstCheDanIndex == (int)CDManger.maximum)
            {
                ClosePauseTip(WrapModes.CheDan);
            }

            // Marks are applied again after every redraw, because the panels now hold different
            // rows.
            UpdateConditionMarkCache(_valueMarkMin, _valueMarkMax, CurrentMarkMode);
        }

        private void CheDanPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is OrderPanel orderPanel)
            {
                _lastSelectCheDanPanel?.UnFocus();

                SelectPanel(orderPanel, WrapModes.CheDan);
            }
        }


        private string GetJiHeShowStr(string stopBrand)
        {
            if (StopBrandDescriptions.TryGetValue(stopBrand, out string desc))
            {
                return desc;
            }
            return "";
        }

        /// <summary>
        /// Volume and Money choose the cache's filtered order lists; any other mode, NoFilter
        /// included, uses the full list.
        /// </summary>
        private List<Weldalio.Widgets.BidData> GetOrderListData(BidMode mode)
        {
            List<Weldalio.Widgets.BidData> listData = new List<Weldalio.Widgets.BidData>();
            if (mode.Equals(BidMode.Volume))
            {
                listData = _caches.FilterOrderDataVolume;
            }
            else if (mode.Equals(BidMode.Money))
            {
                listData = _caches.FilterOrderDataMoney;
            }
            else
            {
                listData = _caches.OrderData;
            }
            return listData;
        }

        /// <summary>
        /// Uses the same mode choice for the CheDan lists.
        /// </summary>
        private List<Weldalio.Widgets.BidData> GetCheDanListData(BidMode mode)
        {
            List<Weldalio.Widgets.BidData> listData = new List<Weldalio.Widgets.BidData>();
            if (mode.Equals(BidMode.Volume))
            {
                listData = _caches.FilterCheDanDataVolume;
            }
            else if (mode.Equals(BidMode.Money))
            {
                listData = _caches.FilterCheDanDataMoney;
            }
            else
            {
                listData = _caches.CheDanData;
            }
            return listData;
        }
    }
}
