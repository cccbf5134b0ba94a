/*
 * Runs the chat panel of a live room in WPF. When the panel is shown it loads the newest messages
 * for the current Fid and then polls every 40 seconds for newer ones, handling each reply on the
 * UI thread. Scrolling up at the top fetches one older message. Messages live in two shared lists
 * in LiveShowCacheData: ListInteractiontData holds the parsed fields and ListInteractionRecord
 * holds the visual records, and the Pid order in these lists anchors the poll and older-message
 * requests. The compose area is a RichTextBox with a placeholder, an emoji popup and one uploaded
 * image held in a paragraph. A send passes permission checks, strips trailing blanks, posts the
 * text with the image URL, and shows a local echo until the next poll reply removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using System.Net;
using System.IO;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Media;
using System.Timers;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using DataObject = System.Windows.DataObject;
using GifImage = Weldalio.Sdk.Controls.GifImage;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Panel = System.Windows.Controls.Panel;
using Popup = System.Windows.Controls.Primitives.Popup;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
using UserControl = System.Windows.Controls.UserControl;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.LiveShow
{
    /// <summary>
    /// 直播间互动面板
    /// </summary>
    class InteractionPanel : UserControl
    {
        //背景
        public InteractionPanel()
        {
            this.SetBackgroundKey("DataGrid.Static.Background");

            // The two alternative contents are built before any handler is attached. GetNickName
            // starts an asynchronous lookup, and AddCommit later uses its result when echoing a
            // sent message.
            Init_MainPanel();
            Init_ValidPanel();
            GetNickName();
  
            // System.Timers.Timer raises Elapsed on a pool thread, so the handler passes its work
            // to the UI thread, where the message list is read and changed.
            _timer.Elapsed += _timer_elapsed;
            // The chat panel is the starting content; the visibility handler below may swap it for
            // ValidPanel.
            Content = MainInteractionPanel;

            //可见性更改显示不同面板
            IsVisibleChanged += (sender, e) =>
            {
                // The choice between the follow prompt and the chat is made again each time the
                // panel becomes visible, so a changed anchor or membership takes effect on the
                // next show. Only BrowserAcess "2" together with IsMember exactly "false" shows
                // the prompt; a null IsMember falls through to the chat.
                if (IsVisible)
                {
                    if (_NowAnchor.BrowserAcess != null && _NowAnchor.BrowserAcess == "2" && _NowAnchor.IsMember == "false")
                    {
                        Content = ValidPanel;
                    }
                    else
                    {
                        // Showing the chat reloads the newest messages from scratch and starts the
                        // 40-second poll.
                        Content = MainInteractionPanel;
                        GetInteractionByFid(_fid);
                        _timer.Enabled = true;
                    }
                   
                }
                else
                {
                    // Hiding the panel stops the poll and pushes the new-message button back
                    // behind MainScroll, which sits at z-index 1.
                    Panel.SetZIndex(NewMsgbutton, 0);
                    _timer.Enabled = false;
                }
            };

            // A button click and a Return key press both go through CommintMessageLogic, so the
            // permission checks and the in-flight guard apply to both.
            CommintButton.Click += (sender, e) =>
                {
                    CommintMessageLogic(sender,e); 
                };

            //图片的可见性变化
            imgBorder.IsVisibleChanged += (sender, e) =>
                {
                    // The pending image URL is cleared once the image border leaves view and the
                    // image paragraph is empty or holds only a plain text run, so a deleted
                    // picture is not sent with the next message.
                    if (!imgBorder.IsVisible && ImagePargraph.Inlines.Count == 0)
                    {
                        iamgeUrl = "";
                    }

                    if (!imgBorder.IsVisible && ImagePargraph.Inlines.Count == 1 && ImagePargraph.Inlines.FirstInline.GetType() == typeof(Run))
                    {
                        iamgeUrl = "";
                    } 
                    
                };

            //点击图片上传
            PictureButton.Click += (sender, e) =>
                {
                    // Only one image can be attached. A visible PictureImage means an image is
                    // already in the box, so the user gets a warning record instead of a file
                    // dialog.
                    if (PictureImage.IsVisible)
                    {
                        string str = "目前仅支持发送一张图片,若要更换图片,请先删除聊天框中的图片！";
                        AddWaringRecord(str, WaringType.T5);
                        return;
                    }
                    ComminitPicture();
                   
                };

            //点击表情按钮的处理
            EmojiButton.Click += (sender, e) =>
                {
         
                    // The emoji popup is built on the first click only. Later clicks reopen it on
                    // the default tab, and the bottom border marks the active tab button.
                    if (is_first_init_express)
                    {
                        GetAllExpression();
                    }

                    NormalExpressionGrid.Visibility = Visibility.Visible;
                    PandaExpressionGrid.Visibility = Visibility.Collapsed;
                    ExpressionPop.IsOpen = true;
                    NormalButton.BorderThickness = new Thickness(0,0,0,1);
                    PandaButton.BorderThickness = new Thickness(0);
                };

            RecordListBox.Loaded += (sender, e) =>
                {
                    // ListBox.GetTemplateChild is protected, so it is called through reflection to
                    // reach the template Border named "Bd" and the ScrollViewer inside it.
                    // Disabling that inner vertical scrollbar leaves MainScroll as the only
                    // scroller for the list.
                    Border border = typeof(ListBox).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(RecordListBox, new object[] { "Bd" }) as Border;
                    // scroll_viewer starts as a placeholder whose Tag is null. Once the real inner
                    // viewer is found, its Tag is set to 1, so later Loaded events skip the
                    // lookup.
                    if (border != null && border.Child != null && scroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            scroll_viewer = border.Child as ScrollViewer;
                            scroll_viewer.Tag = 1;
                            scroll_viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                };


            MainScroll.ScrollChanged += (sender1, e1) =>
                {
                    // The view counts as at the end when the visible bottom reaches the content
                    // height. For example, viewport 300 at offset 700 with extent 1000 gives 1000
                    // >= 1000, which is true. RefreshInteractionPanel reads this flag to choose
                    // between scrolling to the bottom and raising the new-message button.
                    if (MainScroll.ViewportHeight + e1.VerticalOffset >= MainScroll.ExtentHeight)
                    {
                        is_ScrollViewEnd = true;
                    }
                    else
                    {
                        is_ScrollViewEnd = false;
                    }
                };

            //PreviewMouseWheel注册一个鼠标事件，并设置处理状态避免滚动事冲突。
            MainScroll.PreviewMouseWheel += (sender, e) =>
                {
                    // A negative Delta is a downward wheel turn. The Key values here only label
                    // the direction and are not sent anywhere.
                    Key key = (e.Delta < 0) ? Key.Next : Key.Prior;
                    if (key == Key.Next)
                    {
                        // Scrolling down hides the new-message button by putting it back behind
                        // MainScroll.
                        Panel.SetZIndex(NewMsgbutton, 0);
                    }

                    // Turning the wheel up while already at the top loads one older message.
                    if (MainScroll.VerticalOffset == 0 && key == Key.Prior)
                    {
                        RefreshPreviewMsg();
                    }
                };

            //需要F为面板注册一个底层的滚动事件,交于MainScrollViewer来处理
            RecordListBox.PreviewMouseWheel += (sender, e) =>
                {
                    // The wheel input is raised again as a bubbling MouseWheel event from the list
                    // box, so it travels up to MainScroll, which owns scrolling for the list.
                    MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    arg.RoutedEvent = UIElement.MouseWheelEvent;
                    arg.Source = sender;
                    RecordListBox.RaiseEvent(arg);
                };

            //滚动条到底部
            NewMsgbutton.Click += (sender, e) =>
                {
                    // Jumping to the bottom also hides the button, since the new messages are now
                    // in view.
                    Panel.SetZIndex(NewMsgbutton, 0);
                    MainScroll.ScrollToBottom();
                };

            //截屏按钮事件
            SnapshotButton.Click += (sender, e) =>
                {
                    // The same one-image rule applies here as for the picture button.
                    if (PictureImage.IsVisible)
                    {
                        string str = "目前仅支持发送一张图片,若要更换图片,请先删除聊天框中的图片！";
                        AddWaringRecord(str, WaringType.T5);
                        return;
                    }
                    DoCapatureScreen();
                   
                };

            //主框事件处理
            TalkRichTextBox.Loaded += (sender, e) =>
            {
                //手动获取焦点
                TalkRichTextBox.IsEnabled = false;
                // The control itself takes keyboard focus while the text box is disabled, so the
                // box does not get focus on load. The box is enabled again right after.
                Focusable = true;
                Focus();
                TalkRichTextBox.IsEnabled = true;
            };
            TalkRichTextBox.PreviewMouseDown += (sender, e) =>
                {
                    // The placeholder is compared together with its trailing "\r\n", which
                    // TextRange.Text adds at the end of a paragraph. It is cleared only on the
                    // first click, while is_first_foucs is still true.
                    textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
                    if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                    {
                        textContent.Text = "";
                        is_first_foucs = false;
                        TalkRichTextBox.Focus();
                    }
                };

            // With AcceptsReturn off, Return does not add a line, and the PreviewKeyDown handler
            // turns it into a send.
            TalkRichTextBox.AcceptsReturn = false;
            TalkRichTextBox.PreviewKeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Return)
                    {
                        CommintMessageLogic(sender, e);
                    }
                    else if(e.IsKeyPack(Key.V,ModifierKeys.Control) && Clipboard.GetImage() != null)//  ctrl+v 粘贴图片
                    {
                        // Ctrl+V with an image on the clipboard is marked handled, so no image is
                        // pasted into the box; images come only through the picture and snapshot
                        // buttons. Pasting text is left alone.
                        e.Handled = true;
                    }
                };

        }

        /// <summary>
        /// 执行截屏动作
        /// </summary>
        private void DoCapatureScreen()
        {
            // The tool is declared outside the try so that the finally block can dispose it even
            // when the dialog or the upload throws.
            PrireFen.CaptureImage.CaptureImageTool tool = null;
            try
            {
                tool = new PrireFen.CaptureImage.CaptureImageTool();
                if (tool.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The saved capture path is kept so the cache file can be deleted after a
                    // successful upload.
                    JtcachePath = tool.SavePath;
                    // PostPicture returns "" when the file is over the size limit, after showing
                    // its own warning; in that case nothing else happens here.
                    string result = PostPicture(LiveShowCacheData.picture_url, tool.SavePath, tool.Filename);//用post方式
                    if (result.Length > 0)
                    {                       
                        JObject jo = JObject.Parse(result);

                        // A successful upload reply has errorcode "0" and a result object. Each
                        // property name is the last segment of its path, so a path ending ".thurl"
                        // gives "thurl", and only that entry supplies the image.
                        if (jo["errorcode"].ToString() == "0")
                        {
                            foreach (var result_item in jo["result"])
                            {
                                string key = result_item.First.Path.Substring(result_item.First.Path.LastIndexOf(".") + 1);
                                if (key == "thurl")
                                {
                                    // If the placeholder is still there, it is replaced by an
                                    // empty line and the caret goes to the start, leaving a line
                                    // for text above the image.
                                    if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                                    {
                                        textContent.Text = "\r\n";

                                        TalkRichTextBox.Focus();
                                        TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;

                                    }

                                    //处理光标定位

                                    textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
                                    // An empty box also gets an empty line before the image, so
                                    // there is a line to type into ahead of the image paragraph.
                                    if (textContent.Text == "")
                                    {
                                        textContent.Text = "\r\n";
                                        TalkRichTextBox.Focus();
                                        TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;

                                    }

                                    // The thumbnail value is turned into the small-image URL that
                                    // CommintMessage later sends as the img parameter.
                                    iamgeUrl = LiveShowCacheData.GetSamllUrl(result_item.First.ToString());
                                    PictureImage = LiveShowCacheData.get_image(iamgeUrl);
                                    // The border's child is reset before the new image goes in.
                                    // The border is also detached from any earlier
                                    // InlineUIContainer, because a WPF element can have only one
                                    // logical parent.
                                    imgBorder.Child = null;
                                    imgBorder.Child = PictureImage;
                                    if (imgBorder.Parent != null)
                                    {
                                        (imgBorder.Parent as InlineUIContainer).Child = null;
                                    }

                                    InlineUIContainer uiContainer = new InlineUIContainer() { Child = imgBorder };

                                    // Clearing the paragraph first keeps a single image container
                                    // in it. A block can belong to only one document, so the
                                    // paragraph is taken out of whichever FlowDocument still owns
                                    // it, possibly one that AddCommit has replaced. It is then
                                    // appended to the end of the current document.
                                    ImagePargraph.Inlines.Clear();
                                    ImagePargraph.Inlines.Add(uiContainer);
                                    FlowDocument ownerDoc = ImagePargraph.Parent as FlowDocument;
                                    if (ownerDoc != null)
                                    {
                                        ownerDoc.Blocks.Remove(ImagePargraph);
                                    }
                                    TalkRichTextBox.Document.Blocks.Add(ImagePargraph);

                                }
                            }
                            // The capture cache file is deleted only on the success path; after an
                            // error reply or an exception it stays on disk.
                            if (File.Exists(JtcachePath))
                            {
                                File.Delete(JtcachePath);
                            }
                        }
                        else
                        {
                            // On a non-zero errorcode, the result value itself is shown as the
                            // warning text.
                            string message1 = jo["result"].ToString();
                            AddWaringRecord(message1, WaringType.T5);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception goes straight to the generic warning.
                string str = "上传图片失败，请稍后重试！";
                AddWaringRecord(str, WaringType.T5);
            }
            finally
            {
                // The capture tool is disposed whether or not an exception is thrown.
                if (tool != null)
                {
                    tool.Dispose();
                }
            }
        }

        /// <summary>
        /// 提交图片处理
        /// </summary>
        private void ComminitPicture()
        {
            try
            {
                // Follows the same upload and insert flow as the snapshot path, but the file comes
                // from an open-file dialog and is never deleted afterwards.
                OpenFileDialog openFile = new OpenFileDialog();
                openFile.Multiselect = false;
                openFile.RestoreDirectory = true;
                openFile.Filter = "All Pic|*.jpg;*.bmp;*.png;*.gif;*.tif;*.tiff|JPG|*.jpg|BMP|*.bmp|PNG|*.png|GIF|*.gif|TIF|*.tif|TIFF|*.tiff";
                openFile.FilterIndex = 0;
                // ShowDialog returns a nullable bool, and Value is true only when a file was
                // chosen.
                if (openFile.ShowDialog().Value)
                {
                    string path = openFile.FileName;
                    string filename = openFile.SafeFileName;
                    string result = PostPicture(LiveShowCacheData.picture_url, path, filename);//用post方式
                    if (result.Length > 0)
                    {
                        JObject jo = JObject.Parse(result);

                        if (jo["errorcode"].ToString() == "0")
                        {
                            foreach (var result_item in jo["result"])
                            {
                                string key = result_item.First.Path.Substring(result_item.First.Path.LastIndexOf(".") + 1);
                                if (key == "thurl")
                                {
                                    if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                                    {
                                        textContent.Text = "\r\n";

                                        TalkRichTextBox.Focus();
                                        TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;

                                    }

                                    //处理光标定位

                                    textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
                                    if (textContent.Text == "")
                                    {
                                        textContent.Text = "\r\n";
                                        TalkRichTextBox.Focus();
                                        TalkRichTextBox.CaretPosition = FlowDoc.ContentStart;

                                    }

                                    iamgeUrl = LiveShowCacheData.GetSamllUrl(result_item.First.ToString());
                                    PictureImage = LiveShowCacheData.get_image(iamgeUrl);
                                    imgBorder.Child = null;
                                    imgBorder.Child = PictureImage;
                                    if (imgBorder.Parent != null)
                                    {
                                        (imgBorder.Parent as InlineUIContainer).Child = null;
                                    }
                                   

                                    InlineUIContainer uiContainer = new InlineUIContainer() {Child = imgBorder};
                                   
                                    // Here the container is added to the paragraph without
                                    // clearing its inlines first.
                                    ImagePargraph.Inlines.Add(uiContainer);
                                    FlowDocument ownerDoc = ImagePargraph.Parent as FlowDocument;
                                    if (ownerDoc != null)
                                    {
                                        ownerDoc.Blocks.Remove(ImagePargraph);
                                    }
                                    TalkRichTextBox.Document.Blocks.Add(ImagePargraph);

                                }
                            }
                        }
                        else
                        {
                            string message1 = jo["result"].ToString();                           
                            AddWaringRecord(message1, WaringType.T5);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string str = "上传图片失败,请稍后重试！";
                AddWaringRecord(str, WaringType.T5);
            }
        }

        /// <summary>
        /// 上传照片
        /// </summary>
        public string PostPicture(string url, string path,string filename)
        {
            // The MIME subtype is the text after the last dot. For example, "C:\pics\a.png" gives
            // "png", which is sent as image/png. A path without a dot gives position -1, and the
            // whole path becomes the type.
            int position = path.LastIndexOf('.');
            string type = path.Substring(position + 1, path.Length - position - 1);

            HttpWebRequest request;
            request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            // The body is written as the header bytes, then the raw file bytes, then the footer
            // bytes. The footer adds a second form field named toJSON and the closing delimiter.
            string boundary = "---------------------------91811647521344";
            request.ContentType = " multipart/form-data; boundary=" + boundary;
            #region 正式
            var memStream = new MemoryStream();
            StringBuilder sbHeader = new StringBuilder();
            sbHeader.Append("-----------------------------91811647521344");
            sbHeader.Append("\r\n");
            sbHeader.Append("Content-Disposition: form-data; name=\"upfile\"; filename=\"" + filename + "\"");
            sbHeader.Append("\r\n");
            sbHeader.Append("Content-Type: ");
            sbHeader.Append("image/" + type);
            sbHeader.Append("\r\n\r\n");
            string strPostHeader = sbHeader.ToString();
            byte[] postHeaderBytes = Encoding.UTF8.GetBytes(strPostHeader);

            //构建表单尾部
            StringBuilder sbFooter = new StringBuilder();
            sbFooter.Append("\r\n-----------------------------91811647521344\r\n");
            sbFooter.Append("Content-Disposition: form-data; name=\"toJSON\"\r\n");
            sbFooter.Append("\r\n[object HTMLInputElement]\r\n");
            sbFooter.Append("-----------------------------91811647521344--");
            byte[] boundaryBytes = Encoding.UTF8.GetBytes(sbFooter.ToString());


            // 上传文件部分处理  
            FileStream fileStream = null;
            long contentLength = 0;         //请求流长度  

            //尝试打开文件并获得文件长度
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            // Files over 2 * 1024 * 1024 = 2,097,152 bytes are refused before any request is sent.
            // A warning is shown and "" is returned, which both callers treat as nothing to do.
            // The file is opened before the try, so a failure to open throws straight to the
            // caller.
            if (fileStream.Length > 2 * 1024 * 1024)
            {
                string msg = "上传图片大小不得超出2M,请重试！";
                AddWaringRecord(msg, WaringType.T5);
                fileStream.Close();
                return "";
            }


            //整个请求流长度
            contentLength = postHeaderBytes.Length + fileStream.Length + boundaryBytes.Length;
            request.ContentLength = contentLength;

            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    //先把messageBody写到请求流
                    requestStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

                    // The copy buffer holds at most 4096 bytes, or less for a smaller file. Each
                    // chunk is written until Read returns 0.
                    byte[] buff = new byte[Math.Min(4096, fileStream.Length)];
                    int size = 0;
                    int count = 0;
                    while ((size = fileStream.Read(buff, 0, buff.Length)) != 0)
                    {
                        requestStream.Write(buff, 0, size);
                        count++;
                    }
                    //把尾部写到请求流
                    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                }

                // 获取响应内容  
                string line = "";
                string Result = "";
                // The reply is read with Encoding.Default one line at a time, and each line is
                // followed by "\r\n", so any non-empty result ends with a line break. Callers pass
                // the result to JObject.Parse.
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader streamReader = new StreamReader(stream, Encoding.Default))
                {
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        Result = Result + line + "\r\n";
                    }
                }

                return Result;
            }
            finally
            {
                // The file is closed whether the upload succeeds or throws. Exceptions from the
                // request still reach the caller's catch.
                fileStream.Close();
            }
            # endregion
        }

        /// <summary>
        /// 刷新往期消息
        /// </summary>
        private void RefreshPreviewMsg()
        {
            //获得消息的接口
            try
            {
                // The oldest loaded message is needed because its Pid anchors the request, which
                // asks for one message with limit=1 and sort=up. Any exception here is swallowed.
                if (LiveShowCacheData.ListInteractiontData.Count == 0)
                {
                     return;
                }
                string url = LiveShowCacheData.friend_interact_url + Fid;

                string pid = LiveShowCacheData.ListInteractiontData[0].Pid;
                url += "&pid=" + pid;
                url += "&limit=1" + "&sort=up";

                http_RequestArgs args = new http_RequestArgs(url);

                DataService.Current.Provider.SendRequest(args)
                .DoneUI(delegate(Requestor req, ReplyData e)
                {
                    // DoneUI runs this on the UI thread, and the requestor is then handed to
                    // GC_Timer_Instance.
                    AddPreviewMsgToPanel(e);
                    //计时器计数
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// 获取滚动条
        /// </summary>
        /// <param name="dep"></param>
        /// <returns></returns>
        private ScrollBar GetScrollBar(DependencyObject dep)
        {
            // Searches the visual tree depth first. It checks each child before descending into
            // it, returns the first ScrollBar found, and returns null when the subtree has none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(dep, i);
                if (obj != null && obj is ScrollBar)
                {
                    return obj as ScrollBar;
                }
                else
                {
                    ScrollBar bar = GetScrollBar(obj);
                    if (bar != null)
                        return bar;
                }
            }
            return null;
        }


        /// <summary>
        /// 发送图片,文字逻辑处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommintMessageLogic(object sender, RoutedEventArgs e)
        {

            // The checks run in order. A missing or bad user returns silently, a guest gets a T1
            // warning and a non-member gets a T2 warning; a null IsMember passes.
            UserInfo info = UserManagement.CurrentUser;

            if (info == null || info.is_bad())
            {
                return;
            }

            //主播指定的权限的处理
            if (info.is_guest())
            {
                string str = "请使用注册账户登录并关注直播间之后,才能发送！";
                AddWaringRecord(str, WaringType.T1);

                return;
            }
            if (_NowAnchor.IsMember != null && _NowAnchor.IsMember == "false")
            {
                string str = "请关注直播间之后,才能发送！";
                AddWaringRecord(str, WaringType.T2);

                return;
            }

            // is_wait_for_response is true when no send is in flight. While a reply is pending,
            // further clicks and Return presses are ignored.
            if (is_wait_for_response)
            {
                CommintMessage();
            }
        }

        private void AddWaringRecord(string str, WaringType type)
        {
            // Warnings go only into the list box, not into the shared cache lists, so code that
            // indexes ListInteractiontData does not see them. DoGetInteraction's reload clears
            // them along with the other items.
            InteractionRecord record = new InteractionRecord();
            RecordListBox.Items.Add(record);

            InteractionData record_info = new InteractionData() {IsWaringMessage = "true" , WaringMessageType = type, Content = str} ;
            record.CurrentData = record_info;
            if (MainScroll != null)
            {
                MainScroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// 处理无聊的空行,返回需要提交的内容
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string ReplaceString(string str)
        {
            // Strips one trailing space or one "\r\n" pair per call and then recurses. For
            // example, "hi \r\n" becomes "hi " and then "hi", which ends in neither and is
            // returned. Strings shorter than two characters come back unchanged, so a lone " "
            // stays, while "\r\n" alone becomes "".
            if (str.Length < 2 )
            {
                return str;
            }

            string str_1 = str.Substring(str.Length - 1, 1);
            string str_2 = str.Substring(str.Length - 2, 2);
            if (str_1 == " ")
            {
              str =  str.Substring(0, str.Length - 1);
            }
            else if (str_2 == "\r\n")
            {
                str = str.Substring(0, str.Length - 2);
            }
            else if (str_1 != "" && str_2 != "\r\n")
            {
                return str;
            }

            return ReplaceString(str);
        }

        /// <summary>
        /// 提交一个新互动
        /// </summary>
        private void CommintMessage()
        {
            // The URL is commint_url followed directly by Fid, and the other parameters are
            // appended only when there is text.
            string url=LiveShowCacheData.commint_url;
            url += Fid;
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);
            //处理丑陋的空行
            string message = ReplaceString(textContent.Text);

            // After stripping, an untouched placeholder reads "我也来说两句...". It is treated as empty
            // so that the placeholder is never sent.
            if (message == "我也来说两句..." && is_first_foucs)
            {
                textContent.Text = "";
                message = "";
            }

            if (message != "")
            {        
                // The text and the image URL are percent-escaped, and an empty iamgeUrl gives
                // "img=". The cookie string is appended as it is.
                url += "&content=" + Uri.EscapeDataString(message) + "&from=7" + "&img=" + Uri.EscapeDataString(iamgeUrl ?? "") + "&cookie=";
                url += http_request.current_cookie as string;
               
            }
            else if (imgBorder.IsVisible == true && message == "")
            {
                //表示目前仅仅处理文字和图片
                string str = "发送失败！暂不支持单独发送图片,请输入文字内容";
                // An image with no text is refused, so a request is only made when there is text.
                AddWaringRecord(str, WaringType.T5);

                return;
            }
            else if (imgBorder.IsVisible == false && message == "")
            {
                //表示目前仅仅处理文字和图片
                string str = "发送失败！请输入内容";
                AddWaringRecord(str, WaringType.T5);

                return;
            }

            http_RequestArgs args = new http_RequestArgs(url);

            Requestor req = DataService.Current.Provider.SendRequest(args);
            // The flag is cleared right after sending. The reply handler sets it back on the UI
            // thread whatever the outcome, which lets the next send through.
            is_wait_for_response = false;
            req.DoneUI(delegate(Requestor requestor, ReplyData reply)
            {
                is_wait_for_response = true;
                try
                {
                    var data = reply as http_ReplyData;
                    GC_Timer_Instance.GetInstance().AddNewRequest(requestor);

                    if (data.data.Length > 0)
                    {

                        // This reply uses the key errorCode, while the upload reply uses
                        // errorcode. "0" and "-33" both count as sent and add the local echo.
                        // "-99", "-21", "-97"/"-98" and "-22" each map to a specific warning, and
                        // any other code gives a generic one. An empty reply body shows nothing.
                        JToken error_code = JObject.Parse(data.data)["errorCode"];
                        if (error_code.ToString() == "0" || error_code.ToString() == "-33")
                        {
                            AddCommit();    //表示提交成功
                        }
                        else if (error_code.ToString() == "-99")    //没有绑定手机号,警告
                        {
                            string warning = "请先绑定手机号之后，才能发送";
                            AddWaringRecord(warning, WaringType.T4);
                        }
                        else if (error_code.ToString() == "-21")    //表示被禁止
                        {
                            string warning = "账户已被封禁，请去意见反馈处申请解禁";
                            AddWaringRecord(warning, WaringType.T3);
                            
                        }
                        else if (error_code.ToString() == "-97" || error_code.ToString() == "-98")
                        {    //表示内容中含有非法字眼,不允许提交
                            string warning = "含敏感内容,发布失败";
                            AddWaringRecord(warning, WaringType.T5); 
                           
                        }
                        else if (error_code.ToString() == "-22")
                        {
                            string warning = "发送频率过于频繁，请稍后再试";
                            AddWaringRecord(warning, WaringType.T5);
                        }
                        else
                        {
                            string warning = "发送失败!";
                            AddWaringRecord(warning, WaringType.T5);
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Ends up here when the reply fails to parse, when it is not an
                    // http_ReplyData, or when AddCommit throws.
                    string warning = "发送失败";
                    AddWaringRecord(warning, WaringType.T5);
                }
            });
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            // The poll asks for up to ten messages after the newest loaded Pid, with limit=10 and
            // sort=down. RefreshInteractionPanel keeps only those whose key is larger than that
            // Pid.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                // Without a loaded message there is no newest pid to poll after.
                if (LiveShowCacheData.ListInteractiontData.Count == 0) return;
                string url = LiveShowCacheData.friend_interact_url + Fid;
                // The last entry holds the newest Pid, because the initial load and every poll
                // append in order.
                string pid = LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count-1].Pid;
                url += "&pid=" + pid;
                url += "&limit=10" + "&sort=down";

                http_RequestArgs args = new http_RequestArgs(url);

                DataService.Current.Provider.SendRequest(args)
                .DoneUI(delegate(Requestor req, ReplyData e1)
                {
                    RefreshInteractionPanel(e1);
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                });
            }));
        }

        /// <summary>
        /// 添加提交记录
        /// </summary>
        private void AddCommit()
        {

            // The echo goes into ListInteractionRecord and the list box but not into
            // ListInteractiontData, and it is marked IsCommit "true". RefreshInteractionPanel
            // removes every such echo on its next successful reply, and the server's copy arrives
            // through the poll.
            InteractionRecord record = new InteractionRecord();
            LiveShowCacheData.ListInteractionRecord.Add(record);
            RecordListBox.Items.Add(record);

            InteractionData record_info = new InteractionData();
            // A trailing "\n" and then a trailing "\r" are trimmed, so "hi\r\n" becomes "hi\r" and
            // then "hi". Spaces are trimmed from both ends, and the line ends are trimmed again
            // before AddXmlExpression.
            string trim_str = textContent.Text.TrimEnd(new char[] {'\n'}).TrimEnd(new char[] {'\r'});
            record_info.Content = LiveShowCacheData.AddXmlExpression(trim_str.Trim(new char[]{' '}).TrimEnd(new char[] {'\n'}).TrimEnd(new char[] {'\r'}));
            //获取头像相关的数据
            int userid_num = Convert.ToInt32(DataService.Current.auth_info.UserID);
            // The avatar folder is the last four digits of the user id, zero-padded: 1234567 gives
            // 4567, and 120003 gives 3, written "0003". Convert.ToInt32 throws on a non-numeric
            // id, which the reply handler's catch turns into a failure warning.
            int id = userid_num % 10000;
            string folder_str = String.Format("{0:0000}", id);
            string avatar_str = "http://u.avatar.example/avatar/" + folder_str + "/" + userid_num.ToString() + ".gif";
            record_info.Avatar = avatar_str;
            record_info.UserID = userid_num.ToString();
            // Falls back to the account name when GetNickName has not filled NickName.
            record_info.NickName = (NickName == "" ? DataService.Current.auth_info.UserAccount : NickName);
            record_info.Img = iamgeUrl;
            record_info.IsCommit = "true";

            record.CurrentData = record_info;

            // The box is emptied by replacing its whole FlowDocument, which also takes the image
            // paragraph out of view. ImagePargraph stays owned by the old document until the next
            // upload moves it.
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd) { Text = "" };
            iamgeUrl = "";
            FlowDoc = new FlowDocument();
            TalkRichTextBox.Document = FlowDoc;

            if (MainScroll != null)
            {
                MainScroll.ScrollToBottom();
            }
        }

        private void RefreshInteractionPanel(ReplyData e)
        {
            // IsHttpRequestSucessfull returns null for a failed reply, and then nothing changes.
            JObject jo = LiveShowCacheData.IsHttpRequestSucessfull(e);
            if (jo == null)
            {
                return;
            }

            JToken list_array = jo["result"];

            int pid = -1;

            // A poll is sent only while messages are loaded, so an empty list here was reloaded
            // since and the reply is dropped.
            if (LiveShowCacheData.ListInteractiontData.Count == 0) return;
            // pid is the newest loaded key. If it does not parse, TryParse sets it to 0, so every
            // positive key is accepted.
            Int32.TryParse(LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count - 1].Pid, out pid);

            // Echoes are removed from the end backwards, so the RemoveAt indexes stay valid. This
            // runs on every successful reply, even one that brings no new messages.
            for (int i = LiveShowCacheData.ListInteractionRecord.Count - 1; i >= 0; i--)
            {
                if (LiveShowCacheData.ListInteractionRecord[i].CurrentData.IsCommit == "true")
                {
                    RecordListBox.Items.Remove(LiveShowCacheData.ListInteractionRecord[i]);
                    LiveShowCacheData.ListInteractionRecord.RemoveAt(i);
                }
            }

            // Each result property is one message keyed by its Pid, and the key is the last path
            // segment, so "result.1052" gives "1052". Key "0" is skipped, and only keys above the
            // newest pid are appended, so a message already loaded is not added again.
            foreach (var list_array_item in list_array.Children())
            {
                string key = list_array_item.First.Path.Substring(list_array_item.First.Path.LastIndexOf(".") + 1);
                if (key == "0")
                {
                    continue;
                }
                int int_key = -1;
                if (Int32.TryParse(key, out int_key))
                {
                    if (int_key != -1 && pid != -1 && int_key > pid)
                    {
                        InteractionRecord record = new InteractionRecord();
                        LiveShowCacheData.ListInteractionRecord.Add(record);
                        RecordListBox.Items.Add(record);

                        InteractionData record_info = new InteractionData();
                        LiveShowCacheData.ListInteractiontData.Add(record_info);

                        // The new data object is the last entry, so analysis_json fills it through
                        // index Count - 1.
                        LiveShowCacheData.ListInteractiontData[LiveShowCacheData.ListInteractiontData.Count - 1].Pid = key;
                        foreach (var item in list_array_item.First.Children())
                        {
                            analysis_json(LiveShowCacheData.ListInteractiontData.Count - 1, item);
                        }

                        record.CurrentData = record_info;

                        // When the user has scrolled up, the view is left where it is and the
                        // new-message button is raised to z-index 2, above MainScroll.
                        if (!is_ScrollViewEnd)
                        {
                            Panel.SetZIndex(NewMsgbutton, 2);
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
        /// 添加预览消息
        /// </summary>
        /// <param name="e"></param>
        private void AddPreviewMsgToPanel(ReplyData e)
        {
            try
            {
                JObject jo = LiveShowCacheData.IsHttpRequestSucessfull(e);

                if (jo == null)
                {
                    return;
                }

                JToken list_array = jo["result"];

                int pid = -1;
                // This is the oldest loaded Pid. An empty list throws here, and the catch drops
                // the reply.
                Int32.TryParse(LiveShowCacheData.ListInteractiontData[0].Pid, out pid);
                //判断返回的数据是不是空的
                if (list_array.ToString() == "[]")
                {
                    AddNoMessagePanel();
                    return;
                }

                int insert_index = 0;
                foreach (var list_array_item in list_array.Children())
                {
                  
                    //判断第一个是不是-20，获取更多的数据出错处理
                    if (list_array_item.First.ToString() == "-20" && list_array.ToString().Contains("没有更多的直播了"))
                    {
                        AddNoMessagePanel();
                        return;
                    }               

                string key = list_array_item.First.Path.Substring(list_array_item.First.Path.LastIndexOf(".") + 1);
                if (key == "0")
                {
                    continue;
                }
                    int int_key = -1;
                    if (Int32.TryParse(key, out int_key))
                    {
                        // Only keys below the oldest pid are taken. Each one is inserted at
                        // insert_index, starting from the top, and its Pid and fields are written
                        // through index 0.
                        if (int_key != -1 && pid != -1 && int_key < pid)
                        {
                            InteractionRecord record = new InteractionRecord();
                            LiveShowCacheData.ListInteractionRecord.Insert(insert_index, record) ;
                            RecordListBox.Items.Insert(insert_index, record);

                            InteractionData record_info = new InteractionData();
                            LiveShowCacheData.ListInteractiontData.Insert(insert_index, record_info);

                            LiveShowCacheData.ListInteractiontData[0].Pid = key;
                            insert_index++;
              
                            foreach (var item in list_array_item.First.Children())
                            {
                                analysis_json(0, item);
                            }

                            record.CurrentData = record_info;
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// 添加没有更多的分割线
        /// </summary>
        private void AddNoMessagePanel()
        {   
            // The divider is a single shared Label, inserted at the top at most once, since a
            // UIElement cannot sit in two places.
            if (!RecordListBox.Items.Contains(NoMsgTextBox))
            {
                RecordListBox.Items.Insert(0,NoMsgTextBox);
            }
        }

        /// <summary>
        /// 与客户端进行交流对象,供外部赋值(优化将会赋值)
        /// </summary>
        string _fid = null;
        public string Fid
        {
            get { return _fid; }
            set
            {
                // Changing the room clears the draft text and the pending image. This happens only
                // when a previous Fid existed, the new value differs, and the user has already
                // replaced the placeholder, so the first assignment keeps the placeholder. The new
                // fid is stored in every case, and messages for it load on the next visibility
                // change.
                if (_fid != value          //辅助剔除相同fid来自外部的同频赋值  
                    && _fid != null     //剔除第一次赋值 调用聊天框初始化事件
                    && !is_first_foucs
                    )    //如果原始的消息框已经发现了变化
                {
                    textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd) { Text = "" };
                    iamgeUrl = "";
                    FlowDoc.Blocks.Remove(ImagePargraph);
                }
                _fid = value;

              
            }
        }

        /// <summary>
        /// Starts as an empty Anchor, so the visibility and send checks have an object to read
        /// before NowAnchor is assigned.
        /// </summary>
        Anchor _NowAnchor = new Anchor();
        public Anchor NowAnchor
        {
            get { return _NowAnchor; }
            set
            {
                _NowAnchor = value;
            }
        }

        /// <summary>
        /// 根据FID来获得相关的聊天信息
        /// </summary>
        /// <param name="fid"></param>
        private void GetInteractionByFid(string fid)
        {
            // The initial load starts from pid=0 and asks for 15 messages with sort=up.
            // DoGetInteraction then replaces everything shown.
            string url = LiveShowCacheData.friend_interact_url + fid;
            url += "&pid=0" + "&limit=15" + "&sort=up";
            http_RequestArgs args = new http_RequestArgs(url);
            DataService.Current.Provider.SendRequest(args)
            .DoneUI(delegate(Requestor req, ReplyData e)
            {
                DoGetInteraction(e);
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
            });
        }

        /// <summary>
        /// 解析获取到的聊天信息并填充面板
        /// </summary>
        /// <param name="e"></param>
        private void DoGetInteraction(ReplyData e)
        {
            try
            {
                JObject jo = LiveShowCacheData.IsHttpRequestSucessfull(e);
                if (jo != null)
                {
                    JToken list_array = jo["result"];

                    // All three collections are cleared together, which also drops local echoes,
                    // warnings and the no-more divider. After this, ListInteractionRecord,
                    // ListInteractiontData and the list box line up index for index.
                    LiveShowCacheData.ListInteractionRecord.Clear();
                    LiveShowCacheData.ListInteractiontData.Clear();
                    RecordListBox.Items.Clear();

                    //先为每条消息建好记录
                    foreach (var list_array_item in list_array.Children())
                    {
                        string key = list_array_item.First.Path.Substring(list_array_item.First.Path.LastIndexOf(".") + 1);
                        if (key == "0")
                        {
                            continue;
                        }

                        InteractionRecord record = new InteractionRecord();
                        LiveShowCacheData.ListInteractionRecord.Add(record);
                        RecordListBox.Items.Add(record);

                        InteractionData record_info = new InteractionData();
                        LiveShowCacheData.ListInteractiontData.Add(record_info);
                    }

                    //再逐条填充数据
                    int index = 0;
                    // This second pass walks the same children in the same order as the first,
                    // skipping key "0" again. Index k in both lists therefore refers to the k-th
                    // message of the reply.
                    foreach (var list_array_item in list_array.Children())
                    {
                        string key = list_array_item.First.Path.Substring(list_array_item.First.Path.LastIndexOf(".") + 1);
                        if (key == "0")
                        {
                            continue;
                        }

                        LiveShowCacheData.ListInteractiontData[index].Pid = key;
                        foreach (var item in list_array_item.First.Children())
                        {
                            analysis_json(index, item);
                        }

                        LiveShowCacheData.ListInteractionRecord[index].CurrentData = LiveShowCacheData.ListInteractiontData[index];
                        index++;
                    }
                }

                // Scrolls to the bottom even when the reply failed.
                if (MainScroll != null)
                {
                    MainScroll.ScrollToBottom();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 解析单条消息的一个字段
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        private void analysis_json(int index, JToken item)
        {
            // item is one field of a message. Its name is the last path segment, so
            // "result.1052.nickname" gives "nickname", and item.First is its value. Unknown field
            // names are ignored.
            string key = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            InteractionData data = LiveShowCacheData.ListInteractiontData[index];

            if (key == "content")
            {
                data.Content = item.First.ToString();
            }
            else if (key == "userid")
            {
                data.UserID = item.First.ToString();
                // A message whose userid equals the anchor's user id is flagged as the anchor's
                // own.
                if (item.First.ToString() == _NowAnchor.AnChorUserID)
                {
                    data.IsAnchor = true;
                }
            }
            else if (key == "nickname")
            {
                data.NickName = item.First.ToString();
            }
            else if (key == "ftime")
            {
                data.Ftime = item.First.ToString();
            }
            else if (key == "avatar")
            {
                data.Avatar = item.First.ToString();
            }
            else if (key == "img")
            {
                data.Img = item.First.ToString();
            }
            else if (key == "atImg")
            {
                data.AtImg = item.First.ToString();
            }
            else if (key == "time")
            {
                data.Time = item.First.ToString();
                // The raw time is kept, and it is also converted through ExchangeTime into
                // TotalTime.
                data.TotalTime = LiveShowCacheData.ExchangeTime(item.First.ToString());
            }
            else if (key == "userurl")
            {
                data.UserUrl = item.First.ToString();
            }
            else if (key == "atNickname")
            {
                data.AtNickname = item.First.ToString();
            }
            else if (key == "atUserid")
            {
                data.AtUserId = item.First.ToString();
            }
            else if (key == "atRole")
            {
                data.AtRole = item.First.ToString();
            }
            else if (key == "atPid")
            {
                data.AtPid = item.First.ToString();
            }
            else if (key == "atContent")
            {
                data.AtContent = item.First.ToString();
            }
        }

        //主播指令数据有问题的做法  
        private void Init_ValidPanel()
        {
            // Builds the follow prompt that replaces the chat. A 30-pixel spacer, a 111-pixel
            // image, the notice text and the follow label are docked to the top in that order.
            NowFollowedButton.Foreground = LiveShowCacheData.blue_brush;
            Label downLabel = new Label()
            {
                Content = "播主设置了只对已关注人员查看",
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            Image lockImage = LiveShowCacheData.GetResImage("res/no_result.png");
            Label LiveStatusTextPanel = new Label()
            {
                Content = lockImage,
                Height = 111,
                Width = 111
            };
            //表示上边距
            Label HeaderPadingLabel = new Label() { Height = 30 };

            DockPanel.SetDock(HeaderPadingLabel, Dock.Top);
            DockPanel.SetDock(LiveStatusTextPanel, Dock.Top);
            DockPanel.SetDock(downLabel, Dock.Top);
            DockPanel.SetDock(NowFollowedButton, Dock.Top);
            ValidPanel.Children.Add(HeaderPadingLabel);
            ValidPanel.Children.Add(LiveStatusTextPanel);
            ValidPanel.Children.Add(downLabel);
            ValidPanel.Children.Add(NowFollowedButton);
            NowFollowedButton.MouseLeftButtonDown += (sender, e) =>
            {
                // The follow action is whatever delegate is set on command_delegate_class; when
                // none is set, the click does nothing.
                if (command_delegate_class.followed_anchor != null)
                {
                    command_delegate_class.followed_anchor();
                }
            };
        }


        /// <summary>
        /// 实时片初始化函数
        /// </summary>
        private void Init_MainPanel()
        {
            //设置互动栏
            DockPanel EmojiAndImagePanel = new DockPanel();

            // The placeholder run goes into the empty document, and textContent covers the whole
            // range. The mouse, emoji and send handlers compare against "我也来说两句...\r\n" while
            // is_first_foucs is true.
            TalkRichTextBox.Document = FlowDoc;
            TextPointer textPointer = TalkRichTextBox.Selection.End;
            new Run("我也来说两句...", textPointer);
            textContent = new TextRange(TalkRichTextBox.Document.ContentStart, TalkRichTextBox.Document.ContentEnd);


            CommintButton.SetForegroundKey("Brush.TextHighlight");
            CommintButton.Background = LiveShowCacheData.blue_brush;
            EmojiButton.Content = new WeldalioIcon("DrawingGroup.Smile");
            PictureButton.Content = new WeldalioIcon("DrawingGroup.Picture");
            SnapshotButton.Content = new WeldalioIcon("DrawingGroup.PrintScreen");

            // The three icon buttons dock left, and the trailing Label takes the remaining width
            // as the last child.
            DockPanel.SetDock(EmojiButton, Dock.Left);
            DockPanel.SetDock(PictureButton, Dock.Left);
            DockPanel.SetDock(SnapshotButton, Dock.Left);
            EmojiAndImagePanel.SetBackgroundKey("Color.AnchorBack");


            EmojiAndImagePanel.Children.Add(EmojiButton);
            EmojiAndImagePanel.Children.Add(PictureButton);
            EmojiAndImagePanel.Children.Add(SnapshotButton);
            EmojiAndImagePanel.Children.Add(new Label());

            DockPanel CommintPanel = new DockPanel();

            // The send button docks right, and a filler Label takes the space to its left.
            DockPanel.SetDock(CommintButton, Dock.Right);


            CommintPanel.Children.Add(CommintButton);
            CommintPanel.Children.Add(new Label());

            //表示一个滚动面板
            MainScroll.Content = RecordListBox;
            // MainScroll and the new-message button share one grid cell. The button sits at
            // z-index 0, behind MainScroll at 1, until RefreshInteractionPanel raises it to 2.
            Panel.SetZIndex(MainScroll, 1);
            Panel.SetZIndex(NewMsgbutton, 0);
            ScrollAndNewsButtonGrid.Children.Add(MainScroll);
            ScrollAndNewsButtonGrid.Children.Add(NewMsgbutton);

            DockPanel.SetDock(ScrollAndNewsButtonGrid, Dock.Top);
            DockPanel.SetDock(EmojiAndImagePanel, Dock.Bottom);
            DockPanel.SetDock(TalkRichTextBox, Dock.Bottom);
            DockPanel.SetDock(CommintPanel, Dock.Bottom);

            // Bottom-docked children stack upward in the order they are added: the send row at the
            // very bottom, the text box above it and the emoji and image row above that. The
            // message grid docks to the top, and the final Label fills what is left.
            MainInteractionPanel.Children.Add(CommintPanel);
            MainInteractionPanel.Children.Add(TalkRichTextBox);
            MainInteractionPanel.Children.Add(EmojiAndImagePanel);
            MainInteractionPanel.Children.Add(ScrollAndNewsButtonGrid);
            MainInteractionPanel.Children.Add(new Label());

            //设置底部的new消息按钮
            NewMsgbutton.Background = LiveShowCacheData.blue_brush;
            NewMsgbutton.SetForegroundKey("Brush.TextHighlight");
        }
            
        /// <summary>
        /// The only scroller for the message list, since RecordListBox's own vertical scrollbar is
        /// disabled when it loads.
        /// </summary>
        private ScrollViewer MainScroll = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private DockPanel MainInteractionPanel = new DockPanel() { LastChildFill = true };
        private DockPanel TalkPanel = new DockPanel();
        private Label ImageHeaderLabel = new Label() { Width = 30, Height = 30 };
        private RichTextBox TalkRichTextBox = new RichTextBox() { Height = 80 ,BorderThickness = new Thickness(0) };
        private ListBox RecordListBox = new ListBox();
        //将两个东西合在一起  
        private Grid ScrollAndNewsButtonGrid = new Grid();
        /// <summary>
        /// True while the placeholder text is still in the box. It turns false once the user clicks
        /// into the box or inserts an emoji.
        /// </summary>
        private bool is_first_foucs = true;
        private FlowDocument FlowDoc = new FlowDocument();
        /// <summary>
        /// The last captured range over the whole document. It is rebuilt before most reads because
        /// the document is replaced after each send.
        /// </summary>
        private TextRange textContent;

        private Button CommintButton = new Button()
        {
            Content = "发送", Width = 55,
            Margin = new Thickness(0, 3, 10, 3),
            Height = 20,
            BorderThickness = new Thickness(0)
        };

        //系统互动的定时器
        private Timer _timer = new Timer() { Interval = 40 * 1000, Enabled = false };

        //IMAGE按钮事件
        private Button PictureButton = new TransparentButton() { 
                                                             Width = 26, 
                                                             Height = 20, 
                                                             BorderThickness = new Thickness(0),
                                                             Margin = new Thickness(3,2,0,2)
                                                             };
        //截屏按钮
        private TransparentButton SnapshotButton = new TransparentButton()
        {
            Width = 26, Height = 20,
            BorderThickness = new Thickness(0),
            Margin = new Thickness(3, 2, 0, 2)
        };
        /// <summary>
        /// Replaced on each upload. Its visibility is the one-image check for both the picture and
        /// snapshot buttons.
        /// </summary>
        private Image PictureImage = new Image();
        /// <summary>
        /// Sent as img with the next message. It is emptied after a send, on a room change, or when
        /// the image is removed from the box.
        /// </summary>
        private string iamgeUrl = "";   //承载处理好的图片post地址,需要最后加上最新追加的
        private string JtcachePath = "";//表示截屏的cache地址,为了取到后函数删除cache文件

        //存储用户的昵称
        private string NickName = "";
        //EMOJI表情按钮
        private TransparentButton EmojiButton = new TransparentButton() { 
                Width = 26, Height = 20,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(3,2,0,2)
       
        };
        /// <summary>
        /// With StaysOpen false, the popup closes when the user clicks elsewhere. Its content is
        /// filled on first use by GetAllExpression.
        /// </summary>
        private Popup ExpressionPop = new Popup() { StaysOpen = false, Focusable = true, IsOpen = false, AllowsTransparency = true};
        //两个dock ,用于管理ß表情框的分布,和按钮的分布
        private DockPanel ExpressionDock = new DockPanel();
        private DockPanel ExpressionTopDock = new DockPanel();
        private Grid NormalExpressionGrid = new Grid() { Margin = new Thickness(0, 0, 0, 3) };
        private Grid PandaExpressionGrid = new Grid() { Margin = new Thickness(0, 0, 0, 3) };

        /// <summary>
        /// Starts as a throwaway viewer with a null Tag and is replaced by the list box's inner
        /// viewer on load.
        /// </summary>
        private ScrollViewer scroll_viewer = new ScrollViewer();

        //滚动条
        private System.Windows.Controls.Primitives.ScrollBar scrollbar = new System.Windows.Controls.Primitives.ScrollBar();

        /// <summary>
        /// Starts true, so the first new messages scroll into view.
        /// </summary>
        private bool is_ScrollViewEnd = true;
        //新消息按钮
        private Button NewMsgbutton = new Button() { Content = "↓新消息", FontSize = 12, Height = 20, Width = 70, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Bottom };

        //部分数据没有通过的主播面板- ---------  
        private DockPanel ValidPanel = new DockPanel();
        /// <summary>
        /// A Label acting as a button, so it reacts to MouseLeftButtonDown rather than Click.
        /// </summary>
        private Label NowFollowedButton = new Label() { Content = "马上关注", HorizontalContentAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// The single divider instance that AddNoMessagePanel reuses.
        /// </summary>
        private Label NoMsgTextBox = new Label()
        {
            Foreground = Brushes.Gray,
            FontSize = 12,
            Height = 30,
            VerticalContentAlignment = VerticalAlignment.Center,
            Width = 220,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Content = "———— 没有更多的消息了 ————"
        };
        //IMAGE 边框
        private Border imgBorder = new Border() { Width = 150, Height = 150, BorderBrush = LiveShowCacheData.blue_brush, BorderThickness = new Thickness(1) };
        /// <summary>
        /// Holds the attached image. It is reused across uploads and moved between documents as the
        /// editor's FlowDocument is replaced.
        /// </summary>
        private Paragraph ImagePargraph = new Paragraph();
        //表示提交后等待消息的,阻止多个相同冗余的冗余消息
        private bool is_wait_for_response = true;

        #region 附加表情模块
        /// <summary>
        /// Cleared by GetAllExpression, so the popup content is built once per panel.
        /// </summary>
        private bool is_first_init_express = true;
        private Button NormalButton = new Button()
        {
            Margin = new Thickness(2), BorderBrush = Brushes.Gray, Foreground = Brushes.Black,
            Content = "默认表情",
            BorderThickness = new Thickness(0,0,0,1),
            Background = LiveShowCacheData.yellow_brush
        };
        private Button PandaButton = new Button()
        {
            Margin = new Thickness(2), BorderBrush = Brushes.Gray, Foreground = Brushes.Black,
            Content = "小熊猫表情",
            BorderThickness = new Thickness(0),
            Background = LiveShowCacheData.yellow_brush
        };
             
        #endregion

        /// <summary>
        /// 有关表情功能的函数 完全独立,只需要FID一个参数
        /// </summary>
        private void GetAllExpression()
        {
            // Cleared first, so the emoji button never runs this setup again for this panel.
            is_first_init_express = false;
            // The popup opens above the emoji button.
            ExpressionPop.PlacementTarget = EmojiButton;
            ExpressionPop.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            ExpressionPop.Child = ExpressionDock;

            ExpressionDock.Background = LiveShowCacheData.yellow_brush;

            DockPanel.SetDock(ExpressionTopDock, Dock.Top);

            DockPanel.SetDock(NormalExpressionGrid, Dock.Top);
            DockPanel.SetDock(PandaExpressionGrid, Dock.Top);
  

            ExpressionDock.Children.Add(ExpressionTopDock);
            ExpressionTopDock.Children.Add(NormalButton);
            ExpressionTopDock.Children.Add(PandaButton);
            ExpressionTopDock.Children.Add(new UIElement());
            ExpressionTopDock.Background = LiveShowCacheData.yellow_brush; 
            ExpressionTopDock.Children.Add(new Label());

            ExpressionDock.Children.Add(NormalExpressionGrid);
            ExpressionDock.Children.Add(PandaExpressionGrid);


            //两个react之间的调色
            NormalButton.Click += (sender, e) =>
                {
                    // Switching tabs shows one grid, collapses the other and moves the underline
                    // to the active button.
                    NormalExpressionGrid.Visibility = Visibility.Visible;
                    PandaExpressionGrid.Visibility = Visibility.Collapsed;
                    NormalButton.BorderThickness = new Thickness(0,0,0,1);
                    PandaButton.BorderThickness = new Thickness(0);
                };
            // Hovering brightens the tab button, and leaving restores the shared yellow brush.
            NormalButton.MouseEnter += (sender, e) =>
                {
                    NormalButton.Background = Brushes.Yellow;
                };
            NormalButton.MouseLeave += (sender, e) =>
                {
                    NormalButton.Background = LiveShowCacheData.yellow_brush;
                };
            PandaButton.Click += (sender, e) =>
                {
                    PandaExpressionGrid.Visibility = Visibility.Visible;
                    NormalExpressionGrid.Visibility = Visibility.Collapsed;
                    NormalButton.BorderThickness = new Thickness(0);
                    PandaButton.BorderThickness = new Thickness(0,0,0,1);
                };


            // The default set gets a grid of 3 rows by 10 columns, which is 30 slots. Emojis
            // beyond 30 still go into normal_emojis but are not placed.
            Helpers.LoopAction(3, delegate
            {
                NormalExpressionGrid.RowDefinitions.Add(
                               new RowDefinition() { Height = GridLength.Auto });
            });

            Helpers.LoopAction(10, delegate
            {
                NormalExpressionGrid.ColumnDefinitions.Add(
                         new ColumnDefinition() { Width = GridLength.Auto });

            });


            foreach (KeyValuePair<string, string> pair in ExpressionManger.NormalExpressionDic)
            {
                // Each image path is the app's base directory plus NormalPath, the dictionary
                // value and ".png". The dictionary key is the keyword text inserted when the emoji
                // is clicked.
                string path_pair = ExpressionManger.NormalPath + pair.Value + ".png";

                string local_path = AppDomain.CurrentDomain.BaseDirectory + path_pair;
                var emoji = new Emoji { path = local_path, keyword = pair.Key };

                LiveShowCacheData.normal_emojis.Add(emoji);
            }

            //最多顺序会取到30,无所谓


            //插入操作
            int insert_normal_emoji_index = 0;
            // break leaves only the inner loop, so once the list runs out, every later row breaks
            // at once. With 25 emojis, rows 0 and 1 fill and row 2 gets five.
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (insert_normal_emoji_index >= LiveShowCacheData.normal_emojis.Count)
                    {
                        break;
                    }
                    var emoji = LiveShowCacheData.normal_emojis[insert_normal_emoji_index];
                    GifImage gif = new GifImage(emoji.path)
                    {
                        Margin = new Thickness(1),
                        Width = 30,
                        Height = 30, //设置尺寸 
                    };
                    gif.Tag = emoji.keyword;

                    // A click closes the popup and inserts the keyword as a text run at the
                    // selection end. If the placeholder is still there, it is cleared first and
                    // is_first_foucs turns off. The caret moves to the end only when no image is
                    // shown.
                    gif.MouseDown += (sender, e) =>
                        {
                            ExpressionPop.IsOpen = false;

                            //添加到context
                            //查看通文本里是否有自动增加的文字
                            textContent = new TextRange(FlowDoc.ContentStart, FlowDoc.ContentEnd);
                            if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                            {
                                textContent.Text = "";
                                TextPointer contentPointer = TalkRichTextBox.Selection.End;
                                new Run(emoji.keyword.ToString(), contentPointer);
                                if (!imgBorder.IsVisible)
                                {
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                                }
                                is_first_foucs = false;
                            }
                            else
                            {
                                TextPointer contentPointer = TalkRichTextBox.Selection.End;
                                new Run(emoji.keyword.ToString(), contentPointer);
                                if (!imgBorder.IsVisible)
                                {
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                                }
                            }



                        };

                    // i and j walk the ten columns and three rows defined above.
                    NormalExpressionGrid.AddElement(gif, i, j, 1, 1);

                    insert_normal_emoji_index++;

                }
            }

            // The panda set gets a grid of 6 rows by 10 columns, which is 60 slots. Its images are
            // .gif files with no fixed size.
            Helpers.LoopAction(6, delegate
            {
                PandaExpressionGrid.RowDefinitions.Add(
                              new RowDefinition() { Height = GridLength.Auto });//初始化一个back_Grid,由于pangle的数量不定

            });

            Helpers.LoopAction(10, delegate  //不能超过十个
            {
                PandaExpressionGrid.ColumnDefinitions.Add(
                         new ColumnDefinition() { Width = GridLength.Auto });

            });


            foreach (KeyValuePair<string, string> p in ExpressionManger.PandaExpressionDic)
            {
                string part_1 = ExpressionManger.PandaPath + p.Value + ".gif";

                string local_path = AppDomain.CurrentDomain.BaseDirectory + part_1;
                var emoji = new Emoji { path = local_path, keyword = p.Key };
                LiveShowCacheData.panda_emojis.Add(emoji);
            }

            int insert_panda_emoji_index = 0;
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (insert_panda_emoji_index >= LiveShowCacheData.panda_emojis.Count)
                    {
                        break;
                    }
                    var emoji = LiveShowCacheData.panda_emojis[insert_panda_emoji_index];

                    GifImage gif = new GifImage(emoji.path)
                    {
                        Margin = new Thickness(1),
                    };
                    gif.Tag = emoji.keyword;

                    // Inserts the same way as the default set, but the placeholder check reads
                    // textContent as it was last captured rather than a fresh range.
                    gif.MouseDown += (sender, e) =>
                        {
                            ExpressionPop.IsOpen = false;

                            //添加到context
                            //查看通文本里是否有自动增加的文字
                            if (textContent.Text == "我也来说两句...\r\n" && is_first_foucs)
                            {
                                textContent.Text = "";
                                TextPointer contentPointer = TalkRichTextBox.Selection.End;
                                new Run(emoji.keyword.ToString(), contentPointer);
                                if (!imgBorder.IsVisible)
                                {
                                    TalkRichTextBox.Focus();
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                                }
                                is_first_foucs = false;
                            }
                            else
                            {
                                TextPointer contentPointer = TalkRichTextBox.Selection.End;
                                new Run(emoji.keyword.ToString(), contentPointer);
                                if (!imgBorder.IsVisible)
                                {
                                    TalkRichTextBox.CaretPosition = FlowDoc.ContentEnd;
                                }
                            }

                        };
                    PandaExpressionGrid.AddElement(gif, i, j, 1, 1);
                    insert_panda_emoji_index++;
                }
            }
        }

        private void GetNickName()
        {
            // Requests the current user's nickname by UserID. The reply is handled through
            // RequestReplied instead of DoneUI.
            http_RequestArgs args = new http_RequestArgs(LiveShowCacheData.get_nickname_url + DataService.Current.auth_info.UserID);

            DataService.Current.Provider.SendRequest(args)
            .RequestReplied(delegate(Requestor _, ReplyData e)
            {
                try
                {
                    JObject jo = LiveShowCacheData.IsHttpRequestSucessfull(e);
                    if (jo != null)
                    {
                        JToken origin_array = jo["result"];

                        // NickName takes each result child's value in turn, so the last one wins.
                        // An empty or failed reply leaves it "", and AddCommit then falls back to
                        // the account name.
                        foreach (var singal_array in origin_array.Children())
                        {
                            NickName = singal_array.First.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }
    }
}
