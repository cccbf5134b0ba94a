/*
 * Builds a WPF card that shows one anchor's circle: avatar, circle name and member count, tags or
 * certificated title, topic or popularity, and a follow button. Assigning CurrentAnchor redraws
 * the card through UpdateUI, while Mode chooses which of the paired labels are visible and whether
 * the room-only fields get filled, so Mode has to be set before the anchor. Hovering the avatar
 * opens one shared popup that GetUserAllInfo fills with the anchor's messages. The follow button
 * leads to GuanZhuLogic or CancleGuanzhu, which choose by Fid and JoinAccess among a local-only
 * path for Fid "-100", a direct join request, an application dialog or a refusal box. Server
 * replies are read as errorCode/errorMsg JSON, and exceptions are sent to the APM statistics
 * center.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using System.Text.Json;



using AnchorCardMode = Module.LiveShow.AnchorCardMode;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 主播信息的基本框架,显示在频道(股市课堂)列表中
    /// </summary>
    public class AnchorCard : UserControl
    {
        /// <summary>
        /// Outer frame of the card; its border is drawn only along the bottom edge, one pixel high.
        /// </summary>
        private Border MainBorder = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };
        private AnchorCardMode _Mode;
        private bool is_first_cookie = true;//专门提示非法cookie，如果有第一次就证明已经是非法的了
        /// <summary>
        /// A single popup instance, created once in the constructor, which every hover reopens and
        /// repositions instead of building a new one.
        /// </summary>
        AnchorMessagePopop pop;
        public class AnchorChangedEventArgs
        {
            public Anchor NewAnchor;
        }
        public AnchorCard()
        {
            //主播消息弹窗
            pop = new AnchorMessagePopop();

            // Makes the first hover load the anchor's messages even when the card is in list mode.
            is_first_load = true;

            InitializeGridLayout();
            // Starts in list layout: tags and topic shown, while popularity, title and the follow
            // button are collapsed.
            Mode = AnchorCardMode.OutRoom;
            this.MainBorder.Child = LayoutGrid;
            this.Content = MainBorder;

            // Leaving the avatar closes the popup and entering reopens it, so the popup only stays
            // up while the pointer is over the avatar.
            this.HeadImage.MouseLeave += (sender, e) =>
            {
                Colse_Msg_Popup();
            };
            this.HeadImage.MouseEnter += (sender, e) =>
            {
                Show_Msg_Popup();
            };

            InitGuanzhuButton();

            // Each time the card becomes visible it takes over the shared follow delegate.
            this.IsVisibleChanged += OnVisibleChanged;
        }

        void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Points the shared follow command at this card's GuanZhuLogic, so a follow
                // request raised elsewhere acts on the card most recently shown; becoming hidden
                // leaves the delegate as it is.
                command_delegate_class.followed_anchor = GuanZhuLogic;
            }
        }

        /// <summary>
        /// 初始化关注按钮事件
        /// </summary>
        private void InitGuanzhuButton()
        {
            // The button's caption is the follow state: the unfollowed caption starts the follow
            // flow, the followed caption starts cancelling, and any other caption, such as the
            // under-review one, makes a click do nothing.
            FollowButton.Click += (sender, e) =>
                {
                    if (FollowButton.Content == "关注")
                    {
                        GuanZhuLogic();
                    }
                    else if (FollowButton.Content == "已关注")
                    {
                        CancleGuanzhu();
                    }

                };
        }

        /// <summary>
        /// 取消关注的处理逻辑
        /// </summary>
        private async void CancleGuanzhu()
        {
            //如果是问财
            if (CurrentAnchor.Fid.Equals("-100"))
            {
                // The "-100" anchor is never sent to the server: cancelling only flips IsMember,
                // resets the button to blue, stores the flag locally and tells the followed list
                // to refresh.
                _Anchor.IsMember = "false";
                FollowButton.Content = "关注";
                FollowButton.Background = LiveShowCacheData.blue_brush;

                //WenCAI-293:添加持久化数据
                LiveShowiWencaiManager.instance.write_key_value("is_guanzhu", "false");
                //add:2017年9月11日14:12:55 refresh followed anchorcard
                command_delegate_class.refresh_hot_followed("-100", "false");
                return;
            }

            //2016年9月21日13:56:37 取消关注也是走的cookie模式,参考dojoincircentrequest代码
            string res = await Globals.HttpGetStringAsync(LiveShowCacheData.exit_circle_url + CurrentAnchor.Fid + "&cookie=" + CookieManager.GetOfficialSiteCookie(), false);
            // Everything from here on, including JSON parsing and GetProperty, runs inside the
            // try, so a malformed reply or a missing errorCode/errorMsg is reported to APM rather
            // than thrown; an empty reply is skipped without any message.
            try
            {
                if (res.Length > 0)
                {
                    using JsonDocument document = JsonDocument.Parse(res);
                    JsonElement result = document.RootElement;
                    var v1 = result.GetProperty("errorCode");
                    var v2 = result.GetProperty("errorMsg");
                    // errorCode is compared as text; only "0" counts as success, and any other
                    // code shows errorMsg in the failure box.
                    if (v1.ToString() == "0")
                    {
                        _Anchor.IsMember = "false";
                        FollowButton.Content = "关注";
                        FollowButton.Background = LiveShowCacheData.blue_brush;

                        //add:刷新左侧的待关注列表
                        command_delegate_class.refresh_hot_followed(_Anchor.Fid, "false");

                    }
                    else
                    {
                        ShowFailBox(v2.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                 new WidgetStatisticInfo() { Business = "CancleGuanzhu", WidgetName = "AnchorCard" }, ex);
            }
        }
        /// <summary>
        /// Changing Mode only toggles visibility and sizing and does not redraw anchor data,
        /// because UpdateUI reads _Mode to decide whether to fill popularity and the follow
        /// caption.
        /// </summary>
        public AnchorCardMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;

                //房间内绘制
                if (value == AnchorCardMode.InRoom)
                {
                    this.CertificatedTitleLabel.Visibility = Visibility.Visible;
                    this.TagsLabel.Visibility = Visibility.Collapsed;
                    this.PopularityPanel.Visibility = Visibility.Visible;
                    this.TopicLabel.Visibility = Visibility.Collapsed;
                    this.FollowButton.Visibility = Visibility.Visible;
                    // In room mode the name strip widens from 165 to 200.
                    this.ContentDock.MaxWidth = 200;//房间内最后那个添加关注按钮挡住了,房间外不改会显示不全..
                    // Only the room layout gets its own background key; switching back to list
                    // mode does not reset the background or the width.
                    this.LayoutGrid.SetBackgroundKey(BrushKeys.F3);


                }
                else
                {
                    // List mode is the mirror image: each label shown in room mode is collapsed
                    // here and the other way round.
                    this.CertificatedTitleLabel.Visibility = Visibility.Collapsed;
                    this.TagsLabel.Visibility = Visibility.Visible;
                    this.PopularityPanel.Visibility = Visibility.Collapsed;
                    this.TopicLabel.Visibility = Visibility.Visible;
                    this.FollowButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 当前的主播信息
        /// </summary>
        public Anchor CurrentAnchor
        {
            get { return _Anchor; }
            set
            {
                // Every assignment redraws the whole card at once, and UpdateUI also rewrites
                // KeyTags on the assigned object.
                _Anchor = value;
                UpdateUI(_Anchor);
            }
        }

        private Anchor _Anchor;

        /// <summary>
        /// Fills the labels from the anchor; null text fields become empty strings, and the
        /// popularity and follow fields are only touched while _Mode is InRoom.
        /// </summary>
        private void UpdateUI(Anchor anchor)
        {
            //单独给问财0主贴的关注ui
            //WC-117:添加icon的用户头像
            if (anchor.Fid.ToString() == "-100")
            {
                //备注: 要创建新的图片对象,不然图片会变空
                var _image = LiveShowCacheData.GetResImage("res/iwencai.png");
                // A new image object is loaded for each call, following the note above.
                this.HeadImage.Content = _image;
                this.TopicLabel.Content = "正在为您监控" + LiveShowCacheData.SecurityName;
            }
            else
            {
                this.HeadImage.Content = LiveShowCacheData.get_Fill_image(anchor.AvatarUrl);
                this.TopicLabel.Content = (_Anchor.CircleTopic == null ? "" : _Anchor.CircleTopic);
            }

            this.CirclenameLabel.Content = _Anchor.CircleName == null ? "" : _Anchor.CircleName;
            // For example, a CircleMemberNum of 25 is shown as "(25人)".
            this.CircleNumLabel.Content = _Anchor.CircleMemberNum == null ? "" : "(" + _Anchor.CircleMemberNum + "人)";
            this.CertificatedTitleLabel.Content = _Anchor.CertificatedTitle == null ? "" : _Anchor.CertificatedTitle;

            // The cleaned string is written back into _Anchor.KeyTags, so the tag text is changed
            // on the shared Anchor object. Example: ["a b","c","d","e"] becomes a b,c,d,e, splits
            // into four tags, loses the spaces of the first tag only, and shows "ab c d ", since
            // only the first three tags are kept.
            if (_Anchor.KeyTags != null)
            {
                //替换[ ]
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("[", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("]", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("\r\n", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("\"", "");
                var tags = _Anchor.KeyTags.Split(',');
                this.TagsLabel.Content = "";
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < tags.Length; i++)
                {
                    if (i >= 3)
                        break;
                    if (i == 0)
                        tags[i] = tags[i].Replace(" ", "");
                    sb.Append(tags[i]);
                    sb.Append(" ");
                }
                this.TagsLabel.Content = sb.ToString();
            }

            if (_Mode == AnchorCardMode.InRoom && _Anchor.Popularity != null)
            {
                this.PopularityLabel.Content = _Anchor.Popularity;//根据文档只有"热度"没说要带"分"..
            }

            if (_Mode == AnchorCardMode.InRoom && _Anchor.IsMember != null)
            {
                // IsMember holds text; only the exact string "true" counts as followed, and any
                // other non-null value shows the follow caption.
                this.FollowButton.Content = "" + ((_Anchor.IsMember == "true") ? "已关注" : "关注") + "";
                if (FollowButton.Content == "已关注")
                {
                    FollowButton.SetBackgroundKey(BrushKeys.T3); //关注已选择:灰色
                }
                else if (FollowButton.Content == "关注")
                {
                    FollowButton.Background = LiveShowCacheData.blue_brush;//关注未选择: 蓝色
                }
            }

            //幸好json解析是从上到下的.否则这行代码得放在ismember的代码块前面了
            if (_Mode == AnchorCardMode.InRoom && _Anchor.IsApplyed != null)
            {
                int online_anchorcard_apply_state = -1;
                // Runs after the IsMember block, so a pending application takes priority: an
                // IsApplyed such as "1" or "2" replaces the caption with the under-review text,
                // while "0", negatives or non-numeric text leave the follow caption in place.
                if (int.TryParse(_Anchor.IsApplyed, out online_anchorcard_apply_state) && online_anchorcard_apply_state > 0)
                {
                    this.FollowButton.Content = "审核中";
                }
            }

        }

        private bool is_first_load;
        /// <summary>
        /// The controls below are built by field initializers before the constructor runs, so
        /// InitializeGridLayout and the Mode setter can use them right away.
        /// </summary>
        private Grid LayoutGrid = new Grid();
        /// <summary>
        /// Its Content string is also the state that the click handler checks.
        /// </summary>
        private Button FollowButton = new Button() { Content = "关注", Margin = new Thickness(0, 0, 10, 5), BorderThickness = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
        private Label HeadImage = new Label() { Width = 40, Height = 40, Margin = new Thickness(5, 0, 0, 0) };
        private Label CirclenameLabel = new Label() { HorizontalContentAlignment = HorizontalAlignment.Left, HorizontalAlignment = HorizontalAlignment.Left };//Label...
        private Label CircleNumLabel = new Label();
        private Label TagsLabel = new Label() { FontSize = 12, MaxWidth = 165, Content = "", HorizontalAlignment = HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left };
        private Label CertificatedTitleLabel = new Label();
        private Label TotalFollowerCountLabel = new Label();
        private Label TopicLabel = new Label() { Margin = new Thickness(1, 0, 0, 5), Content = "", Width = 217, HorizontalContentAlignment = HorizontalAlignment.Left };

        private StackPanel ContentDock = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Left, Orientation = Orientation.Horizontal, MaxWidth = 165 };//为了不让tags挡住初始按钮,改成两行对齐后看着松空,改横着排

        private Label PopularityLabel1 = new Label() { Content = "热度：", Margin = new Thickness(5, 0, 0, 0) };
        private StackPanel PopularityPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private Label PopularityLabel = new Label() { Content = "" };

        private void InitializeGridLayout()
        {
            // Builds the card's layout: two auto-height rows and three auto-width columns, with
            // the middle column switched to star sizing so it takes the remaining width.
            MainBorder.SetBorderBrushKey(BrushKeys.L1);

            //create grid
            Helpers.LoopAction(2, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            });
            Helpers.LoopAction(3, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            });
            // The middle column takes the space left over, which keeps the follow button pushed to
            // the far column.
            LayoutGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);

            #region Left

            DockPanel ContentPanel = new DockPanel();

            ContentDock.Children.Add(CirclenameLabel);
            ContentDock.Children.Add(CircleNumLabel);
            DockPanel.SetDock(ContentDock, Dock.Top);
            DockPanel.SetDock(CertificatedTitleLabel, Dock.Top);
            DockPanel.SetDock(TagsLabel, Dock.Top);
            // Name strip, certificated title and tags stack top-down in that order, because each
            // one is docked to the top in the order it is added.
            ContentPanel.Children.Add(ContentDock);
            ContentPanel.Children.Add(CertificatedTitleLabel);
            ContentPanel.Children.Add(TagsLabel);
            ContentPanel.Margin = new Thickness(5, 4, 4, 0);
            #endregion

            #region Middle
            //热度
            PopularityPanel.Children.Add(PopularityLabel1);
            PopularityPanel.Children.Add(PopularityLabel);
            PopularityLabel.SetForegroundKey(BrushKeys.Red6);
            TagsLabel.SetForegroundKey(BrushKeys.Gray7);
            FollowButton.SetForegroundKey(BrushKeys.C1);//白

            FollowButton.Background = LiveShowCacheData.blue_brush; //蓝
            #endregion

            #region AddingElements

            //添加元素
            LayoutGrid.AddElement(HeadImage, 0, 0, 1, 1);//图标左
            LayoutGrid.AddElement(ContentPanel, 1, 0, 2, 1);//右
            // TopicLabel and PopularityPanel are placed at the same start cell; they don't overlap
            // on screen because Mode always collapses one of them.
            LayoutGrid.AddElement(TopicLabel, 0, 1, 3, 1); //第二行
            LayoutGrid.AddElement(PopularityPanel, 0, 1, 2, 1);//右下角*
            LayoutGrid.AddElement(FollowButton, 2, 1, 1, 1);//右
            #endregion
        }

        private void Colse_Msg_Popup()
        {
            pop.IsOpen = false;
        }

        private void Show_Msg_Popup()
        {
            //首次加载才会调用并且每次会刷新数据
            if (this.is_first_load || (Mode == AnchorCardMode.InRoom))
            {
                GetUserAllInfo();
                is_first_load = false;
                //toggle flag, 视作每次进入房间都已经加载过
            }

            // Placement is set before IsOpen so the popup opens to the right of the whole card,
            // not of the avatar.
            pop.PlacementTarget = this;
            pop.Placement = PlacementMode.Right;

            pop.IsOpen = true;

        }

        //WenCAI-95:查询主播的所有数据
        private async void GetUserAllInfo()
        {
            //add c为空的保护:2016年10月4日13:57:05
            if (_Anchor != null && _Anchor.Fid != null)
            {
                if (CurrentAnchor.Fid == "-100")//当是iwencai这里为0后.上层应会自动清空
                {
                    // The "-100" anchor has no messages on the server, so the popup just gets the
                    // anchor as it is.
                    pop.CurrentAnchor = CurrentAnchor;
                    return;
                }

                // The anchor is captured before the await so the check after the reply can compare
                // against it.
                var anchor = _Anchor;
                string response = await Weldalio.Core.Globals.HttpGetStringAsync(LiveShowCacheData.gei_user_allinfo_url + _Anchor.Fid.ToString(), false);
                // A reply for an anchor the card no longer shows is dropped.
                if (anchor != _Anchor) return;
                try
                {
                    JsonElement result = LiveShowCacheData.IsHttpRequestSucessfull(response);
                    // The message list is replaced, not added to, so repeated hovers in room mode
                    // don't pile up duplicates.
                    CurrentAnchor.ListAnchorMsg = new List<AnchorMessage>(); //初始化问题

                    JsonElement anhcorcardmsg = result.GetProperty("result"); //构造数组
                    // Each element of the "result" array becomes one AnchorMessage; each of its
                    // properties is handed to analysis_anchor_msg, which fills the matching field.
                    foreach (JsonElement eachmsg in anhcorcardmsg.EnumerateArray())
                    {
                        var _eachmsg = new AnchorMessage();

                        //构造子项目
                        foreach (var curproperty in eachmsg.EnumerateObject())
                        {
                            LiveShowCacheData.analysis_anchor_msg(curproperty, _eachmsg);
                        }

                        CurrentAnchor.ListAnchorMsg.Add(_eachmsg);
                    }
                    // The popup only gets the anchor after the whole list has been built, on the
                    // UI thread; if parsing throws partway, the popup keeps its earlier anchor.
                    this.Dispatcher.Invoke(() => { pop.CurrentAnchor = CurrentAnchor; });
                }
                catch (Exception ex)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
             new WidgetStatisticInfo() { Business = "GetUserAllInfo", WidgetName = "AnchorCard" }, ex);
                }
            }
        }


        /// <summary>
        /// 关注到路由
        /// </summary>
        private void GuanZhuLogic()
        {
            // Guest accounts are stopped here, before any Fid or JoinAccess check, with a warning
            // box.
            if (Weldalio.Sdk.NewProtocol.CurrentToken.IsGuest)
            {
                Helpers.ShowWaringMessageBox("请使用注册账号登录星途财经,才能关注！", "关注失败！");
                return;
            }
            //频道权限判断部分
            //@return 频道权限{
            // 1 公开 任何人进圈子后进入后都可以观看直播和历史数据
            // 64 密码 进圈子需要输入密码 才可以，观看直播和历史数据
            // 128 验证 进圈子需要验证以后才可以观看直播和历史数据
            // 1024 不允许进入 无法获得权限
            //}

            //2017年1月24日 首页问财号不属于圈子也允许关注
            if (CurrentAnchor.Fid == "-100")
            {
                DoJoiniWenCaiCircle();
                return;
            }

            // JoinAccess is compared as text. "64" sends the join request directly, "128" asks for
            // an application first, and "1024" only shows the refusal; any other value, "1"
            // included, returns without doing anything.
            if (CurrentAnchor.JoinAccess == "64") //需要密码验证
            {
                DoJoinCircleRequest();
                return;
            }
            else if (CurrentAnchor.JoinAccess == "128")//需要身份验证
            {
                ShowApplyBox();
                return;
            }
            else if (CurrentAnchor.JoinAccess == "1024")//禁止任何人进入
            {
                ShowFailBox("主播设置了权限,不再允许任何人加入");
                return;
            }
        }



        #region 问财号额外添加的方法
        /// <summary>
        /// 执行新增问财圈子关注逻辑
        /// </summary>
        private void DoJoiniWenCaiCircle()
        {
            //WenCAI-293: 添加并更新本地关注数据持久化
            LiveShowiWencaiManager.instance.write_key_value("is_guanzhu", "true");

            // Like cancelling, following the "-100" anchor is handled only on the client: the
            // stored flag, button, IsMember and followed list are updated with no server request.
            FollowButton.Content = "已关注";
            FollowButton.SetBackgroundKey(BrushKeys.T3); //灰
            _Anchor.IsMember = "true";

            command_delegate_class.refresh_hot_followed(_Anchor.Fid, "true");//流行标签页的关注card指针函数
        }


        /// <summary>
        /// 申请认证
        /// </summary>
        private void ShowApplyBox()
        {
            // Builds a modal application dialog whose text box starts with a hint; the Tag value
            // "true" marks that the hint is still in place and hasn't been cleared by the user.
            NotifyBox NotifyBox = new NotifyBox() { Mode = NotifyType.WithTextBox };

            NotifyBox.RightButton.Content = "下一步";

            NotifyBox.MessageContent.Text = "请输入验证信息：";

            NotifyBox.InputTextBox.Text = "至少输入6个字符噢...";
            NotifyBox.InputTextBox.Tag = "true";

            NotifyBox.InputTextBox.PreviewMouseDown += (sender, e) =>
            {
                //提示文本仍在且未被清空过
                if (NotifyBox.InputTextBox.Text == "至少输入6个字符噢..." && (string)NotifyBox.InputTextBox.Tag == "true")
                {
                    // The first click into the box clears the hint and sets Tag to "false", so
                    // later clicks never erase typed text, even text that matches the hint.
                    NotifyBox.InputTextBox.Text = "";
                    NotifyBox.InputTextBox.Tag = "false"; //如果提示文本被选中过，则不主动选中文本输入框
                }

            };

            // Puts the caret after the hint text.
            NotifyBox.InputTextBox.SelectionStart = NotifyBox.InputTextBox.Text.Length;

            var module_window
                = NotifyBox.MakeNotifyWindow(NotifyBox, 310, 190, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "申请关注");

            NotifyBox.RightButton.Click += (sender, e) =>
            {
                //不用委托的话这个逻辑是会直接吞掉文字在执行下面的逻辑
                if (NotifyBox.InputTextBox.Text == "至少输入6个字符噢..." && (string)NotifyBox.InputTextBox.Tag == "true")
                {
                    NotifyBox.InputTextBox.Text = "";
                }

                //验证文本不足6个字符
                if (NotifyBox.InputTextBox.Text.Length < 6)
                {
                    NotifyBox _NotifyBox = new NotifyBox() { Mode = NotifyType.Content };
                    _NotifyBox.MessageContent.Text = "请输入至少6个字符！";
                    _NotifyBox.MessageTitle.Content = "申请失败！";
                    _NotifyBox.LeftButton.Visibility = Visibility.Collapsed;
                    _NotifyBox.RightButton.Content = "知道了";

                    var _image = LiveShowCacheData.GetResImage("res/warning_normal.png");

                    _NotifyBox.ImageLabel.Content = _image;
                    var NotifyWindow = _NotifyBox.MakeNotifyWindow(_NotifyBox, 250, 140, WindowStartupLocation.CenterOwner, module_window, "提示");
                    var result = NotifyWindow.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        NotifyWindow.Close();
                    }
                    return;
                }
                else
                {
                    // Setting DialogResult to true closes the modal dialog and makes the
                    // ShowDialog call below return true.
                    module_window.DialogResult = true;
                }
            };

            // Only a true dialog result sends the application, using the text that passed the
            // length check.
            if (module_window.ShowDialog().Value)
            {
                DoSendApplyData(NotifyBox.InputTextBox.Text);
            }
        }

        /// <summary>
        /// 提交申请
        /// </summary>
        /// <param name="ApplyText"></param>
        private async void DoSendApplyData(string ApplyText)
        {
            // The reason is URL-escaped so spaces, & or = in the text can't break the query
            // string; a null reason is sent as empty.
            string response = await Weldalio.Core.Globals.HttpGetStringAsync(LiveShowCacheData.join_circle_url + CurrentAnchor.Fid + "&cookie=" + CookieManager.GetOfficialSiteCookie() + "&reason=" + Uri.EscapeDataString(ApplyText ?? ""), false);
            try
            {
                if (response.Length > 0)
                {
                    using JsonDocument document = JsonDocument.Parse(response);
                    JsonElement result = document.RootElement;
                    var v1 = result.GetProperty("errorCode");
                    var v2 = result.GetProperty("errorMsg");

                    if (v1.ToString() == "0")
                    {
                        ShowApplySucessfulBox();

                        // Marks the anchor as applied so a later UpdateUI in room mode keeps the
                        // under-review caption instead of restoring the follow caption.
                        _Anchor.IsApplyed = "1";
                        this.FollowButton.Content = "审核中";
                    }
                    else
                    {
                        ShowFailBox(v2.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
             new WidgetStatisticInfo() { Business = "DoSendApplyData", WidgetName = "AnchorCard" }, ex);
            }
        }

        /// <summary>
        /// 显示申请成功提示框
        /// </summary>
        private void ShowApplySucessfulBox()
        {
            NotifyBox NotifyBox = new NotifyBox() { Mode = NotifyType.Content };
            NotifyBox.MessageContent.Text = "请等待播主验证，通过后即可发言提问交流.";
            NotifyBox.MessageTitle.Content = "申请已发送！";
            NotifyBox.LeftButton.Visibility = Visibility.Collapsed;
            NotifyBox.RightButton.Content = "完成";
            NotifyBox.ImageLabel.Content = new WeldalioIcon("DrawingGroup.Success") { SizePattern = IconSizePattern.Default2 };
            var module_window
                = NotifyBox.MakeNotifyWindow(NotifyBox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "申请关注");
            if (module_window.ShowDialog().Value)
            {
                module_window.Close();
            }
        }

        /// <summary>
        /// 弹出错误提示框
        /// </summary>
        private void ShowFailBox(string content)
        {
            NotifyBox NotifyBox = new NotifyBox() { Mode = NotifyType.Content };
            // An empty server message is swapped for a generic failure text.
            NotifyBox.MessageContent.Text = content.Length == 0 ? "由于未知原因，关注失败" : content;
            NotifyBox.MessageTitle.Content = "关注失败！";
            NotifyBox.LeftButton.Visibility = Visibility.Collapsed;
            NotifyBox.RightButton.Content = "知道了";

            var _image = LiveShowCacheData.GetResImage("res/warning_normal.png ");

            NotifyBox.ImageLabel.Content = _image;
            var module_window
                = NotifyBox.MakeNotifyWindow(NotifyBox, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");

            if (module_window.ShowDialog().Value)
            {
                module_window.Close();
            }
        }

        /// <summary>
        /// 提交加入圈子请求
        /// </summary>
        private async void DoJoinCircleRequest()
        {
            // Same request URL as the application, without a reason; it is used for circles whose
            // JoinAccess is "64".
            string response = await Weldalio.Core.Globals.HttpGetStringAsync(LiveShowCacheData.join_circle_url + CurrentAnchor.Fid + "&cookie=" + CookieManager.GetOfficialSiteCookie(), false);
            try
            {
                if (response.Length > 0)
                {
                    using JsonDocument document = JsonDocument.Parse(response);
                    JsonElement result = document.RootElement;
                    var v1 = result.GetProperty("errorCode");
                    var v2 = result.GetProperty("errorMsg");

                    if (v1.ToString() == "0")
                    {
                        this.FollowButton.Content = "已关注";
                        FollowButton.SetBackgroundKey(BrushKeys.T3);

                        // Updating IsMember keeps a later redraw of this Anchor object showing the
                        // followed state.
                        _Anchor.IsMember = "true"; //增加客户端刷新

                        //改成直接调用好处 为了让controller统一管理json解析后到widget层的分发任务
                        command_delegate_class.refresh_hot_followed(_Anchor.Fid, "true");
                    }
                    else if (v1.ToString() == "-6" && v2.ToString().Contains("非法请求"))
                    {
                        if (is_first_cookie)
                        {
                            CookieManager.GetOfficialSiteCookie();
                            is_first_cookie = false;
                        }
                    }
                    else
                    {
                        ShowFailBox(v2.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other requests, a parse error or a missing property ends up here
                // instead of reaching the async void caller.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                 new WidgetStatisticInfo() { Business = "DoJoinCircleRequest", WidgetName = "AnchorCard" }, ex);
            }
        }

        #endregion 问财号额外添加的方法
    }
}
