/*
 * Top-level live-show widget: one dock holds a tab control with the followed and hot anchor lists,
 * plus a LiveInRoomPanel that starts collapsed. Setting FollowedPanelSelectIndex or
 * HotPanelSelectIndex loads the chosen cached anchor into the room panel and shows it in place of
 * the tabs, and ReturnFollowed swaps them back. A security that arrives from the keyboard elf
 * command or through ISecuritySettable is passed to all three panels. While the widget is visible,
 * it also triggers a realtime request for the security's name, which is cached and written into
 * the topic of every "-100" anchor in both cached lists.
 */
using System;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;

using System.Collections.Generic;
using Weldalio.Core;


namespace Module.LiveShow
{
    public class LiveShowWidget : Widget, ISecuritySettable
    {
        #region Private Variables
        /// <summary>
        /// Starts as BadSecurity, so request_security_name returns early until a valid security is
        /// set.
        /// </summary>
        public Security _security = Security.BadSecurity;
        bool _ReturnFollowed = false;
        /// <summary>
        /// Kept so that a newer name request can cancel the one still outstanding.
        /// </summary>
        private Requestor _code_name_requestor;
        int _FollowedPanelSelectIndex = -1;
        int _HotPanelSelectIndex = -1;

        FollowedAnchorsPanel _FollowedAnchorsPanel = new FollowedAnchorsPanel();
        HotAnchorsPanel _HotAnchorsPanel = new HotAnchorsPanel();
        LiveInRoomPanel _LiveInRoomPanel = new LiveInRoomPanel();


        LiveShowTabControl MainTab = new LiveShowTabControl()
        {
            Margin = new Thickness(0, 1, 0, 0),
            BorderThickness = new Thickness(0)

        };
        /// <summary>
        /// Holds both the tabs and the room panel; the select and return properties keep exactly
        /// one of the two visible.
        /// </summary>
        DockPanel ContentDock = new DockPanel();
        LiveShowTabItem HotItem = new LiveShowTabItem()
        {
            BorderThickness = new Thickness(0)
        };
        LiveShowTabItem FollowItem = new LiveShowTabItem()
        {
            BorderThickness = new Thickness(0)
        };
        #endregion

        #region Constructor
        public LiveShowWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            #region Init Widget
            Label FollowHeader = new Label() { Margin = new Thickness(2, 0, 2, 0), Padding = new Thickness(7, 2, 7, 4) };
            FollowHeader.set_ui_text("LiveShow.Follow");

            Label HotHeader = new Label() { Margin = new Thickness(2, 0, 2, 0), Padding = new Thickness(7, 2, 7, 4) };
            HotHeader.set_ui_text("LiveShow.Hot");

