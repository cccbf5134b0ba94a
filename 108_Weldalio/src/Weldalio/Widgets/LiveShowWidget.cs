/*
 * Runs a live-show widget that swaps between a two-tab list (followed and hot anchors) and one
 * LiveInRoomPanel, both placed in the same DockPanel with one shown at a time. Choosing an index
 * in either list loads that anchor from LiveShowCacheData into the room panel and hides the tabs,
 * and ReturnFollowed reverses this. A security from the keyboard elf command reaches all three
 * panels. While the widget is visible, it also triggers a name request whose result rewrites the
 * caption on each "-100" anchor card in both cached lists.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using SubTabItem = Module.LiveShow.LiveShowTabItem;

namespace Weldalio.Widgets
{
    public class LiveShowWidget : Widget, ISecuritySettable
    {
        private int _FollowedPanelSelectIndex = -1;
        private int _HotPanelSelectIndex = -1;
        private bool _ReturnFollowed = false;
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed again on Loaded and
        /// Unloaded.
        /// </summary>
        private ExecutedRoutedEventHandler _KeyboardElfResultHandler;

        private FollowedAnchorsPanel _FollowedAnchorsPanel = new FollowedAnchorsPanel();
        private HotAnchorsPanel _HotAnchorsPanel = new HotAnchorsPanel();
        private LiveInRoomPanel _LiveInRoomPanel = new LiveInRoomPanel();

        private WeldalioTabControl MainTab = new WeldalioTabControl() { Margin = new Thickness(0, 0, 0, 0), BorderThickness = new Thickness(0, 0, 0, 1) };

        private DockPanel ContentDock = new DockPanel() { Background = Brushes.Red };

        private SubTabItem HotItem = new SubTabItem() { };
        private SubTabItem FollowItem = new SubTabItem() { };

        public override bool isLogicSealMember { get { return true; } set { } }

        public LiveShowWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            WidgetKey = WidgetKeys.LiveShow;
            Child = CreateDefaultLayout();
            FollowItem.SetResourceReference(TabItem.HeaderProperty, "LiveShow.Follow");
            HotItem.SetResourceReference(TabItem.HeaderProperty, "LiveShow.Hot");

            CastGroup = WidgetGroups.InLayout;

            FollowItem.Content = _FollowedAnchorsPanel;

            MainTab.AddItem(FollowItem);
            MainTab.AddItem(HotItem);

            ContentDock.Children.Add(MainTab);

            // Added after MainTab and collapsed at once, so the list is what shows first.
            ContentDock.Children.Add(_LiveInRoomPanel);
            _LiveInRoomPanel.Visibility = Visibility.Collapsed;

            HotItem.Content = _HotAnchorsPanel;

            _KeyboardElfResultHandler = delegate (object sender, ExecutedRoutedEventArgs e)
            {
                Core.Security sec = (e.Parameter as Sdk.KeyboardElfResultCastArgs).new_security;
                // The Security setter drops unchanged, null or bad values, so a repeated cast
                // causes no extra request.
                Security = sec;
            };
            Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += _KeyboardElfResultHandler;
            Loaded += delegate (object sender, RoutedEventArgs e)
            {
                // Removing before adding leaves exactly one subscription, even though the
                // constructor already subscribed and Loaded can fire more than once.
                Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= _KeyboardElfResultHandler;
                Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += _KeyboardElfResultHandler;
            };
            Unloaded += delegate (object sender, RoutedEventArgs e)
            {
                Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= _KeyboardElfResultHandler;
            };

            // The Security setter requests the name only while visible, so showing the widget
            // catches up on a change made while hidden.
            this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (IsVisible)
                    request_security_name();
            };
            SizeChanged += LiveShowWidget_SizeChanged;
        }

        private void LiveShowWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainTab.Width = e.NewSize.Width;
            _FollowedAnchorsPanel.Width = e.NewSize.Width;
            _HotAnchorsPanel.Width = e.NewSize.Width;
        }

        /// <summary>
        /// Stops for a null or bad security. If the reply lacks the current security, the cached
        /// name is left unchanged. Otherwise the name is stored in LiveShowCacheData and the cards
        /// are updated through the widget's Dispatcher.
        /// </summary>
        private async void request_security_name()
        {
            if (Security.IsNullOrBad(Security))
                return;
            var fields = new List<Core.QuoteField>()
                { QuoteFields.security_name};
            var reply = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Core.Security>() { _security }, fields);
            var v2 = new RealtimeReplyDataWithCache(reply);
            reply.RealTimeResponse.Reset();
            if (!v2.Data.ContainsKey(_security))
                return;
            LiveShowCacheData.SecurityName = v2.Data[_security][QuoteFields.security_name].ValueAsString();

            Dispatcher.Invoke(delegate
            {
                UpdateSecurityName(LiveShowCacheData.SecurityName);
            });
        }

        /// <summary>
        /// ListMyAnchorCard and ListHotAnchorCard are indexed by each "-100" anchor's position in
        /// their anchor lists, so each card list must stay parallel to its anchor list. Reassigning
        /// CurrentAnchor pushes the new caption onto that card.
        /// </summary>
        void UpdateSecurityName(string code_name)
        {
            foreach (var item in LiveShowCacheData.ListMyAnchor)
            {
                if (item.Fid != null && item.Fid == "-100")
                {
                    item.CircleTopic = "正在为您监控" + code_name;
                    int i = LiveShowCacheData.ListMyAnchor.IndexOf(item);
                    LiveShowCacheData.ListMyAnchorCard[i].CurrentAnchor = item;
                }
            }

            foreach (var item in LiveShowCacheData.ListHotAnchor)
            {
                if (item.Fid != null && item.Fid == "-100")
                {
                    item.CircleTopic = "正在为您监控" + code_name;
                    int i = LiveShowCacheData.ListHotAnchor.IndexOf(item);
                    LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor = item;
                }
            }
        }

        /// <summary>
        /// The value must be a valid index into ListMyAnchor. Fid is set before NowAnchor, so the
        /// sub-panels already hold the new id when the tab headers are adjusted.
        /// </summary>
        public int FollowedPanelSelectIndex
        {
            get { return _FollowedPanelSelectIndex; }
            set
            {
                _FollowedPanelSelectIndex = value;
                _LiveInRoomPanel.SelectIndex = value;
                Anchor SelectedAnchor = LiveShowCacheData.ListMyAnchor[_FollowedPanelSelectIndex];
                _LiveInRoomPanel.Fid = SelectedAnchor.Fid;
                _LiveInRoomPanel.AnCard.CurrentAnchor = SelectedAnchor;
                _LiveInRoomPanel.NowAnchor = SelectedAnchor;
                _LiveInRoomPanel.Visibility = Visibility.Visible;
                MainTab.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same as the followed case, except that SelectIndex on the room panel is left unchanged.
        /// </summary>
        public int HotPanelSelectIndex
        {
            get { return _HotPanelSelectIndex; }
            set
            {
                _HotPanelSelectIndex = value;
            
                Anchor SelectedAnchor = LiveShowCacheData.ListHotAnchor[_HotPanelSelectIndex];
                _LiveInRoomPanel.Fid = SelectedAnchor.Fid;
                
                _LiveInRoomPanel.AnCard.CurrentAnchor = SelectedAnchor;
                _LiveInRoomPanel.NowAnchor = SelectedAnchor;
                _LiveInRoomPanel.Visibility = Visibility.Visible;
                MainTab.Visibility = Visibility.Collapsed;
                
            }
        }

        /// <summary>
        /// The assigned value is ignored; any assignment selects the hot tab.
        /// </summary>
        public bool GotoHotPanel
        {
            set { MainTab.SelectedItem = HotItem; }
        }

        public bool ReturnFollowed
        {
            get { return _ReturnFollowed; }
            // The assigned value is ignored and the field is not written; any assignment hides the
            // room panel and shows the list.
            set
            {
                _LiveInRoomPanel.Visibility = Visibility.Collapsed;
                MainTab.Visibility = Visibility.Visible;
            }
        }

        public Core.Security _security = Core.Security.BadSecurity;

        public Core.Security Security
        {
            get { return _security; }
            // Forwards a new valid security to every child panel, then refreshes the name if the
            // widget is visible.
            set
            {
                if (Security != value && !Security.IsNullOrBad(value))
                {
                    _security = value;
                    _LiveInRoomPanel.security = value;
                    _HotAnchorsPanel.security = value;
                    _FollowedAnchorsPanel.security = value;

                    if (IsVisible)
                    {
                        request_security_name();
                    }
                }
            }
        }

        /// <summary>
        /// The constructor installs this as Child. ContentDock lives in a field, so the layout
        /// always wraps that same dock.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl uc = new UserControl();

            uc.Content = ContentDock;
            uc.SetDefaultFontConfig();

            return uc;
        }

        /// <summary>
        /// Feed and market hooks do nothing here; loading is driven by visibility, security changes
        /// and selection instead.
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
    }
}
