/*
 * Shows a fixed-width list of hot circle cards. The first time the panel becomes visible, it
 * clears the shared LiveShowCacheData lists and adds the advertised circles from
 * ad_top_circle_fid. It then requests the hot list and adds a card for each circle not already
 * present. Each AnchorCard and its Anchor are appended together to ListHotAnchorCard,
 * ListHotAnchor and AnchorsListBox.Items, so one index addresses all three; reply callbacks find
 * their slot with ListHotAnchor.IndexOf. Later requests fill each Anchor with message and topic
 * data and assign it to its card. Selecting a card passes its index to the parent LiveShowWidget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Interop;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Effects;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.LiveShow
{
    public class HotAnchorsPanel : UserControl
    {
        /// <summary>
        /// Found lazily on the first selection by walking up to the nearest LiveShowWidget
        /// ancestor.
        /// </summary>
        private LiveShowWidget ParentWidget;
        private Security _security;
        /// <summary>
        /// Guards the one-time load, so the lists are rebuilt and requests are sent only on the
        /// first show.
        /// </summary>
        private bool is_first_visiable = true;
        private ScrollViewer MainScrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        public ListBox AnchorsListBox = new ListBox() { HorizontalContentAlignment = HorizontalAlignment.Stretch, BorderThickness = new Thickness(0) };
        /// <summary>
        /// Index of the last picked card, kept here because the list box selection is reset to -1
        /// right after each pick; -1 means nothing has been picked.
        /// </summary>
        private int _selectionIndex = -1;
        public HotAnchorsPanel()
        {
            this.Width = 248;
            // Keeps IsMember of the cached anchors in step when a follow state changes through
            // command_delegate_class.
            command_delegate_class.refresh_hot_followed += RefreshGuanZhuState;
            
          

            this.IsVisibleChanged += (sender, e) =>
                {
                    if (this.IsVisible && is_first_visiable)
                    {
                        // The three collections are cleared together so their indexes stay aligned
                        // before new cards are appended.
                        AnchorsListBox.Items.Clear();
                        LiveShowCacheData.ListHotAnchorCard.Clear();
                        LiveShowCacheData.ListHotAnchor.Clear();
                        // Ad circles are added before DoRequest, so they take the first slots and
                        // are already in ListHotAnchor when the hot list is checked for repeats.
                        AddAdCircle();
                        DoRequest();
                        is_first_visiable = false;
                    }
                };

            this.SetBackgroundKey("Brush.Module");
            MainScrollViewer.Content = AnchorsListBox;
            this.Content = MainScrollViewer;
            AnchorsListBox.SelectionChanged += new SelectionChangedEventHandler(Selection_Changed);


            // Swaps the remembered card's background between the highlight brush and the module
            // brush as the panel is shown or hidden; the Count check skips an index that no longer
            // exists.
            AnchorsListBox.IsVisibleChanged += (sender, e) => {
                if (!this.IsVisible)
                {
                    if (_selectionIndex != -1 && LiveShowCacheData.ListHotAnchorCard.Count > _selectionIndex)
                    {
                        LiveShowCacheData.ListHotAnchorCard[_selectionIndex].SetBackgroundKey("Brush.Module");
                    }

                }

                if (this.IsVisible)
                {
                    if (_selectionIndex != -1 && LiveShowCacheData.ListHotAnchorCard.Count > _selectionIndex)
                    {
                        LiveShowCacheData.ListHotAnchorCard[_selectionIndex].SetBackgroundKey("Brush.HighLight");
                    }
                }

            };

            // Each wheel event is copied, with the same delta, into a new MouseWheelEvent that is
            // raised on the list box itself and bubbles up from there through its ancestors, such
            // as MainScrollViewer.
            AnchorsListBox.PreviewMouseWheel += (sender, e) =>
                {
                    MouseWheelEventArgs eve = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eve.RoutedEvent = MouseWheelEvent;
                    eve.Source = sender;

                    AnchorsListBox.RaiseEvent(eve);
                };


        }

        #region  weldalio_method
        /// <summary>
        /// Adds one card per entry of ad_top_circle_fid, in array order. The entry "-100" gets a
        /// card filled locally, and any other value gets a card filled by a request. A null or
        /// empty array adds nothing.
        /// </summary>
        private void AddAdCircle()
        {
            if (LiveShowCacheData.ad_top_circle_fid == null || LiveShowCacheData.ad_top_circle_fid.Length == 0)
            {
                return;
            }

            foreach (string fd in LiveShowCacheData.ad_top_circle_fid)
            {
                if (fd == "-100")
                {
                    FilliWenCaiCircleData();
                }
                else
                {
                    AddCircleByFid(fd);
                }
            }

        }

        /// <summary>
        /// 刷新关注数据
        /// </summary>
        /// <param name="Fid"></param>
        /// <param name="is_guanzhu"></param>
        private void RefreshGuanZhuState(string Fid, string is_guanzhu)
        {
            // Scans the whole list, so with duplicate fids the last match wins; an unknown fid
            // leaves every anchor unchanged.
            int index = -1;
            foreach (Anchor item in LiveShowCacheData.ListHotAnchor)
            {
                if (item.Fid.Equals(Fid))
                {
                    index = LiveShowCacheData.ListHotAnchor.IndexOf(item);
                }
            }

            if (index != -1)
            {
                LiveShowCacheData.ListHotAnchor[index].IsMember = is_guanzhu;
            }
        }

        /// <summary>
        /// 请求热门圈子
        /// </summary>
        private void DoRequest()
        {
            http_RequestArgs arg = new http_RequestArgs(LiveShowCacheData.hot_url);
            // The reply goes to Do_GetRecommendCircle, and the request is cancelled once it has
            // been parsed.
            DataService.Current.Provider.SendRequest(arg).DoneUI((r, e) =>
            {
                Do_GetRecommendCircle(e);
                r.Cancel();
            });
        }

        /// <summary>
        /// 解析热门圈子
        /// </summary>
        /// <param name="e"></param>
        private void Do_GetRecommendCircle(ReplyData e)
        {
            // Any exception while parsing, such as a missing result key, is swallowed; cards added
            // before it stay in place.
            try
            {
                JObject result = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (result != null)
                {
                    // The first token of each child holds the circle object. Its fid is compared
                    // with every cached anchor, so circles already listed, including ad circles,
                    // are skipped.
                    foreach (JToken item in result["result"].Children())
                    {

                        bool is_Repeat = false;
                        AnchorCard tempCard;
                        Anchor tempAnchor;
                        foreach (Anchor temp in LiveShowCacheData.ListHotAnchor)
                        {
                            if (temp.Fid.Equals(item.First()["fid"].ToString()))
                            {
                                is_Repeat = true;
                            }
                        }


                        if (!is_Repeat)
                        {
                            // Card and anchor are appended at the same time so their indexes
                            // match; the card receives its anchor only when the message request
                            // returns.
                            tempCard = new AnchorCard();
                            LiveShowCacheData.ListHotAnchorCard.Add(tempCard);
                            AnchorsListBox.Items.Add(tempCard);
                            tempAnchor = new Anchor();
                            LiveShowCacheData.ListHotAnchor.Add(tempAnchor);

                            // Each property of the circle object is routed to analysis_json by the
                            // last segment of its path.
                            foreach (JToken temp in item.First())
                            {
                                analysis_json(tempAnchor, temp);
                            }

                            do_get_anchor_message_request(tempAnchor);
                        }

                    }
                }
            }
            catch
            { }
        }
        #endregion

        #region get_anchor_message
        /// <summary>
        /// 从官方广告推荐里添加圈子
        /// </summary>
        /// <param name="Fid"></param>
        private void AddCircleByFid(string Fid)
        {
            AnchorCard tempCard = new AnchorCard();
            Anchor tempAnchor = new Anchor();
            LiveShowCacheData.ListHotAnchorCard.Add(tempCard);
            AnchorsListBox.Items.Add(tempCard);
            // Fid is set before the request is sent, so a hot-list entry with the same fid counts
            // as a repeat even while this request is pending.
            tempAnchor.Fid = Fid;
            tempCard.CurrentAnchor = tempAnchor;
            LiveShowCacheData.ListHotAnchor.Add(tempAnchor);
            // On failure, this card and its anchor are removed again inside that method.
            do_get_ad_top_anchor_message_request(tempAnchor, Fid);
            
        }

        private void FilliWenCaiCircleData()
        {
            AnchorCard tempCard = new AnchorCard();
            Anchor tempAnchor = new Anchor();
            LiveShowCacheData.ListHotAnchorCard.Add(tempCard);
            AnchorsListBox.Items.Add(tempCard);

            LiveShowCacheData.ListHotAnchor.Add(tempAnchor);


            // Everything is filled with fixed texts and one message, and no request is sent; the
            // fid "-100" matches the ad entry that selects this method.
            tempAnchor.Fid = "-100";
            tempAnchor.IsMutiLive = "0";
            tempAnchor.AnchorAvatarUrl = tempAnchor.CircleName = "i问财消息监控";
            tempAnchor.KeyTags = "24小时监控, 全方位多途径";
            tempAnchor.Introduction = "i问财消息监控,为您24小时全方位监控股票消息,只有你想不到,没有我们做不到,驱尽洪荒之力,伴您牛市同行!";
            tempAnchor.CertificatedTitle = "远舟远航版消息达人";

            tempAnchor.ListAnchorMsg = new List<AnchorMessage>();

            AnchorMessage msg = new AnchorMessage();
            tempAnchor.ListAnchorMsg.Add(msg);

            msg.brokeragename = "远舟";
            msg.location = "浙江省杭州市";
            msg.departname = "远舟客户端小分队";



            tempCard.CurrentAnchor = tempAnchor;
            
        }

        /// <summary>
        /// Requests user detail for the fid and stores the topic text as CircleTopic. The card is
        /// then reassigned its anchor so it picks up the change. The index is looked up when the
        /// reply arrives, so removals made since the request are taken into account.
        /// </summary>
        private void do_get_anchor_topic_request(Anchor chor, string fid)
        {
            try
            {
                http_RequestArgs arg = new http_RequestArgs(LiveShowCacheData.get_user_detail_url + fid);
                DataService.Current.Provider.SendRequest(arg).DoneUI((r, e) =>
                {
                    int i = LiveShowCacheData.ListHotAnchor.IndexOf(chor);
                    JObject result = LiveShowCacheData.IsHttpRequestSucessfull(e);
                    // The finished request is passed to GC_Timer_Instance through AddNewRequest
                    // instead of being cancelled here.
                    GC_Timer_Instance.GetInstance().AddNewRequest(r);

                    if (result != null)
                    {
                        JToken download = result["result"];
                        try
                        {
                            // When topic is a plain value rather than an object, indexing it by
                            // title throws, and the catch stores the topic text itself; a missing
                            // topic leaves CircleTopic unchanged.
                            JToken json_msg = download["topic"]["title"];
                            LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor.CircleTopic = json_msg.ToString();
                        }
                        catch
                        {
                            if (download["topic"] != null)
                            {
                                LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor.CircleTopic = download["topic"].ToString();
                            }
                        }
                    }

                    LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor = chor;

                });
            }
            catch
            {
            }

        }


        /// <summary>
        /// 解析返回数据
        /// </summary>
        /// <param name="anchor">主播实体</param>
        /// <param name="item">json</param>
        private void analysis_json(Anchor anchor,JToken item)
        {
            // Key taken after the last dot of the token path; for example, a property at path
            // result[0].fid yields fid and sets Anchor.Fid from the property value. Keys not
            // listed below are ignored.
            string temp = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            if (temp.Equals("img"))
            {
                anchor.AvatarUrl = item.First.ToString();
                return;
            }

            if (temp.Equals("name"))
            {
                anchor.CircleName = item.First.ToString();
                return;
            }

            if (temp.Equals("fid"))
            {
                anchor.Fid = item.First.ToString();
                return;
            }

            if (temp.Equals("member"))
            {
                anchor.CircleMemberNum = item.First.ToString();
                return;
            }

            if (temp.Equals("topic"))
            {
                anchor.CircleTopic = item.First.ToString();
                return;
            }

            if (temp.Equals("mark"))
            {
                anchor.KeyTags = item.First.ToString();
                return;
            }

        }


        /// <summary>
        /// 获取官方广告推荐里主播数据
        /// </summary>
        /// <param name="chor"></param>
        /// <param name="fid"></param>
        private void do_get_ad_top_anchor_message_request(Anchor chor, string fid)
        {
            try
            {
                // The URL is anchor_msg_url, then the fid, then the current cookie as the cookie
                // parameter.
                http_RequestArgs arg = new http_RequestArgs(LiveShowCacheData.anchor_msg_url + fid + "&cookie=" + http_request.current_cookie);
                DataService.Current.Provider.SendRequest(arg).DoneUI((r, e) =>
                {
                    try
                    {
                        int i = LiveShowCacheData.ListHotAnchor.IndexOf(chor);
                        JObject result = LiveShowCacheData.IsHttpRequestSucessfull(e);
                        GC_Timer_Instance.GetInstance().AddNewRequest(r);
                        if (result != null)
                        {
                            foreach (JToken item in result["result"].Children())
                            {
                                LiveShowCacheData.analysis_anchor_json(chor, item, LiveShowCacheData.ListHotAnchor);
                            }

                            LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor = chor;
                            // The topic request is sent only after the message reply has
                            // succeeded.
                            do_get_anchor_topic_request(chor, fid);
                        }
                        else
                        {
                            // A failed reply removes the ad card from all three collections at the
                            // same index, so every later card shifts down by one.
                            LiveShowCacheData.ListHotAnchorCard.RemoveAt(i);
                            LiveShowCacheData.ListHotAnchor.Remove(chor);
                            AnchorsListBox.Items.RemoveAt(i);
                        }
                    }
                    catch { }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取主播消息
        /// </summary>
        /// <param name="AnC"></param>
        private void do_get_anchor_message_request(Anchor AnC)
        {
            try
            {
                string temp = AnC.Fid;
                http_RequestArgs arg = new http_RequestArgs(LiveShowCacheData.anchor_msg_url + temp + "&cookie=" + http_request.current_cookie);
                DataService.Current.Provider.SendRequest(arg).DoneUI((r, e) =>
                    {
                        // The request is passed to GC_Timer_Instance before the reply is parsed.
                        GC_Timer_Instance.GetInstance().AddNewRequest(r);
                        get_anchor_message(AnC, e);
                    });
            }
            catch
            {
            }
        }

        private void get_anchor_message(Anchor anchor, ReplyData e)
        {
            try
            {
                // Any exception here, including a lookup that finds no index, is swallowed.
                int i = LiveShowCacheData.ListHotAnchor.IndexOf(anchor);
                JObject result = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (result != null)
                {
                    foreach (JToken item in result["result"].Children())
                    {
                        LiveShowCacheData.analysis_anchor_json(anchor, item, LiveShowCacheData.ListHotAnchor);
                    }
                }
                // The card receives the anchor even when the reply failed, so it still shows the
                // fields that analysis_json filled from the hot list.
                LiveShowCacheData.ListHotAnchorCard[i].CurrentAnchor = anchor;
            }
            catch
            {
            }
        }
        #endregion

        #region user_method
        /// <summary>
        /// 点击圈子跳转到直播间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 below re-enters this handler, and this check turns that
            // second call into a no-op; the reset also lets the same card be picked again.
            if ((sender as ListBox).SelectedIndex == -1)
                return;

            if (ParentWidget == null)
            {
                ParentWidget = this.get_nearest_parent_with_type<LiveShowWidget>();
            }
            // The widget is told which hot card was chosen, and the index is kept for the
            // highlight swap on visibility change.
            ParentWidget.HotPanelSelectIndex = (sender as ListBox).SelectedIndex;
            _selectionIndex = (sender as ListBox).SelectedIndex;
            (sender as ListBox).SelectedIndex = -1;

        }

        
        #endregion
        public Security security { get { return _security; } set { _security = value; } }

    }
}
