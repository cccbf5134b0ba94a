/*
 * Shows a small topmost notification window in the bottom-right corner of the work area and opens
 * the notification's details when it is clicked. StartPopu checks the group's "popuWindow" setting
 * and the shared open count, then InitData copies the data, lays out the window for the
 * notification group and shows it. Once loaded, the window positions itself and starts a
 * ten-second timer that closes it, and hovering pauses that timer. Clicking the detail link or the
 * message closes the pop-up, replies through NotificationClient and lets DoClick run a function,
 * open a text dialog or open a browser window. The check box writes the same setting StartPopu
 * reads, so it decides whether later pop-ups of that group appear.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.IO.Compression;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.CompositeControl;
using System.Windows.Input;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Bratenor;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Documents;
using Weldalio.Api.Quotes;
using Weldalio.Context.Misc;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using NotifyUiArgs = Weldalio.Sdk.NotifyUiArgs;

namespace Weldalio.Common
{
    public class NotificationPopu
    {
        /// <summary>
        /// Browser tracked for disposal. ShowWebDialog opens nothing while this holds a value, and
        /// it is disposed and cleared when a web window closes.
        /// </summary>
        private CefWinformBrowser cefWinform;
        /// <summary>
        /// Outer padding of the pop-up content; the TradeChance layout replaces it with 10 on every
        /// side.
        /// </summary>
        private Border MainBorder = new Border { Padding = new Thickness(20, 10, 20, 10) };

        /// <summary>
        /// Root layout. MessageBlock is added last, so it fills whatever height the top row and
        /// bottom bar leave.
        /// </summary>
        private DockPanel MainDoc = new DockPanel();

        private DockPanel BottomDoc = new DockPanel();

        private OkButton ShenGouBtn;

        /// <summary>
        /// Auto-close timer; its interval is set to ten seconds in the constructor and it is
        /// started only once the window has loaded.
        /// </summary>
        private DispatcherTimer HideTimer = new DispatcherTimer();

        /// <summary>
        /// ShowActivated and Focusable are false so the pop-up appears without taking focus from
        /// the window the user is working in, and Topmost keeps it above other windows.
        /// </summary>
        WeldalioWindow PopuWin = new WeldalioWindow(false, false) { Focusable=false, Topmost=true,ShowActivated=false};

        /// <summary>
        /// Image slot, 60 wide with 10 padding on the right. It stays collapsed unless InitData
        /// makes it visible for the group.
        /// </summary>
        Label ImageLab = new Label { Padding = new Thickness(0, 0, 10, 0), Width=60, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment=HorizontalAlignment.Center,Visibility=Visibility.Collapsed };

        TextBlock TitleBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// With the window height fixed, long messages are cut at a word boundary and end with an
        /// ellipsis instead of growing the window.
        /// </summary>
        TextBlock MessageBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.WordEllipsis };

        TextBlock TextMore = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };

        /// <summary>
        /// Per-group pop-up switch, collapsed unless InitData shows it for FutureInformationPush or
        /// RealtimeAnalysis.
        /// </summary>
        CheckBox PopuCheck = new CheckBox() { Content = "弹窗提醒", VerticalContentAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

        /// <summary>
        /// Separator between the message and the bottom bar; the TradeChance layout hides it.
        /// </summary>
        Rectangle line = new Rectangle { Height = 1, Margin = new Thickness(0, 10, 0, 10) };

        /// <summary>
        /// Number of pop-ups open across all instances. StartPopu raises it and the Closed handler
        /// lowers it, and StartPopu refuses a counted pop-up once it reaches 3.
        /// </summary>
        public static int Count = 0;

        /// <summary>
        /// Copy of the shown notification, made in InitData and used by the click, hover and title
        /// handlers.
        /// </summary>
        NotifyData Data = null;

        public NotificationPopu()
        {
            TextMore.Text = "查看详情>>";
            TextMore.SetForegroundKey(BrushKeys.C2);

            TextMore.MouseEnter += TextMore_MouseEnter;
            TextMore.MouseLeave += TextMore_MouseLeave;
            TextMore.MouseLeftButtonDown += TextMore_MouseLeftButtonDown;

            ShenGouBtn = new OkButton { Content = "立即申购" };
            ShenGouBtn.HorizontalAlignment = HorizontalAlignment.Right;
            ShenGouBtn.VerticalAlignment = VerticalAlignment.Bottom;
            ShenGouBtn.Visibility = Visibility.Collapsed;
            ShenGouBtn.Margin = new Thickness(0d, 0d, 0d, 0d);
            // Top row holds the image to the left of the title.
            var top = new DockPanel();
            top.AddChild(ImageLab, Dock.Left);
            top.AddChild(TitleBlock, Dock.Left);

            line.SetResourceReference(Shape.FillProperty, BrushKeys.L2);
            line.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
            // Bottom area stacks the separator above the button row.
            BottomDoc.AddChild(line, Dock.Top);
            // LastChildFill is off so TextMore keeps its own width and docks right instead of
            // stretching over the row.
            var bottomDoc = new DockPanel { LastChildFill = false };
            // ShenGouBtn is docked first, so it takes the far right and TextMore sits to its left,
            // with PopuCheck on the left edge.
            bottomDoc.AddChild(ShenGouBtn, Dock.Right);
            bottomDoc.AddChild(PopuCheck, Dock.Left);
            bottomDoc.AddChild(TextMore, Dock.Right);
            BottomDoc.AddChild(bottomDoc, Dock.Top);
            // The bottom area is docked before the top row so it claims the bottom edge first, and
            // the message then fills the middle.
            MainDoc.AddChild(BottomDoc, Dock.Bottom);
            MainDoc.AddChild(top, Dock.Top);
            MainDoc.AddChild(MessageBlock, Dock.Top);

            HideTimer.Interval = new TimeSpan(0, 0, 10);
            HideTimer.Tick += HideTimer_Tick;

            PopuWin.MouseEnter += PopuWin_MouseEnter;
            PopuWin.MouseLeave += PopuWin_MouseLeave;
            PopuWin.Closed += PopuWin_Closed;
            PopuWin.BorderThickness = new Thickness(1);
            PopuWin.ResizeMode = ResizeMode.NoResize;
            MainBorder.Child = MainDoc;
        }

        /// <summary>
        /// Runs both for the "查看详情&gt;&gt;" link and, through PreviewMouseLeftButtonDown, for
        /// MessageBlock clicks in most groups. The timer is stopped first so it cannot tick again
        /// after the pop-up is closed here.
        /// </summary>
        private void TextMore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideTimer.Stop();
            PopuWin.Close();
            NotificationClient.Current.SendReply(Data);
            // The owner window passed to DoClick is taken from the element that was clicked.
            if (!(sender is FrameworkElement a))
                return;
            DoClick(Data, a.GetOwnerWindow());
            // Reports the action with the group's key name as one of its text values.
            BratenorControl.SendActionAnywhere(24832, PageNames.GlobalPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, new string[]{ "弹窗查看", NotificationTypeManager.Instance.GetKeyName(Data.GropuType),"消息中心"});
        }

        private void TextMore_MouseLeave(object sender, MouseEventArgs e)
        {
            // Takes the title's current decorations instead of a fixed value; the title only gets
            // an underline while a TradeChance title is hovered.
            TextMore.TextDecorations = TitleBlock.TextDecorations;
            TextMore.Cursor = Cursors.Arrow;
        }

        private void TextMore_MouseEnter(object sender, MouseEventArgs e)
        {
            TextMore.TextDecorations = TextDecorations.Underline;
            TextMore.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Closing by the timer, by a click or by the user all come here. The floor keeps Count
        /// from going negative.
        /// </summary>
        private void PopuWin_Closed(object sender, EventArgs e)
        {
            Count--;
            if (Count < 0)
                Count = 0;
        }

        /// <summary>
        /// Loaded fires after layout, so ActualWidth and ActualHeight hold the final size. For
        /// example, with a 380 by 190 window and a work area ending at 1920 by 1040, Left becomes
        /// 1540 and Top becomes 850.
        /// </summary>
        private void PopuWin_Loaded(object sender, RoutedEventArgs e)
        {
            PopuWin.SetTitleContent(NotificationTypeManager.Instance.GetKeyName(Data.GropuType));
            var screen_width = SystemParameters.WorkArea.Right;
            var screen_height = SystemParameters.WorkArea.Bottom;

            PopuWin.Left = screen_width - PopuWin.ActualWidth;
            PopuWin.Top = screen_height - PopuWin.ActualHeight;
            HideTimer.Start();

        }

        /// <summary>
        /// Closing here raises Closed, which lowers Count.
        /// </summary>
        private void HideTimer_Tick(object sender, EventArgs e)
        {
            HideTimer.Stop();
            PopuWin.Close();
        }

        /// <summary>
        /// Hovering stops the countdown, so a pop-up stays open while the pointer is over it.
        /// </summary>
        private void PopuWin_MouseEnter(object sender, MouseEventArgs e)
        {
            HideTimer.Stop();
        }

        /// <summary>
        /// The timer was stopped on enter, so leaving starts a fresh ten-second countdown.
        /// </summary>
        private void PopuWin_MouseLeave(object sender, MouseEventArgs e)
        {
            HideTimer.Start();
        }
        /// <summary>
        /// Shared by the TradeChance title and by the message of other groups, so the group decides
        /// which block gets the underline and hand cursor.
        /// </summary>
        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            if (Data.GropuType.Equals(NotificationTypes.TradeChance))
            {
                TitleBlock.TextDecorations = TextDecorations.Underline;
                TitleBlock.Cursor = Cursors.Hand;
            }
            else
            {
                MessageBlock.TextDecorations = TextDecorations.Underline;
                MessageBlock.Cursor = Cursors.Hand;
            }
        }

        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            if (Data.GropuType.Equals(NotificationTypes.TradeChance))
            {
                TitleBlock.TextDecorations = null;
                TitleBlock.Cursor = Cursors.Arrow;
            }
            else
            {
                MessageBlock.TextDecorations = null;
                MessageBlock.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The non-short-circuit &amp; evaluates both sides, but only a counted call can be
        /// refused. With IsCount false, neither the limit nor the setting applies, yet Count still
        /// rises. With three pop-ups open, a counted fourth returns here, while an uncounted one
        /// shows and makes Count 4.
        /// </summary>
        public void StartPopu(NotifyData data, bool IsCount = true)
        {
            var popuIsOn = NotificationSetManger.Current.GetValue(data.GropuType, "popuWindow");
            if ((Count >= 3 || !popuIsOn) & IsCount)
                return;

            Count++;
            InitData(data);
        }
        /// <summary>
        /// Ends by showing PopuWin, and a WPF window cannot be shown again after it closes, so each
        /// instance serves one notification.
        /// </summary>
        private void InitData(NotifyData data)
        {
            Data = new NotifyData(data);
            // Subscribed before Show so the positioning and the timer start run when the window
            // loads.
            PopuWin.Loaded += PopuWin_Loaded;
            PopuWin.HideMaxAndMinBtn();
            var group = Data.GropuType;
            TitleBlock.Text = Data.Title;
            MessageBlock.Text = Data.Message;
            PopuWin.Width = 380;
            PopuWin.Height = 190;
            TitleBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            MessageBlock.SetForegroundKey(BrushKeys.C2);

            // An image URL that fails to load is ignored, and the pop-up shows without it.
            // ImageLab starts collapsed, so a URL image appears only for groups that make it
            // visible. For WeldalioPush, FutureInformationPush and TradeChance the image is
            // replaced by a built-in icon. For MustRead the URL image itself is shown.
            if (!string.IsNullOrEmpty(data.ImgUrl))
            {
                var image = new Image();
                try
                {
                    var src = new BitmapImage(new Uri(data.ImgUrl, UriKind.Absolute));
                    image.Source = src;
                    ImageLab.Content = image;
                }
                catch
                {
                }
            }

            // First pass picks the image, the check box and the layout for each group; groups not
            // listed keep the default layout with no image.
            if (group.Equals(NotificationTypes.WeldalioPush))
            {
                ImageLab.Content = new WeldalioIconConst("DrawingGroup.WeldalioPushImg") { Width = 50, Height = 50 };
                ImageLab.Visibility = Visibility.Visible;
            }
            else if (group.Equals(NotificationTypes.FutureInformationPush))
            {
                ImageLab.Content = new WeldalioIconConst("DrawingGroup.WeldalioPushImg") { Width = 50, Height = 50 };
                ImageLab.Visibility = Visibility.Visible;
                PopuCheck.Visibility = Visibility.Visible;
                // The value is set before Click is subscribed, and Click fires only on user
                // interaction, so setting it writes nothing back.
                PopuCheck.IsChecked = NotificationSetManger.Current.GetValue(NotificationTypes.FutureInformationPush, "popuWindow");
                PopuCheck.Click += FutureInformationPushCheck_Click;
            }
            else if (group.Equals(NotificationTypes.RealtimeAnalysis))
            {
                PopuCheck.Visibility = Visibility.Visible;
                // IsChecked is set before Checked and Unchecked are subscribed, so the initial
                // value does not write the setting back.
                PopuCheck.IsChecked = NotificationSetManger.Current.GetValue(NotificationTypes.RealtimeAnalysis, "popuWindow");
                PopuCheck.Checked += ShiShiCheck_Checked;
                PopuCheck.Unchecked += ShiShiCheck_Unchecked;
            }
            else if (group.Equals(NotificationTypes.TradeChance))
            {
                // Compact layout. The message text moves into the title, and the subscribe button
                // replaces the detail link and separator.
                PopuWin.Width = 355;
                PopuWin.Height = 170;
                MainBorder.Padding = new Thickness(10);
                MessageBlock.Visibility = Visibility.Collapsed;
                TextMore.Visibility = Visibility.Collapsed;
                ImageLab.Visibility = Visibility.Visible;
                line.Visibility = Visibility.Collapsed;
                ShenGouBtn.Visibility = Visibility.Visible;
                ImageLab.Content = new WeldalioIconConst("DrawingGroup.ShenGouImg") { Width = 50, Height = 50 };
                TitleBlock.SetForegroundKey(BrushKeys.C2);
                TitleBlock.Text = data.Message;
                MessageBlock.Text = "";
                ShenGouBtn.Click += ShenGouBtn_Click;
                TitleBlock.MouseEnter += Mouse_Enter;
                TitleBlock.MouseLeave += Mouse_Leave;
                // A RoutedEventHandler method can handle this mouse-button event because
                // MouseButtonEventArgs derives from RoutedEventArgs. The preview event fires
                // before the TextBlock's own handling, and the pop-up stays open after the click.
                TitleBlock.PreviewMouseLeftButtonDown += ShenGouBtn_Click;
            }
            else if (group.Equals(NotificationTypes.SelfStockInfo) || group.Equals(NotificationTypes.CeLueGC))
            {
                // The image is collapsed here even if a URL image was loaded above.
                ImageLab.Visibility = Visibility.Collapsed;
                TitleBlock.Visibility = Visibility.Visible;
                TitleBlock.Text = data.Title;
                MessageBlock.Text = data.Message;
            }
            else if (group.Equals(NotificationTypes.MustRead))
            {
                ImageLab.Visibility = Visibility.Visible;
            }

            // Second pass makes the message clickable. Every listed group gets the same hover
            // underline, the same detail-click handler and a 10 top margin, while TradeChance and
            // unlisted groups get none of them.
            if (group.Equals(NotificationTypes.WeldalioPush))
            {
                MessageBlock.MouseEnter += Mouse_Enter;
                MessageBlock.MouseLeave += Mouse_Leave;
                MessageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                MessageBlock.Margin = new Thickness(0, 10, 0, 0);
            }
            else if (group.Equals(NotificationTypes.FutureInformationPush))
            {
                MessageBlock.MouseEnter += Mouse_Enter;
                MessageBlock.MouseLeave += Mouse_Leave;
                MessageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                MessageBlock.Margin = new Thickness(0, 10, 0, 0);
            }
            else if (group == NotificationTypes.RealtimeAnalysis)
            {
                MessageBlock.MouseEnter += Mouse_Enter;
                MessageBlock.MouseLeave += Mouse_Leave;
                MessageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                MessageBlock.Margin = new Thickness(0, 10, 0, 0);
            }
            else if (group == NotificationTypes.SelfStockInfo || group == NotificationTypes.CeLueGC)
            {
                MessageBlock.MouseEnter += Mouse_Enter;
                MessageBlock.MouseLeave += Mouse_Leave;
                MessageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                MessageBlock.Margin = new Thickness(0, 10, 0, 0);
            }
            else if (group == NotificationTypes.MustRead)
            {
                MessageBlock.MouseEnter += Mouse_Enter;
                MessageBlock.MouseLeave += Mouse_Leave;
                MessageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                MessageBlock.Margin = new Thickness(0, 10, 0, 0);
            }

            PopuWin.SetShowInTaskbar(false);
            PopuWin.Content = MainBorder;
            // Showing the window raises Loaded, which places it and starts the auto-close timer.
            PopuWin.Show();
        }

        /// <summary>
        /// The IsVisible guard ignores changes while the pop-up is not on screen. The event carries
        /// the UI path and new state so other views bound to this setting can follow it.
        /// </summary>
        private void ShiShiCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!PopuCheck.IsVisible)
                return;
            NotificationSetManger.Current.SetValue(NotificationTypes.RealtimeAnalysis, "popuWindow", PopuCheck.IsChecked.Value);
            NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs() { UiPath = "JiepanToNotify", IsChecked = false });
        }

        private void ShiShiCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (!PopuCheck.IsVisible)
                return;
            NotificationSetManger.Current.SetValue(NotificationTypes.RealtimeAnalysis, "popuWindow", PopuCheck.IsChecked.Value);
            NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs() { UiPath = "JiepanToNotify", IsChecked = true });
        }

        /// <summary>
        /// One handler covers both directions by passing the current IsChecked value; a
        /// non-three-state CheckBox gives a non-null value after a click.
        /// </summary>
        private void FutureInformationPushCheck_Click(object sender, RoutedEventArgs e)
        {
            if (!PopuCheck.IsVisible)
                return;
            NotificationSetManger.Current.SetValue(NotificationTypes.FutureInformationPush, "popuWindow", PopuCheck.IsChecked.Value);
            NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs() { UiPath = "FuturePushToNotify", IsChecked = PopuCheck.IsChecked.Value });
        }

        /// <summary>
        /// Sends fixed arguments regardless of the notification data, and it does not close the
        /// pop-up.
        /// </summary>
        private void ShenGouBtn_Click(object sender, RoutedEventArgs e)
        {
            trade_commands.instance.RentetiaGuShengGou("button_clicked=41", "zyy_btnclicked", "");
        }

        /// 文本弹窗
        private void ShowTextDialog(string title,string message, Window ownerWindow)
        {
            // Modeless dialog owned by the given window, closable with Escape, centred on screen
            // and scrollable for long text.
            WeldalioWindow pop_window = new WeldalioWindow(true);
            pop_window.EnableEscapeQuit();
            pop_window.Width = 500;
            pop_window.Height = 400;
            pop_window.Title = title;
            // ExtraBold is set on the window, so the TextBlock below sets Normal to keep the body
            // text from inheriting it.
            pop_window.FontWeight = System.Windows.FontWeights.ExtraBold;
            ScrollViewer sv = new ScrollViewer();
            TextBlock tc = new TextBlock() {  Text=message, Padding = new Thickness(10, 0, 10, 0), TextWrapping = TextWrapping.Wrap, FontWeight = System.Windows.FontWeights.Normal,VerticalAlignment=VerticalAlignment.Stretch };
            sv.SetForegroundKey(BrushKeys.C2);
            sv.Content = tc;
            pop_window.Content = sv;
            pop_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            
            pop_window.Owner = ownerWindow;
            /// title栏目
            pop_window.Loaded += (object sender2, RoutedEventArgs e2) =>
            {
                pop_window.SetTitleContent(title);
               
            };
            pop_window.Closed += (object sender3, EventArgs e3) =>
            {
                // Clears the captured local once the dialog closes.
                pop_window = null;
            };
            pop_window.Show();
            pop_window.Activate();
        }
        /// 网页弹窗
        private void ShowWebDialog(string url, bool is_product, Window ownerWindow)
        {
            if (cefWinform != null)
                return;
            WeldalioWindow web_window;
            // The page's browser is the window's content, as InstanceWindow builds its web windows;
            // a product page also reaches the client's script objects.
            web_window = new WeldalioWindow(true) { Content = is_product ? new CefWinformBrowser(DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external) : new CefWinformBrowser() };
            web_window.EnableEscapeQuit();
            cefWinform?.CefDisposed();
            cefWinform = null;
            if (!is_product)
            {
                url = HttpHelper.FormatUrl(url);
            }

            // Each side is the smaller of the owner's size less 120 and a share of the work area.
            // With an 1600 by 900 owner and a 1920 by 1040 work area, the width is min(1480, 1344)
            // = 1344 and the height is min(780, 832) = 780.
            web_window.Width = (int)Math.Min(ownerWindow.ActualWidth - 120, SystemParameters.WorkArea.Width * 0.7);
            web_window.Height = (int)Math.Min(ownerWindow.ActualHeight - 120, SystemParameters.WorkArea.Height * 0.8);
            web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            web_window.Owner = ownerWindow;
            /// title栏目
            web_window.Loaded += (sender1, e1) =>
            {
                // The URL is assigned through the dispatcher after load, and title changes are
                // subscribed at the same time. Exceptions are swallowed so a browser failure
                // leaves an empty window instead of an error.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (web_window.Content is CefWinformBrowser g)
                        {
                            g.Url = url;
                            g.WebBrowserTitleChanged += (sender, e) =>
                            {
                                // Title changes are marshalled to the UI thread before the window
                                // is touched.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // The Closed handler nulls this captured variable, so a
                                        // title that arrives after closing is dropped.
                                        if (web_window == null)
                                            return;

                                        var title = e.Title.ToString();
                                        if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                                        {
                                            // Shortened by GetLimitedTitle, then applied to both
                                            // the custom title bar and the window Title.
                                            title = title.GetLimitedTitle();
                                            web_window.SetTitleContent(title);
                                            web_window.Title = title;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }));
                            };
                        }
                    }
                    catch (Exception)
                    {
                    }
                }));

            };
            // Releases the browser tracked in cefWinform and clears the captured window, which
            // stops late title updates.
            web_window.Closed += (object sender3, EventArgs e3) =>
            {
                cefWinform?.CefDisposed();
                cefWinform = null;
                web_window = null;
            };
            web_window.Show();
            web_window.Activate();
        }

        /// <summary>
        /// A function string takes precedence over the URL, and only the "rjgx" function does
        /// anything. Otherwise FutureCompanyNotice shows its text in a dialog and every other group
        /// opens its Url, treated as a product page when Expand1 is "pt".
        /// </summary>
        private void DoClick(NotifyData data, Window ownerWindow)
        {
            if (!string.IsNullOrEmpty(data.Funcation))
            {
                var functionData = NotifyData.GetFunction(data.Funcation);
                if (functionData.fun_name == "rjgx")
                    AutoCheckVersion.Current.StartHandCheckAsync();
            }
            else
            {
                if (data.GropuType.Equals(NotificationTypes.FutureCompanyNotice))
                    ShowTextDialog(data.Title, data.Message, ownerWindow);
                else
                    ShowWebDialog(data.Url, data.Expand1.Equals("pt"), ownerWindow);
            }
        }
    }
}
