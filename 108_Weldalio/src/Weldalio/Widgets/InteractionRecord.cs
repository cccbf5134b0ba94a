/*
 * Renders one chat entry of the live-show interaction list as a WPF user control, with four
 * layouts: other users' messages, reply messages that quote an earlier message, the signed-in
 * user's own messages, and yellow notice boxes with clickable links. Assigning CurrentData picks
 * the mode, and setting Mode builds that layout into the shared LayoutGrid or WaringMsgBorder.
 * UpdateUI then fills the chat text, nickname, avatar and images, and ShowTimeLabel may reveal a
 * time stamp. The time stamp compares this entry with its neighbour in
 * LiveShowCacheData.ListInteractiontData, found by this control's index in
 * LiveShowCacheData.ListInteractionRecord. Clicking a message image opens it larger in a modal
 * viewer window.
 */
using InteractionRecordMode = Module.LiveShow.InteractionRecordMode;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.Apm;


using WaringType = Module.LiveShow.WaringType;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 互动下方的如下窗口
    /// </summary>
    public class InteractionRecord : UserControl
    {

        #region 变量
        //窗口布局部分声明
        Grid LayoutGrid;                //整体布局
        /// <summary>
        /// Starts with Height 0 so it takes no space; only ShowTimeLabel gives it height 15 when a
        /// time stamp should appear.
        /// </summary>
        TextBlock TimeLabel;            //时间
        Label NickLabel;                //昵称
        TextBlock ChatText;             //聊天内容
        /// <summary>
        /// Holds an empty InteractionData until CurrentData is assigned, so the getter never
        /// returns null before then.
        /// </summary>
        InteractionData _CurrentData;   //当前数据 
        /// <summary>
        /// Backing field for Mode; it stays at the enum default until the Mode setter runs.
        /// </summary>
        InteractionRecordMode _Mode;    //当前模式
        Grid AtGrid;                    //AT窗口布局
        Border AtBorder;                //边框布局
        TextBlock AtTextBlock;          //AT后面的聊天窗口
        /// <summary>
        /// Its Tag holds the quoted image URL, which ShowPictureWindow reads when the image is
        /// clicked.
        /// </summary>
        Label AtImageLabel;             //AT后面的图片布局
        /// <summary>
        /// Its Tag holds the message image URL that UpdateUI stores and ShowPictureWindow reads.
        /// </summary>
        Label ImageLabel;               //图片窗口
        TextBlock RightUnderLineLabel;   //下划线窗口
        TextBlock LeftUnderLineLabel;    //左侧下划线窗口
        /// <summary>
        /// Used as the whole control content in Message mode, in place of LayoutGrid.
        /// </summary>
        Border WaringMsgBorder;         //警告消息border
        #endregion
        #region 建立UI界面 
        /// <summary>
        /// Clipped to a circle of radius 12 centred at (12,12), which exactly fills its 24 by 24
        /// size and so gives a round avatar.
        /// </summary>
        Border RoundBorder;             //放头像的Border
        DockPanel AvatarDock;
        Border backborder;              //背景
        public InteractionRecord()
        {
            #region 变量初始化

            LayoutGrid = new Grid() { Margin = new Thickness(2, 4, 8, 4) };

            TimeLabel = new TextBlock()
            {
                Foreground = Brushes.Gray,
                FontSize = 12,
                Height = 0,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center

            };
            NickLabel = new Label()
            {
                FontSize = 12,
                Foreground = Brushes.Gray,
                Width = 185
            };
            ChatText = new TextBlock()
            {
                Margin = new Thickness(4),
                Width = 177,
                TextWrapping = TextWrapping.Wrap,
            };
            // Non-null default, so CurrentData can be read before any data is set.
            _CurrentData = new InteractionData();

            AtGrid = new Grid();
            AtBorder = new Border() { Width = 3 };
            AtTextBlock = new TextBlock()
            {
                Margin = new Thickness(4),
                Width = 171,
                TextWrapping = TextWrapping.WrapWithOverflow,
            };
            AtImageLabel = new Label()
            {
                Visibility = Visibility.Collapsed,
                Background = Brushes.Transparent,
            };
            ImageLabel = new Label()
            {
                Visibility = Visibility.Collapsed,
            };

            RightUnderLineLabel = new TextBlock()
            {
                TextDecorations = TextDecorations.Underline,
            };

            LeftUnderLineLabel = new TextBlock()
            {
                TextDecorations = TextDecorations.Underline,
            };

            WaringMsgBorder = new Border()
            {
                Width = 207,
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(5, 3, 0, 3),
            };

            RoundBorder = new Border()
            {
                Height = 24,
                Width = 24,
                Clip = new EllipseGeometry(new Point(12, 12), 12, 12)
            };
            AvatarDock = new DockPanel();

            // Backdrop for the chat text and image cells; the layout methods give it ZIndex 0 so
            // it paints behind them.
            backborder = new Border() { CornerRadius = new CornerRadius(5) };

            #endregion
            // Default avatar, shown until UpdateUI finds a non-empty Data.Avatar.
            RoundBorder.Child = LiveShowCacheData.GetResImage("res/user_avatar.png");
            (ChatText).SetForegroundKey(BrushKeys.C2);
            (backborder).SetBackgroundKey(BrushKeys.F3);
            (AtTextBlock).SetForegroundKey(BrushKeys.C2);
            AtBorder.Background = LiveShowCacheData.blue_brush;
            AtImageLabel.MouseEnter += (sender, e) =>
            {
                // Only sets the cursor used while the pointer is over the label, so the hand shows
                // only while hovering the image.
                AtImageLabel.Cursor = Cursors.Hand;
            };
            ImageLabel.MouseEnter += (sender, e) =>
            {
                ImageLabel.Cursor = Cursors.Hand;

            };
            ImageLabel.MouseLeftButtonDown += (sender, e) =>
            {
                // Opens the larger view for the URL stored in ImageLabel.Tag; with no Tag the
                // viewer opens empty.
                ShowPictureWindow(ImageLabel);
            };
            AtImageLabel.MouseLeftButtonDown += (sender, e) =>
            {
                // Same viewer for the quoted message image, read from AtImageLabel.Tag.
                ShowPictureWindow(AtImageLabel);
            };
        }

        //显示图片大图
        private void ShowPictureWindow(Label Lab)
        {
            // Any failure while building or showing the viewer goes to the APM report in the catch
            // below and is not rethrown.
            try
            {
                Label picture_label = new Label() { Margin = new Thickness(8) };
                // Stays a blank Image if no branch below replaces it, so the viewer then shows
                // nothing.
                Image imge = new Image();
                if (Lab.Tag != null)
                {
                    string Uri = Lab.Tag.ToString();
                    // Strips a "_small" suffix before the extension so the larger image loads:
                    // "pic/a_small.jpg" has num at the '.', the six characters before it are
                    // "_small", and the result is "pic/a" + ".jpg" = "pic/a.jpg".
                    if (Uri.Contains("small"))
                    {
                        try
                        {
                            // With no dot, or fewer than six characters before it, the Substring
                            // call throws and the catch loads the URL unchanged.
                            var num = Uri.LastIndexOf(".");
                            if (Uri.Substring(num - 6, 6) == "_small")
                            {
                                string substrtag = Uri.Substring(0, num - 6);
                                string endtag = Uri.Substring(num, Uri.Length - num);
                                Uri = substrtag + endtag;
                                imge = LiveShowCacheData.get_image(Uri);
                            }
                        }
                        catch
                        {
                            // Fallback for a URL too short for the suffix check: loads it as
                            // given.
                            imge = LiveShowCacheData.get_image(Uri);
                        }
                    }
                    else
                    {
                        imge = LiveShowCacheData.get_image(Uri);
                    }
                    if (imge != null)
                    {
                        // Snaps the image to whole device pixels so the enlarged picture renders
                        // sharp.
                        imge.UseLayoutRounding = true;
                    }
                    picture_label.Content = imge;
                }
                // Owned by the main window and shown with ShowDialog below, so the viewer stays
                // above the main window and blocks it until closed.
                Weldalio.UI.Controls.WeldalioWindow module_window = new Weldalio.UI.Controls.WeldalioWindow(true, false) { Content = picture_label };

                module_window.EnableEscapeQuit();
                module_window.Owner = Application.Current.MainWindow;
                module_window.Width = 780;
                module_window.Height = 550;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                // Title text and button visibility are applied when the window has loaded.
                module_window.Loaded += (sender1, e1) =>
                {
                    module_window.SetTitleContent("图片查看器");
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    module_window.ResizeMode = ResizeMode.CanResize;
                };
                // Blocks here until the viewer closes.
                module_window.ShowDialog();

            }
            catch (Exception ex)
            {
                // Reports the failure with the widget and action names so it can be found in APM
                // statistics.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "InteractionRecord", Business = "ShowPictureWindow" }, ex);

            }
        }
        #endregion

        #region 设置当前数据包
        /// <summary>
        /// Setting this is the control's entry point: it picks a Mode from the data, which builds
        /// the layout, and then fills that layout with UpdateUI.
        /// </summary>
        public InteractionData CurrentData
        {
            get { return _CurrentData; }
            set
            {
                // Stored before Mode is set because the Message layout reads
                // CurrentData.WaringMessageType, and ShowTimeLabel later reads _CurrentData.
                _CurrentData = value;
                // A non-null IsWaringMessage only matters when it equals "true"; any other value
                // falls through to the same checks as the branch for null.
                if (value.IsWaringMessage != null)
                {
                    if (value.IsWaringMessage == "true")
                    {
                        Mode = InteractionRecordMode.Message;
                    }
                    else if (value.UserID == Weldalio.Sdk.NewProtocol.CurrentToken.Info.UserID.ToString())
                    {
                        // Own messages are found by comparing the sender's UserID with the
                        // signed-in user's ID as a string.
                        Mode = InteractionRecordMode.Mine;

                    }
                    else if (value.AtContent == null && value.AtPid == null)
                    {
                        // Plain message: neither a quoted text nor a quoted id is present.
                        Mode = InteractionRecordMode.Normal;
                    }
                    else if (value.AtContent != null && value.AtContent.Length != 0 && value.AtNickname != null && value.AtPid != null)
                    {
                        // Reply mode needs non-empty quoted text plus a quoted nickname and id; if
                        // no branch matches, Mode is not set and no layout is built, though
                        // UpdateUI still runs.
                        Mode = InteractionRecordMode.AtResponse;

                    }
                }

                else if (value.UserID == Weldalio.Sdk.NewProtocol.CurrentToken.Info.UserID.ToString())
                {
                    Mode = InteractionRecordMode.Mine;

                }
                else if (value.AtContent == null && value.AtPid == null)
                {
                    Mode = InteractionRecordMode.Normal;
                }
                else if (value.AtContent != null && value.AtContent.Length != 0 && value.AtNickname != null && value.AtPid != null)
                {
                    Mode = InteractionRecordMode.AtResponse;

                }



                // Runs after Mode so the labels it fills are already placed in the chosen layout.
                UpdateUI(_CurrentData);

            }
        }
        #endregion

        #region  设置当前模式
        /// <summary>
        /// Each mode builds its layout and then replaces the control content with it; Message mode
        /// shows WaringMsgBorder, the others show LayoutGrid.
        /// </summary>
        public InteractionRecordMode Mode
        {
            get
            {
                return _Mode;

            }
            set
            {
                _Mode = value;
                // The layout methods append rows, columns and children to the same LayoutGrid
                // fields each time they run.
                if (value == InteractionRecordMode.Normal)
                {
                    InitializeNormalGrid();
                    this.Content = LayoutGrid;
                }
                else if (value == InteractionRecordMode.AtResponse)
                {
                    InitAtResponseGrid();
                    this.Content = LayoutGrid;
                }
                else if (value == InteractionRecordMode.Mine)
                {
                    InitAtMineGrid();
                    this.Content = LayoutGrid;

                }
                else if (value == InteractionRecordMode.Message)
                {
                    InitializedMessagePanel();
                    this.Content = WaringMsgBorder;
                }
            }
        }

        #endregion

        #region 更新UI
        /// <summary>
        /// Fills the controls from Data; fields that are null or empty are skipped and the controls
        /// keep their defaults.
        /// </summary>
        private void UpdateUI(InteractionData Data)//更新UI
        {
            if (Data.Content != null)
            {
                try
                {
                    // The shared ImgAndCodeList is cleared before each parse, so matches from an
                    // earlier message are not carried into this one.
                    LiveShowCacheData.ImgAndCodeList.Clear();
                    // The text passes through four matchers in a fixed order: codes, images, HTTP
                    // URLs, then topics; ReplaceExpression renders the result into ChatText.
                    string withcode = LiveShowCacheData.MatchRegexCode(Data.Content);
                    string withfimg = LiveShowCacheData.MatchRegexImg(withcode);
                    string withFuliurl = LiveShowCacheData.MatchHttpUrl(withfimg);
                    string withTopic = LiveShowCacheData.MatchRegexTopic(withFuliurl);
                    LiveShowCacheData.ReplaceExpression(ChatText, withTopic);
                    // Anchor messages get the Red3 background in place of the default F3.
                    if (Data.IsAnchor)
                    {
                        (backborder).SetBackgroundKey(BrushKeys.Red3);
                    }
                }
                catch
                {
                    // If any matcher or the render throws, a fixed error notice is shown in place
                    // of the message text.
                    ChatText.Text = "此信息有异常！";

                }
            }

            // A null nickname is shown as an empty label.
            NickLabel.Content = Data.NickName == null ? "" : Data.NickName;

            if (Data.Avatar != null && Data.Avatar.Length != 0)
            {
                // A non-empty avatar URL replaces the default avatar image.
                RoundBorder.Child = LiveShowCacheData.get_Fill_image(Data.Avatar);
            }
            if (Data.Img != null && Data.Img.Length != 0)
            {
                // The image label starts collapsed; it is shown at 174 by 110 only when the
                // message carries an image.
                ImageLabel.Visibility = Visibility.Visible;
                ImageLabel.Width = 174;
                ImageLabel.Height = 110;
                ImageLabel.Margin = new Thickness(5, 5, 5, 5);
                ImageLabel.Content = LiveShowCacheData.get_image(Data.Img);
                // The URL is stored in Tag for the click-to-enlarge viewer.
                ImageLabel.Tag = Data.Img;
            }
            // A time stamp is considered only when the entry has a time, a real TotalTime (not
            // DateTime.MinValue), an Ftime string, and IsCommit is not "true".
            if (Data.Time != null && Data.TotalTime != DateTime.MinValue&&Data.Ftime!=null&&Data.IsCommit!="true")
            {
                ShowTimeLabel();
            }
            if (Data.AtNickname != null && Data.AtContent != null)
            {
                // Quoted text is rendered as "nickname：content" and goes through the same four
                // matchers as the main text.
                string atmsg = Data.AtNickname + "：" + Data.AtContent;
                try
                {
                    // Cleared again so the quoted text is not parsed with leftovers from the main
                    // message.
                    LiveShowCacheData.ImgAndCodeList.Clear();
                    string withfcode = LiveShowCacheData.MatchRegexCode(atmsg);
                    string withfimg = LiveShowCacheData.MatchRegexImg(withfcode);
                    string withFuliurl = LiveShowCacheData.MatchHttpUrl(withfimg);
                    string withTopic = LiveShowCacheData.MatchRegexTopic(withFuliurl);
                    LiveShowCacheData.ReplaceExpression(AtTextBlock, withTopic);

                }
                catch
                {
                    AtTextBlock.Text = "此信息有异常！";

                }

            }
            // Unlike Img above, any non-null AtImg, even an empty one, makes the quoted image
            // visible.
            if (Data.AtImg != null)
            {
                AtImageLabel.Visibility = Visibility.Visible;
                AtImageLabel.Width = 168;
                AtImageLabel.Height = 100;
                AtImageLabel.Margin = new Thickness(5, 5, 5, 5);
                AtImageLabel.Content = LiveShowCacheData.get_image(Data.AtImg);
                AtImageLabel.Tag = Data.AtImg;
            }
        }
        #endregion

        #region 计算时间
        /// <summary>
        /// 显示并计算时间 
        /// </summary>
        private void ShowTimeLabel()
        {
            // Errors are reported to APM and also shown in a message box.
            try
            {
                // Finds this control's position, and reads the data at the same index of
                // ListInteractiontData, so both lists must be in the same order.
                int i = LiveShowCacheData.ListInteractionRecord.IndexOf(this);//先获取当前下标


                // With only one entry there is no neighbour to compare against, so no time stamp
                // is shown.
                if (LiveShowCacheData.ListInteractionRecord.Count == 1)//第一次请求判断
                {
                    return;//必须不显示
                }
                else if (i == 0 && LiveShowCacheData.ListInteractiontData[1].TotalTime == DateTime.MinValue)//每次添加第二行窗口
                {
                    // The first entry does not compare against a second entry whose TotalTime is
                    // still DateTime.MinValue.
                    return;
                }


                //>0总时间判断    
                if (LiveShowCacheData.ListInteractionRecord.Count != 1 && i != 0)
                {
                    {
                        // Shows the time when the previous entry lies before the start of this
                        // entry's minute: at 10:05:20 after 10:04:50 the gap is 30 s > 20, so it
                        // shows; after 10:05:05 the gap is 15 s < 20, so it stays hidden.
                        if (_CurrentData.TotalTime.Subtract(LiveShowCacheData.ListInteractiontData[i - 1].TotalTime).TotalSeconds > _CurrentData.TotalTime.Second)
                        {

                            // Height 15 makes the label visible; it was 0 until now.
                            TimeLabel.Height = 15;
                            // When Ftime contains "-", the stamp has the form "MM/dd HH:mm", for
                            // example "03/07 09:05"; otherwise only "HH:mm".
                            if (_CurrentData.Ftime.Contains("-"))
                                TimeLabel.Text = _CurrentData.TotalTime.Month.ToString("00") + "/" + _CurrentData.TotalTime.Day.ToString("00") + " " + _CurrentData.TotalTime.Hour.ToString("00") + ":" + _CurrentData.TotalTime.Minute.ToString("00");
                            else TimeLabel.Text = _CurrentData.TotalTime.Hour.ToString("00") + ":" + _CurrentData.TotalTime.Minute.ToString("00");
                        }
                    }

                }
                //==0总时间判断
                if (i == 0)
                {
                    // The first entry uses the same minute rule in reverse, against the entry
                    // after it: it gets a stamp when the second entry falls in a later minute.
                    if (LiveShowCacheData.ListInteractiontData[1].TotalTime.Subtract(_CurrentData.TotalTime).TotalSeconds > LiveShowCacheData.ListInteractiontData[1].TotalTime.Second)
                    {

                        TimeLabel.Height = 15;
                        if (_CurrentData.Ftime.Contains("-"))
                            TimeLabel.Text = _CurrentData.TotalTime.Month.ToString("00") + "/" + _CurrentData.TotalTime.Day.ToString("00") + " " + _CurrentData.TotalTime.Hour.ToString("00") + ":" + _CurrentData.TotalTime.Minute.ToString("00");
                        else TimeLabel.Text = _CurrentData.TotalTime.Hour.ToString("00") + ":" + _CurrentData.TotalTime.Minute.ToString("00");

                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "InteractionRecord", Business = "ShowTimeLabel" }, ex);
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion
        #region 初始化界面

        #region 通常模式下
        /// <summary>
        /// Layout for other users' messages: avatar beside the nickname, chat text and image, with
        /// the time label in a row of its own.
        /// </summary>
        private void InitializeNormalGrid()
        {

            //头像
            DockPanel.SetDock(RoundBorder, Dock.Top);
            // The empty label added after it is the DockPanel's last child and fills the remaining
            // space, so the 24 by 24 avatar stays docked at the top.
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(0, 7, 2, 0);

            // Four auto-height rows and two auto-width columns are added; column 0 is then
            // switched to a star width.
            Helpers.LoopAction(4, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });
            Helpers.LoopAction(2, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            });
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            // Text and image are raised to ZIndex 1 so the backborder, at ZIndex 0 in the same
            // cells, paints behind them.
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);



            LayoutGrid.AddElement(AvatarDock, 0, 1, 1, 3);        //头像
            LayoutGrid.AddElement(TimeLabel, 0, 0, 2, 1);          //时间
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);          //昵称
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);           //聊天内容
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);         //图片

            Panel.SetZIndex(backborder, 0);
            LayoutGrid.AddElement(backborder, 1, 2, 1, 2);        //背景
        }
        #endregion
        #region AT回复模式
        /// <summary>
        /// Same as the normal layout plus a fifth row holding AtGrid, the quoted message block.
        /// </summary>
        private void InitAtResponseGrid()
        {

            //头像
            DockPanel.SetDock(RoundBorder, Dock.Top);
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(0, 7, 2, 0);
            Helpers.LoopAction(5, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });
            Helpers.LoopAction(2, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            });
            // InitializedAtGrid, called below, sets column 0 again to 5 star, and that later value
            // is the one that stays.
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);
            Panel.SetZIndex(AtGrid, 1);

            LayoutGrid.AddElement(TimeLabel, 0, 0, 2, 1);          //时间
            LayoutGrid.AddElement(AvatarDock, 0, 1, 1, 2);         //头像
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);          //昵称
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);           //聊天内容
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);         //图片
            // Built before it is placed, so its rows, columns and children exist when AtGrid joins
            // LayoutGrid.
            InitializedAtGrid();
            LayoutGrid.AddElement(AtGrid, 1, 4, 1, 1);            //AT内容
            Panel.SetZIndex(backborder, 0);
            // This background covers three rows here, one more than in the normal layout, so it
            // also sits behind the quoted block.
            LayoutGrid.AddElement(backborder, 1, 2, 1, 3);     //背景


        }
        #endregion

        #region 我发布的内容布局
        /// <summary>
        /// Layout for the signed-in user's own messages: three columns with the star column in the
        /// middle, right-aligned nickname, white text on blue_brush2.
        /// </summary>
        public void InitAtMineGrid()
        {

            // Its margins are mirrored from the constructor's (2,4,8,4) layout.
            LayoutGrid.Margin = new Thickness(8, 2, 2, 2);

            //头像
            ChatText.Foreground = Brushes.White;
            DockPanel.SetDock(RoundBorder, Dock.Top);
            AvatarDock.Children.Add(RoundBorder);
            AvatarDock.Children.Add(new Label());
            RoundBorder.Margin = new Thickness(2, 7, 0, 0);

            Helpers.LoopAction(4, () =>
            {
                LayoutGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });
            Helpers.LoopAction(3, () =>
            {
                LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            });
            // Here the middle column, not the first, takes the star width, which puts the avatar
            // in a different column than in the other layouts.
            LayoutGrid.ColumnDefinitions[1].Width = new GridLength(50, GridUnitType.Star);
            NickLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
            Panel.SetZIndex(ChatText, 1);
            Panel.SetZIndex(ImageLabel, 1);

            LayoutGrid.AddElement(TimeLabel, 1, 0, 2, 1);         //时间
            LayoutGrid.AddElement(AvatarDock, 2, 1, 1, 2);        //头像
            LayoutGrid.AddElement(NickLabel, 1, 1, 1, 1);          //昵称
            LayoutGrid.AddElement(ChatText, 1, 2, 1, 1);            //聊天内容
            LayoutGrid.AddElement(ImageLabel, 1, 3, 1, 1);          //图片
            Panel.SetZIndex(backborder, 0);
            // Set directly, unlike the brush keys used in the constructor and in UpdateUI.
            backborder.Background = LiveShowCacheData.blue_brush2;
            LayoutGrid.AddElement(backborder, 1, 2, 1, 2);      //背景

        }
        #endregion

        #region 初始化消息标签
        /// <summary>
        /// Moves ChatText into the yellow notice box, adds a row of two underlined link labels
        /// under it, and wires the links by WaringMessageType.
        /// </summary>
        private void InitializedMessagePanel()
        {
            DockPanel dp = new DockPanel();
            // The border's child is replaced with a new DockPanel on every call.
            WaringMsgBorder.Child = dp;
            // Left alignment keeps the border at its 207 width instead of stretching it.
            WaringMsgBorder.HorizontalAlignment = HorizontalAlignment.Left;
            WaringMsgBorder.Background = LiveShowCacheData.yellow_brush;
            ChatText.Foreground = Brushes.Black;
            LeftUnderLineLabel.Foreground = LiveShowCacheData.blue_brush;
            RightUnderLineLabel.Foreground = LiveShowCacheData.blue_brush;

            LeftUnderLineLabel.Margin = new Thickness(4, 0, 0, 0);
            RightUnderLineLabel.Margin = new Thickness(4, 0, 0, 0);
            // Wider than the 177 used in the chat layouts, to fit the 207-wide notice border.
            ChatText.Width = 200;
            dp.Children.Add(ChatText);
            DockPanel.SetDock(ChatText, Dock.Top);
            DockPanel dpins = new DockPanel();
            dpins.Children.Add(LeftUnderLineLabel);
            dpins.Children.Add(RightUnderLineLabel);

            DockPanel.SetDock(LeftUnderLineLabel, Dock.Left);
            // Both links dock left, so they sit side by side in order, with the 4 px left margins
            // between them.
            DockPanel.SetDock(RightUnderLineLabel, Dock.Left);
            DockPanel.SetDock(dpins, Dock.Top);

            dp.Children.Add(dpins);

            // Handlers are attached with +=, so running this again on the same labels adds another
            // handler each time; any type other than the three below leaves both links empty with
            // no handler.
            switch (CurrentData.WaringMessageType)
            {
                case WaringType.T1://T1游客态下的关注
                    {
                        LeftUnderLineLabel.Text = "免费注册";
                        RightUnderLineLabel.Text = "立即登录";
                        LeftUnderLineLabel.MouseDown += (sender, e) =>
                        {
                            // "Register" link: starts the login flow.
                            LiveShowCacheData.now_login();
                        };

                        RightUnderLineLabel.MouseDown += (sender, e) =>
                        {
                            // "Log in now" link: asks in a Yes/No box whether to restart the
                            // client.
                            NotifyBox mb = new NotifyBox();
                            mb.Mode = NotifyType.YesNo;
                            mb.MessageContent.Text = "是否立即重启客户端！";
                            mb.MessageTitle.Content = "提示！";
                            mb.LeftButton.Content = "是";
                            mb.RightButton.Content = "否";
                            Image img = LiveShowCacheData.GetResImage("res/warning_normal.png");
                            mb.ImageLabel.Content = img;
                            var messagebox = mb.MakeNotifyWindow(mb, 250, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
                            // Only an explicit true result counts as yes; false or null (window
                            // closed) is treated as no.
                            bool? bol = messagebox.ShowDialog();

                            messagebox.ShowInTaskbar = false;
                            if (bol != null && bol.Value == true)
                            {
                                messagebox.Close();
                                // Restart starts a new instance of the program, and Shutdown then
                                // ends this WPF application.
                                System.Windows.Forms.Application.Restart();
                                Application.Current.Shutdown();

                            }
                            else
                            {
                                messagebox.Close();
                            }


                        };
                        break;
                    }
                case WaringType.T2://关注
                    {
                        LeftUnderLineLabel.Text = "立即关注";
                        {
                            LeftUnderLineLabel.MouseDown += (sender, e) =>
                            {
                                // The follow action runs only when that delegate has been set;
                                // otherwise the click does nothing.
                                if (command_delegate_class.followed_anchor != null)
                                {
                                    command_delegate_class.followed_anchor();
                                }

                            };
                        }
                        // Only one link is used for following, so the second is collapsed.
                        RightUnderLineLabel.Visibility = Visibility.Collapsed;
                        break;
                    }
                case WaringType.T4://提问
                    {
                        LeftUnderLineLabel.Text = "立即绑定";
                        LeftUnderLineLabel.MouseDown += (sender, e) =>
                        {
                            // Opens the account binding page in the browser.
                            ExplorerHelper.OpenHttp("http://account.example/register/active");
                        };
                        RightUnderLineLabel.Visibility = Visibility.Collapsed;
                        break;
                    }

            }


        }
        #endregion

        #region AT人的窗口
        /// <summary>
        /// Builds the quoted message block: a thin blue bar beside the quoted text, with the quoted
        /// image next to that text.
        /// </summary>
        private void InitializedAtGrid()
        {
            // Two auto rows and two auto columns are enough for the bar, text and image.
            Helpers.LoopAction(2, () =>
            {
                AtGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });

            Helpers.LoopAction(2, () =>
            {
                AtGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            });
            // Changes LayoutGrid, not AtGrid: in reply mode it replaces the 50-star width set by
            // InitAtResponseGrid for column 0.
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(5, GridUnitType.Star);
            // The vertical margins keep the 3 px bar 7 px short of the block's top and bottom.
            AtBorder.Margin = new Thickness(3, 7, 0, 7);
            AtGrid.AddElement(AtBorder, 0, 0, 1, 2);
            AtGrid.AddElement(AtTextBlock, 1, 0, 1, 1);
            AtGrid.AddElement(AtImageLabel, 1, 1, 1, 1);
        }
        #endregion 
        #endregion
    }

}
