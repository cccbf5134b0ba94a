/*
 * Shows a live-show chat feed for the current Fid in a WPF panel and lets the user post text with
 * at most one uploaded picture. When the control becomes visible it shows a follow prompt if the
 * anchor limits viewing to members and the user is not one. Otherwise it reloads the latest 15
 * messages into the shared LiveShowCacheData lists, and a 40-second timer then appends newer
 * messages. Scrolling up at the top prepends older ones. A post is sent as a GET query, and on
 * success a local echo record is shown until the next poll removes it. The emoji popup is built on
 * the first click of the emoji button.
 */
using WaringType = Module.LiveShow.WaringType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;

using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
namespace Weldalio.Widgets
{
    class InteractionPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// StaysOpen is false, so the popup closes when the user clicks outside it. Its child,
        /// placement and target are set only in GetAllExpression.
        /// </summary>
        Popup ExpressionPop = new Popup { StaysOpen = false, Focusable = true, IsOpen = false, AllowsTransparency = true };       
   

        /// <summary>
        /// Wraps RecordListBox and does all the vertical scrolling for the feed. Its scroll
        /// position drives is_ScrollViewEnd and the fetch of older messages when the user wheels up
        /// at the top.
        /// </summary>
        ScrollViewer MainScroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        DockPanel MainInteractionPanel = new DockPanel { LastChildFill = true };
        /// <summary>
        /// Holds InteractionRecord controls for real messages and local echoes, plus warning
        /// records and the no-more-messages label. Because of those extra items, its indexes need
        /// not match the cached lists.
        /// </summary>
        ListBox RecordListBox = new ListBox();
        /// <summary>
        /// Backing field for Fid. It stays null until the first assignment, which lets the setter
        /// skip clearing the draft the first time.
        /// </summary>
        string _fid;
        /// <summary>
        /// Its IsMember, BrowserAcess and AnChorUserID strings control the viewing gate and the
        /// send gate, and mark the anchor's own messages.
        /// </summary>
        Anchor _NowAnchor = new Anchor();
        DockPanel TalkPanel = new DockPanel();
        Grid ScrollAndNewsButtonGrid = new Grid();
        Label ImageHeaderLabel = new Label { Width = 30, Height = 30 };
        TransparentButton EmojiButton = new TransparentButton() { Width = 26, Height= 20 ,Margin = new Thickness(3, 2, 0, 2),};                     
        TransparentButton PictureButton = new TransparentButton() { Width = 26, Height = 20, Margin = new Thickness(3, 2, 0, 2), };                     
        TransparentButton SnapshotButton = new TransparentButton() { Width=26,Height=20,Margin = new Thickness(3, 2, 0, 2), };                      
        /// <summary>
        /// The draft editor. Its Document is replaced by a fresh FlowDocument after each successful
        /// post.
        /// </summary>
        RichTextBox TalkRichTextBox = new RichTextBox { Height = 80 ,BorderThickness = ThickNessHelper.zero};
        /// <summary>
        /// Caret moves target FlowDoc.ContentStart/ContentEnd, so this field must stay the document
        /// the text box is showing. AddCommit keeps the two in step.
        /// </summary>
        FlowDocument FlowDoc = new FlowDocument();
        /// <summary>
        /// A range over the whole draft. Most handlers rebuild it before reading because the
        /// document's contents and identity change.
        /// </summary>
        TextRange textContent;
        /// <summary>
        /// True while the grey placeholder prompt may still be in the box. Every placeholder check
        /// also requires this flag, so typing the same words later is not treated as the prompt.
        /// </summary>
        bool is_first_foucs = true;
        /// <summary>
        /// Triggers the same send path as pressing Enter.
        /// </summary>
        WeldalioPrimaryButton CommintButton = new WeldalioPrimaryButton {Content="发送",Margin = new Thickness(0, 3, 10, 3),BorderThickness = ThickNessHelper.zero };

        /// <summary>
        /// Polls for newer messages every 40 seconds. It is enabled only while the control is
        /// visible and not gated.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer()
        {
            Interval = TimeSpan.FromSeconds(40),
            IsEnabled = false
        };

        // 表情继续
        DockPanel ExpressionDock = new DockPanel();
        /// <summary>
        /// Row of tab buttons that switches between the two emoji grids.
        /// </summary>
        DockPanel ExpressionTopDock = new DockPanel();
        /// <summary>
        /// Grid for the normal emoji set, up to 3 rows by 10 columns. Only one of the two grids is
        /// visible at a time.
        /// </summary>
        Grid NormalExpressionGrid = new Grid { Margin = new Thickness(0,0,0,3)};
        /// <summary>
        /// Grid for the panda emoji set, up to 6 rows by 10 columns.
        /// </summary>
        Grid PandaExpressionGrid = new Grid { Margin = new Thickness(0, 0, 0, 3)};

        /// <summary>
        /// Replaced in RecordListBox.Loaded by the list box's own inner ScrollViewer. Tag = 1 marks
        /// that the replacement is done.
        /// </summary>
        ScrollViewer scroll_viewer = new ScrollViewer();
        ScrollBar scrollbar = new ScrollBar();
        /// <summary>
        /// True when MainScroll is scrolled to the bottom. It decides whether new messages
        /// auto-scroll or show NewMsgbutton.
        /// </summary>
        bool is_ScrollViewEnd = true;

        /// <summary>
        /// Shares a grid cell with MainScroll. It is shown by raising its ZIndex to 2, above
        /// MainScroll's 1, and hidden by setting it back to 0.
        /// </summary>
        Button NewMsgbutton = new Button { Content = "↓新消息", FontSize = 12, Height = 20 ,Width=70,BorderThickness = ThickNessHelper.zero,VerticalAlignment = System.Windows.VerticalAlignment.Bottom};
        /// <summary>
        /// Content shown instead of the chat when the anchor restricts viewing to members.
        /// </summary>
        DockPanel ValidPanel = new DockPanel();
        Label NowFollowedButton = new Label { Content="马上关注",HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center };
        /// <summary>
        /// Small-size URL of the uploaded picture, sent as the img parameter. An empty string means
        /// no picture is attached.
        /// </summary>
        string iamgeUrl = "" ;
        /// <summary>
        /// Path of the temporary screenshot file, deleted after a successful upload.
        /// </summary>
        string JtcachePath = "";
        /// <summary>
        /// Replaced on every upload. Its IsVisible is how the buttons tell that a picture is
        /// already in the draft.
        /// </summary>
        Image PictureImage = new Image();
        /// <summary>
        /// Filled by GetNickName. AddCommit falls back to the account name while it is still empty.
        /// </summary>
        string NickName = "";
        /// <summary>
        /// Label inserted once at the top of the list when the server reports no older messages.
        /// </summary>
        Label NoMsgTextBox = new Label {    Foreground = Brushes.Gray, FontSize = 12,Height = 30, VerticalContentAlignment = System.Windows.VerticalAlignment.Center,Width = 220 ,HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,HorizontalAlignment = HorizontalAlignment.Center,Content = "———— 没有更多的消息了 ————"};
        /// <summary>
        /// 150×150 frame that hosts the picture inside the draft. Its visibility is how the send
        /// logic tells whether a picture is present.
        /// </summary>
        Border imgBorder = new Border { Width = 150, Height = 150, BorderBrush = LiveShowCacheData.blue_brush, BorderThickness = new Thickness(1) };
        /// <summary>
        /// A single paragraph reused for every picture. It is moved into the current document on
        /// each upload.
        /// </summary>
        Paragraph ImagePargraph = new Paragraph();

        /// <summary>
        /// False while a post request is in flight. CommintMessageLogic ignores new sends until it
        /// is true again.
        /// </summary>
        bool is_wait_for_response = true;
        /// <summary>
        /// Ensures GetAllExpression builds the popup contents only once per panel.
        /// </summary>
        bool is_first_init_express = true;

