/*
 * Renders one notification as a clickable row in the notification list: a type icon, a title and
 * message block, a thin separator, and a time label with a hidden delete icon. The constructor
 * sets GropuType from the NotifyData before MakeContent runs, because both the icon and the click
 * action depend on that property. Clicking the content usually sends a read reply, then opens a
 * web page, a window or a code handler chosen by type. Web pages open in one browser window per
 * row, kept in cefWinform until that window closes. Clicking the delete icon slides the row out;
 * when the slide ends, the row is hidden, its data is dropped from NotificationManager and the
 * remove handler passed in is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.NotificationCenter
{
    public class NotificationBlockItem : UserControl
    {
        /// <summary>
        /// Public so the owner can match rows to notifications; the click handlers and the time
        /// label read it.
        /// </summary>
        public NotifyData data;
        CefWinformBrowser cefWinform;
        /// <summary>
        /// Called with this row as sender after the slide-out animation has finished, so the owner
        /// can take the row out of its list.
        /// </summary>
        RoutedEventHandler RemoveItemHandler; 
        private DockPanel MainDoc = new DockPanel();
        private TextLabel TimeBlock = new TextLabel
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 15, 0)
        };
        WeldalioIconConst TypeImg = new WeldalioIconConst
        {
            Width = 30,
            Height = 30,
            VerticalAlignment = VerticalAlignment.Top
        }; 
        public TextBlock MessageBlock = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.NoWrap  
        };
        NotificationType _GropuType = NotificationType.Default;
        /// <summary>
        /// The setter picks the icon drawing for the type. A value with no branch, such as Default,
        /// leaves TypeImg without a drawing but still applies the margin below.
        /// </summary>
        public NotificationType GropuType
        {
            set
            {
                _GropuType = value;
                if (value.Equals(NotificationType.Weldalio))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyWeldalioPush");
                }
                else if (value.Equals(NotificationType.Stock))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyStockWarn");
                }
                else if (value.Equals(NotificationType.Event))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyRealtimeAnalysis");
                }
                else if (value.Equals(NotificationType.Ding))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyTradeChance");
                }
                else if (value.Equals(NotificationType.My))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifySelfStockInfo");
                }
                else if (value.Equals(NotificationType.Require))
                {
                    // Require sets its drawing on the existing TypeImg, so the Width, Height and
                    // VerticalAlignment from the field initializer are carried over.
                    TypeImg.SetDrawing("DrawingGroup.NotifyMustRead");
                }
                else if (value.Equals(NotificationType.HuaCode))
                {
                    TypeImg.SetDrawing("DrawingGroup.NotifyHuaCode");
                }

                TypeImg.Margin = new Thickness(0, 5, 5, 0);
            }
            get { return _GropuType; }
        }
        public NotificationBlockItem(NotifyData data, RoutedEventHandler removehandler)
        {
            this.data = data;
            RemoveItemHandler = removehandler;
            Padding = new Thickness(15, 5, 0, 5);
            this.SetBackgroundKey("Brush.Transparent");
            // Must run before MakeContent: the numeric type in the data is cast to the enum, and
            // MakeContent reads GropuType to choose the title layout and the click action.
            GropuType = (NotificationType)data.GropuType; 

            Rectangle TopLine = new Rectangle
            {
                Width = 1,
                Margin = new Thickness(5, 0, 5, 0),
                Stretch = Stretch.Fill
            };
            TopLine.SetResourceReference(Shape.FillProperty, "Brush.Module");
            TopLine.SetResourceReference(Shape.StrokeProperty, "Brush.Module");
            MainDoc.AddChild(TypeImg, Dock.Left);
            MainDoc.AddChild(MakeContent(data), Dock.Left);
            // Children docked left appear in the order they are added, so the row reads icon,
            // content, separator, then time and delete.
            MainDoc.AddChild(TopLine, Dock.Left);
            // The time label and the delete icon share one Grid cell, so the icon overlays the
            // time at the top right while the mouse is over the row.
            Grid TimeAndRemove = new Grid();
            Label RemoveLab = new Label
            {
                Content = new WeldalioIcon("DrawingGroup.NotifDelete"),
                Width = 12,
                Height = 12,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Hidden,
                Margin = new Thickness(0, 0, 5, 0)
            };
            TimeAndRemove.Children.Add(TimeBlock);
            TimeAndRemove.Children.Add(RemoveLab);
            MainDoc.AddChild(TimeAndRemove, Dock.Left);
            // Captured once here so that MouseLeave can restore whatever cursor the row had before
            // the hand cursor was set.
            var OldCursor = Cursor;
            MouseEnter += (sender, e) =>
            {
                this.SetBackgroundKey("Brush.Bar");
                Cursor = Cursors.Hand;
                RemoveLab.Visibility = Visibility.Visible;
                e.Handled = true;
            };
            MouseLeave += (sender, e) =>
            {
                this.SetBackgroundKey("Brush.Transparent");
                Cursor = OldCursor;
                RemoveLab.Visibility = Visibility.Hidden;
                e.Handled = true;
            };
          
            // Used as the row's RenderTransform, so animating X moves the whole row sideways
            // without changing its layout slot.
            var transform = new TranslateTransform
            {
                X = 0
            };
            var TransDoubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.2))
            };
            RenderTransform = transform;

            // The target is read from ActualWidth at click time. For example, with a width of 400,
            // X runs from 0 to 400 over 0.2 s, which moves the row fully past its right edge.
            RemoveLab.PreviewMouseLeftButtonDown+= (sender, e) =>
            {
                TransDoubleAnimation.From = 0;
                TransDoubleAnimation.To = ActualWidth;

                transform.BeginAnimation(TranslateTransform.XProperty,
                    TransDoubleAnimation);
            };

            // The row is collapsed first so it takes no space. Its data is then removed from
            // NotificationManager, and only after that is the owner's handler told.
            TransDoubleAnimation.Completed += (sender, e) =>
            {
                this.Visibility = Visibility.Collapsed;
                NotificationManager.Current.RemoveItemData(data);
                RemoveItemHandler?.Invoke(this, new RoutedEventArgs());
            };
            this.IsVisibleChanged += (sender, e) =>
            {

                // The label is refreshed each time the row becomes visible, not once, and today is
                // taken from the server clock. A row from today shows hours and minutes; a row
                // kept open into a later day switches to month and day the next time it is shown.
                if ((bool)e.NewValue)
                {
                    if (this.data.Time.Date.CompareTo(ServerTimerManager.current.GetServerDateTime().Date) == 0)
                    {
                        TimeBlock.Text = data.Time.ToString("HH:mm");
                    }
                    else
                    {
                        TimeBlock.Text = data.Time.ToString("MM-dd");
                    }
                }
            };
            Content = MainDoc;
        }
        /// <summary>
        /// Make notify line content
        /// </summary>
        UIElement MakeContent(NotifyData data)
        {
            // MakeContent builds a grid 250 wide with two auto-height rows: title in row 0,
            // message in row 1. The message is added after the branches, so every type shows it.
            // The title is added only by the branches that fill it, so Stock and HuaCode rows show
            // the message alone. A type with no branch gets no click action.
            Grid grid = new Grid
            {
                VerticalAlignment = VerticalAlignment.Center,
                Width = 250
            };
            for (int i = 0; i < 2; i++)
            {
                RowDefinition rowDefinition = new RowDefinition
                {
                    Height = GridLength.Auto
                };
                grid.RowDefinitions.Add(rowDefinition);
            }
            TextBlock title = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            // The message uses a muted brush so it reads as secondary to the title.
            MessageBlock.SetForegroundKey("Brush.QuetionTip");
            Grid.SetRow(title, 0);
            Grid.SetRow(MessageBlock, 1);
            if (GropuType.Equals(NotificationType.Weldalio))
            {
                title.Text = data.Title;
                MessageBlock.Text = data.Message;
                grid.Children.Add(title);
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    //这个方法对所有消息类型统一的
                    //点击消息进入相应的页面，需要向大首发送一个已读消息
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);

                    // Every branch logs the click through WeldalioBratenor with the category name from
                    // NotificationTypeMap; a type absent from that map throws KeyNotFoundException
                    // on click.
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.Stock))
            {
                // Stock rows send no read reply. A click opens the stock-warning window on its
                // message tab instead of a web page.
                MessageBlock.Text = data.Message;
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    Weldalio.Sdk.StockWarn.StockWarnModule.ShowWindow(new Weldalio.Sdk.StockWarn.WarnWindowRequest { Tab = Weldalio.Sdk.StockWarn.Core.Model.WarnWindowTab.Message });
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.Event))
            {
                title.Text = data.Title;

                MessageBlock.Text = data.Message;
                grid.Children.Add(title);
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.Ding))
            {
                title.Text = data.Title;

                MessageBlock.Text = data.Message;
                grid.Children.Add(title);
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    // Ding rows open no URL. After the read reply, a click runs a trade command
                    // with fixed arguments.
                    trade_commands.instance.RentetiaGuShengGou("button_clicked=41", "zyy_btnclicked", "");
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.My))
            {
                title.Text = data.Title;
                MessageBlock.Text = data.Message;

                grid.Children.Add(title);
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.Require))
            {
                title.Text = data.Title;
                MessageBlock.Text = data.Message;
                grid.Children.Add(title);
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    on_show_web_dialog(data.Url);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(NotificationType.HuaCode))
            {
                OS.make_formatted_text(data.Message, Brushes.White, MessageBlock.FontSize);
                MessageBlock.Text = data.Message;
                grid.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    NotificationClient.Current.SendReply(data);
                    // The message text itself is handed to HuaCodeManager, so for this type the
                    // message body is the code to act on.
                    HuaCodeManager.instance.HandleHuaCode(data.Message, true, true);
                    WeldalioBratenor.Current.SendActionAnywhere(PageNames.GlobalPage, BratenorInputDevice.Default, BratenorUserInput.None, BratenorBurying.Normal,
                        "列表查看", NotificationTypeManager.Instance.GetKeyName((int)GropuType), "消息中心");
                };
            }

            grid.Children.Add(MessageBlock);
            return grid;
        }

        /// <summary>
        /// The first call creates a 950 by 700 window that is owned by the main window, centred on
        /// screen, closable with Escape, and holds a browser at the given URL. Later calls while
        /// that window is still open navigate the same browser instead of opening another window.
        /// </summary>
        void on_show_web_dialog(string url)
        {
            if (cefWinform == null)
            {
                WeldalioWindow web_window = new WeldalioWindow(true);
                web_window.EnableEscapeQuit();
                cefWinform = new CefWinformBrowser(DispatchType.Live2D)
                {
                    Url = url,
                    Background = Brushes.White
                };
                web_window.Content = cefWinform;
                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                web_window.Owner = Application.Current.MainWindow;
                // CefSharp raises TitleChanged off the WPF UI thread, so the update is posted to
                // the Dispatcher. The title is applied only when it is non-empty and the window
                // has loaded, and any exception during the update is caught and ignored.
                cefWinform.webBrowser.TitleChanged += new EventHandler<CefSharp.TitleChangedEventArgs>((sender1, e1) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                   {
                       try
                       {
                           if (web_window == null)
                               return;
                           string title = e1.Title.ToString();
                           if (!string.IsNullOrEmpty(title) && web_window.IsLoaded)
                           {
                               title = title.get_limited_title();
                               web_window.SetTitleContent(title);
                               web_window.Title = title;
                           }
                       }
                       catch (Exception)
                       {
                       }
                   }));

                });
                // Disposing the browser and clearing cefWinform makes the next click build a fresh
                // window. Clearing web_window makes any queued title update return early.
                web_window.Closed += (sender3, e3) =>
                {
                    cefWinform?.CefDisposed();
                    cefWinform = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                // An open window is reused, and only the page changes to the new URL.
                cefWinform.nagevite(url);
            }
        }
    }
}
