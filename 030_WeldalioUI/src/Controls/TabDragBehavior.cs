/*
 * Lets a TabItem be picked up by a long press and dragged, with a translucent copy following the
 * cursor. Setting IsDraggable on a TabItem hooks three preview mouse handlers: button down starts
 * a 500 ms timer, a move past the system drag distance before it fires cancels it, and button up
 * stops it and clears state. When the timer fires, StartDrag opens a ghost popup and runs a
 * blocking DragDrop.DoDragDrop, and GiveFeedback moves the popup as the cursor moves. All drag
 * state lives in static fields, so only one tab can be pending or dragging at a time across the
 * application.
 */
using Weldalio.UI.Controls.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.UI.Controls
{
    public static class TabDragBehavior
    {
        /// <summary>
        /// Only TabItem targets are wired; on any other element the change callback returns and the
        /// value has no effect. Setting it back to false removes the three handlers.
        /// </summary>
        public static readonly DependencyProperty IsDraggableProperty =
            DependencyProperty.RegisterAttached("IsDraggable", typeof(bool), typeof(TabDragBehavior),
                new PropertyMetadata(false, OnIsDraggableChanged));

        public static bool GetIsDraggable(DependencyObject obj) =>
            (bool)obj.GetValue(IsDraggableProperty);

        public static void SetIsDraggable(DependencyObject obj, bool value) =>
            obj.SetValue(IsDraggableProperty, value);

        /// <summary>
        /// Subscribers receive the two objects passed to RaiseDroppedOnPageTag; nothing in this
        /// class raises it on its own.
        /// </summary>
        public static event Action<object, object> DroppedOnPageTag;

        internal static void RaiseDroppedOnPageTag(object sender, object receiver)
        {
            DroppedOnPageTag?.Invoke(sender, receiver);
        }


        private static void OnIsDraggableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TabItem tabItem)
                return;

            if ((bool)e.NewValue)
            {
                tabItem.PreviewMouseLeftButtonDown += TabItem_PreviewMouseLeftButtonDown;
                tabItem.PreviewMouseMove += TabItem_PreviewMouseMove;
                tabItem.PreviewMouseLeftButtonUp += TabItem_PreviewMouseLeftButtonUp;
            }
            else
            {
                tabItem.PreviewMouseLeftButtonDown -= TabItem_PreviewMouseLeftButtonDown;
                tabItem.PreviewMouseMove -= TabItem_PreviewMouseMove;
                tabItem.PreviewMouseLeftButtonUp -= TabItem_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Window-relative press position from GetPosition(null), compared against later moves to
        /// decide whether the press turned into a movement.
        /// </summary>
        private static Point _startPoint;
        private static bool _isDragging;
        private static Popup _ghostPopup;
        private static readonly DispatcherTimer _dragTimer;
        /// <summary>
        /// Tab under a press that may still become a drag. A large move, button up or
        /// CloseGhostPopup clears it, so DragTimerTick may see null, and StartDrag then only resets
        /// state.
        /// </summary>
        private static TabItem _pendingTabItem;

        static TabDragBehavior()
        {
            // A DispatcherTimer binds to the dispatcher of the thread that runs this static
            // constructor, so ticks arrive on that UI thread.
            _dragTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500) // 长按 500ms 阈值
            };
            _dragTimer.Tick += DragTimerTick;
            _dragTimer.Stop();
        }

        private static void DragTimerTick(object sender, EventArgs e)
        {
            _dragTimer.Stop();
            // The flags are set before StartDrag because DoDragDrop inside it blocks until the
            // drop ends. Mouse moves during that time see _isDragging and skip the cancel check.
            IsCrossTabDragging = true;
            _isDragging = true;
            StartDrag(_pendingTabItem);
        }

        public static bool IsCrossTabDragging { get; set; }

        // 鼠标左键按下：记录起点并启动长按定时器
        private static void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not TabItem tabItem)
                return;

            // ← 保护：若实际按到菜单图标，不启动长按起拖
            if (e.OriginalSource is DependencyObject src && IsMenuIcon(src))
                return;

            // The order of these steps does not matter for the timer, because Tick cannot run
            // until this handler returns on the same dispatcher.
            _startPoint = e.GetPosition(null);
            _isDragging = false;
            _dragTimer.Start();
            _pendingTabItem = tabItem;
        }

        private static bool IsMenuIcon(DependencyObject source)
        {
            // Walks up the visual tree from the hit element. Any ancestor named MenuIcon counts,
            // including the source itself, and the walk stops at the root, where GetParent returns
            // null.
            for (DependencyObject cur = source; cur != null; cur = VisualTreeHelper.GetParent(cur))
                if (cur is System.Windows.FrameworkElement fe && fe.Name == "MenuIcon")
                    return true;
            return false;
        }

        // 鼠标移动：超过拖动阈值且未起拖，则取消长按（避免轻微点击误判为拖拽）
        private static void TabItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_pendingTabItem == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            if (sender is not TabItem)
                return;
            if (_isDragging)
                return;

            Vector diff = e.GetPosition(null) - _startPoint;
            // Either axis alone is enough. With a minimum of 4 on both axes, a move of (5, 0)
            // cancels, while (3, 3) keeps the press pending.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // 移动超阈值说明用户在拖拽页面本身，取消长按
                _pendingTabItem = null;
                _dragTimer.Stop();
                IsCrossTabDragging = false;
                // Marking the preview event handled keeps the bubbling MouseMove from reaching the
                // tab's normal handlers for this move.
                e.Handled = true;
            }
        }

        // 鼠标左键抬起：结束拖拽并清理状态
        private static void TabItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pendingTabItem = null;
            _dragTimer.Stop();
            IsCrossTabDragging = false;
            // Button up also resets any ghost and the cursor override, which covers a release that
            // happens before the timer fires.
            CloseGhostPopup();
        }
        public static Cursor Hand
        {
            get
            {
                // Loaded lazily from res\Cursors\hand.cur under the application base directory. If
                // loading throws, the field stays null and the load is retried on the next access;
                // a null override leaves the normal cursor in use.
                if (_Hand == null)
                {
                    try
                    {
                        _Hand = new Cursor(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\Cursors\\hand.cur"));
                    }
                    catch (Exception)
                    {
                    }
                }
                return _Hand;
            }
        }
        // 定制的手型鼠标（加载 .cur 文件）
        private static Cursor _Hand = null;

        // 记录拖拽时的鼠标起始屏幕位置（以设备无关像素为单位）
        private static Point _dragStartMousePos;
        // 记录ghost popup初始的屏幕位置
        private static Point _ghostStartPos;
        // 缓存DPI缩放系数（用于调整坐标）
        private static double _dpiScaleX = 1.0;
        private static double _dpiScaleY = 1.0;

        private static void StartDrag(TabItem tabItem)
        {
            // A tab whose logical parent is not a TabControl is not dragged; its state is reset
            // instead.
            if (tabItem == null || tabItem.Parent is not TabControl tabControl)
            {
                _isDragging = false;
                CloseGhostPopup();
                return;
            }

            Mouse.OverrideCursor = Hand;

            // 获取当前屏幕鼠标位置（Win32坐标）
            NativeMethods.GetCursorPos(out var mousePos);
            // Physical screen pixels from Win32, used as the origin for the ghost's
            // cursor-relative movement in GiveFeedback.
            _dragStartMousePos = new Point(mousePos.X, mousePos.Y);

            // 记录拖拽元素在屏幕上的初始位置（设备无关像素）
            _ghostStartPos = tabItem.PointToScreen(new Point(0, 0));

            // 获取当前元素的DPI缩放系数（用于调整坐标的）
            var source = PresentationSource.FromVisual(tabItem);
            // M11 and M22 of TransformToDevice are the horizontal and vertical DPI scales, for
            // example 1.5 at 144 DPI. Without a composition target, 1.0 is assumed.
            if (source?.CompositionTarget != null)
            {
                _dpiScaleX = source.CompositionTarget.TransformToDevice.M11;
                _dpiScaleY = source.CompositionTarget.TransformToDevice.M22;
            }
            else
            {
                _dpiScaleX = 1.0;
                _dpiScaleY = 1.0;
            }

            // 创建Popup显示ghost
            _ghostPopup = new Popup
            {
                Placement = PlacementMode.Absolute,
                HorizontalOffset = _ghostStartPos.X,
                VerticalOffset = _ghostStartPos.Y,
                IsHitTestVisible = false,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.None,
                Child = BuildGhostElement(tabItem)
            };

            _ghostPopup.IsOpen = true;
            // 让Popup不参与命中测试，保证拖拽中不影响鼠标交互
            var ghostHwnd = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(_ghostPopup.Child)).Handle;
            int exStyle = NativeMethods.GetWindowLong(ghostHwnd, NativeMethods.GWL_EXSTYLE);
            NativeMethods.SetWindowLong(ghostHwnd, NativeMethods.GWL_EXSTYLE, exStyle | NativeMethods.WS_EX_TRANSPARENT);

            // 绑定事件处理器
            tabItem.QueryContinueDrag += TabItem_QueryContinueDrag;
            tabItem.GiveFeedback += TabItem_GiveFeedback;

            // 启动拖拽操作
            var data = new DataObject(typeof(TabItem), tabItem);
            // Blocks in a nested message loop until the drop finishes or is cancelled. The
            // handlers are detached and state is cleared only after it returns.
            DragDrop.DoDragDrop(tabItem, data, DragDropEffects.Move);

            tabItem.QueryContinueDrag -= TabItem_QueryContinueDrag;
            tabItem.GiveFeedback -= TabItem_GiveFeedback;
            CloseGhostPopup();
            _isDragging = false;
        }

        private static void TabItem_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag. Otherwise the action is left to the default, which drops
            // when the button is released.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
        }

        private static void TabItem_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Example: with a scale of 1.5, moving the cursor 30 physical pixels right gives a
            // logical delta of 20, so the horizontal offset becomes start X / 1.5 + 20.
            if (_ghostPopup != null)
            {
                // 获取当前鼠标屏幕位置
                NativeMethods.GetCursorPos(out var currentMousePos);

                // 计算鼠标移动的总物理位移
                double deltaX = currentMousePos.X - _dragStartMousePos.X;
                double deltaY = currentMousePos.Y - _dragStartMousePos.Y;

                // 除以DPI缩放系数将物理位移转换回设备无关像素
                double logicalDeltaX = deltaX / _dpiScaleX;
                double logicalDeltaY = deltaY / _dpiScaleY;

                // 更新ghost窗体的位置
                _ghostPopup.HorizontalOffset = (_ghostStartPos.X / _dpiScaleX) + logicalDeltaX; // 同样转换初始位置到设备无关像素
                _ghostPopup.VerticalOffset = (_ghostStartPos.Y / _dpiScaleY) + logicalDeltaY;
            }

            // Marked handled so WPF's default feedback, which would set its own drag cursors, does
            // not run and the Hand override stays.
            e.Handled = true;
        }

        private static void CloseGhostPopup()
        {
            // Resets every drag flag, the pending tab and the cursor override. It is called from
            // button up, from an aborted StartDrag and after DoDragDrop returns, so it must
            // tolerate running when no popup exists.
            _isDragging = false;
            IsCrossTabDragging = false;
            _pendingTabItem = null;
            Mouse.OverrideCursor = null; // 重置为默认鼠标指针
            if (_ghostPopup != null)
            {
                _ghostPopup.IsOpen = false;
                _ghostPopup = null;
            }
        }

        private static UIElement BuildGhostElement(TabItem tabItem)
        {
            double width = tabItem.ActualWidth;
            double height = tabItem.ActualHeight;

            // The VisualBrush paints the tab's current visual, so the ghost mirrors the tab as it
            // renders during the drag. Stretch.None keeps the copy at its natural size.
            var visualBrush = new VisualBrush(tabItem)
            {
                Stretch = Stretch.None
            };

            // 整体内容作为一层进行绘制，不再把 Border 与 TextBlock 分开
            var ghostElement = new System.Windows.Controls.Border
            {
                Width = width,
                Height = height,
                Opacity = 0.6,
                Background = visualBrush,
                BorderThickness = new Thickness(1)
            };
            BorderExtension.SetBorderBrushKey(ghostElement, BrushKeys.T4);
            return ghostElement;
        }
    }
}