        /// <summary>
        /// Tab button for the normal set. A 1-pixel bottom border marks the active tab.
        /// </summary>
        Button NormalButton = new Button { Margin = new Thickness(2), BorderBrush = Brushes.Gray, Foreground = Brushes.Black, Content = "默认表情", BorderThickness = new Thickness(0, 0, 0, 1), Background = LiveShowCacheData.yellow_brush };
        /// <summary>
        /// Tab button for the panda set. It is underlined only while its grid is shown.
        /// </summary>
        Button PandaButton = new Button { Margin = new Thickness(2), BorderBrush = Brushes.Gray, Foreground = Brushes.Black, Content = "小熊猫表情", BorderThickness = ThickNessHelper.zero, Background = LiveShowCacheData.yellow_brush };
       

        public InteractionPanel()
        {
            this.SetBackgroundKey("DataGrid.Static.Background");
            Init_MainPanel();
            Init_ValidPanel();                                   
            // Started without awaiting, so NickName can still be empty when the first post is
            // made.
            GetNickName();
            _timer.Tick += new EventHandler(_timer_elapsed);
            Content = MainInteractionPanel;
            IsVisibleChanged += (sender, e) =>
            {
                // IsVisible is false whenever any ancestor is hidden, so switching away from the
                // tab also stops polling.
                if (IsVisible)
                {
                    // The gate needs BrowserAcess "2" and IsMember "false" together, both compared
                    // as strings. A null IsMember never gates.
                    if (_NowAnchor.BrowserAcess != null&&_NowAnchor.BrowserAcess == "2"&&_NowAnchor.IsMember == "false")
                    {
                        Content = ValidPanel;
                    }
                    else
                    {
                        Content = MainInteractionPanel;
                        // Every time the panel becomes visible, the whole list is fetched again,
                        // and DoGetInteraction clears and rebuilds the cached lists.
                        GetInteractionByFid(_fid);
                        _timer.IsEnabled = true;
                    }
                }
                else
                {
                    // Sends the new-message button back under MainScroll so it is hidden when the
                    // panel returns.
                    Panel.SetZIndex(NewMsgbutton, 0);//相对于最底层
                    _timer.IsEnabled = false;
                }
            };

            CommintButton.Click += (sender, e) =>
            {
                CommintMessageLogic(sender, e);
            };

           

            // The frame becomes invisible when the user deletes the picture from the draft, or
            // when the whole panel is hidden. The URL is cleared only if the paragraph no longer
            // holds the picture container, meaning it is empty or left with a plain Run. Hiding
            // the panel alone keeps the attachment.
            imgBorder.IsVisibleChanged += (sender, e) =>
            {
                // 图片框隐藏时置空图片地址
                if (imgBorder.IsVisible == false && ImagePargraph.Inlines.Count == 0)
                {
                    iamgeUrl = "";
                }
                // After deletion, the editor can leave a single empty Run in the paragraph. That
                // also counts as the picture being gone.
                if (imgBorder.IsVisible == false && ImagePargraph.Inlines.Count == 1 && ImagePargraph.Inlines.FirstInline.GetType() == typeof(Run))
                {
                    iamgeUrl = "";
                }
            };
           

            PictureButton.Click += (sender, e) =>
            {
                // Only one picture per message. A second upload is refused while the current one
                // is still shown in the draft.
                if (PictureImage.IsVisible)
                {
                    string str = "目前仅支持发送一张图片,若要更换图片,请先删除聊天框中的图片！";
                    AddWaringRecord(str, WaringType.T5);
                    return;
                }
                ComminitPicture();
            };
            EmojiButton.Click += (sender, e) =>
            {
                // The popup is built lazily on the first click. Every later click reopens it on
                // the normal tab.
                if (is_first_init_express)
                {
                    GetAllExpression();
                }
                NormalExpressionGrid.Visibility = Visibility.Visible;
                PandaExpressionGrid.Visibility = Visibility.Collapsed;
                ExpressionPop.IsOpen = true;              
                NormalButton.BorderThickness = new Thickness(0, 0, 0, 1);
                PandaButton.BorderThickness = ThickNessHelper.zero;
                
            };
            RecordListBox.Loaded += (sender, e) =>
            {
                try
                {
                    // Calls the protected ListBox.GetTemplateChild through reflection to reach the
                    // template part named "Bd". If the template has no Border by that name, border
                    // is null and nothing changes.
                    Border border = typeof(ListBox)
               .GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
               .Invoke(RecordListBox, new object[] { "Bd" }) as Border;
                    // The Tag check makes this run once, even though Loaded fires again each time
                    // the list is re-attached to the visual tree.
                    if (border != null && border.Child != null && scroll_viewer.Tag == null)
                        if (border.Child is ScrollViewer)
                        {
                            scroll_viewer = border.Child as ScrollViewer;

                            scroll_viewer.Tag = 1;

                            // Turns off the inner scroller's vertical bar so that only MainScroll
                            // scrolls and owns the scroll position.
                            scroll_viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                            
                        }
                }
                catch (Exception ex)
                {
                    Logger.Error("RecordListBox_Loaded:" + ex.Message, true);
                }
                
            };
            MainScroll.ScrollChanged += delegate (object sender, ScrollChangedEventArgs e)
            {
                // At the bottom when viewport height plus offset reaches the extent. For example,
                // 300 + 700 ≥ 1000 gives true, and 300 + 650 gives false.
                if (MainScroll.ViewportHeight + e.VerticalOffset >= MainScroll.ExtentHeight)
                {
                    is_ScrollViewEnd = true;
                }
                else
                {
                    is_ScrollViewEnd = false;

                }
            };
            //监听鼠标滚轮事件                               
            MainScroll.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                // A negative Delta means the wheel moved toward the user (scrolling down).
                // Scrolling down hides the new-message button.
                var wheel_dir = (e.Delta < 0 ? Key.PageDown : Key.PageUp);
                if (wheel_dir == Key.PageDown)
                {
                    Panel.SetZIndex(NewMsgbutton, 0);//相对于最底层
                }
                // Each wheel notch while the list is already at the very top asks the server for
                // one older message.
                if (MainScroll.VerticalOffset == 0 && wheel_dir == Key.PageUp)
                {
                    RefreshPreviewMsg();
                }
            };
            RecordListBox.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                // Re-raises the wheel as a bubbling MouseWheel event from the list box, with the
                // same device, timestamp and delta, so ancestors such as MainScroll receive it.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                RecordListBox.RaiseEvent(eventArg);
            };           
            NewMsgbutton.Click += (sender, e) =>
            {
                // Hides the button, then jumps to the newest message.
                Panel.SetZIndex(NewMsgbutton, 0);//相对于最底层
                MainScroll.ScrollToBottom();
            };
            SnapshotButton.Click += (sender, e) =>
            {

                // The screenshot path shares the one-picture rule with the picture button.
                if (PictureImage.IsVisible)
                {
                    string str = "目前仅支持发送一张图片,若要更换图片,请先删除聊天框中的图片！";
                    AddWaringRecord(str, WaringType.T5);
                    return;
                }        
                DoCapatureScreen();
            };
            TalkRichTextBox.Loaded += (sender, e) =>
            {
                // Briefly disabling the box while focusing the control keeps initial keyboard
                // focus off the text box, so the placeholder is not in an edited state.
                TalkRichTextBox.IsEnabled = false;
                this.Focusable = true;
                this.Focus();
                TalkRichTextBox.IsEnabled = true;
            };
            TalkRichTextBox.PreviewMouseDown += (sender, e) =>
            {
                // The document is one paragraph, so TextRange.Text ends with "\r\n". The
                // placeholder check must therefore include that line break.
                textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);   
                if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                {
                    textContent.Text = "";
                    is_first_foucs = false;
                    TalkRichTextBox.Focus();
                }
            };
            // Enter must not insert a new paragraph. The PreviewKeyDown handler below turns Enter
            // into a send.
            TalkRichTextBox.AcceptsReturn = false;
            //快捷键做评论
            TalkRichTextBox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {          
                    // The key is not marked handled, so other handlers still see Enter.
                    CommintMessageLogic(sender, e);
                }              
                //截获粘贴
                if (Weldalio.Sdk.KeyEventArgsExtension.IsKeyPack(e, Key.V, ModifierKeys.Control))
                {
                     // Ctrl+V is swallowed only when the clipboard holds an image, so pictures
                     // enter the draft only through the upload buttons. Text pastes pass through.
                     if (System.Windows.Clipboard.GetImage() != null)
                    {
                        e.Handled = true;
                    }
                }

            };
        }
        /// <summary>
        /// Runs the capture tool. On OK it uploads the saved file through PostPicture and inserts
        /// the returned thumbnail into the draft as ImagePargraph. An empty reply ends quietly,
        /// because PostPicture has already warned. A non-zero errorcode shows the server's result
        /// text. Any exception, such as a network, JSON or missing-property failure, shows a
        /// generic upload-failure warning. The temporary file is deleted only after a successful
        /// upload.
        /// </summary>
        private void DoCapatureScreen()
        {
            try
            {
                //唤起截图功能 
                using PrireFen.CaptureImage.CaptureImageTool imaTool = new PrireFen.CaptureImage.CaptureImageTool();
                if (imaTool.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    JtcachePath = imaTool.SavePath;
                    string result_re = PostPicture(LiveShowCacheData.picture_url, imaTool.SavePath, imaTool.Filename);
                    if (result_re.Length <= 0)
                    {
                        return;
                    }
                    using JsonDocument doc = JsonDocument.Parse(result_re);
                    JsonElement root = doc.RootElement;
                    JsonElement errorcode = root.GetProperty("errorcode");
                    // Compared as text, so both a JSON number 0 and a JSON string "0" count as
                    // success.
                    if (errorcode.ToString() == "0")
                    {

                        JsonElement result = root.GetProperty("result");
                        foreach (JsonProperty item in result.EnumerateObject())
                        {
                            // Only the "thurl" entry of the result object is used. Other entries
                            // are ignored.
                            if (item.Name == "thurl")
                            {
                                //当前文字为引导性文字是清空

                                if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                                {
                                    // A fresh draft still showing the prompt is replaced by one
                                    // empty line, so the user has a text line above the picture
                                    // with the caret at its start.
                                    textContent.Text = "\r\n";
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;
                                }
                                textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
                                // An empty draft gets the same empty line, so the picture
                                // paragraph is not the only block.
                                if (textContent.Text == "")
                                {
                                    textContent.Text = "\r\n";
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;
                                }
                                
                                // The thumbnail URL from the reply is mapped to its small-size
                                // variant. That variant is both displayed and later sent with the
                                // post.
                                iamgeUrl = LiveShowCacheData.GetSamllUrl(Weldalio.Sdk.Helpers.CovertJsonToString(item));

                                PictureImage = LiveShowCacheData.get_image(iamgeUrl);

                                // A WPF element can have only one logical parent. The image is
                                // detached from the frame, and the frame from its previous
                                // InlineUIContainer, before either is attached again. Without
                                // this, reattaching would throw.
                                imgBorder.Child = null;
                                imgBorder.Child = PictureImage;//把图像嵌入边框中
                                if (imgBorder.Parent != null)
                                {
                                    (imgBorder.Parent as InlineUIContainer).Child = null;
                                }
                                var bi = new InlineUIContainer
                                {
                                    Child = imgBorder//把边框嵌入容器中
                                };   
                                // The reused paragraph is emptied, given the new container,
                                // removed from whichever document last held it, and then appended
                                // at the end of the current draft.
                                ImagePargraph.Inlines.Clear();
                                ImagePargraph.Inlines.Add(bi);
                                (ImagePargraph.Parent as FlowDocument)?.Blocks.Remove(ImagePargraph);
                                TalkRichTextBox.Document.Blocks.Add(ImagePargraph);
                                
                            }
                        }
                        //截图上传成功后删除图片
                        WeldalioFile.Delete(JtcachePath);                 
                    }
                    else        // 图片格式不对提示
                    {
                        // When errorcode is not "0", the server's result text is shown to the user
                        // as a warning.
                        JsonElement result = root.GetProperty("result");
                        string str = result.ToString();
                        AddWaringRecord(str, WaringType.T5);
                    }
                }
                imaTool.Dispose();
            }
            catch (Exception)
            {
                string str = "上传图片失败，请稍后重试！";
                AddWaringRecord(str, WaringType.T5);
            }
        }
        /// <summary>
        /// Same flow as DoCapatureScreen, but the picture is chosen from disk in a single-select
        /// dialog filtered to common image types. The chosen file is never deleted. A cancelled
        /// dialog does nothing.
        /// </summary>
        private void ComminitPicture()
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Multiselect = false,//是否多选
                    RestoreDirectory = true,
                    Filter = "All Pic|*.jpg;*.bmp;*.png;*.gif;*.tif;*.tiff|JPG|*.jpg|BMP|*.bmp|PNG|*.png|GIF|*.gif|TIF|*.tif|TIFF|*.tiff",//筛选图片类型
                    FilterIndex = 0
                    };
                // ShowDialog returns a nullable bool. Value is true only when the user confirms a
                // file.
                if (dlg.ShowDialog().Value == true)
                {
                    string path = dlg.FileName;//获取图片路径
                    string filename = dlg.SafeFileName;//获取图片文件名
                    //上传图片到网站获取返回值
                    string result_re = PostPicture(LiveShowCacheData.picture_url, path, filename);

                    // PostPicture returns an empty string after it has already shown the size
                    // warning.
                    if (result_re.Length <= 0)
                    {
                        return;
                    }
                    using JsonDocument doc = JsonDocument.Parse(result_re);
                    JsonElement root = doc.RootElement;
                    JsonElement errorcode = root.GetProperty("errorcode");
                    if (errorcode.ToString() == "0")
                    {
                        JsonElement result = root.GetProperty("result");
                        foreach (JsonProperty item in result.EnumerateObject())
                        {
                            if (item.Name == "thurl")
                            {
                                // 当前文字为引导性文字是清空
                                if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                                {
                                    textContent.Text = "\r\n";
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;
                                }
                                textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
                                if (textContent.Text == "")
                                {
                                    textContent.Text = "\r\n";
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;
                                }
                                                                  
                                iamgeUrl = LiveShowCacheData.GetSamllUrl(Weldalio.Sdk.Helpers.CovertJsonToString(item));

                                PictureImage = LiveShowCacheData.get_image(iamgeUrl);

                                imgBorder.Child = null;
                                imgBorder.Child = PictureImage;//把图像嵌入边框中
                                if (imgBorder.Parent != null)
                                {
                                    (imgBorder.Parent as InlineUIContainer).Child = null;
                                }
                                var bi = new InlineUIContainer
                                {
                                    Child = imgBorder//把边框嵌入容器中
                                };
                                ImagePargraph.Inlines.Clear();
                                ImagePargraph.Inlines.Add(bi);
                                (ImagePargraph.Parent as FlowDocument)?.Blocks.Remove(ImagePargraph);
                                TalkRichTextBox.Document.Blocks.Add(ImagePargraph);
                            }
                        }
                    }
                    else       // 图片格式不对提示
                    {
                        // When errorcode is not "0", the server's result text is shown as the
                        // warning.
                        JsonElement result = root.GetProperty("result");
                        string str = result.ToString();
                        AddWaringRecord(str, WaringType.T5);
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // Covers a dialog failure, an unreachable server and a malformed reply alike.
                string str = "上传图片失败,请稍后重试！";
                AddWaringRecord(str, WaringType.T5);
            }
        }
        
        /// <summary>
        /// Builds a multipart/form-data POST by hand. The body is a file part named "upfile", then
        /// the raw file bytes, then a trailer holding a text field "toJSON" and the closing
        /// delimiter. Files over 2 MiB get a warning and an empty return without any request being
        /// sent. The reply is read line by line and returned with "\r\n" after each line. Network
        /// and I/O exceptions are not caught here and reach the callers' catch blocks.
        /// </summary>
        public string PostPicture(string url, string path, string filename)
        {
            //上传图片的限制：最大体积限制为2M
            int index = path.LastIndexOf('.');
            // The MIME subtype is the text after the last dot, so "C:\pics\cat.png" gives "png"
            // and the type "image/png". With no dot, index is -1 and the whole path is used.
            string mimeType = path.Substring(index + 1, path.Length - index - 1);
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "POST";

            string boundaryString = "---------------------------91811647521344";
            // Under the multipart rules, every delimiter line in the body must be "--" followed by
            // this declared boundary, and the closing one also ends with "--".
            request.ContentType = " multipart/form-data; boundary=" + boundaryString;
            string fileFormdataTemplate = new StringBuilder()
                .Append("-----------------------------91811647521344")
                .Append("\r\n")
                .Append("Content-Disposition: form-data; name=\"upfile\"; filename=\"" + filename + "\"")
                .Append("\r\n")
                .Append("Content-Type: ")
                .Append("image/" + mimeType)
                .Append("\r\n\r\n").ToString();

            // Encoded as UTF-8, so a non-ASCII filename reaches the server as UTF-8 bytes inside
            // the part header.
            byte[] fileFormdataBytes = Encoding.UTF8.GetBytes(fileFormdataTemplate);  
            // The trailer begins with CRLF to end the file bytes, then adds the toJSON field and
            // the final delimiter.
            StringBuilder trailer = new StringBuilder()
                .Append("\r\n" + "-----------------------------91811647521344" + "\r\n")
                .Append("Content-Disposition: form-data; name=\"toJSON\"" + "\r\n")
                .Append("\r\n" + "[object HTMLInputElement]" + "\r\n")
                .Append("-----------------------------91811647521344--");
            byte[] boundaryBytes = Encoding.UTF8.GetBytes(trailer.ToString());
            long length = 0;
            using FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            // 大小限制，网站限制2M，由于hevo图片上传入接口进行的，这里作为一个通用方法，还是进行接口级别的限制
            if (fileStream.Length > 2097152)
            {
                // 2097152 bytes is 2 × 1024 × 1024, the limit in the comment above.
                string str = "上传图片大小不得超出2M,请重试！";
                AddWaringRecord(str, WaringType.T5);           
                fileStream.Close();
                return "";
            }
            //计算POST所需要写入的长度               
            length = fileFormdataBytes.Length + fileStream.Length + boundaryBytes.Length;
            // ContentLength must equal the exact number of bytes written. For example, a 150-byte
            // header, a 100000-byte file and a 120-byte trailer give 100270.
            request.ContentLength = length;
            using Stream requestStream = request.GetRequestStream();

            // 先写form表单头文件
            requestStream.Write(fileFormdataBytes, 0, fileFormdataBytes.Length);

            // 再写文件内容body部分
            byte[] buffer = new Byte[checked((uint)Math.Min(4096, (int)fileStream.Length))];
            int bytesRead = 0;
            int writeLoops = 0;
            // Copies the file in chunks of at most 4096 bytes until Read returns 0. For an empty
            // file the buffer has length 0, so the loop ends at once. writeLoops only counts
            // chunks.
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
                writeLoops++;
            }
            // 最后尾部
            requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
            using WebResponse response = request.GetResponse();
            using Stream s = response.GetResponseStream();
            string StrDate = "";
            string strValue = "";
            using StreamReader Reader = new StreamReader(s, Encoding.Default);
            while ((StrDate = Reader.ReadLine()) != null)
            {
                strValue += StrDate + "\r\n";
            }

            fileStream.Close();
            requestStream.Close();
            Reader.Close();
            s.Close();
            response.Close();
            return strValue;
        }
        /// <summary>
        /// Asks for messages older than the oldest cached one (the Pid at index 0), with limit=1
        /// and sort=up, and prepends the result. It does nothing when the cache is empty. Any
        /// failure, including a network error, is swallowed, so wheeling at the top never shows an
        /// error.
        /// </summary>
        async void RefreshPreviewMsg()
        {
            try
            {
                if (LiveShowCacheData.ListInteractiontData.Count == 0)
                {
                    return;
                }
                // Fid is appended directly to the base URL, which therefore must already end with
                // the parameter the id belongs to.
                string previewMsgUrl = LiveShowCacheData.friend_interact_url + Fid;
                string pid = LiveShowCacheData.ListInteractiontData[0].Pid;
                string str_reply = await Globals.HttpGetStringAsync(previewMsgUrl + "&pid=" + pid + "&limit=1&sort=up", false);

                AddPreviewMsgToPanel(str_reply);
            }
            catch
            {
                return;
            }
        }       
        /// <summary>
        /// Depth-first search of the visual tree. It returns the first ScrollBar found at any
        /// depth, or null if the subtree has none.
        /// </summary>
        ScrollBar GetScrollBar(DependencyObject dep)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject ob = VisualTreeHelper.GetChild(dep, i);
                if (ob != null && ob is ScrollBar)
                {
                    return ob as ScrollBar;
                }
                else
                {
                    ScrollBar sub = GetScrollBar(ob);
                    if (sub != null)
                        return sub;
                }
            }
            return null;
        }      
        
        /// <summary>
        /// Checks the send rules in order. A guest token gets the T1 warning and a non-member gets
        /// the T2 warning. Only after both pass, and only when no earlier post is still awaiting
        /// its reply, is the message sent. A click during a pending post is ignored silently.
        /// </summary>
        private void CommintMessageLogic(object sender, RoutedEventArgs e)
        {
            // 不是关注状态不让发送消息
            if (NewProtocol.CurrentToken.IsGuest)
            {
                string str = "请使用注册账户登录并关注直播间之后,才能发送！";
                AddWaringRecord(str, WaringType.T1);
                return;
            }
            // A null IsMember passes, so the send is refused only on the exact string "false".
            if (_NowAnchor.IsMember != null && _NowAnchor.IsMember == "false")
            {
                string str = "请关注直播间之后,才能发送！";
                AddWaringRecord(str, WaringType.T2);                
                return;
            }

            // 不是预期发送时机不让发送消息
            if (is_wait_for_response)
            {
                CommintMessage();
            }


        }
        /// <summary>
        /// Warnings go only into RecordListBox, not the cached lists, so the next full reload in
        /// DoGetInteraction clears them. Each warning also scrolls to the bottom so it is seen.
        /// </summary>
        private void AddWaringRecord(string str, WaringType type)
        {
            var record = new InteractionRecord();
            RecordListBox.Items.Add(record);
            var data = new InteractionData
            {
                IsWaringMessage = "true",
                WaringMessageType = type,
                Content = str
            };
            record.CurrentData = data;
            if (MainScroll != null)
                MainScroll.ScrollToBottom();
        }
        /// <summary>
        /// Recursively strips trailing single spaces and CRLF pairs. For example, "hi \r\n" loses
        /// "\r\n", then " ", leaving "hi". Input shorter than 2 characters is returned unchanged,
        /// so a lone " " survives. A trailing "\n" without "\r" is not removed.
        /// </summary>
        private string ReplaceString(string str)
        {
            if (str.Length < 2)
            {
                return str;
            }
            string subone = str.Substring(str.Length - 1, 1);
            string subtwo = str.Substring(str.Length - 2, 2);
            if (subone == " ")
            {
                str = str.Substring(0, str.Length - 1);
            }
            else if (subtwo == "\r\n")
            {
                str = str.Substring(0, str.Length - 2);
            }
            else
            {
                if (subone != "" && subtwo != "\r\n")
                {
                    return str;
                }
            }
            return ReplaceString(str);

        }
        /// <summary>
        /// 发评论接口
        /// </summary>
        async void CommintMessage()
        {
            // The post is a GET whose query carries the content, so the text must be URL-escaped.
            string commit_url = LiveShowCacheData.commint_url;
            commit_url = commit_url + Fid;
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);

            // The whole draft is read, then trimmed of trailing spaces and line breaks.
            string str = ReplaceString(textContent.Text);

            // An untouched placeholder counts as an empty draft.
            if(str == "我也来说两句..." && is_first_foucs)
            {
                textContent.Text="";
                str = "";
            }
            if (str != "")
            {
                // content and img are escaped separately, and from is fixed at 7. img is empty
                // when no picture is attached. The site cookie is appended after "cookie=" without
                // escaping.
                commit_url = commit_url + "&content=" + Uri.EscapeDataString(str) + "&from=7&img=" + Uri.EscapeDataString(iamgeUrl ?? "") + "&cookie=";
                commit_url = commit_url + Weldalio.Sdk.CookieManager.GetOfficialSiteCookie();
            }
            else
            {
                // 输入图片但是没文字没法发送,只有文字没图片的时候可以发送
                if (imgBorder.IsVisible && str == "")
                {
                    // A picture with no text is refused. Text alone, or text with a picture, can
                    // be sent.
                    string strA = "发送失败！暂不支持单独发送图片,请输入文字内容";
                    AddWaringRecord(strA, WaringType.T5);
                    return;
                }
                //没有图像没有字不能发送
                if (imgBorder.IsVisible == false && str == "")
                {
                    string strA = "发送失败！请输入内容";
                    AddWaringRecord(strA, WaringType.T5);
                    return;
                }
             }
           
            // HttpGetStringAsync is awaited outside the try below, so a failure there is not turned
            // into its warning. No other message is sent until it returns.
            string str_reply;
            is_wait_for_response = false;
            try
            {
                str_reply = await Globals.HttpGetStringAsync(commit_url, false);
            }
            finally
            {
                // The finally block re-enables sending even when the request throws.
                is_wait_for_response = true;
            }
            try
            {
                // An empty reply shows nothing and adds no record.
                if (str_reply.Length > 0)
                {
                    //发送成功、重复发送
                    using JsonDocument doc = JsonDocument.Parse(str_reply);
                    JsonElement root = doc.RootElement;
                    JsonElement errorCode = root.GetProperty("errorCode");
                    // Both codes lead to the local echo, so resending the same text still clears
                    // the draft.
                    if (errorCode.ToString() == "0" || errorCode.ToString() == "-33")
                    {
                        AddCommit();
                    }
                    //未绑定手机号
                    else if (errorCode.ToString() == "-99")
                    {
                        string strA = "请先绑定手机号之后，才能发送";
                        AddWaringRecord(strA, WaringType.T4);
                    }
                    //封号处罚
                    else if (errorCode.ToString() == "-21")
                    {
                        string strA = "账户已被封禁，请去意见反馈处申请解禁";
                        AddWaringRecord(strA, WaringType.T3);
                    }
                 
                    //发送敏感词
                    else if (errorCode.ToString() == "-97" || errorCode.ToString() == "-98")
                    {
                        string strA = "含敏感内容,发布失败";
                        AddWaringRecord(strA, WaringType.T5);
                    }
                    //发帖过于频繁
                    else if (errorCode.ToString() == "-22")
                    {
                        string strA = "发送频率过于频繁，请稍后再试";
                        AddWaringRecord(strA, WaringType.T5);
                    }
                    else
                    {
                        string strA = "发送失败!";
                        AddWaringRecord(strA, WaringType.T5);
                    }
                }
            }
            catch (Exception)
            {
                string strA = "发送失败";
                AddWaringRecord(strA, WaringType.T5);
            }



        }
        //自动刷新
        async void _timer_elapsed(object sender, EventArgs e)
        {
            // Polling needs at least one cached message, because the last cached Pid is the
            // starting point. It asks for up to 10 messages after that Pid with sort=down.
            if (LiveShowCacheData.ListInteractiontData.Count <= 0) return;
            string useful_interact_url = LiveShowCacheData.friend_interact_url + Fid;
            string pid = LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count - 1].Pid;
            string str_reply = await Globals.HttpGetStringAsync(useful_interact_url + "&pid=" + pid + "&limit=10&sort=down", false);
            RefreshInteractionPanel(str_reply);

        }
        /// <summary>
        /// Adds a local echo of the user's own post, built from the draft and the current account,
        /// then clears the draft. The echo goes into ListInteractionRecord and RecordListBox but
        /// not ListInteractiontData, so Pid tracking is unchanged. IsCommit = "true" marks it for
        /// removal by the next poll, which brings the server's copy.
        /// </summary>
        private void AddCommit()
        {
            //创建一条消息记录
            var record = new InteractionRecord();
            LiveShowCacheData.ListInteractionRecord.Add(record);
            RecordListBox.Items.Add(record);
            //提取消息发送人信息
            var data = new InteractionData();
            string contenttemp = textContent.Text.TrimEnd('\n').TrimEnd('\r');
            // Outer spaces and trailing line breaks are removed before the text goes through
            // AddXmlExpression for display.
            data.Content = LiveShowCacheData.AddXmlExpression(contenttemp.Trim(' ').TrimEnd('\n').TrimEnd('\r'));
            // Convert.ToInt32 throws if the user id is not numeric or does not fit in an int.
            int nid = Convert.ToInt32(NewProtocol.CurrentToken.Info.UserID);
            int faceid = nid % 10000;
            // The avatar folder is the last four digits of the user id, zero-padded. For example,
            // 1234567 gives 4567 → "4567", and 205 gives "0205".
            string urlid = String.Format("{0:0000}", faceid);
            //消息发送人头像
            string avatarUrl = "http://avatar.liveshow.example/avatar/" + urlid + "/" + nid + ".gif";
            data.Avatar = avatarUrl;
            data.UserID = nid.ToString();
            // Falls back to the account name until GetNickName has filled NickName.
            data.NickName = NickName == "" ? NewProtocol.CurrentToken.Info.Account : NickName;
            data.Img = iamgeUrl;
            data.IsCommit = "true";
            record.CurrentData = data;
            //清空聊天框 
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd) { Text = "" };
            // Clears the attachment so the next post does not resend the picture.
            iamgeUrl = "";
            //聊天空间置空
            FlowDoc = new FlowDocument();
            // A new document drops the picture paragraph from view. The next upload detaches
            // ImagePargraph from the old document through its Parent.
            TalkRichTextBox.Document = FlowDoc;
            //使滚动条到底部 
            if (MainScroll != null)
                MainScroll.ScrollToBottom();
        }
        //定时刷新互动数据
        private void RefreshInteractionPanel(string str_reply)
        {
            // Handles a poll reply. A reply without a "result" property is ignored.
            var result = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
            if (!result.TryGetProperty("result",out var data))
            {
                return;
            }
            //获取当下所能接收到的最后一条消息的Pid，因后台提供的刷新协议会刷新最新的10条消息导致刷新是发现重复刷新
            int last_pid = -1;
            // int.TryParse writes 0 when it fails, so a non-numeric Pid leaves last_pid at 0
            // rather than -1.
            int.TryParse(LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count - 1].Pid, out last_pid);
            //在刷新当前消息列表时如果有自己发的消息自动删除消息队列中的commit状态的记录
            for (int j = LiveShowCacheData.ListInteractionRecord.Count - 1; j >= 0; j--)
            {
                // Walking j downward lets RemoveAt drop items without shifting the entries still
                // to be visited. Echoes are removed before the result is inspected, so they go
                // away even when nothing new arrives.
                if (LiveShowCacheData.ListInteractionRecord[j].CurrentData.IsCommit == "true")
                {
                    RecordListBox.Items.Remove(LiveShowCacheData.ListInteractionRecord[j]);
                    LiveShowCacheData.ListInteractionRecord.RemoveAt(j);
                }
            }
            // An array result carries no messages keyed by id, so there is nothing to append.
            if (data.ValueKind == JsonValueKind.Array)
            {
                return;
            }
            foreach (var item in data.EnumerateObject())
            {
                string name = item.Name;
                // Key "0" is skipped here as in the other parsers. Only numeric keys become
                // messages.
                if (name.Equals("0")) continue;
                //讲坛内容键值vslue不为0，name = 讲坛ID
                int cur_pid = -1;
                if (int.TryParse(name, out cur_pid))
                {
                    // Only ids above the newest cached one are appended, because the server
                    // returns the latest ten. For example, with last_pid 500 and keys 498–507,
                    // only 501–507 are added. last_pid is not advanced inside the loop, so the
                    // keys are appended in reply order.
                    if (cur_pid != -1 && last_pid != -1 && cur_pid > last_pid)
                    {
                        //创建一条互动消息记录
                        var record = new InteractionRecord();
                        LiveShowCacheData.ListInteractionRecord.Add(record);
                        RecordListBox.Items.Add(record);
                        var interactionData = new InteractionData();
                        LiveShowCacheData.ListInteractiontData.Add(interactionData);
                        // The new data item is last in the list, so its index is Count - 1, and
                        // analysis_json fills it through that index.
                        LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count - 1].Pid = name;

                        foreach (var comm in item.Value.EnumerateObject())
                        {
                            analysis_json(LiveShowCacheData.ListInteractiontData.Count - 1, comm);
                        }
                        record.CurrentData = interactionData;
                        // If the user has scrolled up, the view stays put and the new-message
                        // button is raised. Otherwise the view follows the new message.
                        if (is_ScrollViewEnd == false)
                        {
                            Panel.SetZIndex(NewMsgbutton, 2);//显示新消息提示
                        }
                        else
                        {
                            MainScroll.ScrollToBottom();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Handles a reply with older messages. A "[]" result, or a "-20" key whose result text
        /// contains the no-more-broadcasts message, inserts the no-more label instead. Only ids
        /// below the oldest cached one are inserted, at the front of both cached lists and of
        /// RecordListBox. Any failure is swallowed.
        /// </summary>
        private void AddPreviewMsgToPanel(string str_reply)
        {
            try
            {
                var result = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);
                if (!result.TryGetProperty("result", out var data))
                {
                    return;
                }
                //获取当下所能接收到的第一条消息的Pid，因后台提供的刷新协议会刷新最新的10条消息导致刷新是发现重复刷新
                int last_pid = -1;
                // The current oldest Pid. Anything at or above it is already shown.
                int.TryParse(LiveShowCacheData.ListInteractiontData[0].Pid, out last_pid);
                if (data.ToString() == "[]")
                {
                    AddNoMessagePanel();
                    return;
                }
                int i = 0;
                foreach (var item in data.EnumerateObject())
                {
                    if (item.Name == "-20" && data.ToString().Contains("没有更多的直播了"))
                    {
                        AddNoMessagePanel();
                        return;
                    }

                    string name = item.Name;
                    if (name.Equals("0")) continue;

                    //讲坛内容键值vslue不为0，name = 讲坛ID
                    int cur_pid = -1;
                    if (int.TryParse(name, out cur_pid))
                    {
                        // Items are inserted at i, which advances after each insert, so several
                        // older items keep their reply order above the existing ones.
                        if (cur_pid != -1 && last_pid != -1 && cur_pid < last_pid)
                        {
                            //创建一条互动消息记录
                            var record = new InteractionRecord();
                            LiveShowCacheData.ListInteractionRecord.Insert(i, record);
                            RecordListBox.Items.Insert(i, record);
                            var interactionData = new InteractionData();
                            LiveShowCacheData.ListInteractiontData.Insert(i, interactionData);
                            // The Pid and the analysis_json writes go through index 0, which is
                            // the inserted item when it is the first one (i == 0).
                            // RefreshPreviewMsg asks for a single message.
                            LiveShowCacheData.ListInteractiontData[0].Pid = name;
                            i++;
                            foreach (var comm in item.Value.EnumerateObject())
                            {
                                analysis_json(0, comm);
                            }


                            record.CurrentData = interactionData;
                        }
                    }

                }
            }
            catch
            {
                return;
            }

        }
        /// <summary>
        /// Puts the "no more messages" label at the top of the list, above the oldest message, once.
        /// </summary>
        private void AddNoMessagePanel()
        {
            // Contains keeps the label to a single copy however many times the top is reached. A
            // full reload clears it.
            if (!RecordListBox.Items.Contains(NoMsgTextBox)) RecordListBox.Items.Insert(0,NoMsgTextBox);

        }


        #region 属性
        /// <summary>
        /// Setting Fid does not fetch anything. Loading happens when the panel becomes visible.
        /// </summary>
        public string Fid
        {
            get { return _fid; }
            set
            {
                // 切换Fid时或者切多次判断
                if (_fid != value && _fid != null && is_first_foucs == false)
                {
                    // Switching from one non-null Fid to another, after the user has edited the
                    // draft, clears the text, the attachment URL and the picture paragraph, so a
                    // draft is never posted to the wrong room.
                    textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd) { Text = "" };
                    iamgeUrl = "";
                    FlowDoc.Blocks.Remove(ImagePargraph);
                }
                _fid = value;
            }
        }
        /// <summary>
        /// The anchor whose membership and user id drive the gates and the IsAnchor flag. It is
        /// read fresh at each visibility change and send.
        /// </summary>
        public Anchor NowAnchor
        {
            get { return _NowAnchor; }
            set { _NowAnchor = value; }
        }
        #endregion

        #region 互动
        /// <summary>
        /// 获取讲坛内容
        /// </summary>
        private async void GetInteractionByFid(string fid)
        {
            // The initial load asks from pid 0 with limit=15 and sort=up. An exception from the
            // request escapes this async void method, because only DoGetInteraction catches.
            string str = await Globals.HttpGetStringAsync(LiveShowCacheData.friend_interact_url + fid + "&pid=0&limit=15&sort=up", false);

            DoGetInteraction(str);
        }
        /// <summary>
        /// Builds the gate panel as a top-docked stack: a 30-pixel spacer, an image, the
        /// explanation and a clickable follow label.
        /// </summary>
        private void Init_ValidPanel()
        {
            NowFollowedButton.Foreground = LiveShowCacheData.blue_brush;
            var HeaderData = new Label
            {
                Content = "播主设置了只对已关注人员查看",

                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
            };
            var HeaderImage = LiveShowCacheData.GetResImage("res/no_result.png");
            // This local label hides the field of the same name. The field is not touched here.
            var ImageHeaderLabel = new Label { Content = HeaderImage, Height = 111, Width = 111 };
            var temp = new Label
            {
                Height = 30

            };
            DockPanel.SetDock(temp, Dock.Top);
            DockPanel.SetDock(ImageHeaderLabel, Dock.Top);
            DockPanel.SetDock(HeaderData, Dock.Top);
            DockPanel.SetDock(NowFollowedButton, Dock.Top);
            ValidPanel.Children.Add(temp);
            ValidPanel.Children.Add(ImageHeaderLabel);
            ValidPanel.Children.Add(HeaderData);
            ValidPanel.Children.Add(NowFollowedButton);

            NowFollowedButton.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                // Following is delegated to whatever handler
                // command_delegate_class.followed_anchor holds. The click does nothing when it is
                // null.
                if (command_delegate_class.followed_anchor != null)
                {
                    command_delegate_class.followed_anchor();
                }
            };
        }
        private void Init_MainPanel()
        {
            // The document must be attached before the placeholder Run is created at the selection
            // end, which belongs to this document.
            TalkRichTextBox.Document = FlowDoc;

            TextPointer TalkRichTextBoxTextPointer = TalkRichTextBox.Selection.End;
            // The Run constructor that takes a TextPointer inserts the text at that position
            // itself. This puts the grey prompt into the empty draft.
            Run OldTitleRun = new Run("我也来说两句...", TalkRichTextBoxTextPointer);

            // This range is what the placeholder checks first compare against "我也来说两句...\r\n".
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);

            CommintButton.SetForegroundKey(BrushKeys.C1);
            // IsDefault is off, so Enter in the window is not routed to this button. The text box
            // handles Enter itself.
            CommintButton.IsDefault = false;
            EmojiButton.Content = new WeldalioIcon("DrawingGroup.Smile");
            PictureButton.Content = new WeldalioIcon("DrawingGroup.Picture");
            SnapshotButton.Content = new WeldalioIcon("DrawingGroup.PrintScreen");
            DockPanel.SetDock(EmojiButton, Dock.Left);
            DockPanel.SetDock(PictureButton, Dock.Left);
            DockPanel.SetDock(SnapshotButton, Dock.Left);
            TalkPanel.SetBackgroundKey(BrushKeys.F3);


            TalkPanel.Children.Add(EmojiButton);
            TalkPanel.Children.Add(PictureButton);
            TalkPanel.Children.Add(SnapshotButton);
            // In a DockPanel the last child fills the remaining space. This empty label pushes the
            // three icon buttons to the left.
            TalkPanel.Children.Add(new Label());

            DockPanel CommitPanel = new DockPanel();

            DockPanel.SetDock(CommintButton, Dock.Right);

            CommitPanel.Children.Add(CommintButton);
            // Filler label that leaves the send button on the right edge.
            CommitPanel.Children.Add(new Label());


            MainScroll.Content = RecordListBox;

            // 加入新消息绘制层 消息层和新消息提示层
            Panel.SetZIndex(MainScroll, 1);//MainScroll值大点相对于上层
            Panel.SetZIndex(NewMsgbutton, 0);//相对于最底层

            // Both children are in the same grid cell and overlap. ZIndex decides whether the
            // new-message button is visible.
            ScrollAndNewsButtonGrid.Children.Add(MainScroll);
            ScrollAndNewsButtonGrid.Children.Add(NewMsgbutton);


            // Bottom docking stacks in the order children are added: the commit row lowest, then
            // the editor, then the toolbar. The grid is docked top and the final empty label fills
            // the rest.
            DockPanel.SetDock(ScrollAndNewsButtonGrid, Dock.Top);
            DockPanel.SetDock(TalkPanel, Dock.Bottom);
            DockPanel.SetDock(TalkRichTextBox, Dock.Bottom);
            DockPanel.SetDock(CommitPanel, Dock.Bottom);


            MainInteractionPanel.Children.Add(CommitPanel);
            MainInteractionPanel.Children.Add(TalkRichTextBox);
            MainInteractionPanel.Children.Add(TalkPanel);
            MainInteractionPanel.Children.Add(ScrollAndNewsButtonGrid);
            MainInteractionPanel.Children.Add(new Label());


            NewMsgbutton.Background = LiveShowCacheData.blue_brush;
            NewMsgbutton.SetForegroundKey(BrushKeys.C1);


        }
        /// <summary>
        /// Replaces the whole feed from a full load in two passes. The first pass creates one
        /// record and one data item per non-"0" key. The second fills them in the same order, so
        /// index i matches. Any failure is swallowed and can leave the lists only partly filled.
        /// </summary>
        private void DoGetInteraction(string str_reply)
        {
            try
            {
                JsonElement doc = LiveShowCacheData.IsHttpRequestSucessfull(str_reply);

                JsonElement result = doc.GetProperty("result");
                //清空所有消息和缓冲区
                LiveShowCacheData.ListInteractionRecord.Clear();
                LiveShowCacheData.ListInteractiontData.Clear();
                RecordListBox.Items.Clear();

                //逐条添加消息记录和消息缓存
                foreach (JsonProperty item in result.EnumerateObject())
                {
                    //讲坛内容键值vslue不为0，name = 讲坛ID
                    if (item.Name != "0")
                    {
                        //创建一条消息
                        var record = new InteractionRecord();
                        LiveShowCacheData.ListInteractionRecord.Add(record);
                        RecordListBox.Items.Add(record);
                        var data = new InteractionData();
                        LiveShowCacheData.ListInteractiontData.Add(data);
                    }
                }
                int i = 0;
                foreach (JsonProperty item in result.EnumerateObject())
                {
                    //讲坛内容键值vslue不为0，name = 讲坛ID
                    string name = item.Name;
                    if (name != "0")
                    {
                        // i counts only non-"0" keys, the same keys that created entries in the
                        // first pass.
                        LiveShowCacheData.ListInteractiontData[i].Pid = name;

                        foreach (var comm in item.Value.EnumerateObject())
                        {
                            analysis_json(i, comm);


                        }
                        LiveShowCacheData.ListInteractionRecord[i].CurrentData = LiveShowCacheData.ListInteractiontData[i];
                        i++;
                    }
                }

                if (MainScroll != null)
                    MainScroll.ScrollToBottom();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Copies one JSON property of a message into the cached data item at index. Names it does
        /// not know are ignored, so missing fields keep their defaults.
        /// </summary>
        void analysis_json(int index, JsonProperty item)
        {
            switch (item.Name)
            {
                 
                case "content":
                    LiveShowCacheData.ListInteractiontData[index].Content = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "userid":
                    LiveShowCacheData.ListInteractiontData[index].UserID = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    // A message whose userid equals the anchor's user id is flagged IsAnchor.
                    if (Weldalio.Sdk.Helpers.CovertJsonToString(item) == _NowAnchor.AnChorUserID)
                    {
                        LiveShowCacheData.ListInteractiontData[index].IsAnchor = true;

                    }
                    break;
                case "nickname":
                    LiveShowCacheData.ListInteractiontData[index].NickName = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "ftime":
                    LiveShowCacheData.ListInteractiontData[index].Ftime = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "avatar":
                    LiveShowCacheData.ListInteractiontData[index].Avatar = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "img":
                    LiveShowCacheData.ListInteractiontData[index].Img = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atImg":
                    LiveShowCacheData.ListInteractiontData[index].AtImg = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "time":
                    LiveShowCacheData.ListInteractiontData[index].Time = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    // Keeps the raw time and also a converted form from ExchangeTime.
                    LiveShowCacheData.ListInteractiontData[index].TotalTime = LiveShowCacheData.ExchangeTime(Weldalio.Sdk.Helpers.CovertJsonToString(item));
                    break;
                case "userurl":
                    LiveShowCacheData.ListInteractiontData[index].UserUrl = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atNickname":
                    LiveShowCacheData.ListInteractiontData[index].AtNickname = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atUserid":
                    LiveShowCacheData.ListInteractiontData[index].AtUserId = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atRole":
                    LiveShowCacheData.ListInteractiontData[index].AtRole = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atPid":
                    LiveShowCacheData.ListInteractiontData[index].AtPid = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                case "atContent":
                    LiveShowCacheData.ListInteractiontData[index].AtContent = Weldalio.Sdk.Helpers.CovertJsonToString(item);
                    break;
                default:
                    break;

            }
        }
        #endregion

        #region 表情
        void GetAllExpression()
        {
            // The flag is set first, so later clicks do not build the popup again.
            is_first_init_express = false;


            // The popup opens above the emoji button.
            ExpressionPop.PlacementTarget = EmojiButton;
            ExpressionPop.Placement = PlacementMode.Top;
            ExpressionPop.Child = ExpressionDock;

            ExpressionDock.Background = LiveShowCacheData.yellow_brush;
            DockPanel.SetDock(ExpressionTopDock, Dock.Top);
            DockPanel.SetDock(NormalExpressionGrid, Dock.Top);
            DockPanel.SetDock(PandaExpressionGrid, Dock.Top);


            ExpressionDock.Children.Add(ExpressionTopDock);


            ExpressionTopDock.Children.Add(NormalButton);
            ExpressionTopDock.Children.Add(PandaButton);
            // An empty element sits between the tab buttons and the filler label.
            var LabelHander = new UIElement();
            ExpressionTopDock.Children.Add(LabelHander);
            ExpressionTopDock.Background = LiveShowCacheData.yellow_brush;
            // 添加一个label用于让按钮靠左
            ExpressionTopDock.Children.Add(new Label());

            ExpressionDock.Children.Add(NormalExpressionGrid);
            ExpressionDock.Children.Add(PandaExpressionGrid);

            // Tab switching toggles the two grids' visibility and moves the underline to the
            // chosen tab.
            NormalButton.Click += delegate (Object sender, RoutedEventArgs e)
            {
                NormalExpressionGrid.Visibility = Visibility.Visible;
                PandaExpressionGrid.Visibility = Visibility.Collapsed;
                NormalButton.BorderThickness = new Thickness(0, 0, 0, 1);
                PandaButton.BorderThickness = ThickNessHelper.zero;

            };
            NormalButton.MouseEnter += (sender, e) =>
            {
                NormalButton.Background = Brushes.Yellow;
            };
            NormalButton.MouseLeave += (sender, e) =>
            {
                NormalButton.Background = LiveShowCacheData.yellow_brush;
            };
            PandaButton.Click += delegate (Object sender, RoutedEventArgs e)
            {
                PandaExpressionGrid.Visibility = Visibility.Visible;
                NormalExpressionGrid.Visibility = Visibility.Collapsed;
                NormalButton.BorderThickness = ThickNessHelper.zero;
                PandaButton.BorderThickness = new Thickness(0, 0, 0, 1);

            };
            //点击表情后将表情添加到编辑窗口中

            // 绘制网格
            Helpers.LoopAction(3, () => { NormalExpressionGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            // The normal grid has 3 rows by 10 columns, so at most 30 normal emojis are shown.
            Helpers.LoopAction(10, () => { NormalExpressionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });

            // Hardcode to emoji and Gif
            foreach (var i in ExpressionManger.NormalExpressionDic)
            {
                // Each icon path is the application base directory, then NormalPath, then the
                // dictionary value and ".png". The dictionary key is the text inserted into the
                // draft.
                string facePath = ExpressionManger.NormalPath + i.Value + ".png";
                string fullPath = AppDomain.CurrentDomain.BaseDirectory + facePath;
                Emoji emoji = new Emoji { path = fullPath, keyword = i.Key };
                LiveShowCacheData.normal_emojis.Add(emoji);
            }

            // Fills the grid row by row. break only leaves the inner loop, so once the list runs
            // out each remaining row stops at once. For example, 35 entries show 30, and 12 fill
            // row 0 and two cells of row 1.
            int count = 0;
            for (int row = 0; row < 3; row++)
            {
                for (int column = 0; column < 10; column++)
                {
                    if (count >= LiveShowCacheData.normal_emojis.Count)
                    {
                        break;
                    }
                    var emoji = LiveShowCacheData.normal_emojis[count];
                    var expressGif = new GifImage(emoji.path) { Margin = new Thickness(1), Width = 30, Height = 30, };
                    expressGif.Tag = emoji.keyword;
                    expressGif.MouseDown += (sender, e) =>
                    {
                        // Clicking an emoji closes the popup, then inserts the emoji's keyword
                        // text at the end of the selection.
                        ExpressionPop.IsOpen = false;
                        textContent = new TextRange(FlowDoc.ContentStart, FlowDoc.ContentEnd);


                        // If the prompt is still in the draft, it is cleared first so the keyword
                        // does not join the placeholder text.
                        if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                        {
                            textContent.Text = "";
                            //添加表情
                            TextPointer insertPointer = TalkRichTextBox.Selection.End;
                            var r = new Run(emoji.keyword.ToString(), insertPointer);
                            // 图像有显示就不将光标放回去
                            if (imgBorder.IsVisible == false)
                            {
                                TalkRichTextBox.Focus();
                                TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                            }
                            is_first_foucs = false;
                            return;
                        }
                        //添加表情
                        TextPointer selectionEnd = TalkRichTextBox.Selection.End;
                        var emojiRun = new Run(emoji.keyword.ToString(), selectionEnd);
                        // 图像有显示就不将光标放回去
                        if (imgBorder.IsVisible == false)
                        {
                            // Unlike the prompt branch, this path moves the caret without calling
                            // Focus.
                            TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                        }


                    };
                    NormalExpressionGrid.AddElement(expressGif, column, row);
                    count++;
                }
            }

            Helpers.LoopAction(6, () => { PandaExpressionGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto }); });
            // The panda grid has 6 rows by 10 columns, so at most 60 panda emojis are shown. They
            // are loaded from ".gif" files.
            Helpers.LoopAction(10, () => { PandaExpressionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); });

            foreach (var i in ExpressionManger.PandaExpressionDic)
            {
                string facePath = ExpressionManger.PandaPath + i.Value + ".gif";
                string fullPath = AppDomain.CurrentDomain.BaseDirectory + facePath;
                Emoji emoji = new Emoji { path = fullPath, keyword = i.Key };
                LiveShowCacheData.panda_emojis.Add(emoji);
            }
            int pandaCount = 0;
            for (int row = 0; row < 6; row++)
            {
                for (int column = 0; column < 10; column++)
                {
                    if (pandaCount >= LiveShowCacheData.panda_emojis.Count)
                    {
                        break;
                    }
                    Emoji emoji = LiveShowCacheData.panda_emojis[pandaCount];
                    // Panda GIFs keep their own size. Only the normal set is forced to 30×30.
                    var expressGif = new GifImage(emoji.path) { Margin = new Thickness(1), };
                    expressGif.Tag = emoji.keyword;
                    expressGif.MouseDown += (sender, e) =>
                    {
                        ExpressionPop.IsOpen = false;

                        // This check reads whatever range textContent last held, without
                        // rebuilding it first.
                        if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                        {
                            textContent.Text = "";
                            //添加表情图片（gif动画）
                            TextPointer insertPointer = TalkRichTextBox.Selection.End;
                            var r = new Run(emoji.keyword.ToString(), insertPointer);
                            // 图像有显示就不将光标放回去
                            if (imgBorder.IsVisible == false)
                            {
                                TalkRichTextBox.Focus();
                                TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                            }
                            is_first_foucs = false;
                            return;
                        }
                        
                        //添加表情图片（gif动画）
                        TextPointer selectionEnd = TalkRichTextBox.Selection.End;
                        var emojiRun = new Run(emoji.keyword.ToString(), selectionEnd);
                        // 图像有显示就不将光标放回去
                        if (imgBorder.IsVisible == false)
                        {
                            TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                        }

                    };
                    PandaExpressionGrid.AddElement(expressGif, column, row);
                    pandaCount++;
                }
            }


        }

        #endregion

        #region 获取用户昵称
        async void GetNickName()
        {
            // The request is awaited outside the try, so only a parse failure is swallowed.
            string str = await Globals.HttpGetStringAsync(LiveShowCacheData.get_nickname_url + NewProtocol.CurrentToken.Info.UserID, false);
            try
            {
                JsonElement doc = LiveShowCacheData.IsHttpRequestSucessfull(str);
                JsonElement result = doc.GetProperty("result");
                // Every property of result is visited, and the last value read becomes NickName.
                foreach (JsonProperty item in result.EnumerateObject())
                {
                    NickName = item.Value.ToString();
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
