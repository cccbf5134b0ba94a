/*
 * Shows one live-show room: a back label, the anchor card and two tabs holding the viewpoint and
 * interaction panels. LiveShowWidget fills it by setting Fid and NowAnchor and then making it
 * visible. That visibility change on the card starts an HTTP request for the room details.
 * get_anchor_message copies the JSON reply into the current anchor, and GetPopPopularity then asks
 * a second service for the popularity count and refreshes the card. Fid, NowAnchor and security
 * are forwarded to the child panels so they all work on the same room.
 */
using System;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using System.IO;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.LiveShow
{
    class LiveInRoomPanel : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Found on the first back click by looking for the nearest LiveShowWidget ancestor, then
        /// cached for later clicks.
        /// </summary>
        LiveShowWidget ParentWidget;
        Security _security;

        DockPanel InRoomPanel = new DockPanel();
        ViewpointPanel _ViewPointPanel = new ViewpointPanel();
        InteractionPanel _InteractionPanel = new InteractionPanel();

        /// <summary>
        /// Init_InRoomPanel replaces this instance and the two TabItems below, so only the
        /// replacements reach the layout.
        /// </summary>
        Label ReturnLabel = new Label();
        TabControl InRoomTab = new TabControl()
        {
            BorderThickness = new Thickness(0)
        };

        TabItem ViewPointTab = new TabItem();
        TabItem InteractionTab = new TabItem()
        {
            BorderThickness = new Thickness(0)
        };

        /// <summary>
        /// Room id; the value "-100" switches branches in the request URL, the JSON parsing, the
        /// tab visibility and the popularity scaling.
        /// </summary>
        string _Fid = "";
        int _SelectIndex = -1;

        public AnchorCard AnCard = new AnchorCard();
        /// <summary>
        /// NowAnchor's setter stores the anchor object it receives, which for LiveShowWidget is an
        /// entry of its cached list. Anchor is a class, so the parsing below writes straight into
        /// that list entry.
        /// </summary>
        public Anchor _NowAnchor = new Anchor();
        #endregion


        #region Constructor
        public LiveInRoomPanel()
        {
            this.SetBackgroundKey("DataGrid.Static.Background");

            AnCard.Mode = AnchorCardMode.InRoom;
            Init_InRoomPanel();

            this.Content = InRoomPanel;
            // Must follow Init_InRoomPanel, which replaces ReturnLabel; hooking it earlier would
            // attach the handler to the discarded label.
            ReturnLabel.MouseDown += ReturnFollowedPanel;

            // Runs on every visibility change of the card but tests this panel's own IsVisible, so
            // hiding sends nothing and each showing fetches the room details again.
            AnCard.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                {
                    try
                    {
                        #region Get CircleGetByFid
                        string cgbf_url = "";
                        // Fid "5" gives anchor_msg_url + "5", while "-100" is replaced by the
                        // fixed id "11889" in the URL.
                        if (Fid.Equals("-100"))
                        {
                            cgbf_url = LiveShowCacheData.anchor_msg_url + "11889";
                        }
                        else
                        {
                            cgbf_url = LiveShowCacheData.anchor_msg_url + this.Fid;
                        }
                        // Starts with "&", so it extends a query that anchor_msg_url and the id
                        // already begin.
                        cgbf_url = cgbf_url + "&cookie=" + http_request.current_cookie;
                        http_RequestArgs x = new http_RequestArgs(cgbf_url);
                        DataService.Current.Provider.SendRequest(x).DoneUI((en, e1) =>
                        {
                            get_anchor_message(e1);
                            GC_Timer_Instance.GetInstance().AddNewRequest(en);
                        });
                        #endregion
                    }
                    catch
                    {
                    }
                }
            };
        }
        #endregion

        #region Property
        /// <summary>
        /// Only the viewpoint panel receives the security; the interaction panel is not given one.
        /// </summary>
        public Security security
        {
            set
            {
                _security = value;
                _ViewPointPanel.security = value;
            }
            get { return _security; }
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Called once, from the constructor. All three children dock to the top in the order they
        /// are added, and because DockPanel fills its last child by default, the tab control takes
        /// the remaining height.
        /// </summary>
        private void Init_InRoomPanel()
        {
            ReturnLabel = new Label()
            {
                Content = " < 返回",
            };
            ViewPointTab = new TabItem()
            {
                Header = "直播观点",
                Content = _ViewPointPanel,
                Width = 120,
            };
            InteractionTab = new TabItem()
            {
                Header = "股友互动",
                Content = _InteractionPanel,
                Width = 122,
            };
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
        /// Any click on the back label hands control to LiveShowWidget, whose ReturnFollowed setter
        /// hides this panel and shows the anchor lists again.
        /// </summary>
        private void ReturnFollowedPanel(object sender, MouseButtonEventArgs e)
        {
            if (ParentWidget == null) ParentWidget = Helpers.get_nearest_parent_with_type<LiveShowWidget>(this);
            ParentWidget.ReturnFollowed = true;
        }
        #endregion

        #region public function

        /// <summary>
        /// Forwarded to both child panels. It has to be set before the panel becomes visible,
        /// because the fetch in the constructor reads it.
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
        /// The check uses the anchor's own Fid. For "-100", the viewpoint tab is selected before
        /// both headers are collapsed, which leaves no header to switch with. Any other anchor
        /// makes both headers visible again, undoing an earlier collapse.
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
                    ViewPointTab.Visibility = System.Windows.Visibility.Collapsed;
                    InteractionTab.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    ViewPointTab.Visibility = System.Windows.Visibility.Visible;
                    InteractionTab.Visibility = System.Windows.Visibility.Visible;

                }
                _ViewPointPanel.NowAnchor = _NowAnchor;
                _InteractionPanel.NowAnchor = _NowAnchor;
            }
        }


        public int SelectIndex
        {
            get
            {
                return _SelectIndex;
            }
            set
            {
                _SelectIndex = value;
            }

        }
        #endregion

        /// <summary>
        /// IsHttpRequestSucessfull yields the parsed reply or null, and null ends the method
        /// silently. For "-100", only "key" is taken from "result" and membership comes from
        /// LiveShowiWencaiManager; otherwise analysis_anchor_json maps every field. Both paths then
        /// request popularity. Exceptions are traced, not rethrown.
        /// </summary>
        private void get_anchor_message(ReplyData e)
        {

            try
            {
                var ReceivedData = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (ReceivedData != null)
                {
                    JToken result_value = (JToken)ReceivedData["result"];
                    if (Fid == "-100")
                    {
                        #region ""Fid" == "-100"
                        foreach (var item in result_value.Children())
                        {
                            // Path "result.key" gives "key"; a path with no dot is kept whole,
                            // because LastIndexOf returns -1 and Substring starts at 0.
                            string itemProperty = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
                            if (itemProperty.Equals("key"))
                            {
                                _NowAnchor.GetPopularityKey = item.First.ToString();
                            }

                        }
                        _NowAnchor.IsMember = LiveShowiWencaiManager.instance.get_key_value("is_guanzhu");
                        #endregion
                    }
                    else
                    {
                        foreach (var item in result_value.Children())
                        {
                            analysis_anchor_json(item);
                        }
                    }
                    GetPopPopularity();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("LiveInRoomPanel.get_anchor_message: " + ex);
            }
        }

        /// <summary>
        /// Returns without sending anything when no popularity key has been set on the anchor. The
        /// reply needs a non-empty body and errorcode "0". Each entry of "result" overwrites
        /// Popularity, so the last one wins. For "-100" a numeric value is multiplied by 14, so "3"
        /// becomes "42", and a non-numeric value is kept. Reassigning AnCard.CurrentAnchor passes
        /// the updated anchor to the card.
        /// </summary>
        private void GetPopPopularity()
        {
            if (_NowAnchor.GetPopularityKey == null) return;
            #region  Get Num of Pop
            http_RequestArgs pop = new http_RequestArgs(LiveShowCacheData.hot_level_url + _NowAnchor.GetPopularityKey + "&return=json");
            DataService.Current.Provider.SendRequest(pop).DoneUI((en, e) =>
            {
                try
                {
                    http_ReplyData ReceivedData = e as http_ReplyData;
                    // Handed to GC_Timer_Instance before any parsing, so the request is registered
                    // even when the parsing throws.
                    GC_Timer_Instance.GetInstance().AddNewRequest(en);
                    if (ReceivedData.data.Length > 0)
                    {
                        JObject PopDataObject = JObject.Parse(ReceivedData.data);
                        if (PopDataObject["errorcode"].ToString() == "0")
                        {
                            foreach (var item in PopDataObject["result"])
                            {
                                _NowAnchor.Popularity = item.First.ToString();
                            }
                            if (Fid == "-100" && _NowAnchor.Popularity != null)
                            {
                                int iPopularity = 0;
                                if (int.TryParse(_NowAnchor.Popularity, out iPopularity))
                                {
                                    iPopularity *= 14;
                                    _NowAnchor.Popularity = iPopularity.ToString();
                                }
                            }
                            AnCard.CurrentAnchor = _NowAnchor;
                        }
                    }

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("LiveInRoomPanel.GetPopPopularity: " + ex);
                }
            });
            #endregion
        }
        /// <summary>
        /// Matches one "result" property to an anchor field by the last segment of its path and
        /// stores its value as a string. Unknown names are ignored. isMember is lower-cased, so a
        /// JSON true, whose ToString is "True", is stored as "true".
        /// </summary>
        private void analysis_anchor_json(JToken item)
        {
            string itemProperty = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            if (itemProperty.Equals("memberNum"))
            {
                _NowAnchor.CircleMemberNum = item.First.ToString();

            }
            else if (itemProperty.Equals("name"))
            {
                _NowAnchor.CircleName = item.First.ToString();

            }
            else if (itemProperty.Equals("img"))
            {
                _NowAnchor.AvatarUrl = item.First.ToString();
            }
            else if (itemProperty.Equals("creator"))
            {
                _NowAnchor.AnChorUserID = item.First.ToString();
            }
            else if (itemProperty.Equals("key"))
            {
                _NowAnchor.GetPopularityKey = item.First.ToString();

            }
            else if (itemProperty.Equals("nickname"))
            {
                _NowAnchor.Nickname = item.First.ToString();
            }
            else if (itemProperty.Equals("avatar"))
            {
                _NowAnchor.AnchorAvatarUrl = item.First.ToString();
            }
            else if (itemProperty.Equals("brokerageName"))
            {
                _NowAnchor.CertificatedTitle = item.First.ToString();
            }
            else if (itemProperty.Equals("marks"))
            {
                _NowAnchor.KeyTags = item.First.ToString();
            }
            else if (itemProperty.Equals("intro"))
            {
                _NowAnchor.Introduction = item.First.ToString();
            }
            else if (itemProperty.Equals("joinAccess"))
            {
                _NowAnchor.JoinAccess = item.First.ToString();
            }
            else if (itemProperty.Equals("browseAccess"))
            {
                _NowAnchor.BrowserAcess = item.First.ToString();
            }
            else if (itemProperty.Equals("isMember"))
            {
                _NowAnchor.IsMember = item.First.ToString().ToLower();
            }
            else if (itemProperty.Equals("isApplyed"))
            {
                _NowAnchor.IsApplyed = item.First.ToString();
            }
            else if (itemProperty.Equals("isMutiLive"))
            {
                _NowAnchor.IsMutiLive = item.First.ToString();
            }
            else if (itemProperty.Equals("teamCount"))
            {
                _NowAnchor.TeamCount = item.First.ToString();
            }
            else if (itemProperty.Equals("team"))
            {
                _NowAnchor.TeamAvatarUrlList = item.First.ToString();
            }
        }
    }
}
