/*
 * Builds one row of the notification list: a type icon, a title and message block, a separator,
 * and a time label with a delete button that shows only on hover. The constructor sets the icon
 * from the notification's type. MakeContent then uses that same type to choose which texts to show
 * and what a click does: send a read reply, open a web window, run a function through DoClick, or
 * open another dialog. Clicking delete slides the row right by its own width; when the slide ends,
 * the row collapses, its data is removed from NotificationManager and the caller's remove handler
 * runs. Web pages open in one browser window per row, which is reused until it is closed.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.NewProtocol.DataCenter;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Module.NotificationCenter
{
    public class NotificationBlockItem : UserControl
    {
        /// <summary>
        /// Root layout. Children are docked left in the order the constructor adds them, so the
        /// icon, content, separator and time area read left to right.
        /// </summary>
        private DockPanel MainDoc = new DockPanel();
        /// <summary>
        /// Its text is filled only when the row becomes visible, in the IsVisibleChanged handler.
        /// </summary>
        private TextLabel TimeBlock = new TextLabel { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 15, 0) };
        private WeldalioIconConst TypeImg = new WeldalioIconConst { Width = 30, Height = 30, VerticalAlignment = VerticalAlignment.Top }; //消息类型图标
        /// <summary>
        /// Added as row 1 of the content grid for every type; types without a branch in MakeContent
        /// leave its text unset.
        /// </summary>
        public TextBlock MessageBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.NoWrap }; //消息详情内容

        /// <summary>
        /// The notification shown by this row; it is passed to the read reply and to
        /// NotificationManager when the row is deleted.
        /// </summary>
        public NotifyData data;

        /// <summary>
        /// Browser used by on_show_web_dialog. It is non-null while its window is open, so later
        /// clicks navigate it instead of opening another window.
        /// </summary>
        private CefWinformBrowser cefWinform;

        /// <summary>
        /// Choosing the type picks the icon drawing. The constructor sets this before TypeImg is
        /// docked. Types not listed keep the default drawing.
        /// </summary>
        public NotificationType GropuType
        {
            get { return _GropuType; }
            set
            {
                _GropuType = value;
                if (value.Equals(NotificationType.SELF_SUBSCRIPTIONS))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyWeldalioPush");
                }
                else if (value.Equals(NotificationType.MONITOR_SIGNAL))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyStockWarn");
                }
                else if (value.Equals(NotificationType.REAL_TIME_ANALYSIS))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyRealtimeAnalysis"); //实时解盘
                }
                else if (value.Equals(NotificationType.TRADE_CHANCE))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyTradeChance");
                }
                else if (value.Equals(NotificationType.SELF_BUY_STATUS))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifySelfStockInfo"); //持仓&自选动态
                }
                else if (value.Equals(NotificationType.TRADE_WARNING))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyMustRead");//必读通知
                }
                else if (value.Equals(NotificationType.HUA_CODE))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyHuaCode"); //话术
                }
                else if (value.Equals(NotificationType.KOUBO_GC))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyCeLueGC");//策略宝
                }
                // Runs on every assignment, including types that keep the default drawing.
                TypeImg.Margin = new Thickness(0, 5, 5, 0);
            }
        }
        private NotificationType _GropuType = NotificationType.default_type;

        private RoutedEventHandler RemoveItemHandler; //移除Item
        private DoubleAnimation TransDoubleAnimation { get; set; } //右滑动画

        /// <summary>
        /// removehandler is invoked with this row as sender once the delete slide finishes; it may
        /// be null.
        /// </summary>
        public NotificationBlockItem(NotifyData data,RoutedEventHandler removehandler)
        {
            this.data = data;
            this.RemoveItemHandler = removehandler;
            // Must come before MakeContent, which branches on GropuType to pick the texts and
            // click actions.
            this.GropuType = data.GropuType;

            // One-unit-wide vertical separator. SetResourceReference keeps its fill and stroke
            // tracking the Module brush if that resource changes.
            var line = new Rectangle { Width = 1, Margin = new Thickness(5, 0, 5, 0), Stretch = Stretch.Fill };
            line.SetResourceReference(Rectangle.FillProperty, BrushKeys.Module);
            line.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.Module);

            MainDoc.AddChild(TypeImg, Dock.Left); //消息类型IconImg
            MainDoc.AddChild(MakeContent(data), Dock.Left); //标题+详细信息
            MainDoc.AddChild(line, Dock.Left); //分割线
            Grid MoreMsgGrid = new Grid();
            var RemoveIcon = new WeldalioIcon("DrawingGroup.NotifDelete"); //删除按钮图标
            // Hidden rather than Collapsed keeps the button's layout space, so showing it on hover
            // does not shift the row.
            var RemoveLab = new Label { Width = 12, Height = 12, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Hidden, Margin = new Thickness(0, 0, 5, 0) }; //鼠标放上去后的删除按钮容器

            RemoveLab.Content = RemoveIcon;
            // TimeBlock and the delete label share the grid's single cell; the label sits over the
            // time at the top right.
            MoreMsgGrid.Children.Add(TimeBlock);
            MoreMsgGrid.Children.Add(RemoveLab);
            MainDoc.AddChild(MoreMsgGrid, Dock.Left);

            // Captured once at construction and restored on every MouseLeave.
            Cursor OldCursor = Cursor;
            MouseEnter += (sender, e) =>
            {
                this.SetBackgroundKey(BrushKeys.Bar);
                Cursor = Cursors.Hand;
                RemoveLab.Visibility = Visibility.Visible;
                e.Handled = true;
            };

            MouseLeave += (sender, e) =>
            {
                this.SetBackgroundKey(BrushKeys.Transparent);
                Cursor = OldCursor;
                RemoveLab.Visibility = Visibility.Hidden;
                e.Handled = true;
            };
            //右滑删除
            var transform = new TranslateTransform { X = 0 };
            // The slide animates this transform's X, so it must be the row's RenderTransform
            // before any delete click.
            RenderTransform = transform;

            RemoveLab.PreviewMouseLeftButtonDown += (sender, e) => //删除Item
            {
                //删除动画
                TransDoubleAnimation = AnimationCacheHelper.GetDoubleAnimation(0, this.ActualWidth, 200);
                // Removal is triggered by the animation's completion, not by the click, so the row
                // stays in the list until the slide ends.
                TransDoubleAnimation.Completed += TransDoubleAnimationComplete;
                transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
            };

            this.IsVisibleChanged += (sender, e) => //动态显示时间
            {
                // Recomputed each time the row is shown, so the text follows the server's current
                // date: a notification from that day shows hour and minute, such as 09:30, and an
                // older one shows month and day.
                if ((bool)e.NewValue)
                {
                    if (data.Time.Date.CompareTo(ServerTimeV2.Date) == 0)
                    {
                        TimeBlock.Text = data.Time.ToString("HH:mm");
                    }
                    else
                    {
                        TimeBlock.Text = data.Time.ToString("MM-dd");
                    }
                }
            };

            this.Padding = new Thickness(15, 5, 0, 5);

            this.SetBackgroundKey(BrushKeys.Transparent);

            //UI载体
            this.Content = MainDoc;
        }

        /// <summary>
        /// 动画完成后移除List中的Item
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void TransDoubleAnimationComplete(object obj, EventArgs e)
        {
            // Detached first so this row's removal runs only once, even if the same animation
            // object completes again.
            TransDoubleAnimation.Completed -= TransDoubleAnimationComplete;
            // Collapsed so the row takes no layout space before its owner removes it.
            this.Visibility = Visibility.Collapsed;
            NotificationManager.Current.RemoveItemData(data); //删除链表缓存中的item 广播删除事件
            // Invoked last, after the data has been removed, with this row as sender.
            RemoveItemHandler?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// 添加消息详细
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private UIElement MakeContent(NotifyData data)
        {
            // Fixed width of 250 with two Auto rows: row 0 holds the title, row 1 the message.
            Grid MessageGrid = new Grid { VerticalAlignment = VerticalAlignment.Center, Width = 250 }; //消息详细

            for (int i = 0; i < 2; i++)
            {
                RowDefinition itemRow = new RowDefinition { Height = GridLength.Auto };
                MessageGrid.RowDefinitions.Add(itemRow);
            }

            var MessageTitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center }; //消息标题

            MessageBlock.SetForegroundKey(BrushKeys.QuetionTip);
            Grid.SetRow(MessageTitle, 0);
            Grid.SetRow(MessageBlock, 1);

            // Each branch sets the texts and a PreviewMouseLeftButtonDown handler on the whole
            // grid, so a click on the title or the message fires it; each handler ends by
            // reporting the click with the type's name from NotificationTypeMap.
            if (GropuType.Equals(NotificationType.SELF_SUBSCRIPTIONS)|| GropuType.Equals(NotificationType.KOUBO_GC)) //添加点击事件+客户端即读 /self-subsc/push/ / chart-koubo-gc / 
            {
                MessageTitle.Text = data.Title;
                MessageBlock.Text = data.Message;

                MessageGrid.Children.Add(MessageTitle);

                // The read reply goes out before DoClick, which may open a modal update window
                // that blocks until it is closed.
                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    //发送即读
                    NotificationClient.Current.SendReply(data);
                    DoClick(data);

                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.MONITOR_SIGNAL)) //显示信号警报
            {
                // No title for this type; only the message is shown.
                MessageBlock.Text = data.Message;

                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    // Opens the stock warning result dialog; unlike the other branches, no read
                    // reply is sent.
                    StockWarn.GetInstance.ResultDialog();

                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.REAL_TIME_ANALYSIS)) //添加点击事件+客户端即读/chat/capital/heatmap
            {
                MessageTitle.Text = data.Title;
                MessageBlock.Text = data.Message;

                MessageGrid.Children.Add(MessageTitle);

                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    // Opens data.Url in this row's web window, or navigates that window if it is
                    // already open.
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");

                };

            }
            else if (GropuType.Equals(NotificationType.TRADE_CHANCE)) //添加点击事件+客户端即读/chat/holding/opp
            {
                MessageTitle.Text = data.Title;
                MessageBlock.Text = data.Message;

                MessageGrid.Children.Add(MessageTitle);

                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    //发送即读
                    NotificationClient.Current.SendReply(data);
                    // Runs a trade command with fixed arguments instead of opening a page.
                    trade_commands.instance.RentetiaGuShengGou("button_clicked=41", "zyy_btnclicked", "");

                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };

            }
            else if (GropuType.Equals(NotificationType.SELF_BUY_STATUS))
            {
                MessageTitle.Text = data.Title;
                MessageBlock.Text = data.Message;

                MessageGrid.Children.Add(MessageTitle);

                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.TRADE_WARNING)) //交易提醒
            {
                MessageTitle.Text = data.Title;
                MessageBlock.Text = data.Message;
                MessageGrid.Children.Add(MessageTitle);

                MessageGrid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.HUA_CODE)) //话术
            {
                // As with MONITOR_SIGNAL, only the message is shown; the same message text is
                // handed to HuaCodeManager on click.
                MessageBlock.Text = data.Message;
                MessageGrid.PreviewMouseLeftButtonDown += async (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    HuaCodeManager.instance.HandleHuaCode(data.Message, true, true);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.KEY_BOARD, BratenorUserInput.LEFT_CLICK, BratenorBurying.MAINTAIN, "列表查看", NotifyData.NotificationTypeMap[GropuType], "消息中心");
                };
            }

            // Added after the branches so the message always lands in row 1, even for types with
            // no branch, which also get no click handler.
            MessageGrid.Children.Add(MessageBlock);

            return MessageGrid;
        }

        /// <summary>
        /// 网页消息统一入口
        /// </summary>
        /// <param name="url"></param>
        private void on_show_web_dialog (string url)
        {
            // The first call builds the window; while it stays open, later calls only navigate the
            // existing browser.
            if (cefWinform == null)
            {
                var web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                cefWinform = new CefWinformBrowser(DispatchType.App) { Url = url, Background = Brushes.White };
                web_window.Content = cefWinform;
                // Fixed 950 by 700, centred on screen and owned by the main window.
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Application.Current.MainWindow;
                // The title update is queued to this row's Dispatcher with BeginInvoke before it
                // touches the window.
                cefWinform.webBrowser.TitleChanged += (sender1, e1) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // web_window is the captured local that Closed sets to null, so a
                            // title arriving after the window closes stops here.
                            if (web_window == null)
                            {
                                return;
                            }
                            string temp_title = e1.Title.ToString();
                            // Empty titles are skipped, and the window must still be loaded; the
                            // shortened title from get_limited_title goes to both the caption and
                            // Title.
                            if (!string.IsNullOrEmpty(temp_title) && web_window.IsLoaded)
                            {
                                temp_title = WebBrowserExtension.get_limited_title(temp_title);
                                web_window.SetTitleContent(temp_title);
                                web_window.Title = temp_title;
                            }
                        }
                        catch (Exception) { }
                    }));
                };

                web_window.Closed += (sender3, e3) => 
                {
                    // Disposing the browser and clearing cefWinform makes the next
                    // on_show_web_dialog call build a fresh window.
                    cefWinform?.CefDisposed();
                    cefWinform = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {                
                // The window is already open, so it is navigated to the new url; this call does
                // not bring it to the front.
                cefWinform.nagevite(url);
            }
        }

        /// <summary>
        /// 根据click的Function跳转至相应的窗口
        /// </summary>
        /// <param name="data"></param>
        private void DoClick(NotifyData data)
        {
            // With no function string, the notification falls back to opening its Url.
            if (String.IsNullOrEmpty(data.Funcation))
            {
                on_show_web_dialog(data.Url);
                return;
            }
            // The string is parsed by NotifyData.GetFunction; fun_name selects one of three
            // actions, and any other name does nothing.
            FunData FunData = NotifyData.GetFunction(data.Funcation);
            if (FunData.fun_name == "rjgx") //自动更新
            {
                // Builds a fresh CheckVersion widget and shows it in a modal, non-resizable window
                // centred on the main window; ShowDialog blocks until it closes.
                var UpdateWidget = Weldalio.Sdk.ModuleModel.ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.CheckVersion).CreateWidget();
                var module_window = new WeldalioWindow() { SizeToContent = SizeToContent.WidthAndHeight };
                module_window.Content = UpdateWidget;
                module_window.Owner = Application.Current.MainWindow;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                module_window.Focus();
                module_window.ResizeMode = ResizeMode.NoResize;
                module_window.ShowInTaskbar = false;
                // The caption text, title margin and hiding of the maximize and minimize buttons
                // are applied once the window has loaded.
                module_window.Loaded += (sender2, e2) =>
                {
                    module_window.SetTitleContent("更新");
                    module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                    module_window.ResizeMode = ResizeMode.NoResize;
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };
                module_window.ShowDialog();
            }
            else if (FunData.fun_name == "znkf")
            {
                // fun_data is passed unchanged to the mini app window.
                MiniApp.AppWindowShow(MinAppType.ChatRobot, FunData.fun_data); //智能客服
            }
            else if (FunData.fun_name == "clgc")
            {
                // Switches to IwencaiPage first, then tells that page to open a sub tab for
                // data.Url.
                Weldalio.Sdk.ModuleModel.ModuleHost.Current.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.IwencaiPage, null);
                ConsoleCommands.active_sub_page_tabitem.command.Execute(new sub_page_path_args("策略宝", data.Url, Weldalio.Context.Misc.PageNames.IwencaiPage), Application.Current.MainWindow);
            }
        }
    }
}
