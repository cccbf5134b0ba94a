/*
 * Edits which info fields the float window shows and in what order, using two lists: ShowInfo
 * holds the chosen fields in display order, and UnShowInfo holds every field, with the chosen ones
 * collapsed. Fields move by dragging or by clicking an icon. A press on a button puts a copy into
 * a popup and captures the mouse; moves reposition the copy and reorder ShowInfo live, and the
 * release decides the outcome from which border the pointer is over. Every drag release and icon
 * click ends in SaveFloatSettingInfo, which writes the comma-joined list under PersonalKey and
 * notifies listeners.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Managers;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl.FloatSetting
{
    /// <summary>
    /// ShowInfoWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ShowInfoWidget : UserControl
    {
        #region 自定义属性
        public ObservableCollection<FloatInfoSettingItem> ShowInfo { get; set; } = new ObservableCollection<FloatInfoSettingItem>();

        public ObservableCollection<FloatInfoSettingItem> UnShowInfo { get; set; } = new ObservableCollection<FloatInfoSettingItem>();

        /// <summary>
        /// Store key for the saved list; it needs to be set before any drag or icon click, since
        /// every save writes under it.
        /// </summary>
        public string PersonalKey;
        #endregion

        #region 构造函数
        public ShowInfoWidget()
        {
            InitializeComponent();
            // One popup is reused for all drags; StaysOpen keeps it up while the mouse is
            // captured, and it is placed relative to the root grid.
            popup = new System.Windows.Controls.Primitives.Popup
            {
                AllowsTransparency = true,
                StaysOpen = true,
                IsOpen = false,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                PlacementTarget = this.Content as Grid
            };
            DataContext = this;
        }
        #endregion

        #region 初始化节点状态集合
        /// <summary>
        /// Rebuilds both lists from scratch. With SelfSettingSource [B, A] and AllSettingSource [A,
        /// B, C], ShowInfo becomes B, A, and UnShowInfo gets A and B collapsed and C visible,
        /// keeping the All order.
        /// </summary>
        public void SetDefaulttShowItems(List<string> SelfSettingSource, List<string> AllSettingSource)
        {
            ShowInfo.Clear();
            UnShowInfo.Clear();
            foreach (string item in SelfSettingSource)
            {
                ShowInfo.Add(new FloatInfoSettingItem(item, Visibility.Visible));
            }
            foreach (string item in AllSettingSource)
            {
                if (!ShowInfo.Any(a => a.Text == item))
                {
                    UnShowInfo.Add(new FloatInfoSettingItem(item, Visibility.Visible));
                }
                else
                {
                    UnShowInfo.Add(new FloatInfoSettingItem(item, Visibility.Collapsed));
                }
            }
        }
        #endregion

        #region 拖拽事件
        /// <summary>
        /// Drag state: button is the floating copy, oldPoint where it was grabbed inside the
        /// original, OldCursor the grid cursor to restore, and hiddenItem the placeholder a
        /// right-side field occupies in ShowInfo during a drag.
        /// </summary>
        Button button;
        System.Windows.Controls.Primitives.Popup popup;
        Point oldPoint;
        Cursor OldCursor;
        FloatInfoSettingItem hiddenItem;
        double leftScrollviewerOffset = 0;
        /// <summary>
        /// Set by an icon press, so the next move event only clears it and does not move the drag.
        /// </summary>
        bool isIconMouseDown;
        #region 父检测鼠标移动事件
        private void ParentGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && button != null)
            {
                if (isIconMouseDown)
                {
                    isIconMouseDown = false;
                }
                else
                {
                    if (!popup.IsOpen)
                    {
                        popup.IsOpen = true;
                    }
                    Point point = Mouse.GetPosition(this.Content as Grid);
                    // Keeps the grab offset: grabbed at (10, 5) with the pointer at (120, 200),
                    // the copy's rectangle sits at (110, 195).
                    popup.PlacementRectangle = new Rect(point.X - oldPoint.X, point.Y - oldPoint.Y, 0, 0);
                    DealMoveItem();
                }
            }
        }
        #endregion

        #region 父检测鼠标抬起事件
        private void ParentGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when no drag popup is open.
            if (popup.IsOpen)
            {
                if (button != null)
                {
                    DealMouseUp();
                }
                // Closing the popup, releasing capture and restoring the cursor undo what
                // Button_PreviewMouseLeftButtonDown set up.
                popup.IsOpen = false;
                (this.Content as Grid).ReleaseMouseCapture();
                (this.Content as Grid).Cursor = OldCursor;
            }
        }
        #endregion

        #region 按钮鼠标左键按下事件
        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            // The copy keeps the original's type, because DealMoveItem and DealMouseUp choose
            // their behaviour by whether the dragged button is a left or a right button.
            if (btn is FloatLeftButton)
            {
                button = new FloatLeftButton
                {
                    Content = (btn as FloatLeftButton).Content,
                    Width = btn.Width,
                    Height = btn.Height,
                    DataContext = (btn as FloatLeftButton).DataContext,
                    Cursor = Cursors.SizeAll
                };
            }
            else if (btn is FloatRightButton)
            {
                button = new FloatRightButton
                {
                    Content = (btn as FloatRightButton).Content,
                    Width = btn.Width,
                    Height = btn.Height,
                    DataContext = (btn as FloatRightButton).DataContext,
                    Cursor = Cursors.SizeAll
                };
            }
            popup.Child = button;
            oldPoint = e.GetPosition(btn);
            popup.IsOpen = true;
            (btn.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Hidden;
            // The old cursor is saved for the release; capturing on the root grid sends later
            // moves and the release to the ParentGrid preview handlers even after the pointer
            // leaves the buttons.
            OldCursor = (this.Content as Grid).Cursor;
            (this.Content as Grid).Cursor = Cursors.SizeAll;
            (this.Content as Grid).CaptureMouse();
        } 
        #endregion

        #region 检测鼠标位置，操作数据
        void DealMoveItem()
        {
            // Does nothing unless the pointer is over the left list and over an existing row.
            Point point = Mouse.GetPosition(leftBorder);
            if (IsStayBorder(leftBorder, point))
            {
                FloatInfoSettingItem item = GetLeftMouseOverItem(point);
                if (item != null)
                {
                    // A left field is moved to the hovered row's index; the checks skip moving it
                    // onto itself.
                    if (button is FloatLeftButton)
                    {
                        if (!item.Text.Equals((button.DataContext as FloatInfoSettingItem).Text)
                            && ShowInfo.IndexOf(button.DataContext as FloatInfoSettingItem) != ShowInfo.IndexOf(item))
                        {
                            ShowInfo.Move(ShowInfo.IndexOf(button.DataContext as FloatInfoSettingItem), ShowInfo.IndexOf(item));
                        }
                    }
                    else
                    {
                        // A right field gets a hidden placeholder inserted at the hovered row the
                        // first time, or when the placeholder holds another text or has been
                        // removed; later moves only shift that placeholder.
                        if (hiddenItem == null || !hiddenItem.Text.Equals((button.DataContext as FloatInfoSettingItem).Text) || !ShowInfo.Contains(hiddenItem))
                        {
                            hiddenItem = new FloatInfoSettingItem((button.DataContext as FloatInfoSettingItem).Text, Visibility.Visible) { ItemVis = Visibility.Hidden };
                            ShowInfo.Insert(ShowInfo.IndexOf(item), hiddenItem);
                        }
                        else
                        {
                            ShowInfo.Move(ShowInfo.IndexOf(hiddenItem), ShowInfo.IndexOf(item));
                        }
                    }
                }
            }

        }
        #endregion

        #region 鼠标抬起清除所有移动数据
        void DealMouseUp()
        {
            Point rightpoint = Mouse.GetPosition(rightBorder);
            Point leftpoint = Mouse.GetPosition(leftBorder);
            // The right border is tested first, then the left; a release over neither cancels the
            // drag.
            if (IsStayBorder(rightBorder, rightpoint))
            {
                // Dropping a left field on the right list takes it out of ShowInfo and shows its
                // matching right-side entry again.
                if (button is FloatLeftButton)
                {
                    foreach (FloatInfoSettingItem item in UnShowInfo)
                    {
                        if (item.Text.Equals((button.DataContext as FloatInfoSettingItem).Text))
                        {
                            item.ItemVis = Visibility.Visible;
                            break;
                        }
                    }
                    ShowInfo.Remove(button.DataContext as FloatInfoSettingItem);
                }
                else if (button is FloatRightButton)
                {
                    // Dropping a right field back on the right list removes the placeholder and
                    // reshows the original only if its text is not already chosen.
                    if (hiddenItem != null && ShowInfo.Contains(hiddenItem))
                    {
                        ShowInfo.Remove(hiddenItem);
                    }
                    if (!ShowInfo.Any(a => a.Text == (button.DataContext as FloatInfoSettingItem).Text))
                    {
                        (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Visible;
                    }
                }
            }
            else if (IsStayBorder(leftBorder, leftpoint))
            {
                // Released over the left list but below its last row: a left field moves to the
                // end, while a right field is collapsed on the right and appended as a new entry
                // after its placeholder is removed.
                if (GetLeftMouseOverItem(leftpoint) == null)
                {
                    if (button is FloatLeftButton)
                    {
                        int dragIndex = ShowInfo.IndexOf(button.DataContext as FloatInfoSettingItem);
                        if (dragIndex >= 0)
                        {
                            ShowInfo.Move(dragIndex, ShowInfo.Count - 1);
                        }
                        (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Visible;
                    }
                    else if (button is FloatRightButton)
                    {
                        (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Collapsed;
                        if (hiddenItem != null && ShowInfo.Contains(hiddenItem))
                        {
                            ShowInfo.Remove(hiddenItem);
                        }
                        ShowInfo.Add(new FloatInfoSettingItem((button.DataContext as FloatInfoSettingItem).Text, Visibility.Visible));
                    }
                }
                else
                {
                    // Released over a row: a left field stays where DealMoveItem put it and is
                    // reshown; for a right field the placeholder itself becomes the real entry by
                    // turning visible.
                    if (button is FloatLeftButton)
                    {
                        (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Visible;
                    }
                    else if (button is FloatRightButton)
                    {
                        (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Collapsed;
                        hiddenItem.ItemVis = Visibility.Visible;
                    }
                }
            }
            else
            {
                // Outside both lists the placeholder is removed and the original reshown, but
                // reordering already done by DealMoveItem stays.
                if (hiddenItem != null && ShowInfo.Contains(hiddenItem))
                {
                    ShowInfo.Remove(hiddenItem);
                }
                (button.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Visible;
            }
            // The drag state is cleared before saving, and the save runs for every release that
            // reaches here, a cancelled drag included.
            button = null;
            hiddenItem = null;
            SaveFloatSettingInfo();
        }
        #endregion

        #region 关联布局和方法
        /// <summary>
        /// 左侧滚动事件：记录滚动高度
        /// </summary>
        private void LScrollViewerNonSpace_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Kept for GetLeftMouseOverItem, which turns a pointer position into a row index.
            leftScrollviewerOffset = e.VerticalOffset;
        }

        /// <summary>
        /// 获取左侧鼠标悬浮的节点：通过滚动高度；
        /// </summary>
        private FloatInfoSettingItem GetLeftMouseOverItem(Point point)
        {
            // Rows are taken as 35 units high: pointer Y 80 with scroll offset 40 gives (int)120 /
            // 35 = 3, the fourth row. Negative results clamp to row 0, and an index past the end
            // yields null.
            int index = (int)(point.Y + leftScrollviewerOffset) / 35;
            if (index < 0)
            {
                index = 0;
            }
            if (ShowInfo.Count <= index)
            {
                return null;
            }
            return ShowInfo[index];
        }

        bool IsStayBorder(Border border, Point point)
        {
            // X may reach 5 units left of the border; Y is checked only against the bottom, so any
            // point above the top edge counts as inside.
            if (point.X < -5 || point.X > border.ActualWidth)
            {
                return false;
            }
            else
            {
                if (point.Y > border.ActualHeight)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// 实时保存浮窗设置信息
        /// </summary>
        public void SaveFloatSettingInfo()
        {
            // Joins the texts with commas: A, B, C becomes "A,B,C", and an empty list becomes an
            // empty string.
            string showInfo = string.Empty;
            foreach (FloatInfoSettingItem item in ShowInfo)
            {
                showInfo += item.Text + ",";
            }
            if (showInfo.Length > 0)
            {
                showInfo = showInfo.Substring(0, showInfo.Length - 1);
            }

            // Writes the list first, then reloads FloatSettingManager and raises the change event.
            personal_center.instance.SetValue(PersonalKey, showInfo, Fresh: true);
            FloatSettingManager.LoadLocalSetting();
            ConsoleEvents.InvokeChangeFloatSetting();
        }
        #endregion
        #endregion

        #region 按钮点击事件
        /// <summary>
        /// 通过点击标识也可实现拖动编辑操作
        /// </summary>
        private void WeldalioIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isIconMouseDown = true;
            WeldalioIcon icon = sender as WeldalioIcon;
            if (icon != null)
            {
                // Ignores icons whose DataContext is not a FloatInfoSettingItem.
                if (icon.DataContext == null || !(icon.DataContext is FloatInfoSettingItem))
                {
                    return;
                }
                // Toggles by text: a chosen field is removed from ShowInfo and its right-side
                // entry reshown; an unchosen one is appended to ShowInfo and collapsed on the
                // right.
                if (ShowInfo.Any(a => a.Text == (icon.DataContext as FloatInfoSettingItem).Text))
                {
                    SetUnShowItemVisbility(icon.DataContext as FloatInfoSettingItem, Visibility.Visible);
                    ShowInfo.Remove(icon.DataContext as FloatInfoSettingItem);
                }
                else
                {
                    ShowInfo.Add(new FloatInfoSettingItem((icon.DataContext as FloatInfoSettingItem).Text, Visibility.Visible));
                    (icon.DataContext as FloatInfoSettingItem).ItemVis = Visibility.Collapsed;
                }
            }
            SaveFloatSettingInfo();
        }
        #endregion

        #region 设置底部集合隐藏状态
        /// <summary>
        /// Sets visibility on the first UnShowInfo entry with the same text; nothing changes if
        /// none matches.
        /// </summary>
        void SetUnShowItemVisbility(FloatInfoSettingItem sourceItem, Visibility visibility)
        {
            foreach (FloatInfoSettingItem item in UnShowInfo)
            {
                if (sourceItem.Text.Equals(item.Text))
                {
                    item.ItemVis = visibility;
                    break;
                }
            }
        }
        #endregion
    }
}
