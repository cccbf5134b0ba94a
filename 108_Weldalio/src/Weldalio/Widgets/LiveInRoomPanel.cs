/*
 * Shows one anchor's room: a back label, an anchor card and a tab control holding a viewpoint
 * panel and an interaction panel. The owning widget sets Fid and NowAnchor, and both setters pass
 * the value on to the two sub-panels. When the card's visibility changes while this panel is
 * visible, anchor details are fetched over HTTP and the JSON result fields are copied onto the
 * current anchor. A second request then fetches a popularity value using the key from that reply,
 * and only after it succeeds is the anchor handed to the card. Clicking the back label finds the
 * nearest LiveShowWidget ancestor and asks it to show its anchor lists again.
 */
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.UI.Controls;

using AnchorCardMode = Module.LiveShow.AnchorCardMode;

namespace Weldalio.Widgets
{
    class LiveInRoomPanel : UserControl
    {
        /// <summary>
        /// Stays null until the first back-label click, which looks it up and keeps it for later
        /// clicks.
        /// </summary>
        LiveShowWidget ParentWidget;

        private DockPanel InRoomPanel = new DockPanel();
        private ViewpointPanel _ViewPointPanel = new ViewpointPanel();
        private InteractionPanel _InteractionPanel = new InteractionPanel();
        private Label ReturnLabel = new Label();
        /// <summary>
        /// Starts empty. The request URL, the "-100" branches in the parse methods and both
        /// sub-panels all read the value the widget assigns here.
        /// </summary>
        private string _Fid = "";
        /// <summary>
        /// Public because the widget assigns CurrentAnchor on it directly when an anchor is
        /// selected.
        /// </summary>
        public AnchorCard AnCard = new AnchorCard();
        /// <summary>
        /// The parse methods write their fields onto this instance, which the setter replaces on
        /// each selection.
        /// </summary>
        public Anchor _NowAnchor = new Anchor();
        private TabControl InRoomTab = new TabControl() { BorderThickness = new Thickness(0) };
        private TabItem ViewPointTab = new TabItem();
        private TabItem InteractionTab = new TabItem() { BorderThickness = new Thickness(0) };
        public LiveInRoomPanel()
        {
            this.SetBackgroundKey(Weldalio.UI.BrushKeys.F1);
            AnCard.Mode = AnchorCardMode.InRoom;
            Init_InRoomPanel();
            this.Content = InRoomPanel;

            // Init_InRoomPanel replaces ReturnLabel with a new Label, so this handler must be
            // attached after that call; attached earlier, it would sit on a label that never gets
            // shown.
            ReturnLabel.MouseDown += ReturnFollowedPanel;

            // The handler runs on both show and hide of the card. The check reads this panel's
            // IsVisible, so a request goes out only while the room panel itself is displayed.
            AnCard.IsVisibleChanged += async (sender, e) =>
            {
                if (IsVisible)
                {
                    try
                    {
                        string sRequestUrl = "";
                        // For the Fid "-100" a fixed id is appended in place of the Fid; every
                        // other Fid is appended as-is.
                        if (Fid.Equals("-100"))
                        {
                            sRequestUrl = LiveShowCacheData.anchor_msg_url + "11889";
                        }
                        else
                            sRequestUrl = LiveShowCacheData.anchor_msg_url + Fid;
                        // The official-site cookie travels as a query parameter rather than as a
                        // header.
                        sRequestUrl += "&cookie=" + Sdk.CookieManager.GetOfficialSiteCookie();
                        string str_reply = await Globals.HttpGetStringAsync(sRequestUrl, false);
                        // Parsing here also starts the popularity request, so one visibility
                        // change yields two requests in sequence.
                        get_anchor_message(str_reply);
                    }
                    catch
                    {

                    }
                }
            };
        }