            FollowItem.Header = FollowHeader;
            HotItem.Header = HotHeader;
            this.CastGroup = WidgetGroups.InLayout;
            FollowItem.Content = _FollowedAnchorsPanel;
            MainTab.Items.Add(FollowItem);
            MainTab.Items.Add(HotItem);
            ContentDock.Children.Add(MainTab);
            ContentDock.Children.Add(_LiveInRoomPanel);
            _LiveInRoomPanel.Visibility = System.Windows.Visibility.Collapsed;
            HotItem.Content = _HotAnchorsPanel;
            // A security chosen in the keyboard elf is pushed into this widget; the setter ignores
            // bad or unchanged values. The handler leaves the shared binding on Unloaded and
            // returns on Loaded.
            System.Windows.Input.ExecutedRoutedEventHandler on_elf_result = (sender, e) =>
            {
                Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                this.security = security;
            };
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += on_elf_result;
            this.Loaded += (sender, e) =>
            {
                // Removing before adding keeps a single subscription, because the constructor has
                // already subscribed and the first Loaded would otherwise add a second one.
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= on_elf_result;
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += on_elf_result;
            };
            this.Unloaded += (sender, e) => ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= on_elf_result;
            //当得到证券CODE后才触发订阅名称
            this.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                {
                    request_security_name();

                }
            };
            #endregion
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Asks only for security_name and ignores a reply that lacks the current security. The
        /// name is cached in LiveShowCacheData first, and the card update is then queued on the
        /// widget's Dispatcher so it runs on the UI thread.
        /// </summary>
        private void request_security_name()
        {
            if (security.IsBad) return;
            List<Field> needed_fields = new List<Field>() { QuoteField.security_name };
            if (_code_name_requestor != null) _code_name_requestor.Cancel();
            RealtimeRequestArgs args = new RealtimeRequestArgs(new Security[] { _security }, needed_fields);
            _code_name_requestor = DataService.Current.Provider.SendRequest(args);
            _code_name_requestor.RequestReplied((_, data) =>
            {
                var real_data = data as RealtimeReplyData;
                if (!real_data.data.ContainsKey(_security))
                    return;
                LiveShowCacheData.SecurityName = real_data.data[_security][QuoteField.security_name].ValueAs<string>();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateSecurityName(LiveShowCacheData.SecurityName);
                }));
            });

        }
        /// <summary>
        /// Relies on each card list being index-aligned with its anchor list: a "-100" anchor at
        /// index 2 gets the new topic, and ListMyAnchorCard[2] is reassigned that anchor. IndexOf
        /// returns the first matching entry.
        /// </summary>
        private void UpdateSecurityName(string code_name)
        {
            foreach (Anchor item in LiveShowCacheData.ListMyAnchor)
            {
                if (item.Fid != null && item.Fid == "-100")
                {
                    item.CircleTopic = "正在为您监控" + code_name;
                    int CardIndex = LiveShowCacheData.ListMyAnchor.IndexOf(item);
                    LiveShowCacheData.ListMyAnchorCard[CardIndex].CurrentAnchor = item;
                }
            }
            foreach (Anchor item in LiveShowCacheData.ListHotAnchor)
            {
                if (item.Fid != null && item.Fid == "-100")
                {
                    item.CircleTopic = "正在为您监控" + code_name;
                    int CardIndex = LiveShowCacheData.ListHotAnchor.IndexOf(item);
                    LiveShowCacheData.ListHotAnchorCard[CardIndex].CurrentAnchor = item;
                }
            }
        }
        #endregion
        /// <summary>
        /// The value must be a valid index into ListMyAnchor, or the list indexer throws. Fid is
        /// assigned before the room panel becomes visible, because that visibility change makes the
        /// room panel fetch details using Fid. For "-100" a Bratenor action is sent as well.
        /// </summary>
        public int FollowedPanelSelectIndex
        {
            get
            {
                return _FollowedPanelSelectIndex;
            }
            set
            {
                _FollowedPanelSelectIndex = value;
                _LiveInRoomPanel.SelectIndex = value;
                Anchor SelectIndexAnchor = LiveShowCacheData.ListMyAnchor[_FollowedPanelSelectIndex];
                _LiveInRoomPanel.Fid = SelectIndexAnchor.Fid;
                if (SelectIndexAnchor.Fid == "-100")
                {
                    Bratenor.Current.SendAction("", "", "i问财消息监控.open", Bratenor.input_mode_type.other, "");
                }
                _LiveInRoomPanel.AnCard.CurrentAnchor = SelectIndexAnchor;
                _LiveInRoomPanel.NowAnchor = SelectIndexAnchor;

                _LiveInRoomPanel.Visibility = System.Windows.Visibility.Visible;
                this.MainTab.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Works like FollowedPanelSelectIndex but reads ListHotAnchor and does not pass the index
        /// on to the room panel.
        /// </summary>
        public int HotPanelSelectIndex
        {
            get
            {
                return _HotPanelSelectIndex;
            }
            set
            {
                _HotPanelSelectIndex = value;
                Anchor SelectIndexAnchor = LiveShowCacheData.ListHotAnchor[_HotPanelSelectIndex];
                _LiveInRoomPanel.Fid = SelectIndexAnchor.Fid;
                if (SelectIndexAnchor.Fid == "-100")
                {
                    Bratenor.Current.SendAction("", "", "i问财消息监控.open", Bratenor.input_mode_type.other, "");
                }
                _LiveInRoomPanel.AnCard.CurrentAnchor = SelectIndexAnchor;
                _LiveInRoomPanel.NowAnchor = SelectIndexAnchor;
                _LiveInRoomPanel.Visibility = System.Windows.Visibility.Visible;
                this.MainTab.Visibility = System.Windows.Visibility.Collapsed;


            }
        }
        /// <summary>
        /// Any assigned value, true or false, selects the hot tab.
        /// </summary>
        public bool GotoHotPanel
        {
            set
            {
                MainTab.SelectedItem = HotItem;
            }
        }
        /// <summary>
        /// Any assignment, whatever its value, hides the room panel and shows the tabs again; the
        /// room panel's back label is what sets it.
        /// </summary>
        public bool ReturnFollowed
        {
            get
            {
                return _ReturnFollowed;
            }
            set
            {
                _LiveInRoomPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.MainTab.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get { return _security; }
            // Bad securities and the one already held are ignored. A new security reaches all
            // three panels, and its name is fetched now only while visible; otherwise the
            // IsVisibleChanged handler fetches it later.
            set
            {
                if (security != value && !value.IsBad)
                {
                    _security = value;
                    _LiveInRoomPanel.security = value;
                    _HotAnchorsPanel.security = value;
                    _FollowedAnchorsPanel.security = value;
                    if (this.IsVisible) request_security_name();
                }

            }
        }

        #region Override Function
        /// <summary>
        /// Every layout created here reuses the same ContentDock instance.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            layout.Content = ContentDock;
            return layout;
        }

        /// <summary>
        /// Nothing starts here; names and room details are requested from visibility handlers
        /// instead.
        /// </summary>
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

        public override void MarketChanged(string market)
        {

        }
        #endregion
    }
}
