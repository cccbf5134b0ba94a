/*
 * Shows one category of notifications as a card: a header row with a coloured bar, a title with
 * the row count, and Clear/Expand/Fold labels, then a list of NotificationBlockItem rows, then a
 * pair of arrow labels that switch between showing only DefaultViewCount rows and showing every
 * row. Rows arrive in bulk through the DataList setter, or one at a time from the static
 * NotificationManager.NotifyIncomeSecond event, where each group keeps only rows of its own type.
 * Rows leave through RemoveBlockItem, which each row receives as its callback, or all at once
 * through the Clear confirmation dialog. Which of DownLab and UpLab is visible records whether the
 * list is cut off or fully open, and every add or remove path rechecks that against
 * DefaultViewCount and refreshes the title. Every user click is also reported through
 * WeldalioBratenor.Current.SendActionAnywhere with the group's key name.
 */
using Weldalio.UI.Controls;
    using Weldalio.UI;
namespace Module.NotificationCenter
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class NotificationGroup
      : WeakEventUserControl
    {
        /// <summary>
        /// Header row. LastChildFill is false so the last label docked Right keeps its own width
        /// instead of stretching over the free space.
        /// </summary>
        private DockPanel FirstDoc = new DockPanel()
        {
            LastChildFill = false
        };
        private TextBlock TitleBlock = new TextBlock();
        private Label ClearLab = new Label()
        {
            Margin = new Thickness(0.0, 0.0, 20.0, 0.0)
        };
        /// <summary>
        /// Starts Hidden, which keeps its layout space. The DataList setter reveals it, and it then
        /// alternates with FoldLab as the wrap toggle.
        /// </summary>
        private Label ExPandLab = new Label()
        {
            Margin = new Thickness(0.0, 0.0, 25.0, 0.0),
            Visibility = Visibility.Hidden
        };
        private Label FoldLab = new Label()
        {
            Margin = new Thickness(0.0, 0.0, 25.0, 0.0),
            Visibility = Visibility.Collapsed
        };
        /// <summary>
        /// DownLab visible means the list is cut to DefaultViewCount rows, UpLab visible means all
        /// rows are open, and both collapsed means there is nothing to cut off.
        /// </summary>
        private Label DownLab = new Label();
        private Label UpLab = new Label();
        private StackPanel BlockListPanle = new StackPanel()
        {
            Orientation = Orientation.Vertical
        };
        /// <summary>
        /// Replaced in the constructor by the per-type value from NotificationTypeManager.
        /// </summary>
        private int _DefaultViewCount = 1;
        private NotificationType _GropuType = NotificationType.RuntimeReminding;

        /// <summary>
        /// Setting RuntimeReminding collapses the whole header, so that group has no title, Clear
        /// or Expand controls. Other values leave the header as it is.
        /// </summary>
        public NotificationType GropuType
        {
            get
            {
                return this._GropuType;
            }
            set
            {
                this._GropuType = value;
                if (!value.Equals(NotificationType.RuntimeReminding))
                    return;
                this.FirstDoc.Visibility = Visibility.Collapsed;
            }
        }

        public int DefaultViewCount
        {
            get
            {
                return this._DefaultViewCount;
            }
            set
            {
                this._DefaultViewCount = value;
            }
        }

        public List<NotifyData> DataList
        {
            get
            {
                // Rebuilt from the panel children on every read, in display order. Rows inserted
                // by NotifyIncomeSeond therefore come newest first, and rows with null data are
                // skipped.
                List<NotifyData> notifyDataList = new List<NotifyData>();
                foreach (object child in this.BlockListPanle.Children)
                {
                    NotifyData data = (child as NotificationBlockItem).data;
                    if (data != null)
                        notifyDataList.Add(data);
                }
                return notifyDataList;
            }
            set
            {
                // The setter appends to any rows already present. An empty list collapses the
                // whole group, and a null list throws on Count.
                if (value.Count <= 0)
                    this.Visibility = Visibility.Collapsed;
                else
                    this.Visibility = Visibility.Visible;
                foreach (NotifyData data in value)
                    this.BlockListPanle.Children.Add(new NotificationBlockItem(data, new RoutedEventHandler(this.RemoveBlockItem)));
                // Uses the incoming count here, but SetUpOrDown below recomputes from the full
                // panel count and overrides this. For example, with a default of 1 and 3 items,
                // row 0 shows, rows 1–2 collapse, and DownLab is visible.
                if (value.Count > this.DefaultViewCount)
                    this.DownLab.Visibility = Visibility.Visible;
                if (!this.GropuType.Equals((object)NotificationType.ShowDocument))
                    this.ExPandLab.Visibility = Visibility.Visible;
                this.SetItemVisibility(this.DefaultViewCount);
                this.SetUpOrDown(this.BlockListPanle.Children.Count);
                this.TitleBlock.Text = this.GetCountStr();
            }
        }

        private string GetCountStr()
        {
            // With key name K and 4 rows, this gives "K（4）", using full-width parentheses.
            return string.Format("{0}（{1}）", (object)NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), (object)this.BlockListPanle.Children.Count.ToString());
        }

        public NotificationGroup(NotificationType type)
        {

            ClearLab.set_ui_text("Common.Clear");
            ExPandLab.set_ui_text("Common.ExPand");
            FoldLab.set_ui_text("Common.Fold");
            // Must run before the next line, because the default view count is looked up by this
            // type.
            this.GropuType = type;
            this.DefaultViewCount = NotificationTypeManager.Instance.GetDefaultViewCount((int)this.GropuType);
            this.TitleBlock.SetForegroundKey("Brush.TextHighlight");
            Rectangle rectangle = new Rectangle()
            {
                Width = 2.0,
                Height = 14.0,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(15.0, 0.0, 5.0, 0.0),
                Stretch = Stretch.Fill
            };
            // Resource references rather than fixed brushes, so the bar follows theme resource
            // changes.
            rectangle.SetResourceReference(Shape.FillProperty, "Brush.ImageBlue");
            rectangle.SetResourceReference(Shape.StrokeProperty, "Brush.ImageBlue");
            this.FirstDoc.AddChild(rectangle, Dock.Left);
            this.FirstDoc.AddChild(this.TitleBlock, Dock.Left);
            // Children docked Right fill inward from the right edge in the order they are added:
            // ExPandLab is rightmost, FoldLab is next to it, and ClearLab is left of both.
            this.FirstDoc.AddChild(this.ExPandLab, Dock.Right);
            this.FirstDoc.AddChild(this.FoldLab, Dock.Right);
            this.FirstDoc.AddChild(this.ClearLab, Dock.Right);
            SetItem.InitControl(this.ExPandLab);
            SetItem.InitControl(this.FoldLab);
            SetItem.InitControl(this.ClearLab);
            // SystemNotice groups cannot be cleared. Hidden keeps the label's space so the header
            // layout does not shift.
            if (type.Equals((object)NotificationType.SystemNotice))
                this.ClearLab.Visibility = Visibility.Hidden;
            if (type.Equals((object)NotificationType.ShowDocument))
                this.ExPandLab.Visibility = Visibility.Hidden;
            DockPanel innerPanel = new DockPanel()
            {
                Background = (Brush)Brushes.Transparent
            };
            Rectangle splitLine = new Rectangle()
            {
                Height = 1.0,
                Margin = new Thickness(15.0, 5.0, 0.0, 5.0)
            };
            splitLine.SetResourceReference(Shape.FillProperty, "Brush.Module");
            splitLine.SetResourceReference(Shape.StrokeProperty, "Brush.Module");
            Grid BottomPanle = new Grid()
            {
                Margin = new Thickness(0.0, 5.0, 0.0, 0.0)
            };
            // Both arrows use the same drawing. DownLab is turned upside down in the Loaded
            // handler.
            this.DownLab.Content = new WeldalioIconConst("DrawingGroup.NotifiUp");
            this.DownLab.HorizontalAlignment = HorizontalAlignment.Center;
            this.DownLab.Visibility = Visibility.Collapsed;
            this.DownLab.ToolTip = "点击查看更多消息";
            this.UpLab.Content = new WeldalioIconConst("DrawingGroup.NotifiUp");
            this.UpLab.HorizontalAlignment = HorizontalAlignment.Center;
            this.UpLab.Visibility = Visibility.Collapsed;
            this.UpLab.ToolTip = "点击收拢消息";
            // Both labels share the single Grid cell and overlap, so only one of them is meant to
            // be visible at a time.
            BottomPanle.Children.Add(this.DownLab);
            BottomPanle.Children.Add(this.UpLab);
            // Stacked top to bottom in this order: header, divider line, rows, arrows.
            innerPanel.AddChild(this.FirstDoc, Dock.Top);
            innerPanel.AddChild(splitLine, Dock.Top);
            innerPanel.AddChild(this.BlockListPanle, Dock.Top);
            innerPanel.AddChild(BottomPanle, Dock.Top);
            this.Padding = new Thickness(0.0, 5.0, 0.0, 5.0);
            this.BlockListPanle.PreviewMouseWheel += new MouseWheelEventHandler(this.BlockListPanle_PreviewMouseWheel);
            this.ClearLab.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.ClearLab_PreviewMouseLeftButtonDown);
            // Expand wraps the text of every row and swaps itself for FoldLab. Fold does the
            // reverse.
            this.ExPandLab.PreviewMouseLeftButtonDown += (MouseButtonEventHandler)((sender, e) =>
            {
                this.SetItemTextWrapping(true);
                this.FoldLab.Visibility = Visibility.Visible;
                this.ExPandLab.Visibility = Visibility.Collapsed;
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.GlobalPage, BratenorInputDevice.Controller, BratenorUserInput.Click, BratenorBurying.ToHere, "展开", NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), "消息中心");
            });
            this.FoldLab.PreviewMouseLeftButtonDown += (MouseButtonEventHandler)((sender, e) =>
            {
                this.SetItemTextWrapping(false);
                this.FoldLab.Visibility = Visibility.Collapsed;
                this.ExPandLab.Visibility = Visibility.Visible;
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.GlobalPage, BratenorInputDevice.Controller, BratenorUserInput.Click, BratenorBurying.ToHere, "折叠", NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), "消息中心");
            });
            this.UpLab.PreviewMouseLeftButtonDown += (MouseButtonEventHandler)((sender, e) =>
            {
                // Collapsing back to the default view re-hides every row past DefaultViewCount.
                this.SetItemVisibility(this.DefaultViewCount);
                this.UpLab.Visibility = Visibility.Collapsed;
                this.DownLab.Visibility = Visibility.Visible;
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.GlobalPage, BratenorInputDevice.Controller, BratenorUserInput.Click, BratenorBurying.ToHere, "上拉", NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), "消息中心");
            });
            this.DownLab.PreviewMouseLeftButtonDown += (MouseButtonEventHandler)((sender, e) =>
            {
                // Passing the full child count makes every row visible.
                this.SetItemVisibility(this.BlockListPanle.Children.Count);
                this.DownLab.Visibility = Visibility.Collapsed;
                this.UpLab.Visibility = Visibility.Visible;
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.GlobalPage, BratenorInputDevice.Controller, BratenorUserInput.Click, BratenorBurying.ToHere, "下拉", NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), "消息中心");
            });
            // ActualWidth and ActualHeight are zero before layout, so the rotation is built once
            // the control has loaded. Pivoting on the centre flips the icon in place.
            this.Loaded += (RoutedEventHandler)((sender, e) =>
            {
                this.DownLab.TranslatePoint(new Point(0.0, 0.0), BottomPanle);
                RotateTransform rotateTransform = new RotateTransform(180.0, this.DownLab.ActualWidth / 2.0, this.DownLab.ActualHeight / 2.0);
                this.DownLab.RenderTransform = (Transform)rotateTransform;
            });
            // Every group receives every incoming notification. NotifyIncomeSeond discards the
            // ones whose type differs.
            NotificationManager.NotifyIncomeSecond += this.NotifyIncomeSeond;
            this.SetBackgroundKey("Brush.Transparent");
            this.Content = innerPanel;
        }

        /// <summary>
        /// Raises a fresh MouseWheel event on the panel, so it bubbles from there to ancestors such
        /// as an enclosing ScrollViewer. The preview event itself is not marked handled.
        /// </summary>
        private void BlockListPanle_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            MouseWheelEventArgs e1 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e1.RoutedEvent = UIElement.MouseWheelEvent;
            e1.Source = sender;
            this.BlockListPanle.RaiseEvent((RoutedEventArgs)e1);
        }

        private void ClearLab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioWindow window = this.get_nearest_parent_with_type<WeldalioWindow>();
            // Showing a modal dialog deactivates this window. The handler is detached first so it
            // does not run while the confirmation is open, and both branches below reattach it.
            window.Deactivated -= new EventHandler(NotifyData.HiddenEvent);
            NotifyBox notifyBox = new NotifyBox()
            {
                Mode = Weldalio.Sdk.NotifyType.Ok,
                MessageContent =
                {
                    Text = ("是否清空 \"" + NotificationTypeManager.Instance.GetKeyName((int)this.GropuType) + "\" 所有消息"),
                    TextWrapping = TextWrapping.Wrap
                },
                MessageTitle =
                {
                    Visibility = Visibility.Collapsed
                }
            };
            notifyBox.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioIcon weldalioIcon = new WeldalioIcon("DrawingGroup.About");
            notifyBox.ImageLabel.Content = weldalioIcon;
            notifyBox.ImageLabel.Visibility = Visibility.Visible;
            weldalioIcon.Width = 30.0;
            weldalioIcon.Height = 30.0;
            notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            // The dialog is 310 by 140, owned by and centred on the application's main window.
            WeldalioWindow notifyWindow = notifyBox.MakeNotifyWindow(notifyBox, 310.0, 140.0, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            notifyWindow.ShowInTaskbar = false;
            bool? dialogResult = notifyWindow.ShowDialog();
            // Only an explicit true result clears the group. False or null, as when the dialog is
            // closed, only reattaches the handler.
            if (dialogResult.GetValueOrDefault() == true & dialogResult.HasValue)
            {
                this.BlockListPanle.Children.Clear();
                this.FoldLab.Visibility = Visibility.Collapsed;
                this.ExPandLab.Visibility = Visibility.Hidden;
                this.DownLab.Visibility = Visibility.Collapsed;
                this.UpLab.Visibility = Visibility.Collapsed;
                this.Visibility = Visibility.Collapsed;
                // Removes the group's stored data by its integer type. ClearData then tells
                // listeners whether any message remains anywhere.
                NotificationManager.Current.RemoveGroup((int)this.GropuType);
                window.Deactivated += new EventHandler(NotifyData.HiddenEvent);
                NotificationManager.ClearData?.Invoke(this, NotificationManager.Current.HasMessage());
                WeldalioBratenor.Current.SendActionAnywhere(Weldalio.Context.Misc.PageNames.GlobalPage, BratenorInputDevice.Controller, BratenorUserInput.Click, BratenorBurying.ToHere, "清空", NotificationTypeManager.Instance.GetKeyName((int)this.GropuType), "消息中心");
            }
            else
                window.Deactivated += new EventHandler(NotifyData.HiddenEvent);
        }

        /// <summary>
        /// Shows the first count rows and collapses the rest. For example, count 2 with 5 rows
        /// shows rows 0–1 and collapses 2–4, and a count at or above the row count shows all of
        /// them.
        /// </summary>
        private void SetItemVisibility(int count)
        {
            int shownCount = 0;
            foreach (object child in this.BlockListPanle.Children)
            {
                NotificationBlockItem notificationBlockItem = child as NotificationBlockItem;
                if (shownCount < count)
                {
                    notificationBlockItem.Visibility = Visibility.Visible;
                    ++shownCount;
                }
                else
                    notificationBlockItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Applies the wrap mode to the MessageBlock of every row, including collapsed ones, so
        /// rows revealed later match the current mode.
        /// </summary>
        private void SetItemTextWrapping(bool IsneedWrap)
        {
            foreach (object child in this.BlockListPanle.Children)
            {
                NotificationBlockItem notificationBlockItem = child as NotificationBlockItem;
                if (IsneedWrap)
                    notificationBlockItem.MessageBlock.TextWrapping = TextWrapping.Wrap;
                else
                    notificationBlockItem.MessageBlock.TextWrapping = TextWrapping.NoWrap;
            }
        }

        /// <summary>
        /// Resets to the cut-off state. UpLab is always collapsed, and DownLab shows only when
        /// there are more rows than the default.
        /// </summary>
        private void SetUpOrDown(int count)
        {
            if (count > this.DefaultViewCount)
            {
                this.DownLab.Visibility = Visibility.Visible;
                this.UpLab.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.DownLab.Visibility = Visibility.Collapsed;
                this.UpLab.Visibility = Visibility.Collapsed;
            }
        }

        private void NotifyIncomeSeond(object obj, NotifyIncomeArgs e)
        {
            // The group type is held as an enum here and compared with the incoming data as an
            // int.
            if (!e.data.GropuType.Equals((int)this.GropuType))
                return;
            this.Visibility = Visibility.Visible;
            NotificationBlockItem notificationBlockItem = new NotificationBlockItem(e.data, new RoutedEventHandler(this.RemoveBlockItem));
            // Inserted at index 0 so the newest notification is first.
            this.BlockListPanle.Children.Insert(0, notificationBlockItem);
            // DownLab is turned on only when neither arrow was showing. If UpLab is visible, the
            // list is open and the new row simply stays visible. For example, with a default of 1
            // and one row, a new arrival makes the count 2 and shows DownLab.
            if (this.BlockListPanle.Children.Count > this.DefaultViewCount && this.UpLab.Visibility != Visibility.Visible && this.DownLab.Visibility != Visibility.Visible)
                this.DownLab.Visibility = Visibility.Visible;
            // While cut off, this re-applies the limit: the new top row shows and the previous top
            // row drops below the cutoff.
            if (this.DownLab.Visibility == Visibility.Visible)
                this.SetItemVisibility(this.DefaultViewCount);
            // Scrolls the enclosing viewer, if there is one, to the top so the new row is in view.
            this.get_nearest_parent_with_type<ScrollViewer>()?.ScrollToTop();
            this.TitleBlock.Text = this.GetCountStr();
        }

        private void RemoveBlockItem(object sender, RoutedEventArgs e)
        {
            // sender is the row asking to be removed, since each row was built with this method as
            // its handler.
            NotificationBlockItem notificationBlockItem = sender as NotificationBlockItem;
            if (notificationBlockItem == null)
                return;
            this.BlockListPanle.Children.Remove(notificationBlockItem);
            // An empty group collapses, but the title and the ClearData listeners below are still
            // updated.
            if (this.BlockListPanle.Children.Count <= 0)
                this.Visibility = Visibility.Collapsed;
            else
            {
                // While cut off, re-applying the limit moves the next hidden row up into view.
                if (this.DownLab.Visibility == Visibility.Visible)
                    this.SetItemVisibility(this.DefaultViewCount);
                // With no more rows than the default, both arrows hide. If the list was open, it
                // stays fully shown.
                if (this.BlockListPanle.Children.Count <= this.DefaultViewCount)
                {
                    this.DownLab.Visibility = Visibility.Collapsed;
                    this.UpLab.Visibility = Visibility.Collapsed;
                }
            }
            this.TitleBlock.Text = this.GetCountStr();
            // Tells listeners whether any notification remains across all groups after this
            // removal.
            NotificationManager.ClearData?.Invoke(this, NotificationManager.Current.HasMessage());
        }
    }
}
