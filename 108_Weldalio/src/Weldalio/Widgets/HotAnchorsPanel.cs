/*
 * Shows a fixed-width scrolling list of circle cards. On first becoming visible it clears the
 * shared LiveShowCacheData lists, adds the configured top entries, then fetches the hot list and
 * adds each circle whose fid is not yet listed. ListHotAnchor, ListHotAnchorCard and the list box
 * items are kept parallel, so an anchor's IndexOf position locates its card and its list item.
 * Each added anchor triggers an asynchronous message request that fills its fields and assigns it
 * to its card; top entries also fetch a topic. Clicking a card passes its index to the enclosing
 * LiveShowWidget and leaves the list box unselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Text.Json;
using Weldalio.Core;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    public class HotAnchorsPanel : UserControl
    {
        LiveShowWidget ParentWidget;

        /// <summary>
        /// Guards the one-time load in the IsVisibleChanged handler; later hide and show cycles
        /// keep the existing cards.
        /// </summary>
        Boolean is_first_visiable = true;
       
        /// <summary>
        /// Index of the last clicked card, kept here because the list box selection itself is reset
        /// at once; -1 until the first click.
        /// </summary>
        private int _selectionIndex = -1;
        ScrollViewerNonSpace MainScrollViewer = new ScrollViewerNonSpace();
        public ListBox AnchorsListBox=new ListBox() {HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = ThickNessHelper.zero };//圈子列表框
        private Security _security = Security.BadSecurity;
      
        public HotAnchorsPanel()
        {
            
            this.Width = 252;           
            // Follow-state changes raised elsewhere update the matching cached anchor.
            command_delegate_class.refresh_hot_followed += RefreshGuanZhuState;
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible == true && is_first_visiable == true)
                {
                    // Clearing all three collections together keeps them aligned before any entry
                    // is added; top entries go in before the request so they come first and their
                    // fids are already present for the duplicate check.
                    AnchorsListBox.Items.Clear();
                    LiveShowCacheData.ListHotAnchorCard.Clear();
                    LiveShowCacheData.ListHotAnchor.Clear();
                    AddAdCircle();
                    DoRequest();
                    is_first_visiable = false;
                  
                }
            };
         
            this.SetBackgroundKey(BrushKeys.F1);
            MainScrollViewer.Content = AnchorsListBox;
          
            this.Content = MainScrollViewer;
            AnchorsListBox.SelectionChanged += Selection_Changed;
    
            // Restores the clicked card's background when hidden and highlights it again when
            // shown; the Count check skips the stored index if the lists have since shrunk.
            AnchorsListBox.IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible == false && _selectionIndex != -1)
                {
                    if (LiveShowCacheData.ListHotAnchorCard.Count > _selectionIndex)
                    {
                        LiveShowCacheData.ListHotAnchorCard[_selectionIndex].SetBackgroundKey(BrushKeys.F1);
                    }
                }
                if (IsVisible == true && _selectionIndex != -1)
                {
                    if (LiveShowCacheData.ListHotAnchorCard.Count > _selectionIndex)
                    {
                        LiveShowCacheData.ListHotAnchorCard[_selectionIndex].SetBackgroundKey(BrushKeys.T3);
                     }
                }
            };

            // Copies each preview wheel event into a new MouseWheel event and raises it on the
            // list box with the sender as source, so the wheel arrives as an ordinary bubbling
            // event.
            AnchorsListBox.PreviewMouseWheel
                += (sender, e) =>
                {
                    var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                    eventArg.Source = sender;
                    AnchorsListBox.RaiseEvent(eventArg);
                };
        }

        void AddAdCircle()
        {
            // No configured top fids means no top entries are added.
            if (LiveShowCacheData.ad_top_circle_fid == null || LiveShowCacheData.ad_top_circle_fid.Length == 0) return;
            foreach (var item in LiveShowCacheData.ad_top_circle_fid)
            {
                // The fid "-100" selects the locally filled entry instead of a network lookup;
                // e.g. ["-100", "42"] yields the local card at index 0 and a fetched card for fid
                // 42 at index 1.
                if (item == "-100")
                {
                    FilliWenCaiCircleData();
                    continue;
                }
                AddCircleByFid(item);
            }
           
        }


        private void RefreshGuanZhuState(string Fid, string is_guanzhu)//刷新关注状态
        {
            // If several anchors share the fid, the last one found is updated; no match leaves
            // everything unchanged.
            int index = -1;
            foreach (var item in LiveShowCacheData.ListHotAnchor)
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
        private async void DoRequest()
        {
            // The reply is parsed only after the await completes, so hot-list cards are appended
            // after the top entries.
            var reply_string = await Globals.HttpGetStringAsync(LiveShowCacheData.hot_url);
            Do_GetRecommendCircle(reply_string);
        }
        private void Do_GetRecommendCircle(string reply_string)
        {
            try
            {
                var replyJson = LiveShowCacheData.IsHttpRequestSucessfull(reply_string);
                var jsonresult = replyJson.GetProperty("result");
                // Any exception, such as a failed reply or a missing "result", ends the loop
                // silently and keeps the cards already added.
                foreach (var item in jsonresult.EnumerateObject())//遍历每一个圈子
                {
                    // A circle already present, from the top entries or an earlier result, is
                    // skipped.
                    bool is_exist = false;
                    foreach (var listedAnchor in LiveShowCacheData.ListHotAnchor)
                    {
                        if (listedAnchor.Fid.Equals(item.Value.GetProperty("fid").ToString()))
                        {
                            is_exist = true;
                        }
                    }
                    if (is_exist == false)
                    {
                        // The card is added before its anchor is filled and before CurrentAnchor
                        // is set; the message reply assigns the anchor to the card later.
                        AnchorCard anchorcard = new AnchorCard();
                        LiveShowCacheData.ListHotAnchorCard.Add(anchorcard);
                        AnchorsListBox.Items.Add(anchorcard);//加入ListBox
                        var anchor = new Anchor();
                        LiveShowCacheData.ListHotAnchor.Add(anchor);//加入列表
                       
                        var temp = item.Value;
                        foreach (var anchorProperty in temp.EnumerateObject())//改变锚点属性
                        {
                            analysis_json(anchor, anchorProperty);
                        }
                        do_get_anchor_message_request(anchor);//获消息
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Plain accessor for _security, which starts as Security.BadSecurity.
        /// </summary>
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


        private void AddCircleByFid(string Fid)
        {
            AnchorCard anchorcard = new AnchorCard();

            var anchor = new Anchor();
            // The fid is set right away so the hot list's duplicate check sees it before the
            // network reply arrives.
            LiveShowCacheData.ListHotAnchorCard.Add(anchorcard);
            AnchorsListBox.Items.Add(anchorcard);//加入ListBox
            anchor.Fid = Fid;
            anchorcard.CurrentAnchor = anchor;
            LiveShowCacheData.ListHotAnchor.Add(anchor);//加入列表
            // That request removes this entry again if the reply object has no properties.
            do_get_ad_top_anchor_message_request(anchor, Fid);
        }

        private void FilliWenCaiCircleData()
        {
            AnchorCard anchorcard = new AnchorCard();

            var anchor = new Anchor();
            LiveShowCacheData.ListHotAnchorCard.Add(anchorcard);
            AnchorsListBox.Items.Add(anchorcard);//加入ListBox
            LiveShowCacheData.ListHotAnchor.Add(anchor);//加入列表
            // Every field is filled locally; no request is made for this entry.
            anchor.Fid = "-100";
            anchor.IsMutiLive = "0";
            anchor.AnchorAvatarUrl=anchor.CircleName = "i问财消息监控";
            anchor.KeyTags = "24小时监控, 全方位多途径";
            anchor.Introduction = "i问财消息监控,为您24小时全方位监控股票消息,只有你想不到,没有我们做不到,驱尽洪荒之力,伴您牛市同行!";
            anchor.CertificatedTitle = "星帆远航版消息达人";
            anchor.ListAnchorMsg = new List<AnchorMessage>();
            AnchorMessage msg = new AnchorMessage();
            anchor.ListAnchorMsg.Add(msg);
            msg.brokeragename = "星帆";
            msg.location = "浙江省杭州市";
            msg.departname = "星帆客户端小分队";
            anchorcard.CurrentAnchor = anchor;
        }

        private async void do_get_anchor_topic_request(Anchor chor, String fid)//圈子详情
        {
            try
            {
                string url = LiveShowCacheData.get_user_detail_url + fid;;
                var reply_string = await Globals.HttpGetStringAsync(url);
                // The position is looked up after the await because removals of other top entries
                // may have shifted it.
                int index = LiveShowCacheData.ListHotAnchor.IndexOf(chor);
                var replyJson = LiveShowCacheData.IsHttpRequestSucessfull(reply_string);
                var jsonresult = replyJson.GetProperty("result");
                try
                {
                    // A topic object yields its title; if topic has no title or is not an object,
                    // the catch below stores the topic's text as a whole.
                    var innerjsonresult = jsonresult.GetProperty("topic").GetProperty("title");//获取圈子标题
                    LiveShowCacheData.ListHotAnchorCard[index].CurrentAnchor.CircleTopic = innerjsonresult.ToString();
                }
                catch
                {
                    LiveShowCacheData.ListHotAnchorCard[index].CurrentAnchor.CircleTopic = jsonresult.GetProperty("topic").ToString();
                }
                LiveShowCacheData.ListHotAnchorCard[index].CurrentAnchor = chor;
            }
            catch
            {
            }
        }

        void analysis_json(Anchor anchor, JsonProperty item)//加载单条属性
        {
            // Only the six known keys are copied, each to one anchor field; the first match
            // returns and any other key is ignored.
            var temp_string = item.Name;
            if (temp_string.Equals("img"))
            {
                anchor.AvatarUrl = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
            if (temp_string.Equals("name"))
            {
                anchor.CircleName = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
            if (temp_string.Equals("fid"))
            {
                anchor.Fid = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
            if (temp_string.Equals("member"))
            {
                anchor.CircleMemberNum = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
            if (temp_string.Equals("topic"))
            {
                anchor.CircleTopic = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
            if (temp_string.Equals("mark"))
            {
                anchor.KeyTags = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                return;
            }
        }




        private async void do_get_ad_top_anchor_message_request(Anchor chor, string fid)//推荐置顶圈子
        {
            try
            {
                string url = LiveShowCacheData.anchor_msg_url+fid+"&cookie="+CookieManager.GetOfficialSiteCookie();
                var reply_string = await Globals.HttpGetStringAsync(url);
                int index = LiveShowCacheData.ListHotAnchor.IndexOf(chor);
                var replyJson = LiveShowCacheData.IsHttpRequestSucessfull(reply_string);
                // An empty reply object means the circle has no data, so its entry is removed at
                // the same index from both cache lists and the list box, keeping them aligned.
                if (Enumerable.Count(replyJson.EnumerateObject()) > 0)
                {
                    var jsonresult = replyJson.GetProperty("result");
                    foreach (var item in jsonresult.EnumerateObject())
                    {
                        LiveShowCacheData.analysis_anchor_json(chor, item, LiveShowCacheData.ListHotAnchor);
                    }
                    LiveShowCacheData.ListHotAnchorCard[index].CurrentAnchor = chor;
                    // The topic is requested only for entries that were kept.
                    do_get_anchor_topic_request(chor, fid);
                }
                else
                {
                    LiveShowCacheData.ListHotAnchorCard.RemoveAt(index);
                    LiveShowCacheData.ListHotAnchor.Remove(chor);
                    AnchorsListBox.Items.RemoveAt(index);
                }
            }
            catch
            {
            }
        }

        private async void do_get_anchor_message_request(Anchor AnC)//获取每个圈的消息
        {
            try
            {
                // The fid comes from the anchor, so hot-list entries must already be filled by
                // analysis_json when this runs.
                var fid = AnC.Fid;
                string url = LiveShowCacheData.anchor_msg_url + fid+ "&cookie=" + CookieManager.GetOfficialSiteCookie();
                var reply_string = await Globals.HttpGetStringAsync(url);
                get_anchor_message(AnC, reply_string);
            }
            catch
            {

            }
        }


        private void get_anchor_message(Anchor anchor, string str_reply)//获取每个圈的消息
        {
            try
            {
                // The card is found through the anchor's position, relying on the parallel lists.
                int index = LiveShowCacheData.ListHotAnchor.IndexOf(anchor);
                var replyJson = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                // A failed reply or one without "result" still reassigns the card, so it shows
                // whatever fields were set before.
                if (replyJson.ValueKind == JsonValueKind.Object && replyJson.TryGetProperty("result", out JsonElement result))
                {
                    foreach (var item in result.EnumerateObject())
                    {
                        LiveShowCacheData.analysis_anchor_json(anchor, item, LiveShowCacheData.ListHotAnchor);
                    }
                }
                LiveShowCacheData.ListHotAnchorCard[index].CurrentAnchor = anchor;
            }
            catch { }
        }


        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below raises this handler again with -1, which ends here.
            if ((sender as ListBox).SelectedIndex == -1) return;
            // The enclosing LiveShowWidget is looked up once and cached.
            if (ParentWidget == null) { ParentWidget = Helpers.get_nearest_parent_with_type<LiveShowWidget>(this); }
            ParentWidget.HotPanelSelectIndex = (sender as ListBox).SelectedIndex;//切换消息加载
            // Saved before the selection is cleared, so the visibility handler can re-highlight
            // this card and the same card can be clicked again.
            _selectionIndex = (sender as ListBox).SelectedIndex;

            (sender as ListBox).SelectedIndex = -1;
        }
    }
}
