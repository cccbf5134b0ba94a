/*
 * Renders one live-show chat record as a WPF control, in one of four layouts. Assigning
 * CurrentData picks a mode from the record's warning flag, its sender and its @ fields. The Mode
 * setter then builds the matching layout from controls created once per instance, and UpdateUI
 * fills them with parsed text, the avatar, attached images and an optional time stamp. Text
 * parsing uses LiveShowCacheData's static ImgAndCodeList, and the time label finds this control's
 * index in the shared record and data lists. Clicking an attached image opens a modal viewer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Module.LiveShow;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.LiveShow
{
    /// <summary>
    /// Each layout builder appends rows, columns and children to the shared fields instead of
    /// rebuilding them, so CurrentData is meant to be assigned once per instance. ShowTimeLabel
    /// looks this control up in LiveShowCacheData.ListInteractionRecord, so the control should
    /// already be in that list when its data is assigned.
    /// </summary>
    public class InteractionRecord : UserControl
    {
        //当前互动信息记录模式
        private InteractionRecordMode _Mode;
        //主界面
        Grid LayoutGrid = new Grid() { Margin = new Thickness(2, 4, 8, 4) };
        /// <summary>
        /// Height 0 keeps the time stamp invisible while still occupying its grid cell.
        /// ShowTimeLabel raises the height to 15 only when a stamp is due.
        /// </summary>
        TextBlock TimeLabel = new TextBlock() { Foreground = Brushes.Gray, FontSize = 12, Height = 0, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        Label NickLabel = new Label() { FontSize = 12, Foreground = Brushes.Gray, Width = 185 };
        TextBlock ChatText = new TextBlock() { Margin = new Thickness(4), Width = 177, TextWrapping = TextWrapping.Wrap };
        /// <summary>
        /// Starts as an empty record, so the getter never returns null before the first assignment.
        /// </summary>
        InteractionData _CurrentData = new InteractionData();

        //@互动界面
        Grid AtGrid = new Grid();
        /// <summary>
        /// A 3-pixel-wide bar, coloured blue in the constructor, that runs down the left edge of
        /// the quoted @ content.
        /// </summary>
        Border AtBorder = new Border() { Width = 3 };
        TextBlock AtTextBlock = new TextBlock() { Margin = new Thickness(4), Width = 171, TextWrapping = TextWrapping.WrapWithOverflow };
        /// <summary>
        /// Stays collapsed until UpdateUI finds an AtImg value. Its Tag then holds the image
        /// address that the viewer opens.
        /// </summary>
        Label AtImageLabel = new Label() { Visibility = Visibility.Collapsed, Background = Brushes.Transparent };

        //图片设置
        Label ImageLabel = new Label() { Visibility = Visibility.Collapsed };
        /// <summary>
        /// Used only in the warning layout, as the second clickable link next to
        /// LeftUnderLineLabel.
        /// </summary>
        TextBlock RightUnderLineLabel = new TextBlock() { TextDecorations = TextDecorations.Underline };//右下划线显示label

        //警告消息
        TextBlock LeftUnderLineLabel = new TextBlock() { TextDecorations = TextDecorations.Underline };//左下划线显示label
        /// <summary>
        /// The only content of the control in Message mode. It replaces LayoutGrid entirely.
        /// </summary>
        Border WaringMsgBorder = new Border() { Width = 207, CornerRadius = new CornerRadius(4), Margin = new Thickness(5, 3, 0, 3) };

        //头像显示
        Border RoundBorder = new Border()
        {
            Height = 24,
            Width = 24,
            Clip = new EllipseGeometry(new Point(12, 12), 12, 12)
    };

        /// <summary>
        /// Holds RoundBorder docked at the top, followed by an empty Label that fills the remaining
        /// space. This keeps the avatar pinned to the top of the rows it spans.
        /// </summary>
        DockPanel AvatarDock = new DockPanel();
        /// <summary>
        /// The rounded bubble drawn behind the chat text. Its background is switched for anchors in
        /// UpdateUI and for the user's own messages in InitAtMineGrid.
        /// </summary>
        Border backborder = new Border() { CornerRadius = new CornerRadius(5)};

        public InteractionRecord()
        {
            // A placeholder avatar shown until UpdateUI finds a non-empty Avatar value.
            RoundBorder.Child = LiveShowCacheData.GetResImage("res/user_avatar.png");
            ChatText.SetForegroundKey("TabItem.Static.Foreground");
            backborder.SetBackgroundKey("Color.AnchorBack");
            AtTextBlock.SetForegroundKey("TabItem.Static.Foreground");
            AtBorder.Background = LiveShowCacheData.blue_brush;
            // Both image labels show a hand cursor on hover. Clicking either one passes the label
            // to ShowPictureWindow, which reads the image address from its Tag.
            AtImageLabel.MouseEnter += (object sender, System.Windows.Input.MouseEventArgs e) => { AtImageLabel.Cursor = Cursors.Hand; };
            ImageLabel.MouseEnter += (object sender, System.Windows.Input.MouseEventArgs e) => { ImageLabel.Cursor = Cursors.Hand; };
            ImageLabel.MouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => { ShowPictureWindow(ImageLabel); };
            AtImageLabel.MouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => { ShowPictureWindow(AtImageLabel); };
        }
        /// <summary>
        /// Opens a modal 780×550 viewer for the image whose address is stored in the label's Tag,
        /// preferring the full-size variant of a thumbnail. If Tag is null, the window opens with
        /// an empty container. Any exception is discarded.
        /// </summary>
        void ShowPictureWindow(Label Lab)
        {
            try
            {
                Label ImageContainer = new Label() { Margin = new Thickness(8) };
                Image image = new Image();
                if (Lab.Tag != null)
                {
                    string ImageUrl = Lab.Tag.ToString();
                    // Thumbnail addresses end in "_small" just before the extension. That suffix
                    // is cut out so the full-size file loads instead.
                    if (ImageUrl.Contains("small"))
                    {
                        try
                        {
                            // For "a/pic_small.jpg", spotindex points at the dot, the six
                            // characters before it are "_small", and the result is "a/pic" +
                            // ".jpg". If there is no dot, or fewer than six characters before it,
                            // Substring throws and the catch loads the address unchanged.
                            int spotindex = ImageUrl.LastIndexOf(".");
                            if (ImageUrl.Substring(spotindex - 6, 6) == "_small")
                            {
                                string tempurl = ImageUrl.Substring(0, spotindex - 6);
                                string tempspot = ImageUrl.Substring(spotindex, ImageUrl.Length - spotindex);
                                ImageUrl = tempurl + tempspot;
                                image = LiveShowCacheData.get_image(ImageUrl);
                            }
                            else
                            {
                                image = LiveShowCacheData.get_image(ImageUrl);
                            }
                        }
                        catch
                        {
                            image = LiveShowCacheData.get_image(ImageUrl);
                        }
                    }
                    else
                    {
                        image = LiveShowCacheData.get_image(ImageUrl);
                    }
                    if (image != null)
                    {
                        image.UseLayoutRounding = true;
                    }
                    ImageContainer.Content = image;
                }
                // WeldalioWindow is owned by the main window and closes on Escape.
                WeldalioWindow module_window = new WeldalioWindow(true, false) { Content = ImageContainer };
                module_window.EnableEscapeQuit();
                module_window.Owner = Application.Current.MainWindow;
                module_window.Width = 780;
                module_window.Height = 550;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                // The title and the hidden maximize and minimize buttons are set on Loaded,
                // because those parts are only reachable once the window has loaded. The window
                // stays resizable.
                module_window.Loaded += (object sender1, RoutedEventArgs e1) => { module_window.SetTitleContent("图片查看器"); module_window.MaximizeButton.Visibility = Visibility.Collapsed; module_window.MinimizeButton.Visibility = Visibility.Collapsed; module_window.ResizeMode = ResizeMode.CanResize; };
                module_window.ShowDialog();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 当前数据
        /// </summary>
        public InteractionData CurrentData
        {
            get
            {
                return _CurrentData;
            }

            // Mode is decided in priority order: a warning wins, then the sender being the
            // logged-in user, then the absence of both @ fields, then an @ reply. _CurrentData is
            // stored before Mode is set because InitializedMessagePanel reads
            // CurrentData.WaringMessageType. The layout is built before UpdateUI fills in its
            // controls.
            set
            {
                _CurrentData = value;
                //检测是警告消息
                if ((value.IsWaringMessage != null) && (value.IsWaringMessage == "true"))
                {
                    Mode = InteractionRecordMode.Message;
                }
                //检测是否是自己发送的信息
                else if (value.UserID == Weldalio.Sdk.DataService.Current.auth_info.UserID.ToString())
                {
                    Mode = InteractionRecordMode.Mine;
                }
                //检测是否是@响应
                else if ((value.AtContent == null) && (value.AtPid == null))
                {
                    Mode = InteractionRecordMode.Normal;
                }
                //检测是否是消息@响应
                else if ((value.AtContent != null) || (value.AtPid != null))
                {
                    Mode = InteractionRecordMode.AtResponse;
                }
                UpdateUI(_CurrentData);
            }
        }

        /// <summary>
        /// 互动记录模式
        /// </summary>
        public InteractionRecordMode Mode
        {
            get
            {
                return _Mode;
            }

            // Each mode builds its own layout. Message mode shows WaringMsgBorder, while the other
            // three modes show LayoutGrid. An enum value not listed here stores the mode but
            // leaves Content unchanged.
            set
            {
                _Mode = value;
                switch (value)
                {
                    case InteractionRecordMode.Normal:
                        {
                            InitializeNormalGrid();
                            this.Content = LayoutGrid;
                            break;
                        }
                    case InteractionRecordMode.AtResponse:
                        {
                            InitAtResponseGrid();
                            this.Content = LayoutGrid;
                            break;
                        }
                    case InteractionRecordMode.Mine:
                        {
                            InitAtMineGrid();
                            this.Content = LayoutGrid;
                            break;
                        }
                    case InteractionRecordMode.Message:
                        {
                            InitializedMessagePanel();
                            this.Content = WaringMsgBorder;
                            break;
                        }
                }
            }
        }

        #region UI

        /// <summary>
        /// 更新互动记录UI
        /// </summary>
        private void UpdateUI(InteractionData Data)
        {
            //设置聊天内容
            if (Data.Content != null)
            {
                try
                {
                    // ImgAndCodeList is shared static state filled during matching, so it is
                    // cleared before each parse to keep items from an earlier message out of this
                    // one. The four Match steps run in sequence, each working on the output of the
                    // previous step, and ReplaceExpression then renders the final string into
                    // ChatText.
                    LiveShowCacheData.ImgAndCodeList.Clear();
                    string ContentRegexCode = LiveShowCacheData.MatchRegexCode(Data.Content);
                    string ContentRegexlmg = LiveShowCacheData.MatchRegexImg(ContentRegexCode);
                    string ContentRegexUrl = LiveShowCacheData.MatchHttpUrl(ContentRegexlmg);
                    string ContentRegexTopic = LiveShowCacheData.MatchRegexTopic(ContentRegexUrl);
                    LiveShowCacheData.ReplaceExpression(ChatText, ContentRegexTopic);
                    //专家聊天框加边框
                    if (Data.IsAnchor == true)
                    {
                        backborder.SetBackgroundKey("Color.AnchorBoderBack");
                    }
                }
                //如果在解析表情时出现异常信息
                catch
                {
                    // If any parsing step throws, the parsed text is replaced by a fixed notice.
                    ChatText.Text = "此信息有异常！";
                }
            }
            NickLabel.Content = (Data.NickName == null) ? "" : Data.NickName;
            //设置头像
            if (Data.Avatar != null && Data.Avatar.Length > 0)
            {
                RoundBorder.Child = LiveShowCacheData.get_Fill_image(Data.Avatar);
            }
            //设置图片
            if (Data.Img != null && Data.Img.Length > 0)
            {
                ImageLabel.Visibility = Visibility.Visible;
                ImageLabel.Width = 174;
                ImageLabel.Height = 110;
                ImageLabel.Margin = new Thickness(5);
                ImageLabel.Content = LiveShowCacheData.get_image(Data.Img);
                ImageLabel.Tag = Data.Img;
            }
            //设置时间
            if ((Data.Time != null) && Data.TotalTime != DateTime.MinValue && (Data.Ftime != null) && Data.IsCommit != "true")
            {
                ShowTimeLabel();
            }
            //设置@内容
            if (Data.AtNickname != null && Data.AtContent != null)
            {
                // The quoted text is built as nickname, full-width colon, content. It goes through
                // the same parse chain as the main message, again after clearing the shared list.
                string AtContent = Data.AtNickname + "：" + Data.AtContent;
                try
                {
                    LiveShowCacheData.ImgAndCodeList.Clear();
                    string ContentRegexCode = LiveShowCacheData.MatchRegexCode(AtContent);
                    string ContentRegexlmg = LiveShowCacheData.MatchRegexImg(ContentRegexCode);
                    string ContentRegexUrl = LiveShowCacheData.MatchHttpUrl(ContentRegexlmg);
                    string ContentRegexTopic = LiveShowCacheData.MatchRegexTopic(ContentRegexUrl);
                    LiveShowCacheData.ReplaceExpression(AtTextBlock, ContentRegexTopic);
                }
                //如果在解析表情时出现异常信息
                catch
                {
                    AtTextBlock.Text = "此信息有异常！";
                }
            }

            // Unlike the main image, AtImg is only checked for null, so an empty string still
            // makes the 168×100 label visible.
            if (Data.AtImg != null)
            {
                AtImageLabel.Visibility = Visibility.Visible;
                AtImageLabel.Width = 168;
                AtImageLabel.Height = 100;
                AtImageLabel.Margin = new Thickness(5);
                AtImageLabel.Content = LiveShowCacheData.get_image(Data.AtImg);
                AtImageLabel.Tag = Data.AtImg;
            }
        }

        /// <summary>
        /// 显示时间
        /// </summary>
        private void ShowTimeLabel()
        {
            try
            {
                int i = LiveShowCacheData.ListInteractionRecord.IndexOf(this);
                // A list holding only this record never shows a stamp.
                if (LiveShowCacheData.ListInteractionRecord.Count == 1)
                {
                    return;
                }
                if ((i == 0) && (LiveShowCacheData.ListInteractiontData[1].TotalTime == DateTime.MinValue))
                {
                    return;
                }
                // For a later record, the gap in seconds to the previous record is compared with
                // the seconds component of this record's own time. For example, a previous time of
                // 10:00:05 and a current time of 10:03:20 give a gap of 195, which exceeds 20, so
                // "10:03" is shown.
                if (LiveShowCacheData.ListInteractionRecord.Count != 1 && i != 0)
                {
                    if ((CurrentData.TotalTime - LiveShowCacheData.ListInteractiontData[i - 1].TotalTime).TotalSeconds > CurrentData.TotalTime.Second)
                    {
                        TimeLabel.Height = 15;
                        // If Ftime contains a dash, the value presumably includes a date part, and
                        // month/day is added in front of the hour and minute.
                        if (CurrentData.Ftime.Contains("-"))
                        {
                            TimeLabel.Text = CurrentData.TotalTime.Month.ToString("00") + "/" + CurrentData.TotalTime.Day.ToString("00") + " " + CurrentData.TotalTime.Hour.ToString("00") + ":" + CurrentData.TotalTime.Minute.ToString("00");
                        }
                        else
                        {
                            TimeLabel.Text = CurrentData.TotalTime.Hour.ToString("00") + ":" + CurrentData.TotalTime.Minute.ToString("00");
                        }
                    }
                }
                // The first record compares itself with the second record instead, using the
                // second record's seconds component as the threshold.
                if (i == 0)
                {
                    if ((LiveShowCacheData.ListInteractiontData[1].TotalTime - CurrentData.TotalTime).TotalSeconds > LiveShowCacheData.ListInteractiontData[1].TotalTime.Second)
                    {
                        TimeLabel.Height = 15;
                        if (CurrentData.Ftime.Contains("-"))
                        {
                            TimeLabel.Text = CurrentData.TotalTime.Month.ToString("00") + "/" + CurrentData.TotalTime.Day.ToString("00") + " " + CurrentData.TotalTime.Hour.ToString("00") + ":" + CurrentData.TotalTime.Minute.ToString("00");
                        }
                        else
                        {
                            TimeLabel.Text = CurrentData.TotalTime.Hour.ToString("00") + ":" + CurrentData.TotalTime.Minute.ToString("00");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here, such as an index outside either list, is shown in a message
                // box instead of being thrown.
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #region 构建页面

        /// <summary>
        /// 初始化普通互动显示
        /// </summary>
        private void InitializeNormalGrid()
        {
            //设置头像框属性
            DockPanel.SetDock(RoundBorder, Dock.Top);
            // The empty Label after RoundBorder fills the rest of the dock, so the avatar stays at
            // the top.
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(0, 7, 2, 0);
            // Four auto-height rows hold time, nickname, chat text and image. The first column is
            // set to a star width so it takes the remaining space.
            Helpers.LoopAction(4, () => { LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(2, () => { LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            //设置控件对应的层数，高的显示在前面
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);

            // The avatar and the text column sit side by side below the time label, which spans
            // both columns. backborder is added last with ZIndex 0 and uses the same starting cell
            // as ChatText with one larger span value, so it lies behind both the chat text and the
            // image slot.
            LayoutGrid.AddElement(AvatarDock, 0, 1, 1, 3);
            LayoutGrid.AddElement(TimeLabel, 0, 0, 2, 1);
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);
            Panel.SetZIndex(backborder, 0);
            LayoutGrid.AddElement(backborder, 1, 2, 1, 2);

        }

        /// <summary>
        /// 初始化@响应互动显示
        /// </summary>
        private void InitAtResponseGrid()
        {
            DockPanel.SetDock(RoundBorder, Dock.Top);
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(0, 7, 2, 0);
            // A fifth row is added for the quoted @ block, which is placed below the image.
            Helpers.LoopAction(5, () => { LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(2, () => { LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            //设置控件对应的层数，高的显示在前面
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);
            Panel.SetZIndex(AtGrid, 1);

            LayoutGrid.AddElement(TimeLabel, 0, 0, 2, 1);
            LayoutGrid.AddElement(AvatarDock, 0, 1, 1, 2);
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);
            // InitializedAtGrid also resets LayoutGrid's first column to a 5-star width, replacing
            // the 50-star width set just above.
            InitializedAtGrid();
            LayoutGrid.AddElement(AtGrid, 1, 4, 1, 1);
            Panel.SetZIndex(backborder, 0);
            // Here the bubble spans three rows, covering the chat text, the image and the @ block.
            LayoutGrid.AddElement(backborder, 1, 2, 1, 3);

        }

        /// <summary>
        /// 初始化自己的响应互动显示
        /// </summary>
        public void InitAtMineGrid()
        {
            // Own messages mirror the normal layout. The avatar moves to the third column, the
            // nickname is right-aligned, the middle column takes the star width, and the text is
            // white on the blue bubble.
            LayoutGrid.Margin = new Thickness(8, 2, 2, 2);
            ChatText.Foreground = Brushes.White;
            //设置头像框属性
            DockPanel.SetDock(RoundBorder, Dock.Top);
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(2, 7, 0, 0);
            // Three columns are created so the avatar can sit to the right of the text column.
            Helpers.LoopAction(4, () => { LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(3, () => { LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            LayoutGrid.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
            NickLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
            //设置控件对应的层数，高的显示在前面
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);

            LayoutGrid.AddElement(TimeLabel, 1, 0, 2, 1);
            LayoutGrid.AddElement(AvatarDock, 2, 1, 1, 2);
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);

            Panel.SetZIndex(backborder, 0);
            backborder.Background = LiveShowCacheData.blue_brush2;
            LayoutGrid.AddElement(backborder, 1, 2, 1, 2);
        }

        /// <summary>
        /// Builds the yellow warning bubble: the chat text on top, then a row of one or two
        /// underlined link labels whose text and click action depend on WaringMessageType. Types
        /// not handled by the switch leave both labels without text.
        /// </summary>
        private void InitializedMessagePanel()
        {
            DockPanel MessageDockPanel = new DockPanel();
            WaringMsgBorder.Child = MessageDockPanel;
            WaringMsgBorder.HorizontalAlignment = HorizontalAlignment.Left;
            WaringMsgBorder.Background = LiveShowCacheData.yellow_brush;
            ChatText.Foreground = Brushes.Black;

            LeftUnderLineLabel.Foreground = LiveShowCacheData.blue_brush;
            RightUnderLineLabel.Foreground = LiveShowCacheData.blue_brush;
            LeftUnderLineLabel.Margin = new Thickness(4, 0, 0, 0);
            RightUnderLineLabel.Margin = new Thickness(4, 0, 0, 0);
            //动态更改宽度解决显示的问题
            ChatText.Width = 200;
            MessageDockPanel.Children.Add(ChatText);
            DockPanel.SetDock(ChatText, Dock.Top);
            DockPanel H_UnderLineDockPanel = new DockPanel();
            H_UnderLineDockPanel.Children.Add(LeftUnderLineLabel);
            H_UnderLineDockPanel.Children.Add(RightUnderLineLabel);


            DockPanel.SetDock(LeftUnderLineLabel, Dock.Left);
            DockPanel.SetDock(RightUnderLineLabel, Dock.Left);
            DockPanel.SetDock(H_UnderLineDockPanel, Dock.Top);
            MessageDockPanel.Children.Add(H_UnderLineDockPanel);


            switch (CurrentData.WaringMessageType)
            {
                case WaringType.T1:
                    {
                        LeftUnderLineLabel.Text = "免费注册";
                        RightUnderLineLabel.Text = "立即登录";
                        // The left link triggers the login action. The right link asks for
                        // confirmation and, on yes, restarts the application and shuts down the
                        // current instance.
                        LeftUnderLineLabel.MouseDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => { LiveShowCacheData.now_login(); };
                        RightUnderLineLabel.MouseDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) =>
                        {
                            NotifyBox Prompt_dialog = new NotifyBox()
                            {
                                Mode = NotifyType.Yes_No,
                                MessageContent = { Text = "是否立即重启客户端！" },
                                MessageTitle = { Content = "提示！" }
                            };
                            Prompt_dialog.LeftButton.Content = "是";
                            Prompt_dialog.RightButton.Content = "否";
                            var image = LiveShowCacheData.GetResImage("res/warning_normal.png");
                            Prompt_dialog.ImageLabel.Content = image;
                            var Prompt_window = Prompt_dialog.MakeNotifyWindow(Prompt_dialog, 250, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
                            var value_return = Prompt_window.ShowDialog();
                            // This runs only after ShowDialog has returned, once the dialog is
                            // already closed.
                            Prompt_window.ShowInTaskbar = false;
                            if (value_return == true)
                            {
                                Prompt_window.Close();
                                // System.Windows.Forms.Application.Restart starts a new process,
                                // and Shutdown then ends this WPF application.
                                System.Windows.Forms.Application.Restart();
                                Application.Current.Shutdown();
                            }
                            else
                            {
                                Prompt_window.Close();
                            }
                        };
                        break;
                    }
                case WaringType.T2:
                    {
                        LeftUnderLineLabel.Text = "立即关注";
                        // The follow action runs only if some other code has assigned
                        // command_delegate_class.followed_anchor. Otherwise the click does
                        // nothing.
                        LeftUnderLineLabel.MouseDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => { if (command_delegate_class.followed_anchor != null) { command_delegate_class.followed_anchor(); } };
                        RightUnderLineLabel.Visibility = Visibility.Collapsed;
                        break;
                    }
                case WaringType.T4:
                    {
                        LeftUnderLineLabel.Text = "立即绑定";
                        // Opens a registration page in the browser. This type has just one link,
                        // so the right label is collapsed.
                        LeftUnderLineLabel.MouseDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) => { ExplorerHelper.OpenHttp("http://passport.example/register/active"); };
                        RightUnderLineLabel.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }

        /// <summary>
        /// 初始化@互动Grid
        /// </summary>
        private void InitializedAtGrid()
        {
            //初始化@互动Grid布局模式
            Helpers.LoopAction(2, () => { AtGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            Helpers.LoopAction(2, () => { AtGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });
            // This changes LayoutGrid, not AtGrid, and gives the outer first column a 5-star
            // width.
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(5, GridUnitType.Star);
            AtBorder.Margin = new Thickness(3, 7, 0, 7);
            AtGrid.AddElement(AtBorder, 0, 0, 1, 2);
            AtGrid.AddElement(AtTextBlock, 1, 0, 1, 1);
            AtGrid.AddElement(AtImageLabel, 1, 1, 1, 1);
        }
        #endregion
    }
}
