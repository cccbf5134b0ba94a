/*
 * Builds a market-grouped list of option kinds for a title button, shows the chosen kind as the
 * button caption and forwards each selection through ItemSelectedEvent. InitOptionInfo rebuilds
 * AllOptionList from the market dictionary and the flat kind list, marks one kind selected and
 * raises the event for it. The popup is created on the first click and gets that same list. Its
 * own ItemSelectedEvent updates the caption, re-raises the event here and closes the popup. The
 * arrow icon points up while the popup is open and down once it closes.
 */
using Weldalio.Core;
using Jalsavan.Sdk;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.ObjectModel;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// ExchangeTitleButton.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeTitleButton : UserControl
    {
        /// <summary>
        /// Created lazily on the first click and then reused; it is given AllOptionList again
        /// each time the option list is re-initialised.
        /// </summary>
        private ExchangeTitlePopup _exchangeTitlePopup;
        /// <summary>
        /// Holds one entry per key of the market dictionary, in its enumeration order. The popup
        /// gets this list each time InitOptionItemSource is called on it.
        /// </summary>
        public List<OptionInfo> AllOptionList = new List<OptionInfo>();

        /// <summary>
        /// Copied into every built item's ItemWidth.
        /// </summary>
        private const int ITEMWIDTH = 101;//每个选项的宽度
        public event Action<Jalsavan.Sdk.OptionKind> ItemSelectedEvent;
        public ExchangeTitleButton()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化期权名称
        /// </summary>
        /// <param name="allOptionKinds"></param>
        public void InitOptionInfo(Dictionary<string, List<Market>> marketsDic ,List<OptionKind> allOptionKinds, string selectedOptionName, string selectedOptionMarket)
        {
            // Counts matched kinds across all markets, not per market. With no selected name, only
            // the first kind matched overall is marked selected, not the first of each market.
            int index = 0;
            // The list is rebuilt on every call; an already created popup is given the new items
            // at the end.
            AllOptionList.Clear();
            // A kind joins a market's group when its market_code equals the string form of one of
            // that market's Market values. A kind that matches several Market values is added once
            // per match.
            foreach (var market in marketsDic)
            {
                var optionInfo = new OptionInfo();
                optionInfo.MarketName = market.Key;
                var optionKindList = new ObservableCollection<OptionKind>();
                foreach(var mKey in market.Value)
                {
                    foreach (var item in allOptionKinds)
                    {
                        if(item.market_code == mKey.ToString())
                        {
                            // Builds a fresh OptionKind instead of adding the input item, so the
                            // IsSelected flags set here leave allOptionKinds untouched.
                            OptionKind optionKind = new OptionKind();
                            optionKind.MarketName = market.Key;
                            optionKind.display_name = item.display_name;
                            optionKind.is_futures = item.is_futures;
                            optionKind.market_code = item.market_code;
                            optionKind.Market = mKey;
                            optionKind.futures_code = item.futures_code;
                            optionKind.link_code = item.link_code;
                            optionKind.link_name = item.link_name;
                            optionKind.MarketName = market.Key;
                            optionKind.ItemWidth = ITEMWIDTH;
                            if (string.IsNullOrEmpty(selectedOptionName))
                            {
                                if (index == 0)
                                {
                                    optionKind.IsSelected = true;
                                    ItemSelectedEvent?.Invoke(optionKind);
                                    ButtonNameTb.Text = market.Key + "  " + optionKind.display_name;
                                }
                            }
                            else
                            {
                                // An explicit selection must match both display name and market
                                // code. ItemSelectedEvent and the caption update run for every
                                // kind that matches.
                                if (item.display_name == selectedOptionName && item.market_code == selectedOptionMarket)
                                {
                                    optionKind.IsSelected = true;
                                    ItemSelectedEvent?.Invoke(optionKind);
                                    ButtonNameTb.Text = market.Key + "  " + optionKind.display_name;
                                }
                            }

                            index++;
                            // Display names longer than 9 characters get the smaller font, for
                            // example a 10-character name gets Fonts.Smaller.
                            if (item.display_name.Length > 9)
                            {
                                optionKind.ItemFontSize = Fonts.Smaller;
                            }
                            else
                            {
                                optionKind.ItemFontSize = Fonts.Small;
                            }
                            optionKindList.Add(optionKind);
                        }
                    }
                }
                
                optionInfo.OptionKindList = optionKindList;
                AllOptionList.Add(optionInfo);
            }
            // The popup is refreshed only if it already exists; otherwise the first click creates
            // it from the current AllOptionList.
            _exchangeTitlePopup?.InitOptionItemSource(AllOptionList);
            _exchangeTitlePopup?.SetOptionSelectedItem(selectedOptionName);
        }

        /// <summary>
        /// The popup and its event subscriptions are created once, on the first click, so the
        /// handlers are not attached twice.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_exchangeTitlePopup == null)
            {
                _exchangeTitlePopup = new ExchangeTitlePopup();
                _exchangeTitlePopup.PlacementTarget = this;
                _exchangeTitlePopup.InitOptionItemSource(AllOptionList);
                _exchangeTitlePopup.ItemSelectedEvent += ExchangeTitlePopup_ItemSelectedEventHandler;
                _exchangeTitlePopup.Closed += ExchangeTitlePopup_Closed;
            }
            _exchangeTitlePopup.IsOpen = true;
            UpDownIcon.GeometryKey = "GeometryGroup.UpAngle";
        }

        private void ExchangeTitlePopup_Closed(object sender, EventArgs e)
        {
            UpDownIcon.GeometryKey = "GeometryGroup.DownAngle";
        }

        /// <summary>
        /// Runs for a kind clicked in the popup: the caption takes the new name, the selection is
        /// forwarded to this control's subscribers, and the popup is closed.
        /// </summary>
        private void ExchangeTitlePopup_ItemSelectedEventHandler(OptionKind kind)
        {
            ButtonNameTb.Text = kind.MarketName + "  " + kind.display_name;
            ItemSelectedEvent?.Invoke(kind);
            if (_exchangeTitlePopup != null)
            {
                _exchangeTitlePopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Passes disposal on to the popup, which drops its config subscription and closes its sort
        /// window. Nothing happens if the popup was never opened.
        /// </summary>
        public void Dispose()
        {
            _exchangeTitlePopup?.Dispose();
        }
    }
}
