/*
 * Shows the user's followed circles as a scrolling list of cards, or an empty-state panel with a
 * follow button when there are none. On first visibility it clears the shared caches in
 * LiveShowCacheData, may add a built-in entry with fid "-100", and requests the followed list.
 * Each circle becomes an Anchor, an AnchorCard and a list box item, and all three sit at the same
 * index in three parallel collections. Later per-anchor requests finish asynchronously and find
 * their card again, while follow and unfollow notifications insert entries at the top or remove
 * them. Clicking a card passes its index to the nearest LiveShowWidget ancestor.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class FollowedAnchorsPanel : UserControl
    {
        /// <summary>
        /// Found lazily by walking up the visual tree on first use, because the panel is not yet
        /// placed in a LiveShowWidget when it is constructed.
        /// </summary>
        private LiveShowWidget ParentWidget = null;
        /// <summary>
        /// Index of the last clicked card in the three parallel lists, or -1 for none; every insert
        /// or removal above it must shift it to keep it on the same card.
        /// </summary>
        private int _selectionIndex = -1;
        private ScrollViewer MainScrollViewer = new ScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };

        public ListBox AnchorsListBox = new ListBox
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            BorderThickness = ThickNessHelper.zero,
        };

        private Grid MainContainerGird = new Grid();

        /// <summary>
        /// Empty-state panel: it shares one grid cell with MainScrollViewer, and the two are shown
        /// by toggling their visibility.
        /// </summary>
        private DockPanel ValidPanel = new DockPanel();
        private Button NowFollowedButton = new Button
        {
            Background = Brushes.Transparent,
            BorderThickness = ThickNessHelper.zero,
            Content = "马上关注",
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Height = 35,
            Width = 100


        };
        /// <summary>
        /// Makes the load in the IsVisibleChanged handler run only once, on the first time the
        /// panel becomes visible.
        /// </summary>
        private bool is_first_visiable = true;
        private Security _security = Security.BadSecurity;
        public FollowedAnchorsPanel()
        {
            this.Width = 252;
            Init_ValidPanel();
            MainScrollViewer.Content = AnchorsListBox;

            this.SetBackgroundKey(BrushKeys.F1);

            ValidPanel.SetBackgroundKey(BrushKeys.F1);
            // Follow state changes raised elsewhere arrive here as a fid and a "true" or "false"
            // string.
            command_delegate_class.refresh_hot_followed += RefreshGuanZhuState;

            AnchorsListBox.SelectionChanged += Selection_Changed;
            this.IsVisibleChanged += (sender, e) =>
            {
                // The caches are cleared before loading, so entries from an earlier panel instance
                // do not stay out of step with this list box.
                if (this.IsVisible == true && is_first_visiable == true)
                {

                    AnchorsListBox.Items.Clear();
                    LiveShowCacheData.ListMyAnchorCard.Clear();
                    LiveShowCacheData.ListMyAnchor.Clear();
                    // The ad request runs first. If its fids are already cached, the built-in
                    // entry goes in synchronously before the followed-list reply, and
                    // do_get_my_guanzhu then appends after it.
                    DoRequestAdCircle();

                    DoRequest();


                    is_first_visiable = false;
                }


            };
            AnchorsListBox.IsVisibleChanged += (sender, e) =>
            {
                // Checks the panel's own visibility and bounds-checks the index, since removals
                // may have shortened the card list. The selected card gets F1 while the panel is
                // hidden and T2 while it is shown.
                if (this.IsVisible == false && _selectionIndex != -1 && LiveShowCacheData.ListMyAnchorCard.Count > _selectionIndex)
                {
                    LiveShowCacheData.ListMyAnchorCard[_selectionIndex].SetBackgroundKey(BrushKeys.F1);
                }
                if (this.IsVisible == true && _selectionIndex != -1 && LiveShowCacheData.ListMyAnchorCard.Count > _selectionIndex)
                {
                    LiveShowCacheData.ListMyAnchorCard[_selectionIndex].SetBackgroundKey(BrushKeys.T2);
                }

            };
            AnchorsListBox.PreviewMouseWheel += (sender, e) =>
            {
                // The tunnelling preview wheel event is copied into a MouseWheel event with the
                // same delta and raised on the list box, with the list box as source.
                var eu = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,

                    Source = sender,
                };

                AnchorsListBox.RaiseEvent(eu);

            };

            // ValidPanel is added first and MainScrollViewer second, so in the shared cell the
            // scroll viewer is drawn on top whenever both are visible.
            MainContainerGird.Children.Add(ValidPanel);
            MainContainerGird.Children.Add(MainScrollViewer);
            Content = MainContainerGird;
        }

        private void AddiWenCaiCircle()
        {
            // The caller makes sure the array is not null. An empty array adds nothing.
            if (LiveShowCacheData.ad_top_circle_fid.Length == 0)
            {

                return;
            }
            foreach (string fid in LiveShowCacheData.ad_top_circle_fid)
            {


                // The fid "-100" adds the built-in entry only while the "is_guanzhu" key reads
                // "true". If "-100" appears twice, the entry is added twice.
                if (fid == "-100" && LiveShowiWencaiManager.instance.get_key_value("is_guanzhu").Equals("true"))
                {
                    FilliWenCaiCircleData();

                }
            }
        }
        private async void DoRequestAdCircle()
        {
            // Fids cached by an earlier call are reused without a request.
            if (LiveShowCacheData.ad_top_circle_fid != null)
            {
                AddiWenCaiCircle();
                return;
            }
            string strReply = await Globals.HttpGetStringAsync(LiveShowCacheData.get_ad_top_circle_url);

            try
            {
                var listPairs = new List<Dictionary<string, string>>();

                // Any parse error, missing property or non-zero errorcode leaves ad_top_circle_fid
                // null and adds nothing, so the next call requests again.
                using var document = JsonDocument.Parse(strReply);
                JsonElement root = document.RootElement;
                JsonElement errorcode = (JsonElement)root.GetProperty("errorcode");
                if (errorcode.ToString() == "0")
                {

                    JsonElement data_ = (JsonElement)(root.GetProperty("result"));
                    JsonElement _data = (JsonElement)data_.GetProperty("156-1276");
                    JsonElement Data = (JsonElement)_data.GetProperty("data");
                    JsonElement Ad = (JsonElement)Data.GetProperty("ad");

                    foreach (JsonProperty adProperty in Ad.EnumerateObject())
                    {


                        var adPairs = new Dictionary<string, string>();

                        JsonElement element = adProperty.Value;
                        // Each property overwrites the cached array, so only the last ad's "text"
                        // survives, split on '/'; for example "12/-100" gives ["12", "-100"].
                        LiveShowCacheData.ad_top_circle_fid = element.GetProperty("text").ToString().Split('/');




                    }

                    // The card list and the list box are changed on the dispatcher thread.
                    Dispatcher.Invoke(() =>
                    {


                        AddiWenCaiCircle();
                    });
                }

            }
            catch (Exception ex)
            { }
        }
        private void RefreshGuanZhuState(string Fid, string is_guanzhu)
        {
            if (is_guanzhu.Equals("false"))
            {
                // The loop does not stop on a match, so find_index ends at the last anchor with
                // this fid.
                int find_index = -1;
                foreach (Anchor it in LiveShowCacheData.ListMyAnchor)
                {
                    if (it.Fid.Equals(Fid))
                    {
                        find_index = LiveShowCacheData.ListMyAnchor.IndexOf(it);
                        continue;
                    }
                }

                if (find_index != -1)
                {
                    // Keeps the selection on the same card: with selection 3, removing index 1
                    // makes it 2, and removing index 3 clears it to -1.
                    if (find_index < _selectionIndex) _selectionIndex--;
                    else if (find_index == _selectionIndex) _selectionIndex = -1;
                    // The anchor, the card and the item are removed at the same index, which keeps
                    // the three lists parallel.
                    LiveShowCacheData.ListMyAnchor.RemoveAt(find_index);
                    LiveShowCacheData.ListMyAnchorCard.RemoveAt(find_index);
                    AnchorsListBox.Items.RemoveAt(find_index);

                }
            }
            else if (is_guanzhu.Equals("true"))
            {
                int find_index = -1;
                foreach (Anchor it in LiveShowCacheData.ListMyAnchor)
                {
                    if (it.Fid.Equals(Fid))
                    {
                        // Here find_index only marks that the fid is already present, so a
                        // repeated follow notice adds nothing.
                        find_index = 1;
                        continue;
                    }
                }

                if (find_index == -1)
                {
                    // The built-in entry is built locally with no request, because it has no
                    // server-side circle data.
                    if (Fid.Equals("-100"))
                    {

                        FilliWenCaiCircleData();
                        return;
                    }
                    else
                    {
                        InsertGuanZhuCircleByFid(Fid);
                    }
                }
            }
        }
        /// <summary>
        /// Only stores and returns the value. It defaults to Security.BadSecurity.
        /// </summary>
        public Security security // 安全检查类的实例
        {
            get { return _security; }
            set
            {
                _security = value;
            }
        }
        private void InsertGuanZhuCircleByFid(string Fid)
        {

            // This runs before the insert: a count of 0 means the empty-state panel is showing and
            // must give way to the list.
            if (LiveShowCacheData.ListMyAnchor.Count == 0)
            {
                ValidPanel.Visibility = Visibility.Collapsed;
                MainScrollViewer.Visibility = Visibility.Visible;
            }
            AnchorCard my_anchor_card = new AnchorCard();
            Anchor my_anchor = new Anchor();
            // The new card goes in at index 0, so an existing selection moves down by one; for
            // example 0 becomes 1.
            if (_selectionIndex != -1) _selectionIndex++;
            LiveShowCacheData.ListMyAnchorCard.Insert(0, my_anchor_card);
            AnchorsListBox.Items.Insert(0, my_anchor_card);
            my_anchor.Fid = Fid;
            my_anchor_card.CurrentAnchor = my_anchor;
            // The anchor starts with only its Fid set. Its name, avatar and other fields come from
            // the two requests below.
            LiveShowCacheData.ListMyAnchor.Insert(0, my_anchor);
            // The topic request takes the card at index 0 when it starts, so later inserts do not
            // change which card the reply updates.
            do_get_anchor_message_request(my_anchor, Fid);
            do_get_anchor_topic_request(0, Fid);


        }
        private async void do_get_anchor_topic_request(int index, string fid)
        {
            try
            {
                // Card and anchor are taken before the await, so the reply goes to them even if
                // the lists shift meanwhile.
                AnchorCard card = LiveShowCacheData.ListMyAnchorCard[index];
                Anchor anchor = LiveShowCacheData.ListMyAnchor[index];
                string str_result = await Globals.HttpGetStringAsync(
                    LiveShowCacheData.get_user_detail_url + fid);
                JsonElement root = LiveShowCacheData.IsHttpRequestSucessfull(str_result);
                JsonElement result = (JsonElement)root.GetProperty("result");
                try
                {
                    // "topic" may be an object holding "title" or a plain value. If reading
                    // "title" throws, the raw topic value is used instead.
                    JsonElement Topic = (JsonElement)result.GetProperty("topic").GetProperty("title");
                    anchor.CircleTopic = Topic.ToString();
                }
                catch
                {
                    anchor.CircleTopic = result.GetProperty("topic").ToString();
                }
                // Assigning the anchor again hands the updated topic to its card on the dispatcher
                // thread.
                Dispatcher.Invoke(() =>
                {
                    card.CurrentAnchor = anchor;


                });
            }
            catch { }
        }
        private async void DoRequest()
        {

            // The official-site cookie is added to the followed-list URL.
            string strReply = await Globals.HttpGetStringAsync(
                LiveShowCacheData.my_guanzhu_url + CookieManager.GetOfficialSiteCookie());

            do_get_my_guanzhu(strReply);
        }
        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {

            // Clearing the selection below raises this handler again with -1, and this return ends
            // that second call.
            if ((sender as ListBox).SelectedIndex == -1)//选择置空不处理
            {
                return;
            }
            if (ParentWidget == null)
            {
                ParentWidget = Helpers.get_nearest_parent_with_type<LiveShowWidget>(this);

            }

            //切换朋友圈
            ParentWidget.FollowedPanelSelectIndex = (sender as ListBox).SelectedIndex;
            // Kept so the IsVisibleChanged handler can highlight this card again when the panel is
            // shown.
            _selectionIndex = (sender as ListBox).SelectedIndex;

            (sender as ListBox).SelectedIndex = -1;
        }

        private void do_get_my_guanzhu(string str_reply)
        {

            try
            {
                JsonElement root = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);


                JsonElement result;

                if (root.TryGetProperty("result", out result))
                {
                    // New circles are appended after any entries already present, such as the
                    // built-in one at index 0; for example, with 1 entry and 3 circles they fill
                    // indices 1 to 3.
                    int index = AnchorsListBox.Items.Count;

                    JsonElement circles = (JsonElement)result.GetProperty("circle");
                    // First pass: every list gets a blank placeholder for each circle, so the
                    // second pass can write by index.
                    foreach (JsonElement element in circles.EnumerateArray())
                    {
                        AnchorCard my_anchor_card = new AnchorCard();
                        LiveShowCacheData.ListMyAnchorCard.Add(my_anchor_card);
                        AnchorsListBox.Items.Add(my_anchor_card);
                        Anchor my_anchor = new Anchor();
                        LiveShowCacheData.ListMyAnchor.Add(my_anchor);


                    }

                    // Second pass: copies each circle's properties into its anchor, then starts
                    // the per-anchor message request using the fid just read.
                    foreach (JsonElement element in circles.EnumerateArray())
                    {
                        foreach (JsonProperty property in element.EnumerateObject())
                        {
                            analysis_json(index, property);


                        }
                        do_get_anchor_message_request(LiveShowCacheData.ListMyAnchor[index], LiveShowCacheData.ListMyAnchor[index].Fid);

                        index++;

                    }
                    // A result with an empty circle array still shows the empty-state panel.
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
                    ValidPanel.Visibility = Visibility.Visible;
                    MainScrollViewer.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // On failure, placeholders whose fid was never filled are removed. The loop runs
                // from the end so each removal does not shift the indices still to be checked.
                for (int i = LiveShowCacheData.ListMyAnchor.Count - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(LiveShowCacheData.ListMyAnchor[i].Fid))
                    {
                        LiveShowCacheData.ListMyAnchor.RemoveAt(i);
                        LiveShowCacheData.ListMyAnchorCard.RemoveAt(i);
                        AnchorsListBox.Items.RemoveAt(i);
                    }
                }
                // After the cleanup the panel choice rests on what is left, for example entries
                // inserted earlier with their fid already set.
                ValidPanel.Visibility = LiveShowCacheData.ListMyAnchor.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                MainScrollViewer.Visibility = LiveShowCacheData.ListMyAnchor.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            }

        }

        /// <summary>
        /// Maps known circle property names onto the anchor at index. Any other property name is
        /// ignored.
        /// </summary>
        private void analysis_json(int index, JsonProperty item)
        {
            string name = item.Name;
            if (name.Equals("avatar"))
            {
                LiveShowCacheData.ListMyAnchor[index].AvatarUrl = Helpers.CovertJsonToString(item);

            }
            else if (name.Equals("name"))
            {
                LiveShowCacheData.ListMyAnchor[index].CircleName = Helpers.CovertJsonToString(item);
            }
            else if (name.Equals("fid"))
            {
                LiveShowCacheData.ListMyAnchor[index].Fid = Helpers.CovertJsonToString(item);
            }
            else if (name.Equals("num"))
            {
                LiveShowCacheData.ListMyAnchor[index].CircleMemberNum = Helpers.CovertJsonToString(item);
            }

            else if (name.Equals("topic"))
            {
                LiveShowCacheData.ListMyAnchor[index].CircleTopic = Helpers.CovertJsonToString(item);
            }
            else if (name.Equals("live"))
            {
                LiveShowCacheData.ListMyAnchor[index].Live = Helpers.CovertJsonToString(item);
            }



        }

        /// <summary>
        /// The anchor object itself is passed instead of an index, because inserts at the top can
        /// shift its position before the reply arrives.
        /// </summary>
        private async void do_get_anchor_message_request(Anchor chor, string fid)
        {
            try
            {
                string str_result = await Globals.HttpGetStringAsync(
                        LiveShowCacheData.anchor_msg_url + fid + "&cookie=" + CookieManager.GetOfficialSiteCookie());
                get_anchor_message(chor, str_result);



            }
            catch { }
        }
        private void get_anchor_message(Anchor chor, string str_reply)
        {

            try
            {
                // The anchor is found by reference after the await. If it was removed meanwhile,
                // IndexOf gives -1, the card indexer throws, and the catch drops the reply.
                int index = LiveShowCacheData.ListMyAnchor.IndexOf(chor);

                JsonElement root = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);

                JsonElement result;
                if (root.TryGetProperty("result", out result))
                {
                    foreach (JsonProperty property in result.EnumerateObject())
                    {

                        // Each result property is handed to the shared parser, together with the
                        // anchor and the followed list.
                        LiveShowCacheData.analysis_anchor_json(chor, property, LiveShowCacheData.ListMyAnchor);

                    }
                }
                // The filled anchor is handed back to the card at the same index.
                LiveShowCacheData.ListMyAnchorCard[index].CurrentAnchor = chor;


            }
            catch { }
        }
        private void FilliWenCaiCircleData()
        {

            if (LiveShowCacheData.ListMyAnchor.Count == 0)
            {
                ValidPanel.Visibility = Visibility.Collapsed;
                MainScrollViewer.Visibility = Visibility.Visible;
            }
            AnchorCard my_anchor_card = new AnchorCard();
            Anchor my_anchor = new Anchor();
            // As in InsertGuanZhuCircleByFid, the insert at index 0 moves an existing selection
            // down by one.
            if (_selectionIndex != -1) _selectionIndex++;
            LiveShowCacheData.ListMyAnchorCard.Insert(0, my_anchor_card);
            AnchorsListBox.Items.Insert(0, my_anchor_card);
            LiveShowCacheData.ListMyAnchor.Insert(0, my_anchor);
            my_anchor.Fid = "-100";
            my_anchor.IsMutiLive = "0";
            my_anchor.IsMember = "true";
            my_anchor.CircleName = "i问财消息监控";
            my_anchor.KeyTags = "24小时监控, 全方位多途径";
            my_anchor.Introduction = "i问财消息监控,为您24小时全方位监控股票消息,只有你想不到,没有我们做不到,驱尽洪荒之力,伴您牛市同行!";
            my_anchor.CertificatedTitle = "示例财经远航版消息达人";
            // Gets a single message entry so its card has message data without any network
            // request.
            my_anchor.ListAnchorMsg = new List<AnchorMessage>();
            AnchorMessage msg = new AnchorMessage();
            my_anchor.ListAnchorMsg.Add(msg);
            msg.brokeragename = "示例财经"; msg.location = "示例省示例市";
            msg.departname = "示例财经客户端小分队";

            my_anchor_card.CurrentAnchor = my_anchor;

        }

        private void Init_ValidPanel()
        {
            NowFollowedButton.Foreground = LiveShowCacheData.blue_brush;
            Label emptyLabel = new Label
            {
                Content = "您尚未关注任何播主",
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            Image hotimgage = LiveShowCacheData.GetResImage("res/no_result.png");
            Label noreslabel = new Label { Content = hotimgage, Height = 111, Width = 111, };
            Label fillLabel = new Label
            {
                Height = 30
            };

            // All four children dock to the top in the order they are added: a 30-high spacer, the
            // 111 by 111 image, the text label and the button.
            DockPanel.SetDock(fillLabel, Dock.Top);
            DockPanel.SetDock(noreslabel, Dock.Top);
            DockPanel.SetDock(emptyLabel, Dock.Top);
            DockPanel.SetDock(NowFollowedButton, Dock.Top);
            ValidPanel.Children.Add(fillLabel);
            ValidPanel.Children.Add(noreslabel);
            ValidPanel.Children.Add(emptyLabel);
            ValidPanel.Children.Add(NowFollowedButton);
            // This empty last label is not docked, so it fills the remaining space below the
            // button.
            ValidPanel.Children.Add(new Label());
            NowFollowedButton.Click += (sender, e) =>
            {
                if (ParentWidget == null)
                {
                    ParentWidget = Helpers.get_nearest_parent_with_type<LiveShowWidget>(this);

                }
                // Asks the parent widget to switch to its hot panel. ParentWidget is resolved here
                // too, in case no card was clicked yet.
                ParentWidget.GotoHotPanel = true;
            };
        }
    }
}
