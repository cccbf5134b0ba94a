/*
 * Shows a borderless, transparent, always-on-top window with a custom grey title bar that can be
 * dragged and a toggle button that switches between two states. Expanded, the window is 500 by 440
 * and centred on the work area. Minimized, the content is hidden, resizing is turned off and the
 * window animates over 200 ms into a 200 by 24 strip near the bottom-left corner of the work area.
 * Restoring reverses this over 250 ms and, once each animation ends, hands its property back to a
 * plain value. _isMinimized is the state both paths and ReleaseAnimation check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Product.Voyager
{
    
	// 简单透明窗口
    public class SmartFloatingPanel : Window
    {
        private Button _toggleButton;
        private bool _isMinimized = false;
        
        /// <summary>
        /// Other code fills this public panel, and with LastChildFill set the last child added
        /// takes the remaining space.
        /// </summary>
        public DockPanel _contentPanel;
        private readonly double _expandedWidth = 500;
        private readonly double _expandedHeight = 440;
        private readonly double _minimizedWidth = 200;
        private readonly Grid _titleBar;
        private readonly double _titleBarHeight = 24; // 标题栏高度，缩小

        public SmartFloatingPanel()
        {
			//内部属性初始化设置
			Width = _expandedWidth;
			Height = _expandedHeight;
			// The window can never be shorter than the title bar, which is also the minimized
			// height.
			MinHeight = _titleBarHeight;

			//将当前窗口的外观和行为配置为自定义窗口，便于自定义窗口显示
			//去除默认窗口样式如标题栏、边框等
			WindowStyle = WindowStyle.None;
			//透视相关设置 窗口可以部分透明开启（但他人可以在窗口加载之后更改自己窗口为其他效果）
			AllowsTransparency = true;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            Background = Brushes.Transparent;
            SizeToContent = SizeToContent.Manual;
            Topmost = true;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;


            // 创建标题栏容器 - Grid 
            _titleBar = new Grid
            {
                Height = _titleBarHeight,
                Background = new SolidColorBrush(Color.FromRgb(60, 60, 60)),
                VerticalAlignment = VerticalAlignment.Top
            };

            // 创建标题文本
            var titleText = new TextBlock
            {
                Text = "Aime",
                Foreground = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };

            // 创建切换按钮 - 与标题栏融为一体
            _toggleButton = new Button
            {
                Content = "—", // 减小按钮
                Width = 24,
                Height = 20,
                FontSize = 12,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            _toggleButton.Click += ToggleButton_Click;

            // 将文本和按钮添加到标题栏
            _titleBar.Children.Add(titleText);
            _titleBar.Children.Add(_toggleButton);

            // 创建内容面板 - 使用 DockPanel，无内边距
            _contentPanel = new DockPanel
            {
                LastChildFill = true,
                Margin = new Thickness(0, _titleBarHeight, 5, 5) // 为标题栏留出空间
            };

            // 创建主布局容器，将标题栏和内容面板组合在一起
            var mainContainer = new Grid();
            mainContainer.Children.Add(_titleBar);
            mainContainer.Children.Add(_contentPanel);

            Content = mainContainer;

            //在窗口加载后，所有控件布局完成后触发，将窗口居中显示在屏幕上
            Loaded += (s, e) =>
			{
				CenterWindow();
			};

            // 让标题栏可拖拽
            _titleBar.MouseLeftButtonDown += (s, e) =>
            {
                // DragMove throws when the left mouse button is not pressed, so the call is
                // guarded.
                if (e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            };
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (_isMinimized)
                RestoreFromMinimized();
            else
                MinimizeToCorner();
        }

        /// <summary>
        /// Centres on the work area, which leaves out the taskbar. With a 1920x1040 area: Left =
        /// (1920-500)/2 = 710, Top = (1040-440)/2 = 300. The offsets add the work area's
        /// origin, so a taskbar on the left or top is allowed for.
        /// </summary>
        private void CenterWindow()
        {
            // 确保在工作区域内居中

            var workArea = SystemParameters.WorkArea;
			//调整左上角坐标实现居中显示
			Left = workArea.Left + (workArea.Width - _expandedWidth) / 2;
            Top = workArea.Top + (workArea.Height - _expandedHeight) / 2;
        }

        private void MinimizeToCorner()
        {
            _isMinimized = true;

			// 立即更新按钮显示
			_toggleButton.Content = "□";

			// 隐藏内容
			_contentPanel.Visibility = Visibility.Collapsed;

            // 禁用调整大小
            ResizeMode = ResizeMode.NoResize;

			var workArea = SystemParameters.WorkArea;
			// 确保位置正好在边角
			double targetLeft = workArea.Left + 10;
			// Keeps a 10-pixel gap from the left and bottom edges: with a work area at top 0 and
			// 1040 high, Top = 0 + 1040 - 24 - 10 = 1006.
			double targetTop = workArea.Top + workArea.Height - _titleBarHeight - 10;

			// 更快的动画
			var duration = TimeSpan.FromMilliseconds(200);
			var easing = new CubicEase { EasingMode = EasingMode.EaseIn };

			// These animations give only a target, so each starts from the property's current
			// value and, with the default hold-at-end, keeps holding its final value while
			// minimized.
			var heightAnim = new DoubleAnimation(_titleBarHeight, duration) { EasingFunction = easing };
			var widthAnim = new DoubleAnimation(_minimizedWidth, duration) { EasingFunction = easing };
			var leftAnim = new DoubleAnimation(targetLeft, duration) { EasingFunction = easing };
			var topAnim = new DoubleAnimation(targetTop, duration) { EasingFunction = easing };

			// 动画完成后强制设置最终值
			heightAnim.Completed += (s, e) =>
			{
				// The 0.1 tolerance avoids rewriting the height when the animation already landed
				// on it.
				if (Math.Abs(Height - _titleBarHeight) > 0.1)
                    Height = _titleBarHeight;
			};

			widthAnim.Completed += (s, e) =>
			{
				if (Math.Abs(Width - _minimizedWidth) > 0.1)
				{
					Width = _minimizedWidth;
					// 强制布局更新
					InvalidateMeasure();
					UpdateLayout();
				}
			};

			BeginAnimation(HeightProperty, heightAnim);
			BeginAnimation(WidthProperty, widthAnim);
			BeginAnimation(LeftProperty, leftAnim);
			BeginAnimation(TopProperty, topAnim);
		}

        private void RestoreFromMinimized()
        {
            _isMinimized = false;

			// 立即更新按钮显示
			_toggleButton.Content = "—";

			_contentPanel.Visibility = Visibility.Visible;
            ResizeMode = ResizeMode.CanResizeWithGrip;

            // 先居中定位，然后执行动画
            CenterWindow();

            // 动画到展开状态

            // 更流畅的动画
            var duration = TimeSpan.FromMilliseconds(250);
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };

            // Starting from the current effective values makes the window grow and slide out from
            // where the minimized strip sits, even though CenterWindow has just set Left and Top.
            var widthAnim = new DoubleAnimation(Width, _expandedWidth, duration) { EasingFunction = easing };
            var heightAnim = new DoubleAnimation(Height, _expandedHeight, duration) { EasingFunction = easing };

			// 使用工作区域计算居中位置
			var workArea = SystemParameters.WorkArea;
			// This is the same centring formula as CenterWindow, computed again so that the
			// animation targets and the values ReleaseAnimation writes agree.
			double centerLeft = workArea.Left + (workArea.Width - _expandedWidth) / 2;
			double centerTop = workArea.Top + (workArea.Height - _expandedHeight) / 2;

			var leftAnim = new DoubleAnimation(Left, centerLeft, duration) { EasingFunction = easing };
            var topAnim = new DoubleAnimation(Top, centerTop, duration) { EasingFunction = easing };

			widthAnim.Completed += (s, e) => ReleaseAnimation(WidthProperty, _expandedWidth);
			heightAnim.Completed += (s, e) => ReleaseAnimation(HeightProperty, _expandedHeight);
			leftAnim.Completed += (s, e) => ReleaseAnimation(LeftProperty, centerLeft);
			topAnim.Completed += (s, e) => ReleaseAnimation(TopProperty, centerTop);

			BeginAnimation(WidthProperty, widthAnim);
			BeginAnimation(HeightProperty, heightAnim);
			BeginAnimation(LeftProperty, leftAnim);
			BeginAnimation(TopProperty, topAnim);
		}

        private void ReleaseAnimation(DependencyProperty property, double value)
        {
            // If the panel was minimized again before a restore animation ended, the stale release
            // is skipped so it does not override the minimize animation.
            if (_isMinimized)
                return;
            // Writing the final value before clearing the animation keeps the property from
            // jumping back to its old base value, and removing the animation lets the user resize
            // and drag the window again.
            SetValue(property, value);
            BeginAnimation(property, null);
        }
    }
 }
