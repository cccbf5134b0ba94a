/*
 * A WPF control that renders one viewpoint record: time, an optional nickname and avatar, the
 * message text, an optional picture thumbnail that opens a larger view when clicked, a quoted
 * reply, and in iWenCai mode a rating tag and a source line. The constructor builds a five-row,
 * two-column grid once from the field elements. Assigning CurrentPointData then fills those
 * elements through UpdateUI. UpdateUI reads is_MulitMode and is_iWenCaiMode to pick its branch, so
 * those flags must be set before the data is assigned. Mode only toggles the quoted-reply panel,
 * and UpdateUI switches it to Response when reply data is present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using Weldalio.UI.Controls;
using ViewpointRecordMode = Module.LiveShow.ViewpointRecordMode;

/// <summary>
/// 盘观记发言记录
/// </summary>

namespace Weldalio.Widgets
{
    public class ViewpointRecord : UserControl
    {
        private ViewpointRecordMode _Mode;
        private Grid LayoutGrid = new Grid();
        private TextBlock TimeLabel = new TextBlock { Text = "" };
        private TextBlock NickNameLabel = new TextBlock { Text = "", MinWidth = 0 };
        /// <summary>
        /// The rating tag stays collapsed unless UpdateiWenCaiUI shows it.
        /// </summary>
        private Border iWenCaiRightBorder = new Border { Visibility = Visibility.Collapsed, CornerRadius = new CornerRadius(4) };
        private Label iWenCaiRightText = new Label { Content = "", MinWidth = 0, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private DockPanel iWenCaiSourcePanel = new DockPanel { Visibility = Visibility.Collapsed, MinHeight=0, MinWidth = 0 };
        private TextBlock iWenCaiSourceText = new TextBlock { Foreground = Brushes.Gray , Text="", MinHeight = 0, MinWidth = 0 };
        private TextBlock TextContent = new TextBlock { Text = "", Width = 196, TextWrapping = TextWrapping.Wrap };
        /// <summary>
        /// Starts as an empty instance, so the getter returns a non-null object even before any
        /// data is assigned.
        /// </summary>
        private ViewPointData _CurrentPointData = new ViewPointData();
        private StackPanel AtPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 4, 0, 0) };
        private StackPanel ContentDock = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(7, 0, 0, 0) };
        private TextBlock AtTextBlock = new TextBlock { Width = 186, FontSize = 12, Text = "", TextWrapping = TextWrapping.Wrap };
        private TextBlock AtNickNameTextBlock = new TextBlock { Width = 186, FontSize = 12, Foreground = Brushes.Gray, Text = "", TextWrapping = TextWrapping.Wrap };
        /// <summary>
        /// In multi mode this field is replaced with the image from get_Fill_image when an avatar
        /// is given. Otherwise the empty 20x20 image stays in the avatar slot.
        /// </summary>
        private Image Img = new Image { Width = 20, Height = 20 };
        /// <summary>
        /// Collapsed until a record has a picture. UpdateUI stores the picture URL in Tag, and
        /// ShowPictureWindow reads it from there.
        /// </summary>
        private Label ImageLabel = new Label { Visibility = Visibility.Collapsed};
        public bool is_MulitMode = false;//多人形式echolive记录，头像_退格
        public bool is_iWenCaiMode = false;//iWenCai记录
        private DockPanel NickAndTimePanel = new DockPanel { Width = 196 };
        /// <summary>
        /// The ellipse clip with centre (10,10) and radius 10 trims the 20x20 avatar to a circle.
        /// </summary>
        private Border RoundBorder = new Border { Margin = new Thickness(0,0,2,0), Height = 20, Width = 20, Clip = new EllipseGeometry(new Point(10d, 10d), 10d, 10d)};
        private Border LineBorder = new Border { Width = 1, BorderThickness = new Thickness(0) };
        /// <summary>
        /// Sits in column 0 across all five grid rows. It holds the clock icon or avatar, followed
        /// by the vertical line.
        /// </summary>
        private DockPanel left_panel = new DockPanel();
        public ViewpointRecord()
        {
            InitializeGridLayout();
            this.Content = LayoutGrid;
            ImageLabel.MouseEnter += delegate (object sender, MouseEventArgs e)
            {
                ImageLabel.Cursor = Cursors.Hand;
            };
            ImageLabel.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                ShowPictureWindow(ImageLabel);
            };
        }
        /// <summary>
        /// Opens a modal viewer for the thumbnail's picture. It first derives the large-image URL
        /// by cutting "_small" from just before the last dot. For example, ".../a_small.jpg" gives
        /// a dot index num, Substring(num-6,6) is "_small", and the result is ".../a" + ".jpg". If
        /// "small" appears elsewhere in the URL, or the dot is too close to the start for
        /// Substring, the original URL is loaded instead. Any other exception is swallowed and no
        /// window appears.
        /// </summary>
        private void ShowPictureWindow(Label Lab)
        {
            try
            {
                var content = new Label { Margin = new Thickness(8) };
                var img = new Image();
                // With a null Tag the viewer still opens, showing only an empty label.
                if (Lab.Tag != null)
                {
                    string img_url = Lab.Tag.ToString();
                    if (img_url.Contains("small"))
                    {
                        try
                        {
                            int num = img_url.LastIndexOf(".");
                            if (img_url.Substring(num-6, 6) == "_small")
                            {
                                string img_url_temp1 = img_url.Substring(0, num-6);
                                string img_url_temp2=img_url.Substring(num, img_url.Length-num);
                                img_url = img_url_temp1 + img_url_temp2;
                                img = LiveShowCacheData.get_image(img_url);//小图片的地址与大图片只差_small
                            }
                            else
                            {
                                img = LiveShowCacheData.get_image(img_url);
                            }
                        }
                        catch
                        {
                             img = LiveShowCacheData.get_image(img_url);
                        }
                    }
                    else
                    {
                        img = LiveShowCacheData.get_image(img_url);
                    }
                    if (img != null)
                    {
                        img.UseLayoutRounding = true;
                    }                    
                    content.Content = img;
                }
                // The viewer is 780x550, owned by the main window and centred on screen. Escape
                // closes it.
                WeldalioWindow module_window = new WeldalioWindow(true,false) { Content = content, Owner = Application.Current.MainWindow, Width=780,Height=550, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen};
                module_window.EnableEscapeQuit();
                module_window.Focus();

                // ShowDialog blocks until the viewer closes, so this Loaded handler must be
                // attached first. It sets the title, hides the minimise and maximise buttons and
                // keeps resizing enabled.
                module_window.Loaded += (sender1, e1) =>
                {
                    module_window.SetTitleContent("图片查看器");                    
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    module_window.ResizeMode = ResizeMode.CanResize;
                };

                module_window.ShowDialog();
            }
            catch (Exception)
            {
            }            
        }
        /// <summary>
        /// Only Normal hides the quoted-reply panel; every other mode value shows it.
        /// </summary>
        public ViewpointRecordMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
                if (value == ViewpointRecordMode.Normal)
                    AtPanel.Visibility = Visibility.Collapsed;
                else
                    AtPanel.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Assigning a record rebuilds the display at once through UpdateUI.
        /// </summary>
        public ViewPointData CurrentPointData
        {
            get
            {
                return _CurrentPointData;
            }
            set
            {
                _CurrentPointData = value;
                UpdateUI(_CurrentPointData);
            }
        }
        /// <summary>
        /// iWenCai layout: shows the rating tag and source line and puts a clock icon and line in
        /// the left column. Ratings are coloured as follows: "中性" uses iwencai_middle, "看多" is red,
        /// and any other text uses iwencai_kankong. With null comments the tag is visible but
        /// empty.
        /// </summary>
        private void UpdateiWenCaiUI(ViewPointData PointData)
        {
            iWenCaiRightBorder.Visibility = Visibility.Visible;
            iWenCaiSourcePanel.Visibility = Visibility.Visible;

            var time_img=new Label{Width=14,Height=15,Margin=new Thickness(0,1,0,0)};
            time_img.Content = new WeldalioIcon("DrawingGroup.Time");
            DockPanel.SetDock(time_img, Dock.Top);
            DockPanel.SetDock(LineBorder, Dock.Top);
            left_panel.Children.Add(time_img);
            left_panel.Children.Add(LineBorder);

            TimeLabel.Text = PointData.Ftime == null ? "" : PointData.Ftime;
            if (PointData.Content != null)
            {
                TextContent.Text = PointData.Content;
            }
            // Docking the tag right, with the blank label added last, pushes the tag to the far
            // edge. The blank label fills the space between the name/time and the tag.
            DockPanel.SetDock(iWenCaiRightBorder, Dock.Right);
            NickAndTimePanel.Children.Add(new Label());//占位
            if (PointData.iWenCaiComments != null)
            {
                iWenCaiRightText.Content = PointData.iWenCaiComments;
                iWenCaiRightText.Padding = new Thickness(9, 0, 9, 1);
                if (PointData.iWenCaiComments.Equals("中性"))
                {
                    iWenCaiRightText.Foreground = LiveShowCacheData.iwencai_middle;
                }
                else if (PointData.iWenCaiComments.Equals("看多"))
                {
                    iWenCaiRightText.Foreground = Brushes.Red;
                }
                else
                {
                    iWenCaiRightText.Foreground = LiveShowCacheData.iwencai_kankong;
                }
            }
            
            // The source line is prefixed with "来自：". When no source is given it stays blank but
            // visible.
            if (PointData.iWenCaiSource != null)
            {
                iWenCaiSourceText.Text = "来自：" + PointData.iWenCaiSource;
            }
        }
        /// <summary>
        /// Fills the control from a record. iWenCai mode is handled entirely by UpdateiWenCaiUI.
        /// Otherwise the body, picture, time, quoted reply and avatar/clock column are set in turn.
        /// </summary>
        private void UpdateUI(ViewPointData PointData)
        {
            if (is_iWenCaiMode)
            {
                UpdateiWenCaiUI(PointData);
                return;
            }
            if (PointData.Content != null)
            {
                try
                {
                    // The body passes through four matchers in a fixed order: codes, images,
                    // links, then topics. Each matcher gets the previous one's output.
                    // ReplaceExpression then builds the text block from the result. If any step
                    // throws, the body is replaced with an error notice.
                    LiveShowCacheData.ImgAndCodeList.Clear();  //清除前一次的内容              
                    string StrCode = LiveShowCacheData.MatchRegexCode(PointData.Content);//匹配代码
                    StrCode = LiveShowCacheData.MatchRegexImg(StrCode); //匹配图片
                    StrCode = LiveShowCacheData.MatchHttpUrl(StrCode); //匹配链接
                    StrCode = LiveShowCacheData.MatchRegexTopic(StrCode);//匹配话题
                    LiveShowCacheData.ReplaceExpression(TextContent, StrCode);                    
                }
                catch
                {
                    TextContent.Text = "此信息有异常！";
                }
            }
            // A picture is shown only for a non-empty URL. The thumbnail is fixed at 174x110.
            if (PointData.Img != null && PointData.Img.Length > 0)
            {
                ImageLabel.Visibility = Visibility.Visible;
                ImageLabel.Width = 174;
                ImageLabel.Height = 110;
                ImageLabel.Margin = new Thickness(0, 5, 5, 5);
                ImageLabel.Content = LiveShowCacheData.get_image(PointData.Img);
                ImageLabel.Tag = PointData.Img;
            }
            TimeLabel.Text = PointData.Ftime == null ? "" : PointData.Ftime;
            // The quoted reply appears only when both the quoted nickname and the quoted content
            // are present. Setting Mode to Response makes its panel visible.
            if (PointData.AtNickname != null && PointData.AtContent != null)
            {
                Mode = ViewpointRecordMode.Response;
                try
                {
                    // The shared list is cleared again so that matches from the body do not carry
                    // into the reply's parsing.
                    LiveShowCacheData.ImgAndCodeList.Clear();              
                    string StrCode = LiveShowCacheData.MatchRegexCode(PointData.AtContent);//匹配代码
                    StrCode = LiveShowCacheData.MatchRegexImg(StrCode); //匹配图片
                    StrCode = LiveShowCacheData.MatchHttpUrl(StrCode); //匹配链接
                    StrCode = LiveShowCacheData.MatchRegexTopic(StrCode);//匹配话题
                    LiveShowCacheData.ReplaceExpression(AtTextBlock, StrCode);                    
                }
                catch
                {
                    AtTextBlock.Text = "此信息有异常！";
                }
                AtNickNameTextBlock.Text = PointData.AtNickname + "：";
            }
            //多用户记录，大小变化，头像等小图标显示
            if (is_MulitMode == true)
            {
                // Multi mode narrows each width by 8 (196 to 188, 186 to 178) to leave room for
                // the avatar column.
                TextContent.Width = 188;
                AtTextBlock.Width = 178;
                AtNickNameTextBlock.Width = 178;
                NickAndTimePanel.Width = 188;
                DockPanel.SetDock(RoundBorder, Dock.Top);
                DockPanel.SetDock(LineBorder, Dock.Top);
                // Without an avatar URL, the default empty Img goes into the round border.
                if (PointData.Avatar != null && PointData.Avatar.Length > 0)
                {
                    Img = LiveShowCacheData.get_Fill_image(PointData.Avatar);
                }
                RoundBorder.Child = Img;
                left_panel.Children.Add(RoundBorder);
                left_panel.Children.Add(LineBorder);
                // Re-docking the time to the right moves it away from the nickname. The blank
                // label added next fills the gap between them.
                DockPanel.SetDock(TimeLabel, Dock.Right);//设置label右停靠
                NickAndTimePanel.Children.Add(new Label());
                if (PointData.Nickname != null && PointData.Nickname.Length > 0)
                {
                    NickNameLabel.Text = PointData.Nickname;
                }
            }
            else
            {
                // Single-speaker records show a clock icon above the line instead of an avatar.
                var time_img = new Label { Width = 14, Height = 15, Margin = new Thickness(0, 1, 0, 0) };
                time_img.Content = new WeldalioIcon("DrawingGroup.Time");
                DockPanel.SetDock(time_img, Dock.Top);
                DockPanel.SetDock(LineBorder, Dock.Top);
                left_panel.Children.Add(time_img);
                left_panel.Children.Add(LineBorder);
            }
        }
        /// <summary>
        /// Builds the fixed layout once. Rows: 0 holds nickname, time and tag; 1 the text; 2 the
        /// picture; 3 the quoted reply; 4 the source. Column 0 holds the left panel.
        /// </summary>
        private void InitializeGridLayout()
        {
            TextContent.TextWrapping = TextWrapping.Wrap;

            TextContent.SetForegroundKey("TabItem.Static.Foreground");//其他消息的TextBox

            iWenCaiRightText.SetForegroundKey("TabItem.Selected.Foreground");

            // Five auto rows and two auto columns: the avatar/line panel spans the rows of column 0,
            // and nickname/time, text, picture, quoted reply and source stack down column 1.
            Helpers.LoopAction(5, () => LayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
            Helpers.LoopAction(2, () => LayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));
            // Column 0 switches from Auto to a star width of 50. Column 1 stays Auto.
            LayoutGrid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Star);
            LineBorder.SetBackgroundKey("border_line");
            // Both labels start docked left. UpdateUI re-docks the time to the right in multi
            // mode.
            DockPanel.SetDock(NickNameLabel, Dock.Left);//设置label左停靠
            DockPanel.SetDock(TimeLabel, Dock.Left);//设置label左停靠
            TimeLabel.Foreground = Brushes.Gray;
            NickNameLabel.Foreground = Brushes.Gray;
            NickNameLabel.SetFontSizeKey("FontSize.Smallest");
            TimeLabel.SetFontSizeKey("FontSize.Smallest");
            iWenCaiSourceText.SetFontSizeKey("FontSize.Smallest");
            NickAndTimePanel.Children.Add(NickNameLabel);
            NickAndTimePanel.Children.Add(TimeLabel);
            // The tag is added after the name and time. It only shows in iWenCai mode.
            NickAndTimePanel.Children.Add(iWenCaiRightBorder);
            iWenCaiRightBorder.Child = iWenCaiRightText;
            LayoutGrid.AddElement(left_panel, column: 0, row: 0, column_span: 1, row_span: 5);
            LayoutGrid.AddElement(NickAndTimePanel, column: 1, row: 0, column_span: 1, row_span: 1);
            LayoutGrid.AddElement(TextContent, column: 1, row: 1, column_span: 1, row_span: 1);
            LayoutGrid.AddElement(ImageLabel, column: 1, row: 2, column_span: 1, row_span: 1);
            LayoutGrid.AddElement(iWenCaiSourcePanel, column: 1, row: 4, column_span: 1, row_span: 1);

            iWenCaiSourcePanel.Children.Add(iWenCaiSourceText);
            // The placeholder is the last child, so it takes the leftover space. The source text
            // is docked right, so it sits at the right edge.
            iWenCaiSourcePanel.Children.Add(new UIElement());//占位
            DockPanel.SetDock(iWenCaiSourceText, Dock.Right);
            //AtPanel
            var aBorder = new Border { Width = 3 };
            // A 3-pixel blue bar marks the left edge of the quoted reply.
            aBorder.Background = LiveShowCacheData.blue_brush;
            AtTextBlock.SetForegroundKey("TabItem.Static.Foreground");
            ContentDock.Children.Add(AtNickNameTextBlock);
            ContentDock.Children.Add(AtTextBlock);
            AtPanel.Children.Add(aBorder);
            AtPanel.Children.Add(ContentDock);
            AtPanel.SetBackgroundKey("Color.AnchorBack");
            // Positional arguments place the reply panel in column 1, row 3, spanning one cell.
            LayoutGrid.AddElement(AtPanel, 1, 3, 1, 1);
            LayoutGrid.Margin = new Thickness(3, 10, 8, 10);
        }
    }
}