        /// <summary>
        /// Starts as BadSecurity. The setter forwards the value to the viewpoint panel only; the
        /// interaction panel never receives it.
        /// </summary>
        Core.Security _security = Core.Security.BadSecurity;
        public Core.Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                _ViewPointPanel.security = value;
            }
        }

        /// <summary>
        /// Docks the back label, the card and the tabs to the top in that order, so they stack in
        /// the order they are added. The viewpoint tab comes first and is the default selection.
        /// </summary>
        private void Init_InRoomPanel()
        {
            ReturnLabel = new Label() { Content = " < 返回" };
            ViewPointTab = new TabItem() { Header = "直播观点", Content = _ViewPointPanel, Width = 120 };
            InteractionTab = new TabItem() { Header = "股友互动", Content = _InteractionPanel, Width = 122 };
            InRoomTab.Items.Add(ViewPointTab);
            InRoomTab.Items.Add(InteractionTab);
            DockPanel.SetDock(ReturnLabel, Dock.Top);
            DockPanel.SetDock(AnCard, Dock.Top);
            DockPanel.SetDock(InRoomTab, Dock.Top);
            InRoomPanel.Children.Add(ReturnLabel);
            InRoomPanel.Children.Add(AnCard);
            InRoomPanel.Children.Add(InRoomTab);
        }

        /// <summary>
        /// Setting ReturnFollowed on the widget collapses this panel and makes the widget's tab
        /// list visible again; the value assigned does not matter.
        /// </summary>
        private void ReturnFollowedPanel(object sender, MouseButtonEventArgs e)
        {
            if (ParentWidget == null)
                ParentWidget = Sdk.Helpers.get_nearest_parent_with_type<LiveShowWidget>(this);

            ParentWidget.ReturnFollowed = true;
        }

        /// <summary>
        /// Only pushes the id down to the sub-panels; no request is made here.
        /// </summary>
        public string Fid
        {
            get { return _Fid; }
            set
            {
                _Fid = value;
                _ViewPointPanel.Fid = _Fid;
                _InteractionPanel.Fid = _Fid;
            }
        }
        /// <summary>
        /// For the Fid "-100" the viewpoint tab is selected before both tab headers are collapsed.
        /// Any other Fid makes both headers visible again, undoing an earlier "-100" selection.
        /// </summary>
        public Anchor NowAnchor
        {
            get { return _NowAnchor; }
            set
            {
                _NowAnchor = value;
                if (_NowAnchor.Fid == "-100")
                {
                    ViewPointTab.IsSelected = true;
                    ViewPointTab.Visibility = Visibility.Collapsed;
                    InteractionTab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ViewPointTab.Visibility = Visibility.Visible;
                    InteractionTab.Visibility = Visibility.Visible;
                }
                _ViewPointPanel.NowAnchor = _NowAnchor;
                _InteractionPanel.NowAnchor = _NowAnchor;
            }
        }

        int _SelectIndex = -1;//默认构建-1,方便我的关注第0
        public int SelectIndex
        {
            get { return _SelectIndex; }
            set { _SelectIndex = value; }
        }
        /// <summary>
        /// The reply passes through IsHttpRequestSucessfull before "result" is read. For "-100"
        /// only the "key" property is taken from it, and IsMember comes from the "is_guanzhu" value
        /// held by LiveShowiWencaiManager. Any other Fid sends every result property through
        /// analysis_anchor_json. An exception is logged and also skips GetPopPopularity, so the
        /// card keeps its old anchor.
        /// </summary>
        private void get_anchor_message(string str_reply)
        {
            try
            {
                JsonElement root_np = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                JsonElement np_result = root_np.GetProperty("result");

                if (Fid == "-100")
                {
                    foreach (JsonProperty item in np_result.EnumerateObject())
                    {
                        if (item.Name.Equals("key"))
                        {
                            _NowAnchor.GetPopularityKey =
                                Sdk.Helpers.CovertJsonToString(item);
                        }
                    }

                    _NowAnchor.IsMember = Sdk.LiveShowiWencaiManager.instance.get_key_value("is_guanzhu");
                }
                else
                {
                    foreach (var item in np_result.EnumerateObject())
                    {
                        analysis_anchor_json(item);
                    }
                }

                GetPopPopularity();
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("LiveInRoomPanel get_anchor_message:" + ex.Message, true);
            }
        }

        /// <summary>
        /// Returns early when no popularity key was parsed. Otherwise it requests the value with
        /// the key plus "&amp;return=json" and ignores an empty reply. The card is refreshed only
        /// when errorcode reads "0".
        /// </summary>
        async void GetPopPopularity()
        {
            if (_NowAnchor.GetPopularityKey == null)//之前updatekey的时候通常会抛白请检查，此处在强制处理
                return;
            string str_pop_rep
                = await Globals.HttpGetStringAsync(LiveShowCacheData.hot_level_url
                + _NowAnchor.GetPopularityKey + "&return=json", false);
            try
            {
                if (str_pop_rep.Length > 0)
                {
                    using (var doc = JsonDocument.Parse(str_pop_rep))
                    {
                        JsonElement root = doc.RootElement;
                        JsonElement resultElement = root.GetProperty("errorcode");
                        // ToString gives "0" for both a numeric 0 and the string "0", so either
                        // form counts as success.
                        if (resultElement.ToString() == "0")//如果请求成功
                        {
                            resultElement = root.GetProperty("result");
                            // Each property overwrites Popularity, so when "result" holds several,
                            // the last one wins.
                            foreach (JsonProperty item_in_result in resultElement.EnumerateObject())
                            {
                                _NowAnchor.Popularity =
                                    Sdk.Helpers.CovertJsonToString(item_in_result);
                            }
                            if (Fid == "-100" && _NowAnchor.Popularity != null)
                            {
                                int PopularityValue = 0;

                                // For "-100" a numeric value is scaled, e.g. "25" becomes "350". A
                                // non-numeric value is left unchanged.
                                if (int.TryParse(_NowAnchor.Popularity, out PopularityValue))
                                {
                                    PopularityValue *= 14;
                                    _NowAnchor.Popularity = PopularityValue.ToString();
                                }
                            }
                            AnCard.CurrentAnchor = _NowAnchor;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("LiveInRoomPanel GetPopPopularity:" + ex.Message, true);
            }
        }

        /// <summary>
        /// Maps known result property names onto anchor fields, and any name not listed is ignored.
        /// Only isMember is lower-cased, so a "True" from the server is stored as "true".
        /// </summary>
        private void analysis_anchor_json(JsonProperty item)
        {
            string sKey = item.Name;
            switch (sKey)
            {
                case "memberNum":
                    _NowAnchor.CircleMemberNum =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "name":
                    _NowAnchor.CircleName =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "img":
                    _NowAnchor.AvatarUrl =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "creator":
                    _NowAnchor.AnChorUserID =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "key":
                    _NowAnchor.GetPopularityKey =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "nickname":
                    _NowAnchor.Nickname =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "avatar":
                    _NowAnchor.AnchorAvatarUrl =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "brokerageName":
                    _NowAnchor.CertificatedTitle =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "marks":
                    _NowAnchor.KeyTags =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "intro":
                    _NowAnchor.Introduction =Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "joinAccess":
                    _NowAnchor.JoinAccess =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "browseAccess":
                    _NowAnchor.BrowserAcess =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "isMember":
                    _NowAnchor.IsMember =
                        Sdk.Helpers.CovertJsonToString(item).ToLower();
                    break;

                case "isApplyed":
                    _NowAnchor.IsApplyed =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;

                case "isMutiLive":
                    _NowAnchor.IsMutiLive =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "teamCount":
                    _NowAnchor.TeamCount =
                        Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "team":
                    _NowAnchor.TeamAvatarUrlList =Sdk.Helpers.CovertJsonToString(item);
                    break;
            }
        }
    }
}
