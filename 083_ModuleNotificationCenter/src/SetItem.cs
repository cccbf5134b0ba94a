/*
 * Builds one row of the notification settings list for a single NotificationType: the type's name
 * plus a subscribe checkbox and a pop-up checkbox. Both checkboxes are loaded from and written
 * back to NotificationSetManger under the keys "Subscrip" and "popuWindow". The pop-up box is
 * enabled only while the type is subscribed, and unsubscribing also clears it. For the Event type,
 * the pop-up box is kept in step with another view through the static NotificationManager.NotifyUI
 * event. Each stored change also calls the handler passed to the constructor.
 */
using System; 
using System.Windows;
using System.Windows.Controls; 
using System.Windows.Input; 
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.NotificationCenter
{
    public enum ItemSetType
    {
        Subscrip,
        PopuWindow,
        None
    }

    public class SetItem : UserControl
    {
      
        NotificationType _GropuType = NotificationType.Default;
        public NotificationType GropuType
        {
            set
            {
                _GropuType = value;
            }
            get { return _GropuType; }
        }
        bool _IsSubscrip =true;
        public bool IsSubscrip
        {
            set
            {
                _IsSubscrip = value;
            }
            get { return _IsSubscrip; }
        }
        bool _IsPopuWindow =true;
        public bool IsPopuWindow
        {
            set
            {
                _IsPopuWindow = value;
            }
            get { return _IsPopuWindow; }
        }
        private RoutedEventHandler CheckEventHandler;
        public SetItem(NotificationType type, RoutedEventHandler handler)
        {
            GropuType = type;
            CheckEventHandler = handler;
            DockPanel MainDock = new DockPanel
            {
                LastChildFill = false
            };
            Label GroupName = new Label()
            {
                Content = NotificationTypeManager.Instance.GetKeyName((int)type)
            };
            CheckBox PopuWindowCheck = new CheckBox
            {
                Margin = new Thickness(0, 0, 30, 0)
            };
            CheckBox SubscripCheck = new CheckBox
            {
                Margin = new Thickness(0, 0, 45, 0)
            };
            // Stored values are loaded before any Checked or Unchecked handler is attached, so
            // setting them here writes nothing back.
            SubscripCheck.IsChecked = NotificationSetManger.Current.GetValue((int)type, "Subscrip");
            PopuWindowCheck.IsChecked = NotificationSetManger.Current.GetValue((int)type, "popuWindow");
            // Weldalio notifications cannot be unsubscribed: always checked and locked, whatever is
            // stored.
            if (type.Equals(NotificationType.Weldalio))
            {
                SubscripCheck.IsChecked = true;
                SubscripCheck.IsEnabled = false;
            }

            // A type stored as unsubscribed starts with its pop-up box disabled, though the box
            // still shows the stored pop-up value.
            if (SubscripCheck.IsChecked.Value == false)
            {
                PopuWindowCheck.IsEnabled = false;
            }
            MainDock.AddChild(GroupName, Dock.Left);
            // Both boxes dock right, and the first one added sits outermost, so the pop-up box is
            // rightmost with the subscribe box to its left. LastChildFill is false, which keeps
            // the last box at its natural size.
            MainDock.AddChild(PopuWindowCheck, Dock.Right);
            MainDock.AddChild(SubscripCheck, Dock.Right);

            SubscripCheck.Checked += (sender, e) =>
            {
                NotificationSetManger.Current.SetValue((int)type, "Subscrip", SubscripCheck.IsChecked.Value);
                PopuWindowCheck.IsEnabled = true;
                CheckEventHandler?.Invoke(this, e);

            };

            // Clearing the pop-up box here raises its Unchecked handler first; while the row is
            // visible, that stores popuWindow as false and calls the handler. Only then is the
            // subscribe value saved and the handler called a second time.
            SubscripCheck.Unchecked += (sender, e) =>
            {
                PopuWindowCheck.IsChecked = false;
                PopuWindowCheck.IsEnabled = false;
                NotificationSetManger.Current.SetValue((int)type, "Subscrip", SubscripCheck.IsChecked.Value);
                CheckEventHandler?.Invoke(this, e);
            };

            PopuWindowCheck.Checked += (sender, e) =>
            {
                // Changes made while the row is hidden, such as those from JiepanToNotify, alter
                // the box but are not stored, broadcast or reported.
                if (IsVisible)
                {
                    NotificationSetManger.Current.SetValue((int)type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    if (type.Equals(NotificationType.Event))
                    {
                        NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs
                        {
                            UiPath = "Notify2Jiepan",
                            IsChecked = true
                        });
                    }
                    CheckEventHandler?.Invoke(this, e);
                }
            };

            PopuWindowCheck.Unchecked += (sender, e) =>
            {
                if (IsVisible)
                {
                    NotificationSetManger.Current.SetValue((int)type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    if (type.Equals(NotificationType.Event))
                    {
                        NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs
                        {
                            UiPath = "Notify2Jiepan",
                            IsChecked = false
                        });
                    }
                    CheckEventHandler?.Invoke(this, e);
                }
            };

            if (type.Equals(NotificationType.Event))
            {
                // The box is set only when it differs from the incoming value, so an equal value
                // raises no Checked or Unchecked event and sends no Notify2Jiepan back.
                NotificationManager.NotifyUI += (sender, e) =>
                {
                    if (e.UiPath == "JiepanToNotify")
                    {
                        if (PopuWindowCheck.IsChecked.Value != e.IsChecked)
                        {
                            PopuWindowCheck.IsChecked = e.IsChecked;
                        }
                    }
                };
            }
            Padding = new Thickness(0, 0, 0, 5);
            this.SetBackgroundKey("Brush.Transparent");
            this.Content = MainDock;
        }


        /// <summary>
        /// A static helper that gives a label the link brush and a hand cursor on hover. On leave
        /// it restores the cursor the label had when this was called.
        /// </summary>
        public static void InitControl(Label Obj)
        {
            Obj.SetForegroundKey("Brush.ImageBlue");
            var OldCursor = Obj.Cursor;
            Obj.MouseEnter += (sender, e) =>
            {
                Obj.Cursor = Cursors.Hand;
            };
            Obj.MouseLeave += (sender, e) =>
            {
                Obj.Cursor = OldCursor;
            };
        }
    }
}
