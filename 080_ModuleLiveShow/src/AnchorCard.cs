/*
 * Renders one anchor as a bordered card with an avatar, circle name and member count, tags or
 * certificated title, topic or popularity, and a follow button, and runs the follow, unfollow and
 * apply-to-join flows from that button. Setting Mode only switches which elements are visible,
 * while setting CurrentAnchor redraws the labels through UpdateUI, so Mode must be set first for
 * the in-room popularity and button state to be filled. Follow actions send HTTP requests through
 * DataService, handle the JSON reply on the UI thread, update the button and the anchor, and
 * notify other views through command_delegate_class.refresh_hot_followed. Hovering the avatar
 * opens a popup whose message list GetUserAllInfo fetches. The anchor with Fid "-100" is handled
 * locally: no follow request is sent, and its follow state is written through
 * LiveShowtalviNorManager.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Module.LiveShow
{
    public class AnchorCard : UserControl
    {
        /// <summary>
        /// Read by UpdateUI and Show_Msg_Popup. Changing it through Mode toggles visibility but
        /// does not redraw the anchor's data.
        /// </summary>
        private AnchorCardMode _Mode;
        /// <summary>
        /// Backing field for CurrentAnchor. The follow handlers write its IsMember and IsApplyed
        /// directly, and GetUserAllInfo compares against it to drop replies for an anchor that has
        /// since been replaced.
        /// </summary>
        private Anchor _Anchor;
        /// <summary>
        /// Only the bottom edge is drawn, so stacked cards are separated by a single line.
        /// </summary>
        private System.Windows.Controls.Border MainBorder = new System.Windows.Controls.Border() { BorderThickness = new System.Windows.Thickness(0, 0, 0, 1) };
        /// <summary>
        /// Cleared by the first join reply whose error code is "-6" and whose message contains the
        /// illegal-request text. Every reply of that kind returns without a failure box, whether or
        /// not this flag is still set.
        /// </summary>
        private bool is_first_cookie = true;
        /// <summary>
        /// One popup is reused across hovers. GetUserAllInfo sets its CurrentAnchor, and
        /// Show_Msg_Popup places it to the right of this card.
        /// </summary>
        AnchorMessagePopop pop = new AnchorMessagePopop();
        /// <summary>
        /// Lets an out-of-room card fetch anchor messages only on its first hover. In-room cards
        /// fetch on every hover.
        /// </summary>
        bool is_first_load = true;
        System.Windows.Controls.Grid LayoutGrid = new System.Windows.Controls.Grid();
        /// <summary>
        /// Its Content string doubles as the follow state. The click handler matches it against the
        /// follow and followed labels, and the pending label set after an apply request matches
        /// neither, so clicks then do nothing.
        /// </summary>
        System.Windows.Controls.Button FollowButton = new System.Windows.Controls.Button() { Content = "关注", Margin = new Thickness(0, 0, 10, 5), Width = 55, Height = 20, BorderThickness = new Thickness(0), VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
        System.Windows.Controls.Label HeadImage = new System.Windows.Controls.Label() { Width = 40, Height = 40, Margin = new Thickness(5, 0, 0, 0) };
        System.Windows.Controls.Label CirclenameLabel = new System.Windows.Controls.Label() { HorizontalContentAlignment = HorizontalAlignment.Left, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
        System.Windows.Controls.Label CircleNumLabel = new System.Windows.Controls.Label() { };
        System.Windows.Controls.Label TagsLabel = new System.Windows.Controls.Label() { Foreground = System.Windows.Media.Brushes.Gray, FontSize = 12, MaxWidth = 165, Content = "", HorizontalAlignment = System.Windows.HorizontalAlignment.Left, HorizontalContentAlignment = HorizontalAlignment.Left };
        System.Windows.Controls.Label CertificatedTitleLabel = new System.Windows.Controls.Label() { };
        System.Windows.Controls.Label TotalFollowerCountLabel = new System.Windows.Controls.Label() { };
        /// <summary>
        /// Fixed width so the topic text spans the card's lower row without resizing the columns.
        /// </summary>
        System.Windows.Controls.Label TopicLabel = new System.Windows.Controls.Label() { Margin = new Thickness(1, 0, 0, 5), Content = "", Width = 217, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left };
        /// <summary>
        /// Holds the circle name and the member count side by side. Its width cap is raised from
        /// 165 to 200 in InRoom mode.
        /// </summary>
        System.Windows.Controls.StackPanel ContentDock = new System.Windows.Controls.StackPanel() { HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Orientation = System.Windows.Controls.Orientation.Horizontal, MaxWidth = 165 };
        System.Windows.Controls.Label PopularityLabel1 = new System.Windows.Controls.Label() { Content = "热度：", Margin = new System.Windows.Thickness(5, 0, 0, 0) };
        /// <summary>
        /// Shows the prefix label followed by the red value label. Only the InRoom mode makes it
        /// visible.
        /// </summary>
        System.Windows.Controls.StackPanel PopularityPanel = new System.Windows.Controls.StackPanel()
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
        };
        System.Windows.Controls.Label PopularityLabel = new System.Windows.Controls.Label() { Content = "", Foreground = System.Windows.Media.Brushes.Red };

        /// <summary>
        /// Builds the layout before Mode is applied, so the setter can show or hide elements that
        /// are already placed in the grid.
        /// </summary>
        public AnchorCard()
        {

            MainBorder.BorderBrush = LiveShowCacheData.gridlineback;
            this.InitializeGridLayout();

            // Assigns through the property rather than the field, so the OutRoom visibility rules
            // are applied at construction.
            this.Mode = AnchorCardMode.OutRoom;
            this.MainBorder.Child = this.LayoutGrid;
            this.Content = MainBorder;

            // The popup is tied to the avatar only: leaving it closes the popup, and entering it
            // opens the popup and may start a fetch.
            HeadImage.MouseLeave += (sender, e) =>
            {
                Colse_Msg_Popup();
            };

            HeadImage.MouseEnter += (sender, e) =>
            {
                Show_Msg_Popup();
            };

            InitGuanzhuButton();
            // Each time the card becomes visible, it installs its own GuanZhuLogic as the shared
            // followed_anchor delegate, so follow commands issued elsewhere reach the most
            // recently shown card. Hiding the card does not remove it.
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    command_delegate_class.followed_anchor = GuanZhuLogic;
                }
            };
        }

        void InitGuanzhuButton()
        {
            // The button's current label decides the action: the follow label runs GuanZhuLogic
            // and the followed label runs CancleGuanzhu.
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
        /// Unfollows the current anchor. For Fid "-100" the local state flips at once. Otherwise
        /// the exit request is sent, and the button changes only when the reply's errorCode is "0";
        /// any other code shows errorMsg in a failure box.
        /// </summary>
        void CancleGuanzhu()
        {
            if (CurrentAnchor.Fid.Equals("-100"))
            {
                _Anchor.IsMember = "false";
                FollowButton.Content = "关注";
                FollowButton.Background = LiveShowCacheData.blue_brush;
                LiveShowtalviNorManager.instance.write_key_value("is_guanzhu", "false");
                // The refresh callback receives the fixed id "-100" and "false", matching what
                // DoJointalviNorCircle sends when following.
                command_delegate_class.refresh_hot_followed.Invoke("-100", "false");
                return;
            }
            // The Fid and the session cookie are appended directly to the exit URL's query.
            var req_args = new http_RequestArgs(LiveShowCacheData.exit_circle_url + CurrentAnchor.Fid + "&cookie=" + http_request.current_cookie);
            DataService.Current.Provider.SendRequest(req_args)
                    .DoneUI((e, e1) =>
                    {
                        try
                        {
                            var request = e1 as http_ReplyData;
                            GC_Timer_Instance.GetInstance().AddNewRequest(e);
                            // An empty body leaves the button unchanged and shows no message. A
                            // body without "errorCode" throws inside the try and is only logged.
                            if (request.data.Length > 0)
                            {
                                var login_jobj = JObject.Parse(request.data);
                                var error_code = login_jobj["errorCode"];
                                var error_msg = login_jobj["errorMsg"];
                                // errorCode is compared as text, so a numeric 0 and the string "0"
                                // in the JSON both count as success.
                                if (error_code.ToString() == "0")
                                {
                                    _Anchor.IsMember = "false";
                                    FollowButton.Content = "关注";
                                    FollowButton.Background = LiveShowCacheData.blue_brush;
                                    command_delegate_class.refresh_hot_followed.Invoke(_Anchor.Fid, "false");
                                }
                                else
                                {
                                    ShowFailBox(error_msg.ToString());
                                }
                            }
                        }
                        catch (Exception e5)
                        {
                            System.Diagnostics.Trace.TraceError("AnchorCard.CancleGuanzhu: " + e5);
                        }
                    });
        }

        /// <summary>
        /// Controls visibility only. InRoom shows the certificated title, popularity and follow
        /// button; any other mode shows tags and topic instead.
        /// </summary>
        public AnchorCardMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
                if (value == AnchorCardMode.InRoom)
                {
                    CertificatedTitleLabel.Visibility = Visibility.Visible;
                    TagsLabel.Visibility = Visibility.Collapsed;
                    PopularityPanel.Visibility = Visibility.Visible;
                    TopicLabel.Visibility = Visibility.Collapsed;
                    FollowButton.Visibility = Visibility.Visible;
                    ContentDock.MaxWidth = 200;
                    // The InRoom background comes from a theme resource key rather than a fixed
                    // brush.
                    LayoutGrid.SetBackgroundKey("Color.AnchorBack");

                }
                else
                {
                    CertificatedTitleLabel.Visibility = Visibility.Collapsed;
                    TagsLabel.Visibility = Visibility.Visible;
                    PopularityPanel.Visibility = Visibility.Collapsed;
                    TopicLabel.Visibility = Visibility.Visible;
                    FollowButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Assigning an anchor redraws the card at once. The anchor must not be null and its Fid
        /// must not be null, because UpdateUI reads Fid before anything else.
        /// </summary>
        public Anchor CurrentAnchor
        {
            get
            {
                return _Anchor;
            }

            set
            {
                _Anchor = value;
                UpdateUI(_Anchor);
            }
        }

        /// <summary>
        /// Fills the labels from the anchor. Null text fields become empty strings. Popularity,
        /// follow state and apply state are applied only when _Mode is already InRoom.
        /// </summary>
        private void UpdateUI(Anchor anchor)
        {
            // The "-100" anchor uses a bundled avatar image and a topic line built from
            // LiveShowCacheData.SecurityName instead of its own avatar URL and topic.
            if (anchor.Fid.ToString() == "-100")
            {
                System.Windows.Controls.Image head_img = LiveShowCacheData.GetResImage("res/talvinor.png");
                HeadImage.Content = head_img;
                TopicLabel.Content = "正在为您监控" + LiveShowCacheData.SecurityName;
            }
            else
            {
                HeadImage.Content = LiveShowCacheData.get_Fill_image(anchor.AvatarUrl);
                TopicLabel.Content = _Anchor.CircleTopic == null ? "" : _Anchor.CircleTopic;


            }
            CirclenameLabel.Content = _Anchor.CircleName == null ? "" : _Anchor.CircleName;
            CircleNumLabel.Content = _Anchor.CircleMemberNum == null ? "" : "(" + _Anchor.CircleMemberNum + "人)";
            CertificatedTitleLabel.Content = _Anchor.CertificatedTitle == null ? "" : _Anchor.CertificatedTitle;

            // Strips brackets, CRLF and quotes from the JSON-like tag list, writing the result
            // back to the anchor, and then joins the first three items with no separator. Example:
            // ["x y", "z"] becomes x y, z, which splits into "x y" and " z". Spaces are removed
            // from the first item only, so the label reads "xy z".
            if (_Anchor.KeyTags != null)
            {
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("[", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("]", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("\r\n", "");
                _Anchor.KeyTags = _Anchor.KeyTags.Replace("\"", "");
                string[] keywords = _Anchor.KeyTags.Split(new char[] { ',' });
                TagsLabel.Content = "";
                for (int index = 0; index < keywords.Length; index++)
                {
                    // At most three tags are shown, and any further items are ignored.
                    if (index >= 3)
                    {
                        break;
                    }
                    else
                    {
                        if (index == 0)
                        {
                            keywords[index] = keywords[index].Replace(" ", "");
                        }
                        TagsLabel.Content += keywords[index];
                    }
                }
            }

            if (_Mode == AnchorCardMode.InRoom && _Anchor.Popularity != null)
            {
                PopularityLabel.Content = _Anchor.Popularity;
            }

            // IsMember "true" gives the followed label with the selected brush. Any other non-null
            // value gives the follow label with the blue brush.
            if (_Mode == AnchorCardMode.InRoom && _Anchor.IsMember != null)
            {

                FollowButton.Content = (_Anchor.IsMember == "true" ? "已关注" : "关注");
                if (FollowButton.Content == "已关注")
                {
                    FollowButton.SetBackgroundKey("Brush.Selected");
                }
                else if (FollowButton.Content == "关注")
                {
                    FollowButton.Background = LiveShowCacheData.blue_brush;
                }
            }
            // This check runs after the IsMember one, so a positive applied count overrides either
            // label with the pending label. The button keeps whichever background the member check
            // set. Zero, negative or non-numeric values leave the label unchanged.
            if (_Mode == AnchorCardMode.InRoom && _Anchor.IsApplyed != null)
            {
                int applyed = -1;
                if (int.TryParse(_Anchor.IsApplyed, out applyed))
                {
                    if (applyed > 0)
                    {
                        FollowButton.Content = "审核中";
                    }
                }
            }
        }

        /// <summary>
        /// Follows the current anchor. It does nothing when there is no current user or the user is
        /// flagged bad, and it warns guests and stops. Otherwise it branches on JoinAccess; any
        /// value other than the three handled leaves the card unchanged.
        /// </summary>
        private void GuanZhuLogic()
        {
            UserInfo user_current = Weldalio.Core.UserManagement.CurrentUser;
            if (user_current == null) return;
            if (user_current.is_bad()) return;
            if (user_current.is_guest())
            {
                Helpers.ShowWaringMessageBox("请使用注册账号登陆同花顺,才能关注！", "关注失败！");
                return;
            }
            if (CurrentAnchor.Fid == "-100")
            {
                DoJointalviNorCircle();
            }
            else
            {
                if (CurrentAnchor.JoinAccess == "64")//如果不需要验证
                {
                    DoJoinCircleRequest();
                }
                else if (CurrentAnchor.JoinAccess == "128")//需要验证
                {
                    ShowApplyBox();
                }
                else if (CurrentAnchor.JoinAccess == "1024")//设置了权限
                {
                    ShowFailBox("主播设置了权限,不再允许任何人加入");
                }
            }
        }

        /// <summary>
        /// Follows the "-100" anchor locally: no request is sent, the flag is stored, the button
        /// switches to the followed look, and the refresh callback is told "true".
        /// </summary>
        private void DoJointalviNorCircle()
        {
            LiveShowtalviNorManager.instance.write_key_value("is_guanzhu", "true");
            FollowButton.Content = "已关注";
            FollowButton.SetBackgroundKey("Brush.Selected");
            _Anchor.IsMember = "true";
            command_delegate_class.refresh_hot_followed.Invoke("-100", "true");
        }

        /// <summary>
        /// Asks for an application reason in a modal input box. The placeholder text is marked by
        /// Tag "true" and is cleared on the first mouse press in the box. Pressing Next with fewer
        /// than 6 characters opens a nested warning and keeps the box open; otherwise DialogResult
        /// true closes it and the text is sent.
        /// </summary>
        private void ShowApplyBox()
        {
            NotifyBox box = new NotifyBox() { Mode = NotifyType.Input };
            box.RightButton.Content = "下一步";
            box.MessageContent.Text = "请输入验证信息：";
            box.InputTextBox.Text = "至少输入6个字符噢...";
            box.InputTextBox.Tag = "true";
            box.InputTextBox.PreviewMouseDown += (sender, e) =>
            {
                if ((string)box.InputTextBox.Text == "至少输入6个字符噢..." && (string)box.InputTextBox.Tag == "true")
                {
                    box.InputTextBox.Text = "";
                    box.InputTextBox.Tag = "false";
                }
            };
            // Places the caret after the placeholder so the box does not open with the caret at
            // the start of the hint.
            box.InputTextBox.SelectionStart = box.InputTextBox.Text.Length;
            // The window is created before the Next handler is attached, because the handler
            // captures it to set DialogResult.
            WeldalioWindow window = box.MakeNotifyWindow(box, 310, 190, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "申请关注");
            box.RightButton.Click += (sender, e) =>
            {
                // An untouched placeholder is cleared here so that it counts as zero characters in
                // the length check below.
                if ((string)box.InputTextBox.Text == "至少输入6个字符噢..." && (string)box.InputTextBox.Tag == "true")
                {
                    box.InputTextBox.Text = "";
                }
                if (box.InputTextBox.Text.Length < 6)
                {
                    NotifyBox box2 = new NotifyBox() { Mode = NotifyType.Normal, MessageContent = { Text = "请输入至少6个字符！" }, MessageTitle = { Content = "申请失败！" } };
                    box2.LeftButton.Visibility = Visibility.Collapsed;
                    box2.RightButton.Content = "知道了";
                    System.Windows.Controls.Image img = LiveShowCacheData.GetResImage("res/warning_normal.png");
                    box2.ImageLabel.Content = img;
                    // The warning is owned by the apply window and centred on it, so the user
                    // returns to the input box after dismissing it.
                    WeldalioWindow window2 = box2.MakeNotifyWindow(box2, 250, 140, WindowStartupLocation.CenterOwner, window, "提示");
                    bool? show_res = window2.ShowDialog();
                    if (show_res.HasValue && show_res.Value == true)
                    {
                        window2.Close();
                    }
                }
                else
                {
                    window.DialogResult = true;
                }
            };

            // Only a true result, set by a valid Next click, sends the application. Closing the
            // window any other way sends nothing.
            if (window.ShowDialog().Value)
            {
                DoSendApplyData(box.InputTextBox.Text);
            }
        }
        /// <summary>
        /// Posts a join application to the same join URL used by DoJoinCircleRequest, with the
        /// reason added. On errorCode "0", the modal success box is shown first, so the pending
        /// label and IsApplyed "1" appear only after the box is dismissed.
        /// </summary>
        private void DoSendApplyData(string ApplyText)
        {
            // The reason text is URL-encoded before it is appended to the query.
            var req_args = new http_RequestArgs(LiveShowCacheData.join_circle_url + CurrentAnchor.Fid + "&cookie=" + http_request.current_cookie + "&reason=" + Uri.EscapeDataString(ApplyText));

            DataService.Current.Provider.SendRequest(req_args)
                    .DoneUI((e, e1) =>
                    {
                        try
                        {
                            var request = e1 as http_ReplyData;
                            GC_Timer_Instance.GetInstance().AddNewRequest(e);
                            if (request.data.Length > 0)
                            {
                                var login_jobj = JObject.Parse(request.data);
                                var error_code = login_jobj["errorCode"];
                                var error_msg = login_jobj["errorMsg"];
                                if (error_code.ToString() == "0")
                                {
                                    ShowApplySucessfulBox();
                                    _Anchor.IsApplyed = "1";
                                    FollowButton.Content = "审核中";
                                }
                                else
                                {
                                    ShowFailBox(error_msg.ToString());
                                }
                            }
                        }
                        catch (Exception e5)
                        {
                            System.Diagnostics.Trace.TraceError("AnchorCard.DoSendApplyData: " + e5);
                        }

                    });
        }

        /// <summary>
        /// Modal confirmation that the application was sent. It has a single completion button and
        /// a success icon.
        /// </summary>
        private void ShowApplySucessfulBox()
        {
            NotifyBox box = new NotifyBox() { Mode = NotifyType.Normal, MessageContent = { Text = "请等待播主验证，通过后即可发言提问交流." }, MessageTitle = { Content = "申请已发送！" } };
            box.LeftButton.Visibility = Visibility.Collapsed;
            box.RightButton.Content = "完成";
            box.ImageLabel.Content = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.Success");
            WeldalioWindow window = box.MakeNotifyWindow(box, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "申请关注");
            if (window.ShowDialog().Value)
            {
                window.Close();
            }
        }

        /// <summary>
        /// Modal failure notice. An empty message falls back to a generic unknown-reason text, and
        /// only the acknowledge button is shown.
        /// </summary>
        private void ShowFailBox(string content)
        {
            NotifyBox box = new NotifyBox() { Mode = NotifyType.Normal };
            box.MessageContent.Text = content.Length == 0 ? "由于未知原因，关注失败" : content;
            box.MessageTitle.Content = "关注失败！";
            box.LeftButton.Visibility = Visibility.Collapsed;
            box.RightButton.Content = "知道了";
            System.Windows.Controls.Image img = LiveShowCacheData.GetResImage("res/warning_normal.png ");
            box.ImageLabel.Content = img;
            WeldalioWindow window = box.MakeNotifyWindow(box, 310, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
            if (window.ShowDialog().Value)
            {
                window.Close();
            }

        }

        /// <summary>
        /// Joins an anchor whose JoinAccess needs no approval. On errorCode "0", the button turns
        /// to the followed look, IsMember becomes "true", and the refresh callback receives the
        /// Fid. On error code "-6" with the illegal-request message, it returns silently; any other
        /// error shows errorMsg.
        /// </summary>
        private void DoJoinCircleRequest()
        {
            var req_args = new http_RequestArgs(LiveShowCacheData.join_circle_url + CurrentAnchor.Fid + "&cookie=" + http_request.current_cookie);

            DataService.Current.Provider.SendRequest(req_args)
                    .DoneUI((e, e1) =>
                    {
                        try
                        {
                            var request = e1 as http_ReplyData;
                            GC_Timer_Instance.GetInstance().AddNewRequest(e);
                            if (request.data.Length > 0)
                            {
                                var login_jobj = JObject.Parse(request.data);
                                var error_code = login_jobj["errorCode"];
                                var error_msg = login_jobj["errorMsg"];
                                if (error_code.ToString() == "0")
                                {
                                    FollowButton.Content = "已关注";
                                    FollowButton.SetBackgroundKey("Brush.Selected");
                                    _Anchor.IsMember = "true";
                                    command_delegate_class.refresh_hot_followed.Invoke(_Anchor.Fid, "true");
                                }
                                else
                                {
                                    if (error_code.ToString() == "-6" && error_msg.ToString().Contains("非法请求"))
                                    {
                                        if (is_first_cookie)
                                        {
                                            var cookie = http_request.cookie;
                                            is_first_cookie = false;
                                        }

                                        return;
                                    }
                                    ShowFailBox(error_msg.ToString());
                                }
                            }
                        }
                        catch (Exception e5)
                        {
                            System.Diagnostics.Trace.TraceError("AnchorCard.DoJoinCircleRequest: " + e5);
                        }
                    });
        }

        /// <summary>
        /// Builds a 2-row by 3-column grid. HeadImage and the name panel share the top row.
        /// TopicLabel and PopularityPanel are given the same starting cell, and the Mode setter
        /// shows only one of them at a time. The follow button sits in the last column of the lower
        /// row.
        /// </summary>
        private void InitializeGridLayout()
        {
            Helpers.LoopAction(2, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            });
            Helpers.LoopAction(3, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            });
            // The middle column is star-sized, so it absorbs the remaining width while the outer
            // columns keep their content size.
            LayoutGrid.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Star);

            DockPanel panel = new DockPanel();
            ContentDock.Children.Add(CirclenameLabel);
            ContentDock.Children.Add(CircleNumLabel);
            panel.Children.Add(ContentDock);
            // All three are docked to the top, so they stack as name row, certificated title, then
            // tags. Mode shows only one of the last two.
            DockPanel.SetDock(ContentDock, Dock.Top);
            DockPanel.SetDock(CertificatedTitleLabel, Dock.Top);
            DockPanel.SetDock(TagsLabel, Dock.Top);
            panel.Children.Add(CertificatedTitleLabel);
            panel.Children.Add(TagsLabel);
            panel.Margin = new System.Windows.Thickness(5, 4, 4, 0);

            //热度区域
            PopularityPanel.Children.Add(PopularityLabel1);
            PopularityPanel.Children.Add(PopularityLabel);

            FollowButton.SetForegroundKey("Brush.TextHighlight");
            FollowButton.Background = LiveShowCacheData.blue_brush;

            LayoutGrid.AddElement(HeadImage, 0, 0, 1, 1);
            LayoutGrid.AddElement(panel, 1, 0, 2, 1);
            LayoutGrid.AddElement(TopicLabel, 0, 1, 3, 1);
            LayoutGrid.AddElement(PopularityPanel, 0, 1, 2, 1);
            LayoutGrid.AddElement(FollowButton, 2, 1, 1, 1);
        }

        private void Colse_Msg_Popup()
        {
            pop.IsOpen = false;
        }

        /// <summary>
        /// The fetch is asynchronous, so the popup opens with whatever it last held and updates
        /// when the reply arrives.
        /// </summary>
        private void Show_Msg_Popup()
        {
            if (is_first_load || Mode == AnchorCardMode.InRoom)
            {
                GetUserAllInfo();
                is_first_load = false;
            }
            pop.PlacementTarget = this;
            pop.Placement = PlacementMode.Right;

            pop.IsOpen = true;
        }


        /// <summary>
        /// Loads the anchor's message list for the popup. It returns early for a missing anchor or
        /// Fid, and for "-100" it hands the anchor over with no request. Each item under "result"
        /// becomes one AnchorMessage, filled field by field by analysis_anchor_msg.
        /// </summary>
        void GetUserAllInfo()
        {
            if (_Anchor == null || _Anchor.Fid == null)
            {
                return;
            }
            if (CurrentAnchor.Fid == "-100")
            {
                pop.CurrentAnchor = CurrentAnchor;
                return;
            }

            // Captures the anchor that was current when the request was sent, so the reply can be
            // checked against _Anchor later.
            var anchor = _Anchor;
            var req_args = new http_RequestArgs(LiveShowCacheData.gei_user_allinfo_url + _Anchor.Fid.ToString());
            DataService.Current.Provider.SendRequest(req_args)
            .RequestReplied((_, e) =>
            {
                try
                {
                    // A null result from IsHttpRequestSucessfull leaves the popup and the anchor
                    // unchanged.
                    var jobj = LiveShowCacheData.IsHttpRequestSucessfull(e);
                    if (jobj != null)
                    {
                        var list = new List<AnchorMessage>();
                        foreach (JToken ss_1 in jobj["result"].Children())
                        {
                            AnchorMessage temp = new AnchorMessage();
                            foreach (JToken ss in ss_1.Children())
                            {
                                LiveShowCacheData.analysis_anchor_msg(ss, temp);
                            }
                            list.Add(temp);
                        }
                        // Parsing happens in the reply handler, and only the assignment to the
                        // anchor and popup is marshalled to the dispatcher.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // If CurrentAnchor was replaced while the request was pending, the
                            // reply is discarded. Example: a request is sent for anchor A, the
                            // card is then set to B, and A's list arrives; it is dropped rather
                            // than shown under B.
                            if (anchor != _Anchor)
                            {
                                return;
                            }
                            anchor.ListAnchorMsg = list;
                            pop.CurrentAnchor = anchor;
                        }));
                    }
                }
                catch (Exception e5)
                {

                }
            });
        }


        /// <summary>
        /// Pairs with an anchor change by carrying the replacement in NewAnchor.
        /// </summary>
        public class AnchorChangedEventArgs
        {
            public Anchor NewAnchor;
        }
    }
}
