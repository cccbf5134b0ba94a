/*
 * Acts as a container that switches between two hosted bid/ask board widgets according to the
 * market of the security it is given. Setting the security picks the futures board for futures,
 * spot, option and DIY arbitrage markets and the stock board for every other market. Each board is
 * created lazily through ModuleHost, added once to a shared grid, and shown while the other is
 * collapsed. The classic/new style flag lives here: it is forwarded to the futures board, offered
 * as two menu items for futures and option securities, and persisted as bool text through
 * GetConfig and SetConfig.
 */
using static Weldalio.DataModel.Business.MarketTypeExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class DiyBidAskBoardWidget : Widget, ISecuritySettable, IDiyMenuItemSettable, IBidAskStyleSettable, IDiyConfig
    {
        /// <summary>
        /// Cleared and refilled on every read of MenuItems, so the check state of its entries
        /// matches the style at the time of that read.
        /// </summary>
        private List<DiyMenuItem> _menuItems = new List<Interface.DiyMenuItem>();
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get => _security;
            set
            {
                // Reassigning the same security is a no-op, so the hosted board is not re-fed or
                // re-shown.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // Futures, spot, option and DIY arbitrage markets share the futures board; any
                // other market falls through to the stock board below.
                if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption() || _security.Market.IsDiyArbitrageMarket())
                {
                    // Created once and reused on later switches. The style stored in
                    // _isClassicStyle is pushed at creation because IsClassicStyle only forwards
                    // to a board that already exists.
                    if (widgetFuturesBidAskBoard == null)
                    {
                        widgetFuturesBidAskBoard = ModuleHost.CreateWidget(Sdk.ModuleModel.WidgetKeys.FuturesBidAskBoard, null);
                        widgetFuturesBidAskBoard.CastGroup = WidgetGroups.InLayout;
                        (widgetFuturesBidAskBoard as IDiyWidget).IsDiyWidget = true;
                        (widgetFuturesBidAskBoard as ISetFields).SetFields(QuotationLayoutKeys.IndexFuture);
                        (widgetFuturesBidAskBoard as IBidAskStyleSettable).IsClassicStyle = _isClassicStyle;
                    }

                    (widgetFuturesBidAskBoard as ISecuritySettable).Security = value;
                    // A board stays in the grid after its first add, even while collapsed, so this
                    // check keeps a reused board from being added a second time.
                    if (!gridMain.Children.Contains(widgetFuturesBidAskBoard))
                    {
                        gridMain.Children.Add(widgetFuturesBidAskBoard);
                    }

                    // Only the board for the current market stays visible.
                    SetTheWidgetVisibility(widgetFuturesBidAskBoard);
                }
                else
                {
                    if (widgetBidAskBoard == null)
                    {
                        widgetBidAskBoard = ModuleHost.CreateWidget(Sdk.ModuleModel.WidgetKeys.BidAskBoard, null);
                        // The field set is chosen once, when the board is created, from the
                        // current token's passport: level2 fields for level-2 access, otherwise
                        // the SHSZ layout. A later passport change does not reselect it.
                        if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
                        {
                            (widgetBidAskBoard as ISetFields).SetFields("level2");
                        }
                        else
                        {
                            (widgetBidAskBoard as ISetFields).SetFields(QuotationLayoutKeys.SHSZ);
                        }

                        widgetBidAskBoard.CastGroup = WidgetGroups.InLayout;
                    }

                    (widgetBidAskBoard as ISecuritySettable).Security = value;
                    if (!gridMain.Children.Contains(widgetBidAskBoard))
                    {
                        gridMain.Children.Add(widgetBidAskBoard);
                    }

                    SetTheWidgetVisibility(widgetBidAskBoard);
                }
            }
        }

        public List<DiyMenuItem> MenuItems 
        {
            get
            {
                // Rebuilds the list from the current security, so _security must be set before the
                // menu is read.
                InitMenuItems();
                return _menuItems;
            }
            set
            {
                // The list is exposed read-only; assigning it throws.
                throw new NotImplementedException("不允许set MenuItems");
            }
        }

        private bool _isClassicStyle = true;
        public bool IsClassicStyle
        {
            get => _isClassicStyle;
            set
            {
                _isClassicStyle = value;
                // The value is stored even when the futures board does not exist yet and is
                // applied when that board is created. The stock board never receives it.
                if (widgetFuturesBidAskBoard != null)
                {
                    (widgetFuturesBidAskBoard as IBidAskStyleSettable).IsClassicStyle = value;
                }
            }
        }

        private Security _security;

        private Grid gridMain;

        private Widget widgetBidAskBoard;
        private Widget widgetFuturesBidAskBoard;

        DiyMenuItem _classicStyle;
        DiyMenuItem _newStyle;
        private void InitMenuItems()
        {
            _menuItems.Clear();
            // Only futures/spot and option markets get the two style entries. DIY arbitrage
            // securities use the futures board but get an empty menu.
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
            {
                // Each entry starts checked according to the current style. Its action sets
                // IsClassicStyle, which also restyles the futures board.
                _classicStyle = new DiyMenuItem("传统", IsClassicStyle, () => {
                    IsClassicStyle = true;
                });
                _newStyle = new DiyMenuItem("新版", !IsClassicStyle, () => {
                    IsClassicStyle = false;
                });
                _menuItems.Add(_classicStyle);
                _menuItems.Add(_newStyle);
            }
        }

        public DiyBidAskBoardWidget()
        {
            Child = CreateDefaultLayout();
        }

        /// <summary>
        /// The grid is the only content; the boards are added to it later by the security setter.
        /// </summary>
        private UIElement CreateDefaultLayout()
        {       
            gridMain = new Grid();
            return gridMain;
        }

        /// <summary>
        /// Shows the given board and collapses whichever other board has been created. Null fields
        /// are skipped because a board exists only after a security of its market type has been
        /// set.
        /// </summary>
        private void SetTheWidgetVisibility(Widget showWidget)
        {
            showWidget.Visibility = Visibility.Visible;
            if (widgetBidAskBoard != null && widgetBidAskBoard != showWidget)
            {
                widgetBidAskBoard.Visibility = Visibility.Collapsed;
            }
            if (widgetFuturesBidAskBoard != null  && widgetFuturesBidAskBoard != showWidget)
            {
                widgetFuturesBidAskBoard.Visibility = Visibility.Collapsed;
            }
        }

        public string GetConfig()
        {
            // Serialized as bool text: true becomes "True", which bool.TryParse in SetConfig reads
            // back.
            return $"{IsClassicStyle}";
        }

        public void SetConfig(string config)
        {
            // Null or empty config leaves the current style unchanged, and so does text that
            // TryParse rejects, such as "yes".
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            // Before the widget is loaded, parsing is deferred to the Loaded event. The handler
            // unsubscribes itself first, so it runs on the first load only.
            if (!IsLoaded)
            {
                RoutedEventHandler onLoaded = null;
                onLoaded = (sender, e) =>
                {
                    Loaded -= onLoaded;
                    if (bool.TryParse(config, out bool flag))
                    {
                        IsClassicStyle = flag;
                    }
                };
                Loaded += onLoaded;
                return;
            }
            if (bool.TryParse(config, out bool is_classic))
            {
                IsClassicStyle = is_classic;
            }
        }

        public override bool isLogicSealMember { get; set; }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }

}
