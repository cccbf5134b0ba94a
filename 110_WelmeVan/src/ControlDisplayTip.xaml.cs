/*
 * Opens two kinds of popups anchored to the clicked button: MildTip notices in normal, warning,
 * failure, success and loading styles, and BubbleWrapper popups combining a title, the long text
 * and a link. Each tip style keeps one field. Every handler for that style closes and clears the
 * tip held there, then builds a new one through CreateMildTip and opens it. The plain and
 * with-action handlers of a style share that field. Bubbles are not kept, and every link button on
 * tips and bubbles opens a new window through OnClick.
 */
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    public partial class ControlDisplayTip : UserControl
    {
        // 消息提示初始化
        private MildTip _normalMildTip;
        /// <summary>
        /// Replaced, after CloseTip, by both the plain and the with-action warning handlers.
        /// </summary>
        private MildTip _warningMildTip;
        private MildTip _failureMildTip;
        private MildTip _successMildTip;
        private MildTip _loadingMildTip;
        /// <summary>
        /// Body text for the bubble handlers that call SetText.
        /// </summary>
        private const string _longText = "噫吁嚱，危乎高哉！蜀道之难，难于上青天！蚕丛及鱼凫，开国何茫然！尔来四万八千岁，不与秦塞通人烟。西当太白有鸟道，"
                                         + "可以横绝峨眉巅。地崩山摧壮士死，然后天梯石栈相钩连。上有六龙回日之高标，下有冲波逆折之回川。黄鹤之飞尚不得过，"
                                         + "猿猱欲度愁攀援。青泥何盘盘，百步九折萦岩峦。扪参历井仰胁息，以手抚膺坐长叹。问君西游何时还？畏途巉岩不可攀。"
                                         + "但见悲鸟号古木，雄飞雌从绕林间。又闻子规啼夜月，愁空山。蜀道之难，难于上青天，使人听此凋朱颜！连峰去天不盈尺，"
                                         + "枯松倒挂倚绝壁。飞湍瀑流争喧豗，砯崖转石万壑雷。其险也如此，嗟尔远道之人胡为乎来哉！剑阁峥嵘而崔嵬，一夫当关，"
                                         + "万夫莫开。所守或匪亲，化为狼与豺。朝避猛虎，夕避长蛇，磨牙吮血，杀人如麻。锦城虽云乐，不如早还家。蜀道之难，"
                                         + "难于上青天，侧身西望长咨嗟";
        /// <summary>
        /// 初始化<see cref="ControlDisplayTip"/>的新实例。
        /// </summary>
        public ControlDisplayTip()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The getter builds a new small link button on every read and subscribes OnClick to it, so
        /// two reads give two different buttons, and each tip that reads it gets its own.
        /// </summary>
        public WeldalioLinkButton OperationLinkButton
        {
            get
            {
                var linkButton = new WeldalioLinkButton { Content = "点击查看详情" , Size= WidgetSize.Small};
                var button = linkButton;
                button.Click += OnClick;
                return button;
            }
        }

        /// <summary>
        /// 展示主Button
        /// </summary>
        private void WeldalioPrimaryButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Closing before replacing keeps one normal tip from these handlers open at a time.
            // This handler shares the field with NormalWeldalioSecondaryBorderButtonOnClick and
            // NormalWithActionWeldalioSecondaryBorderButtonOnClick, so any of the three closes a
            // tip opened by another.
            if (_normalMildTip is not null)
            {
                _normalMildTip.CloseTip();
                _normalMildTip = null;
            }

            // This handler shifts the tip by (25, 0), places it with DirectionType.Bottom and
            // passes 0 instead of the default 5 for autoCloseDuration.
            _normalMildTip = CreateMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip",
                new CornerRadius(2), new Thickness(0), (25, 0), null, DirectionType.Bottom, 0);
            _normalMildTip.SetTextKey("Product.Indicator.Python.Name");
            _normalMildTip.OpenTip();
        }

        /// <summary>
        /// 创建MildTip
        /// </summary>
        private MildTip CreateMildTip(FrameworkElement framework, string text, string imageSourceKey, CornerRadius corner,
            Thickness thickness, (double offsetX, double offsetY) offset, Button operationButton = null,
            DirectionType directionType = DirectionType.Top, int autoCloseDuration = 5)
        {
            // Only builds and configures the tip; nothing is shown until the caller calls OpenTip.
            // With the defaults, a tip has no operation button, uses DirectionType.Top and has an
            // autoCloseDuration of 5. The anchor is whatever the caller passes, which in these
            // handlers is sender as Button and so null when the sender is not a Button.
            var mildTip = new MildTip(framework)
            {
                Text = text,
                Offset = offset,
                IconGeometryKey = imageSourceKey,
                OperationButton = operationButton,
                CornerRadius = corner,
                BorderThickness = thickness,
                AutoCloseDuration = autoCloseDuration,
                DirectionType = directionType
            };
            return mildTip;
        }

        /// <summary>
        /// OnClick 点击
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Target of every link button built here, both OperationLinkButton and the bubble link
            // buttons. Each click creates and shows a new window instead of reusing one.
            var windows = new WeldalioWindow(false, false);
            windows.Show();
        }

        /// <summary>
        /// 纯文本 BubbleWrapper
        /// </summary>
        private void ClickPopContentBubbleWrapper(object sender, RoutedEventArgs e)
        {
            // The bubble is a local that is never stored, so each click creates another bubble and
            // nothing here closes an earlier one. Every bubble handler uses these same anchor and
            // position arguments.
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            bubbleWrapper.SetText(_longText);
            // Untitled bubbles set no close button and use AutoClose.
            bubbleWrapper.CloseType = BubbleCloseType.AutoClose;
            bubbleWrapper.Show();
        }

        /// <summary>
        /// NormalWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void NormalWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_normalMildTip is not null)
            {
                _normalMildTip.CloseTip();
                _normalMildTip = null;
            }

            // Same as WeldalioPrimaryButtonOnClick, except the offset is (0, 0) and SetTextKey is
            // not called.
            _normalMildTip = CreateMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip",
                new CornerRadius(2), new Thickness(0), (0, 0), null, DirectionType.Bottom, 0);

            _normalMildTip.OpenTip();
        }

        /// <summary>
        /// WarningWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void WarningWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_warningMildTip is not null)
            {
                _warningMildTip.CloseTip();
                _warningMildTip = null;
            }

            // Direction and autoCloseDuration stay at their defaults, Top and 5. The two normal
            // handlers without an action pass Bottom and 0 instead.
            _warningMildTip = CreateMildTip(sender as Button, "用于表示警告操作信息提示", "DrawingGroup.WarningTip",
                new CornerRadius(2), new Thickness(0), (0, 0));
            _warningMildTip.OpenTip();
        }

        /// <summary>
        /// FailureWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void FailureWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_failureMildTip is not null)
            {
                _failureMildTip.CloseTip();
                _failureMildTip = null;
            }

            _failureMildTip = CreateMildTip(sender as Button, "用于表示失败操作信息提示", "DrawingGroup.FailureTip",
                new CornerRadius(2), new Thickness(0), (0, 0));
            _failureMildTip.OpenTip();
        }

        /// <summary>
        /// SuccessWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void SuccessWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_successMildTip is not null)
            {
                _successMildTip.CloseTip();
                _successMildTip = null;
            }

            _successMildTip = CreateMildTip(sender as Button, "用于表示成功操作信息提示", "DrawingGroup.SuccessTip",
                new CornerRadius(2),
                new Thickness(0), (0, 0));
            _successMildTip.OpenTip();
        }

        /// <summary>
        /// LoadingWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private  void LoadingWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_loadingMildTip is not null)
            {
                _loadingMildTip.CloseTip();
                _loadingMildTip = null;
            }

            // The loading icon key is passed, so this tip shows the loading icon.
            _loadingMildTip = CreateMildTip(sender as Button, "用于表示加载中操作信息提示", "DrawingGroup.LoadingTip",
                new CornerRadius(2), new Thickness(0), (0, 0));
            _loadingMildTip.OpenTip();
        }

        /// <summary>
        /// 带标题纯文本 BubbleWrapper
        /// </summary>
        private void ClickPopTitleContentBubbleWrapper(object sender, RoutedEventArgs e)
        {
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            bubbleWrapper.SetTitle("蜀道难");
            bubbleWrapper.SetText(_longText);
            // Titled bubbles pair a visible close button with BubbleCloseType.Manually, which is
            // the opposite of the untitled AutoClose bubbles.
            bubbleWrapper.ShowCloseButton = true;
            bubbleWrapper.CloseType = BubbleCloseType.Manually;
            bubbleWrapper.Show();
        }

        /// <summary>
        /// 带标题纯文本 BubbleWrapper 带链接跳转框
        /// </summary>
        private void ClickPopTitleContentAndLinkBubbleWrapper(object sender, RoutedEventArgs e)
        {
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            bubbleWrapper.SetTitle("蜀道难");
            bubbleWrapper.SetText(_longText);
            bubbleWrapper.ShowCloseButton = true;
            bubbleWrapper.CloseType = BubbleCloseType.Manually;
            // The cast assumes AddLinkButton returns a WeldalioLinkButton; any other type gives
            // null and the next line throws.
            var operationButton = bubbleWrapper.AddLinkButton("点击跳转") as WeldalioLinkButton;
            // The handler is attached before Show, so the link already opens a window when the
            // bubble first appears.
            operationButton.Click += OnClick;

            bubbleWrapper.Show();
        }

        /// <summary>
        /// 带标简易纯文本 BubbleWrapper 带链接跳转框
        /// </summary>
        private void ClickPopContentAndLinkBubbleWrapper(object sender, RoutedEventArgs e)
        {
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            bubbleWrapper.SetText(_longText);
            bubbleWrapper.CloseType = BubbleCloseType.AutoClose;
            // Untitled bubble with text and a link; like ClickPopContentBubbleWrapper, it uses
            // AutoClose and sets no close button.
            var operationButton = bubbleWrapper.AddLinkButton("点击跳转") as WeldalioLinkButton;
            operationButton.Click += OnClick;
            bubbleWrapper.Show();
        }

        /// <summary>
        /// 带标题带跳转 BubbleWrapper
        /// </summary>
        private void ClickPopTitleLinkBubbleWrapper(object sender, RoutedEventArgs e)
        {
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            // The only bubble here that does not call SetText, so it carries just a title and a
            // link.
            bubbleWrapper.SetTitle("蜀道难");
            bubbleWrapper.ShowCloseButton = true;
            bubbleWrapper.CloseType = BubbleCloseType.Manually;
            var operationButton = bubbleWrapper.AddLinkButton("点击跳转") as WeldalioLinkButton;
            operationButton.Click += OnClick;
            bubbleWrapper.Show();
        }

        /// <summary>
        /// 带标题带文本 BubbleWrapper
        /// </summary>
        private void ClickPopTitleAndContentBubbleWrapper(object sender, RoutedEventArgs e)
        {
            // Built the same way as ClickPopTitleContentBubbleWrapper, with the same title, text,
            // close button and close type.
            var bubbleWrapper = new BubbleWrapper(sender as Button, null, PositionType.Bottom,
                PositionType.Center, true);
            bubbleWrapper.SetTitle("蜀道难");
            bubbleWrapper.SetText(_longText);
            bubbleWrapper.ShowCloseButton = true;
            bubbleWrapper.CloseType = BubbleCloseType.Manually;
            bubbleWrapper.Show();
        }

        /// <summary>
        /// NormalWithActionWeldalioSecondaryBorderButtonOnClick 带跳转消息提示展示
        /// </summary>
        private  void NormalWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Shares _normalMildTip with the plain normal handlers, so opening this tip closes a
            // plain normal tip and the reverse.
            if (_normalMildTip is not null)
            {
                _normalMildTip.CloseTip();
                _normalMildTip = null;
            }

            _normalMildTip = CreateMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip",
                new CornerRadius(2), new Thickness(0), (0, 0), OperationLinkButton);

            _normalMildTip.OpenTip();
        }

        /// <summary>
        /// WarningWithActionWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void WarningWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_warningMildTip is not null)
            {
                _warningMildTip.CloseTip();
                _warningMildTip = null;
            }

            // Each warning, failure, success and loading handler with an action differs from its
            // plain counterpart only by passing a new OperationLinkButton as the tip's operation
            // button.
            _warningMildTip = CreateMildTip(sender as Button, "用于表示警告操作信息提示", "DrawingGroup.WarningTip",
                new CornerRadius(2), new Thickness(0), (0, 0), OperationLinkButton);
            _warningMildTip.OpenTip();
        }

        /// <summary>
        /// FailureWithActionWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private void FailureWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_failureMildTip is not null)
            {
                _failureMildTip.CloseTip();
                _failureMildTip = null;
            }

            _failureMildTip = CreateMildTip(sender as Button, "用于表示失败操作信息提示", "DrawingGroup.FailureTip",
                new CornerRadius(2), new Thickness(0), (0, 0), OperationLinkButton);
            _failureMildTip.OpenTip();
        }

        /// <summary>
        /// SuccessWithActionWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private  void SuccessWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (_successMildTip is not null)
            {
                _successMildTip.CloseTip();
                _successMildTip = null;
            }

            _successMildTip = CreateMildTip(sender as Button, "用于表示成功操作信息提示", "DrawingGroup.SuccessTip",
                new CornerRadius(2), new Thickness(0), (0, 0), OperationLinkButton);
            _successMildTip.OpenTip();
        }

        /// <summary>
        /// LoadingWithActionWeldalioSecondaryBorderButtonOnClick 消息提示展示
        /// </summary>
        private  void LoadingWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
        {
            // Closes whichever loading tip is held, whether it came from the plain or the
            // with-action loading handler.
            if (_loadingMildTip is not null)
            {
                _loadingMildTip.CloseTip();
                _loadingMildTip = null;
            }

            _loadingMildTip = CreateMildTip(sender as Button, "用于表示加载中操作信息提示", "DrawingGroup.LoadingTip",
                new CornerRadius(2), new Thickness(0), (0, 0), OperationLinkButton);
            _loadingMildTip.OpenTip();
        }
    }
}
