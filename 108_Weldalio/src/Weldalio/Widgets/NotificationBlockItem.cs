/*
 * A WPF control that draws one notification as a row: a type icon on the left, then the title and
 * message, a thin divider, and the time with a hidden remove button on the right. The constructor
 * sets GropuType from the data before it builds the content, because MakeContent branches on that
 * value to pick the layout and the click action. Hovering highlights the row and shows the remove
 * button. Pressing that button slides the row right by its own width, and when the slide ends the
 * data leaves NotificationManager and the caller's handler runs. In every branch but StockWarn, a
 * click sends a reply before the type-specific action, and every branch sends the same tracking
 * action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using trade_commands = Weldalio.Sdk.trade_commands;

namespace Weldalio.Widgets
{
    public partial class NotificationBlockItem : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// LastChildFill makes the last child added, the content from MakeContent, take the space
        /// left over, so the order of the AddChild calls in the constructor decides the layout.
        /// </summary>
        DockPanel MainDoc = new DockPanel() { LastChildFill = true };
        /// <summary>
        /// The text is not set here; the IsVisibleChanged handler in the constructor fills it each
        /// time the row becomes visible.
        /// </summary>
        private TextLabel TimeBlock = new TextLabel() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 15, 0) };
        private Weldalio.UI.Controls.WeldalioIconConst TypeImg = new Weldalio.UI.Controls.WeldalioIconConst() { Width = 30d, Height = 30d, VerticalAlignment = VerticalAlignment.Top };
        public INotifyData data;
        /// <summary>
        /// NoWrap keeps a long message on a single line, so every row has the same height.
        /// </summary>
        public TextBlock MessageBlock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.NoWrap };

        /// <summary>
        /// Kept in a property so the completion handler can unsubscribe from the same animation
        /// object it was attached to.
        /// </summary>
        private DoubleAnimation TransDoubleAnimation { get; set; }

        /// <summary>
        /// Setting this also loads the type icon. An Img entry is drawn from a drawing key. Any
        /// other entry is used as a file path, and only if that file exists. If there is
        /// no entry or the file is missing, the icon stays empty. The margin is applied in every
        /// case.
        /// </summary>
        public int GropuType
        {
            get { return this._groupType; }
            set
            {
                this._groupType = value;
                NotificationTypeItem notificationTypeItem = NotificationTypeManager.Instance.GetIconInfo(value);
                if (notificationTypeItem != null)
                {
                    if (notificationTypeItem.IconType == IconType.Img)
                    {
                        this.TypeImg.SetDrawing(notificationTypeItem.IconValue);
                    }
                    else if(System.IO.File.Exists(notificationTypeItem.IconValue))
                    {
                        // GetFullPath turns a relative icon path into an absolute one, which the
                        // Uri needs because it is built with UriKind.Absolute.
                        TypeImg.Source=new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.GetFullPath(notificationTypeItem.IconValue), System.UriKind.Absolute));
                    }
                }
                this.TypeImg.Margin = new Thickness(0, 5, 5, 0);
            }
        }


        /// <summary>
        /// Stays None only until the constructor copies the type from the notification data.
        /// </summary>
        private int _groupType = NotificationTypes.None;
        protected CefWinformBrowser cefWinform;
        /// <summary>
        /// Invoked after the slide-out finishes, with this control as the sender; it may be null,
        /// because the call uses ?.
        /// </summary>
        internal RoutedEventHandler RemoveItemHandler;

        /// <summary>
        /// data must not be null, because its GropuType, Time, Title and Message are read here and
        /// in MakeContent. removehandler may be null.
        /// </summary>
        public NotificationBlockItem(INotifyData data, RoutedEventHandler removehandler)
        {
            this.data = data;
            this.RemoveItemHandler = removehandler;
            // Must run before MakeContent below, because MakeContent reads GropuType to choose its
            // branch.
            this.GropuType = data.GropuType;
            // A rectangle one unit wide, stretched to the row height, acts as the vertical
            // divider. Fill and stroke use resource references, so they follow the F1 brush when
            // the theme changes.
            Rectangle rectangle = new Rectangle();
            rectangle.Width = 1;
            rectangle.Stretch = Stretch.Fill;
            rectangle.Margin = new Thickness(5, 0, 5, 0);
            System.Windows.Controls.Grid timeGrid = new System.Windows.Controls.Grid();
            rectangle.SetResourceReference(Rectangle.FillProperty, BrushKeys.F1);
            rectangle.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.F1);
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.NotifDelete");
            weldalioIcon.SizePattern = IconSizePattern.Small;
            double stockDragBarWidth = 5;
            // The initial 5 is always overwritten. The right margin of the remove button is the
            // scroll bar width plus 1, which keeps the button clear of a vertical scroll bar; a
            // width of 8 gives a margin of 9.
            stockDragBarWidth = Theme.Doubles["ScrollBar.Width"];
            var RemoveLab = new System.Windows.Controls.Label() { Width = 12, Height = 12, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right, Visibility = System.Windows.Visibility.Collapsed, Margin = new System.Windows.Thickness(0, 0, stockDragBarWidth + 1, 0) };
            RemoveLab.Content = weldalioIcon;

            // The time and the remove button share one grid cell, so the button sits over the
            // top-right corner of the time text.
            timeGrid.Children.Add(this.TimeBlock);
            timeGrid.Children.Add(RemoveLab);
            // Docking order: the icon on the left, the time grid at the far right, the divider
            // just left of it, and the content added last filling what is left.
            this.MainDoc.AddChild(this.TypeImg, Dock.Left);
            this.MainDoc.AddChild(timeGrid, Dock.Right);
            this.MainDoc.AddChild(rectangle, Dock.Right);
            this.MainDoc.AddChild(this.MakeContent(data), Dock.Right);


            // The cursor is captured once at construction so that MouseLeave can restore it after
            // the hand cursor.
            var OldCursor = Cursor;
            this.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                this.SetBackgroundKey(BrushKeys.F3);
                this.Cursor = System.Windows.Input.Cursors.Hand;
                RemoveLab.Visibility = System.Windows.Visibility.Visible;
                e.Handled = true;
            };
            this.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                this.SetBackgroundKey(BrushKeys.Transparent);
                this.Cursor = OldCursor;
                RemoveLab.Visibility = System.Windows.Visibility.Collapsed;
                e.Handled = true;
            };

            // The transform is attached up front so the remove click only has to animate X, from 0
            // to the current ActualWidth; a row 320 wide slides 320 to the right, off its own
            // area.
            var transform = new TranslateTransform() { X = 0 };
            this.RenderTransform = transform;
            RemoveLab.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                this.TransDoubleAnimation = AnimationCacheHelper.GetDoubleAnimation(0, this.ActualWidth, 200, false);
                this.TransDoubleAnimation.Completed += TransDoubleAnimationComplete;
                transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
            };
            // The time text is refreshed each time the row becomes visible, so a row created
            // yesterday changes from hours:minutes to month-day once the server date moves on. A
            // same-day notice shows, for example, 14:05.
            IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (data.Time.Date.CompareTo(Weldalio.Sdk.NewProtocol.DataCenter.ServerTimeV2.Date) == 0)
                    {
                        this.TimeBlock.Text = data.Time.ToString("HH:mm");
                    }
                    else
                    {
                        this.TimeBlock.Text = data.Time.ToString("MM-dd");
                    }
                }
            };

            Padding = new Thickness(15, 5, 0, 5);
            this.SetBackgroundKey(BrushKeys.Transparent);
            this.Content = MainDoc;
        }

        /// <summary>
        /// Runs once the slide finishes. It unsubscribes first so this handler does not stay
        /// attached to the animation. Hidden keeps the row's layout space until the handler passed
        /// in removes it. The data is removed from NotificationManager before that handler is
        /// called.
        /// </summary>
        private void TransDoubleAnimationComplete(object obj, EventArgs e)
        {
            this.TransDoubleAnimation.Completed -= TransDoubleAnimationComplete;
            this.Visibility = Visibility.Hidden;
            NotificationManager.Current.RemoveItemData(data);
            RemoveItemHandler?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Builds a grid with two Auto rows: the title in row 0 and the message in row 1. Branches
        /// that do not add the title leave row 0 empty, and an empty Auto row takes no height. Each
        /// branch sets the texts and attaches the click action for one notification type.
        /// </summary>
        UIElement MakeContent(Context.Misc.INotifyData data)
        {
            System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid() { VerticalAlignment = VerticalAlignment.Center };
            for (int i = 0; i < 2; i++)
            {
                System.Windows.Controls.RowDefinition rowDefinition = new System.Windows.Controls.RowDefinition { Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto) };
                grid.RowDefinitions.Add(rowDefinition);
            }
            var TitleTb = new System.Windows.Controls.TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            this.MessageBlock.SetForegroundKey(BrushKeys.C2);
            System.Windows.Controls.Grid.SetRow(TitleTb, 0);
            System.Windows.Controls.Grid.SetRow(this.MessageBlock, 1);
            // For push, strategy and futures information types, the click awaits DoClick, which
            // chooses between the web dialog and a named function.
            if (GropuType.Equals(NotificationTypes.WeldalioPush) || GropuType.Equals(NotificationTypes.CeLueGC) || GropuType.Equals(NotificationTypes.FutureInformationPush))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    await DoClick(data);
                    // Every branch sends this tracking call with the same event id and fixed
                    // strings; only the key name, looked up from GropuType, changes.
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.StockWarn))
            {
                this.MessageBlock.Text = data.Message;
                grid.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    Weldalio.Sdk.StockWarn.StockWarnWindow w = new Sdk.StockWarn.StockWarnWindow();
                    w.SelectedIndex = Weldalio.Sdk.StockWarn.WarnController.Instance.GetInitShowTabType();
                    w.Show();
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.RealtimeAnalysis))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                // BeforeOpenMessage is awaited, so the web dialog opens only after that call
                // completes; rich text is always off here.
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    await NotificationClient.Current.BeforeOpenMessage(data);
                    this.on_show_web_dialog(data.Url, false);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.TradeChance))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                // The click runs a trade command with fixed arguments instead of opening the
                // message URL.
                grid.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    trade_commands.instance.RentetiaGuShengGou("button_clicked=41", "zyy_btnclicked");
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.SelfStockInfo))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url, false);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.MustRead))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url, false);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.HuaCode))
            {
                // The message text itself is handed to HuaCodeManager, so no title row or URL is
                // used.
                this.MessageBlock.Text = data.Message;
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    HuaCodeManager.instance.HandleHuaCode(data.Message);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.CeLueGC))
            {
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url, false);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationTypes.FutureCompanyNotice))
            {
                // The title and message are shown in the shared text popup instead of a web
                // dialog.
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_text_dialog(data.Title, data.Message);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            else
            {
                // Any other type takes the generic path: it awaits BeforeOpenMessage, then opens
                // the URL with the data's own IsRichText flag.
                TitleTb.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                grid.Children.Add(TitleTb);
                grid.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    await NotificationClient.Current.BeforeOpenMessage(data);
                    this.on_show_web_dialog(data.Url, data.IsRichText);
                    WeldalioBratenor.Current.SendActionAnywhere(24976, PageNames.GlobalPage, BratenorInputDevice.Click, BratenorUserInput.KeyboardMouse, BratenorBurying.None, "列表查看", NotificationTypeManager.Instance.GetKeyName(this.GropuType), "消息中心");
                };
            }
            // Added after every branch, so the message always appears in row 1.
            grid.Children.Add(MessageBlock);
            return grid;
        }

        /// <summary>
        /// Static, so all notification rows share one popup; a second text notice reuses the open
        /// window instead of opening another.
        /// </summary>
        static WeldalioWindow pop_window;
        private void on_show_text_dialog(string title, string message)
        {
            // The window is built only when none is open. The Closed handler sets the field back
            // to null, so the next call builds a fresh window.
            if (pop_window == null)
            {
                pop_window = new WeldalioWindow(true, false) { Width = 500, Height = 400, WindowStartupLocation = WindowStartupLocation.CenterScreen, Owner = Application.Current.MainWindow, FontWeight = FontWeights.ExtraBold };
                pop_window.EnableEscapeQuit();

                ScrollViewer scrollViewer = new ScrollViewer() { Content = new TextBlock { Padding = new Thickness(10, 0, 10, 0), TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Stretch, FontWeight = FontWeights.Normal } };
                scrollViewer.SetForegroundKey(BrushKeys.C2);
                pop_window.Content = scrollViewer;

                // On the first open, the title is set when the window loads, using the title
                // captured by this closure. Later calls set it directly in the else branch.
                pop_window.Loaded += (sender2, e2) =>
                {
                    pop_window.SetTitleContent(title);
                };
                pop_window.Closed += (sender3, e3) =>
                {
                    pop_window = null;
                };
                pop_window.Show();
                pop_window.Activate();

            }
            else
            {
                pop_window.SetTitleContent(title);
            }
            // Title and body are replaced on every call, so the popup always shows the last notice
            // clicked. The cast chain depends on Content still being the ScrollViewer with its
            // TextBlock built above.
            pop_window.Title = title;
            ((pop_window.Content as ScrollViewer).Content as TextBlock).Text = message;
        }

        /// <summary>
        /// If Funcation is empty, the URL opens in the web dialog. Otherwise the string is parsed
        /// by GetFunction and dispatched on fun_name. Only three names have an action; any other
        /// name does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task DoClick(Context.Misc.INotifyData data)
        {
            if (string.IsNullOrEmpty(data.Funcation))
            {
                this.on_show_web_dialog(data.Url, false);
            }
            else
            {
                var fun = Sdk.NotifyData.GetFunction(data.Funcation);
                if (fun.fun_name == "rjgx")
                {
                    // The version check is started without being awaited, so the click handler
                    // continues at once.
                    Weldalio.Sdk.AutoCheckVersion.Current.StartHandCheckAsync();
                }
                else if (fun.fun_name == "znkf")
                {
                    Weldalio.Sdk.MiniApp.AppWindowShow(MinAppType.CustomerService, fun.fun_data);
                }
                else if (fun.fun_name == "clgc")
                {
                    //策略宝页面
                    Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.IwencaiPage);
                    // The main widget first switches to the target page, and then the sub-page tab
                    // is activated with the notification's URL, owned by the main window.
                    var url = data.Url;
                    Sdk.ConsoleCommands.active_sub_page_tabitem.command.Execute(new sub_page_path_args("策略宝", url, Weldalio.Context.Misc.PageNames.IwencaiPage), Application.Current.MainWindow);
                }
            }
        }
    }
}
