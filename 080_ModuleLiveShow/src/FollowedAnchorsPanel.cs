/*
 * Shows the user's followed circles as a list of AnchorCard items in a fixed-width panel, or an
 * empty-state view when nothing is followed. The first time the panel becomes visible it clears
 * the shared caches and sends two HTTP requests: one for ad circle fids, which may put a built-in
 * card at the top, and one for the followed list. The followed-list reply creates the cards, and
 * each card then gets its own message request. LiveShowCacheData.ListMyAnchor, ListMyAnchorCard
 * and AnchorsListBox.Items are kept in step by index, so every insert or removal touches all
 * three. Later, the external refresh_hot_followed event adds or removes one circle at a time.
 */
namespace Module.LiveShow
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.Sdk.Quotes;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Weldalio.Core;
    using ReplyData = Weldalio.Sdk.ReplyData;

    public class FollowedAnchorsPanel : UserControl
    {
        /// <summary>
        /// Resolved lazily from the visual tree the first time a selection or the empty-state
        /// button needs it, then reused.
        /// </summary>
        private LiveShowWidget ParentWidget;
        private Security _security;
        /// <summary>
        /// Last position chosen in the list, or -1 when nothing has been chosen; the list box's own
        /// SelectedIndex is always reset to -1, so this is the only record of the choice.
        /// </summary>
        private int _selectionIndex = -1;
        private ScrollViewer MainScrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        public ListBox AnchorsListBox = new ListBox() { HorizontalContentAlignment = HorizontalAlignment.Stretch,BorderThickness = new Thickness(0) };
        /// <summary>
        /// ValidPanel and MainScrollViewer share this grid's single cell, and the code shows
        /// exactly one of them at a time by toggling Visibility.
        /// </summary>
        private Grid MainContainerGird = new Grid();
        private DockPanel ValidPanel = new DockPanel();       
        private Button NowFollowedButton = new Button() { Background = Brushes.Transparent, BorderThickness = new Thickness(0), Content = "马上关注", HorizontalContentAlignment = HorizontalAlignment.Center, Height = 35, Width = 100 };
        /// <summary>
        /// Cleared after the first visible event, so the caches are cleared and the requests sent
        /// only once per panel instance.
        /// </summary>
        private bool is_first_visiable = true;
        public FollowedAnchorsPanel()
        {
            this.Width = 248;
            Init_ValidPanel();         
            MainScrollViewer.Content = AnchorsListBox;            
            this.SetBackgroundKey("Brush.Module");
            ValidPanel.SetBackgroundKey("Brush.Module");
            // Keeps this panel in sync when a circle is followed or unfollowed elsewhere; see
            // RefreshGuanZhuState.
            command_delegate_class.refresh_hot_followed += new delegate_refresh_hot_followed(RefreshGuanZhuState);
            AnchorsListBox.SelectionChanged += new SelectionChangedEventHandler(Selection_Changed);
            //第一次panel visiable时请求关注圈和广告
            IsVisibleChanged += delegate
            {
                if (IsVisible && is_first_visiable)
                {
                    // Clearing all three collections together keeps their indexes aligned before
                    // the replies start filling them.
                    AnchorsListBox.Items.Clear();
                    LiveShowCacheData.ListMyAnchorCard.Clear();
                    LiveShowCacheData.ListMyAnchor.Clear();
                    // The ad request comes first; if ad fids are already cached, the built-in card
                    // is inserted right away, before the followed-list reply arrives.
                    DoRequestAdCircle();
                    DoRequest();
                    is_first_visiable = false;
                }
            };


            //listbox visiable 隐藏时，取消panel中的背景色
            AnchorsListBox.IsVisibleChanged += delegate
            {
                // IsVisible here is the panel's own property, read whenever the list box's
                // visibility changes; the remembered card loses its highlight when hidden and gets
                // it back when shown.
                if (!IsVisible)
                {
                    if (_selectionIndex != -1 && LiveShowCacheData.ListMyAnchorCard.Count > _selectionIndex) LiveShowCacheData.ListMyAnchorCard[_selectionIndex].SetBackgroundKey("Brush.Module");
                }
                if (IsVisible)
                {
                    if (_selectionIndex != -1 && LiveShowCacheData.ListMyAnchorCard.Count > _selectionIndex) LiveShowCacheData.ListMyAnchorCard[_selectionIndex].SetBackgroundKey("Brush.HighLight");
                }

            };

            // Raises a fresh MouseWheel event with the same delta on the list box; the original
            // preview event is not marked handled, so it still continues.
            AnchorsListBox.PreviewMouseWheel += delegate(object sender, MouseWheelEventArgs e)
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };
                AnchorsListBox.RaiseEvent(eventArg);
            };
            
            MainContainerGird.Children.Add(ValidPanel);
            MainContainerGird.Children.Add(MainScrollViewer);

            this.Content = MainContainerGird;
        }
        /// <summary>
        /// 添加i问财关注圈
        /// </summary>
        private void AddiWenCaiCircle()
        {
            // A null array means the ad fids were never fetched, and an empty one means there is
            // nothing to add.
            if (LiveShowCacheData.ad_top_circle_fid == null || LiveShowCacheData.ad_top_circle_fid.Length == 0) return;
            foreach (string str in LiveShowCacheData.ad_top_circle_fid)
            {
                // Only the special fid "-100" leads to a card, and only when the stored
                // "is_guanzhu" value is "true"; every other fid is ignored here.
                if (str == "-100" && LiveShowiWencaiManager.instance.get_key_value("is_guanzhu").Equals("true"))
                {
                    FilliWenCaiCircleData();
                }
            }
        }
        /// <summary>
        /// 请求关注页广告关注圈
        /// </summary>
        private void DoRequestAdCircle()
        {
            // A cached fid array skips the network, so the request goes out only until one reply
            // has filled the cache.
            if (LiveShowCacheData.ad_top_circle_fid != null) { AddiWenCaiCircle(); return; }
            http_RequestArgs httpRequestArg = new http_RequestArgs(LiveShowCacheData.get_ad_top_circle_url);
            DataService.Current.Provider.SendRequest(httpRequestArg).RequestReplied(delegate(Requestor requestor, ReplyData e)
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                var replyData = e as http_ReplyData;
                try
                {
                    var listData = new List<Dictionary<string, string>>();
                    var json = JObject.Parse(replyData.data);
                    if (json["errorcode"].ToString() == "0")
                    {
                        var jtokenList = json["result"]["156-1276"]["data"]["ad"];
                        if (jtokenList != null)
                        {
                            // Each ad entry overwrites the cache, so with several entries only the
                            // last entry's '/'-separated text is kept.
                            foreach (var jtoken in jtokenList.Children())
                            {
                                var item = new Dictionary<string, string>();
                                LiveShowCacheData.ad_top_circle_fid = jtoken["text"].ToString().Split('/');
                            }
                            // The card insertion is posted through the Dispatcher because it
                            // changes list box items, which WPF only allows on the UI thread.
                            Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    AddiWenCaiCircle();
                                }));
                        }
                    }

                }
                catch (Exception)
                {

                }
            });

        }
        /// <summary>
        ///  删除已关注号主，或添加未关注号主
        /// </summary>
        /// <param name="Fid"></param>
        /// <param name="is_guanzhu"></param>
        private void RefreshGuanZhuState(string Fid, string is_guanzhu)
        {
            // Only the exact strings "false" and "true" are handled; any other value changes
            // nothing.
            if (is_guanzhu.Equals("false"))
            {
                int index = -1;
                // The search does not stop at the first match, so with duplicate fids the last
                // matching position is removed.
                foreach (var obj in LiveShowCacheData.ListMyAnchor)
                {
                    if (obj.Fid.Equals(Fid))
                    {
                        index = LiveShowCacheData.ListMyAnchor.IndexOf(obj);
                    }
                }
                if (index != -1)
                {
                    // The same index is removed from all three collections to keep them aligned.
                    LiveShowCacheData.ListMyAnchor.RemoveAt(index);
                    LiveShowCacheData.ListMyAnchorCard.RemoveAt(index);
                    AnchorsListBox.Items.RemoveAt(index);
                }
            }
            else if (is_guanzhu.Equals("true"))
            {
                int index = -1;
                foreach (var obj in LiveShowCacheData.ListMyAnchor)
                {
                    if (obj.Fid.Equals(Fid))
                    {
                        // Used only as a found flag here; any value other than -1 means the fid is
                        // already listed, so nothing is added.
                        index = 1;
                    }
                }
                if (index == -1) 
                {
                    // The special fid gets the built-in card instead of a network-backed one.
                    if (Fid.Equals("-100")) { FilliWenCaiCircleData(); return; }
                    InsertGuanZhuCircleByFid(Fid); 
                }                
            }
        }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {

                _security = value;
            }
        }
        /// <summary>
        /// 在关注页最上面插入新关注的号主
        /// </summary>
        /// <param name="Fid">关注微吧的fid</param>
        private void InsertGuanZhuCircleByFid(string Fid)
        {
            // If the list was empty, the empty-state view is swapped for the list, because this
            // call is about to add the first card.
            if (LiveShowCacheData.ListMyAnchor.Count == 0)
            {
                ValidPanel.Visibility = Visibility.Collapsed;
                MainScrollViewer.Visibility = Visibility.Visible;
            }
            AnchorCard ancCard = new AnchorCard();
            Anchor anchor = new Anchor();

            // The new circle goes to position 0 in all three collections, so every existing card
            // shifts down by one.
            LiveShowCacheData.ListMyAnchorCard.Insert(0, ancCard);
            AnchorsListBox.Items.Insert(0, ancCard);

            //insert anchor info
            anchor.Fid = Fid;
            ancCard.CurrentAnchor = anchor;
            LiveShowCacheData.ListMyAnchor.Insert(0, anchor);
            do_get_anchor_message_request(anchor, Fid);
            // The topic reply writes into whatever card is at position 0 when it arrives, not
            // necessarily this one if another insert has happened since.
            do_get_anchor_topic_request(0, Fid);
        }

        private void do_get_anchor_topic_request(int index, string fid)
        {
            try
            {
                http_RequestArgs httpRequestArg = new http_RequestArgs(LiveShowCacheData.get_user_detail_url + fid);
                DataService.Current.Provider.SendRequest(httpRequestArg).DoneUI(delegate(Requestor requestor, ReplyData e)
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                    JObject json = LiveShowCacheData.IsHttpRequestSucessfull(e);
                    if (json != null)
                    {
                        JToken graborjtokenList = json["result"];
                        try
                        {
                            // When "topic" is an object its "title" is used; if "topic" is a plain
                            // value, Json.NET's indexer throws and the catch stores the topic's
                            // whole text instead.
                            var DiscussId = graborjtokenList["topic"]["title"];
                            LiveShowCacheData.ListMyAnchorCard[index].CurrentAnchor.CircleTopic = DiscussId.ToString();
                        }
                        catch
                        {
                            LiveShowCacheData.ListMyAnchorCard[index].CurrentAnchor.CircleTopic = graborjtokenList["topic"].ToString();
                        }
                    }
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // After the topic has been written, the card's CurrentAnchor is
                            // reassigned from ListMyAnchor at the same index.
                            LiveShowCacheData.ListMyAnchorCard[index].CurrentAnchor = LiveShowCacheData.ListMyAnchor[index];
                        }));
                });
            }
            catch { }
        }
        /// <summary>
        /// 我的关注列表请求
        /// </summary>
        private void DoRequest()
        {
            // The session cookie is appended to the URL so the server returns this user's follow
            // list.
            http_RequestArgs httpRequestArg = new http_RequestArgs(LiveShowCacheData.my_guanzhu_url + http_request.current_cookie);
            DataService.Current.Provider.SendRequest(httpRequestArg).DoneUI(delegate(Requestor requestor, ReplyData e)
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                do_get_my_guanzhu(e);
            });
        }
        //FollowedPanelSelectIndex用户选择的关注页里的微吧
        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below raises this handler again with -1, and this early
            // return ends that second call.
            if ((sender as ListBox).SelectedIndex == -1) { return; }
            if (ParentWidget == null) ParentWidget = (this).get_nearest_parent_with_type<LiveShowWidget>();
            ParentWidget.FollowedPanelSelectIndex = (sender as ListBox).SelectedIndex;
            _selectionIndex = (sender as ListBox).SelectedIndex;
            (sender as ListBox).SelectedIndex = -1;
        }
        
        private void do_get_my_guanzhu(ReplyData e)
        {
            try
            {
                JObject json = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (json != null)
                {
                    // Parsing starts after any cards already in the list. For example, if the
                    // built-in card was inserted first, Items.Count is 1, so the first returned
                    // circle fills ListMyAnchor[1].
                    int index = AnchorsListBox.Items.Count;
                    JToken jtokenList = json["result"]["circle"];
                    //初始化各个控件
                    foreach (var cont in jtokenList.Children())
                    {
                        AnchorCard item1 = new AnchorCard();
                        LiveShowCacheData.ListMyAnchorCard.Add(item1);
                        AnchorsListBox.Items.Add(item1);
                        Anchor item2 = new Anchor();
                        LiveShowCacheData.ListMyAnchor.Add(item2);
                    }
                    //定制数据解析
                    foreach (var item in jtokenList.Children())
                    {
                        foreach (var obj in item.Children())
                        {
                            analysis_json(index, obj);
                        }
                        // Each circle's message request uses the Fid parsed just above; the reply
                        // finds the card by anchor reference.
                        do_get_anchor_message_request(LiveShowCacheData.ListMyAnchor[index], LiveShowCacheData.ListMyAnchor[index].Fid);
                        index++;
                    }
                    // The count includes any built-in card, so the empty-state view appears only
                    // when there is neither a followed circle nor that card.
                    if (LiveShowCacheData.ListMyAnchor.Count == 0)
                    {
                        ValidPanel.Visibility = Visibility.Visible;
                        MainScrollViewer.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ValidPanel.Visibility = Visibility.Collapsed;
                        MainScrollViewer.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // A failed or unsuccessful reply also shows the empty-state view.
                    ValidPanel.Visibility = Visibility.Visible;
                    MainScrollViewer.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        private void analysis_json(int index, JToken item)
        {
            // The property name is the last segment of the token's JSON path; for example,
            // "result.circle[0].fid" gives "fid". item.First is the property's value.
            string propertyName = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            // Names other than these six are ignored.
            if (propertyName.Equals("avatar"))//头像
            {
                LiveShowCacheData.ListMyAnchor[index].AvatarUrl = item.First.ToString();
            }
            else if (propertyName.Equals("name"))//标题
            {
                LiveShowCacheData.ListMyAnchor[index].CircleName = item.First.ToString();
            }
            else if (propertyName.Equals("fid"))//fid
            {
                LiveShowCacheData.ListMyAnchor[index].Fid = item.First.ToString();
                
            }
            else if (propertyName.Equals("num"))//人数
            {
                LiveShowCacheData.ListMyAnchor[index].CircleMemberNum = item.First.ToString();
            }
            else if (propertyName.Equals("topic"))//话题
            {
                LiveShowCacheData.ListMyAnchor[index].CircleTopic = item.First.ToString();
            }
            else if (propertyName.Equals("live"))//直播id
            {
                LiveShowCacheData.ListMyAnchor[index].Live = item.First.ToString();
            }
        }
        private void do_get_anchor_message_request(Anchor chor, string fid)
        {
            try
            {
                // Both the fid and the session cookie go into the query string.
                http_RequestArgs httpRequestArg = new http_RequestArgs(LiveShowCacheData.anchor_msg_url + fid + "&cookie=" + http_request.current_cookie);
                DataService.Current.Provider.SendRequest(httpRequestArg).DoneUI(delegate(Requestor requestor, ReplyData e)
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                    get_anchor_message(chor, e);
                });
            }
            catch { }
        }

        private void get_anchor_message(Anchor chor, ReplyData e)
        {
            try
            {
                // The index is looked up at reply time by reference, so cards inserted while the
                // request was pending do not misplace it; a removed anchor gives -1, the indexer
                // throws, and the catch ignores the reply.
                int index = LiveShowCacheData.ListMyAnchor.IndexOf(chor);
                JObject json = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (json != null)
                {
                    foreach (var item in json["result"].Children())
                    {
                        LiveShowCacheData.analysis_anchor_json(chor, item, LiveShowCacheData.ListMyAnchor);
                    }
                }
                // The card is assigned its anchor even when the reply failed, so it still shows
                // the fields parsed from the followed list.
                LiveShowCacheData.ListMyAnchorCard[index].CurrentAnchor = chor;
            }
            catch { }
        }
        /// <summary>
        /// 填充i问财关注圈数据，关注页最上面显示
        /// </summary>
        private void FilliWenCaiCircleData()
        {
            // As in InsertGuanZhuCircleByFid, an empty list is switched to the list view before
            // the first card is added.
            if (LiveShowCacheData.ListMyAnchor.Count == 0)
            {
                ValidPanel.Visibility = Visibility.Collapsed;
                MainScrollViewer.Visibility = Visibility.Visible;
            }
            AnchorCard ancCard = new AnchorCard();
            Anchor anchor = new Anchor();
            // The built-in card is placed at position 0 of all three collections, keeping their
            // indexes aligned.
            LiveShowCacheData.ListMyAnchorCard.Insert(0, ancCard);
            AnchorsListBox.Items.Insert(0, ancCard);
            LiveShowCacheData.ListMyAnchor.Insert(0, anchor);
            //initialize anchor data
            anchor.Fid = "-100";
            anchor.IsMutiLive = "0";
            anchor.IsMember = "true";
            anchor.CircleName = "i问财消息监控";
            anchor.KeyTags = "24小时监控, 全方位多途径";
            anchor.Introduction = "i问财消息监控,为您24小时全方位监控股票消息,只有你想不到,没有我们做不到,驱尽洪荒之力,伴您牛市同行!";
            anchor.CertificatedTitle = "瑞丰财讯远航版消息达人";
            // A single message entry is created so the card has one message to show without any
            // network data.
            anchor.ListAnchorMsg = new List<AnchorMessage>();
            AnchorMessage anchormsg = new AnchorMessage();
            anchor.ListAnchorMsg.Add(anchormsg);
            anchormsg.brokeragename = "瑞丰财讯";
            anchormsg.location = "浙江省杭州市";
            anchormsg.departname = "瑞丰财讯客户端小分队";            
            // Assigned last, after every field is set.
            ancCard.CurrentAnchor = anchor;
        }
        /// <summary>
        /// 初始化关注为空界面
        /// </summary>
        private void Init_ValidPanel()
        {
            NowFollowedButton.Foreground = LiveShowCacheData.blue_brush;
            Label lable = new Label() { Content = "您尚未关注任何播主", HorizontalContentAlignment = HorizontalAlignment.Center };
            Label lable_top = new Label() { Height = 30 };
            Image image = LiveShowCacheData.GetResImage("res/no_result.png");
            Label lable_image = new Label() { Content = image, Height = 111, Width = 111 };
            // Every child except the last is docked to the top in order; the final undocked Label
            // fills the remaining space, because DockPanel fills with its last child by default.
            lable_top.SetValue(DockPanel.DockProperty, Dock.Top);
            lable_image.SetValue(DockPanel.DockProperty, Dock.Top);
            lable.SetValue(DockPanel.DockProperty, Dock.Top);
            NowFollowedButton.SetValue(DockPanel.DockProperty, Dock.Top);
            ValidPanel.Children.Add(lable_top);
            ValidPanel.Children.Add(lable_image);
            ValidPanel.Children.Add(lable);
            ValidPanel.Children.Add(NowFollowedButton);
            ValidPanel.Children.Add(new Label());
            NowFollowedButton.Click += delegate(object sender, RoutedEventArgs e)
            {
                if (ParentWidget == null) ParentWidget = (this).get_nearest_parent_with_type<LiveShowWidget>();
                // The empty-state button only sets GotoHotPanel on the nearest LiveShowWidget;
                // this panel does nothing else.
                ParentWidget.GotoHotPanel = true;
            };
        }
    }
}
