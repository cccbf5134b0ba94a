/*
 * Builds one settings row for a notification type: a label with the type's name, a subscription
 * checkbox and a popup checkbox, both read from and written back to NotificationSetManger. The
 * popup box can be on only while the type is subscribed, and unsubscribing clears it. For
 * REAL_TIME_ANALYSIS, popup changes are also broadcast on the static NotificationManager.NotifyUI
 * event. Changes arriving on that event with path JiepanToNotify are copied back into the
 * checkbox. InitControl is a separate static helper that styles a label as a clickable link.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.NotificationCenter
{
    public class SetItem:UserControl
    {
        /// <summary>
        /// handler is raised after each stored change, with this row as sender.
        /// </summary>
        public SetItem(NotificationType type, RoutedEventHandler handler)
        {
            GropuType = type;
            CheckEventHandler = handler;

            // LastChildFill is off so the last right-docked checkbox does not stretch;
            // PopuWindowCheck is docked first, so it is the rightmost.
            var MainDoc = new DockPanel { LastChildFill = false };
            var TextLab = new Label { Content = NotifyData.NotificationTypeMap[type] };
            var PopuWindowCheck = new CheckBox { Margin = new Thickness(0, 0, 30, 0) };
            var SubscripCheck = new CheckBox { Margin = new Thickness(0, 0, 45, 0) };


            // Initial states are set before any Checked or Unchecked handler is attached, so
            // loading them writes nothing back.
            SubscripCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "Subscrip"); //勾选值默认从设置文件中拿
            PopuWindowCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "popuWindow");

            // SELF_SUBSCRIPTIONS is always subscribed: forced on and locked, whatever the stored
            // value.
            if (type.Equals(NotificationType.SELF_SUBSCRIPTIONS))
            {
                SubscripCheck.IsChecked = true;
                SubscripCheck.IsEnabled = false;
            }

            // Only an explicit false disables the popup box; a null state leaves it enabled.
            if (SubscripCheck.IsChecked == false)
            {
                PopuWindowCheck.IsEnabled = false;
            }

            MainDoc.AddChild(TextLab, Dock.Left);
            MainDoc.AddChild(PopuWindowCheck, Dock.Right);
            MainDoc.AddChild(SubscripCheck, Dock.Right);

            SubscripCheck.Checked += async (sender, e) =>
            {
                NotificationSetManger.Current.SetValue(type, "Subscrip", SubscripCheck.IsChecked.Value);
                PopuWindowCheck.IsEnabled = true;

                CheckEventHandler?.Invoke(this, e); //勾选后的事件再将缓存保存一遍 清空再写入
            };

            SubscripCheck.Unchecked += async (sender, e) =>
            {

                // Clearing the popup box first raises its Unchecked handler, which, while the row
                // is visible, stores popuWindow as false and raises CheckEventHandler; this
                // handler then raises it a second time.
                PopuWindowCheck.IsChecked = false;
                PopuWindowCheck.IsEnabled = false;

                NotificationSetManger.Current.SetValue(type, "Subscrip", SubscripCheck.IsChecked.Value);
                CheckEventHandler?.Invoke(this, e); //勾选后的事件再将缓存保存一遍 清空再写入
            };

            PopuWindowCheck.Checked += async (sender, e) =>
            {
                // Changes made while the row is not visible, such as one copied in from NotifyUI,
                // are neither stored nor broadcast.
                if (this.IsVisible)
                {
                    NotificationSetManger.Current.SetValue(type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    if (type.Equals(NotificationType.REAL_TIME_ANALYSIS))
                    {
                        NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs { UiPath = "Notify2Jiepan", IsChecked = true }); //点击通知设置改变解盘特效
                    }
                    CheckEventHandler?.Invoke(this, e);
                }                
            };

            PopuWindowCheck.Unchecked += async (sender, e) =>
            {
                if (this.IsVisible) {
                    NotificationSetManger.Current.SetValue(type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    if (type.Equals(NotificationType.REAL_TIME_ANALYSIS))
                    {
                        NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs { UiPath = "Notify2Jiepan", IsChecked = false }); //关闭通知设置改变解盘为空
                    }
                    CheckEventHandler?.Invoke(this, e);
                }
            };

            if (type.Equals(NotificationType.REAL_TIME_ANALYSIS))
            {
                // Static event: each REAL_TIME_ANALYSIS row adds its handler while loaded and
                // removes it when unloaded.
                void OnNotifyUI(object sender, NotifyUiArgs e)
                {
                    if (e.UiPath == "JiepanToNotify") //发现解盘状态改变，则消息窗口勾选也改变
                    {
                        // Assigning only when the state differs avoids raising Checked or
                        // Unchecked, and another broadcast, for a value already shown.
                        if (PopuWindowCheck.IsChecked.Value != e.IsChecked)
                        {
                            PopuWindowCheck.IsChecked = e.IsChecked;//改变解盘值
                        }
                    }
                }

                Loaded += (sender, e) =>
                {
                    // Removing before adding keeps a single subscription if Loaded fires more than
                    // once.
                    NotificationManager.NotifyUI -= OnNotifyUI;
                    NotificationManager.NotifyUI += OnNotifyUI;
                };
                Unloaded += (sender, e) =>
                {
                    NotificationManager.NotifyUI -= OnNotifyUI;
                };
            }

            Padding = new Thickness(0, 0, 0, 5);

            this.SetBackgroundKey(BrushKeys.Transparent);

            Content = MainDoc;
        }

        private RoutedEventHandler CheckEventHandler;

        public NotificationType GropuType
        {
            get { return _GropuType; }
            set { _GropuType = value; }
        }
        private NotificationType _GropuType = NotificationType.default_type;

        public bool IsSubscrip
        {
            get { return _IsSubscrip; }
            set
            {
                _IsSubscrip = value;
            }
        }
        private bool _IsSubscrip = true;

        public bool IsPopuWindow
        {
            get { return _IsPopuWindow; }
            set
            {
                _IsPopuWindow = value;
            }
        }
        private bool _IsPopuWindow = true;

        /// <summary>
        /// Styles any label as a link: blue foreground and a hand cursor on hover; on leave it
        /// restores the cursor the label had when InitControl was called.
        /// </summary>
        public static void InitControl(Label Obj)
        {
            Obj.SetForegroundKey(BrushKeys.ImageBlue);

            Cursor OldCursor = Obj.Cursor;
            Obj.MouseEnter += async (sender, e) =>
            {
                Obj.Cursor = Cursors.Hand;
            };

            Obj.MouseLeave += async (sender, e) =>
            {
                Obj.Cursor = OldCursor;
            };
        }
    }
}
