/*
 * Click handlers for a WPF demo control that show two kinds of popups anchored to the clicked
 * button. The MildTip handlers keep one tip per category (normal, warning, failure, success,
 * loading) in a field. Each click closes and clears the previous tip of that category, builds a
 * new one through CreatMildTip and opens it. The WithAction variants also pass a fresh link from
 * OperationLinkButton as the tip's operation button. The BubbleWrapper handlers build a new bubble
 * on every click, set its title, text, link and close behaviour, and show it without keeping a
 * reference. Every link routes to OnClick.
 */
using System.Windows;
using System.Windows.Controls;

using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Monitor;
/// <summary>
/// ControlDisplayTip.xaml 的交互逻辑
/// </summary>
public partial class ControlDisplayTip : UserControl
{
    /// <summary>
    /// Each read of this getter builds a new link button with its own Click subscription to
    /// OnClick. Every tip that takes it therefore gets a separate button instance, not a shared
    /// one.
    /// </summary>
    public WeldalioLinkButton OperationLinkButton
    {
        get
        {
            WeldalioLinkButton weldalioLinkButton = new WeldalioLinkButton();
            weldalioLinkButton.Content = "点击查看详情";
            weldalioLinkButton.Size = WidgetSize.Small;
            weldalioLinkButton.Click += OnClick;
            return weldalioLinkButton;
        }
    }
    public ControlDisplayTip()
    {
        InitializeComponent();
    }

    /// <summary>
    /// These are per-category slots. Before storing a new tip, a handler closes the tip in its slot
    /// and sets the slot to null, so a new tip of that category replaces the old one rather than
    /// stacking on it. The normal slot is shared by three handlers, so any one of them replaces a
    /// normal tip opened by another.
    /// </summary>
    private MildTip _normalMildTip;
    private MildTip _warningMildTip;
    private MildTip _failureMildTip;
    private MildTip _successMildTip;
    private MildTip _loadingMildTip;
    /// <summary>
    /// This normal-tip variant opens upward with an offset tuple of (25, 0) and an auto-close
    /// duration of 0, unlike the other normal handlers. It also calls SetTextKey between creating
    /// the tip and calling OpenTip.
    /// </summary>
    private void WeldalioPrimaryButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_normalMildTip != null)
        {
            _normalMildTip.CloseTip();
            _normalMildTip = null;
        }
        _normalMildTip = CreatMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip", new CornerRadius(2), new Thickness(1), new(25, 0), null,DirectionType.Up, 0, true);
        _normalMildTip.SetTextKey("Product.Indicator.Python.Name");
        _normalMildTip.OpenTip();
        
    }

    /// <summary>
    /// Copies each argument onto a new MildTip anchored to the given element and returns it
    /// unopened, so the caller decides when to call OpenTip. When the optional arguments are
    /// omitted, the tip has no operation button, opens Down, uses an auto-close duration of 5 and
    /// does not add click-to-close.
    /// </summary>
    private MildTip CreatMildTip(FrameworkElement framework, string text, string imageSourceKey, CornerRadius corner, Thickness thickness, 
      (double verticalMargin, double horizontalMargin) margin,Button operationButton=null,DirectionType directionType = DirectionType.Down, int autoCloseDuration = 5, bool clickToClose=false)
    {
        MildTip mildTip = new MildTip(framework)
        {
            Text = text
        };
        // The tuple goes into Offset unchanged, so new(25, 0) means verticalMargin 25 and
        // horizontalMargin 0, in that order.
        mildTip.Offset = margin;
        mildTip.IconGeometryKey = imageSourceKey;
        mildTip.OperationButton = operationButton;
        mildTip.CornerRadius = corner;
        mildTip.BorderThickness = thickness;
        mildTip.AutoCloseDuration = autoCloseDuration;
        mildTip.DirectionType = directionType;
        // The |= adds the OnClick flag and keeps any close flags the MildTip already has, rather
        // than replacing them.
        if (clickToClose)
            mildTip.CloseType |= BubbleCloseType.OnClick;
        return mildTip;
    }

    /// <summary>
    /// Shared by the tip operation links and the bubble links. Each click opens a new
    /// WeldalioWindow, so repeated clicks open several windows.
    /// </summary>
    private void OnClick(object sender, RoutedEventArgs e)
    {
        var weldalioWindow = new WeldalioWindow(false, false);
        weldalioWindow.Show();
    }

    /// <summary>
    /// Body text shared by every bubble handler that calls SetText.
    /// </summary>
    private const string LongText = "噫吁嚱，危乎高哉！蜀道之难，难于上青天！蚕丛及鱼凫，开国何茫然！尔来四万八千岁，不与秦塞通人烟。西当太白有鸟道，可以横绝峨眉巅。地崩山摧壮士死，然后天梯石栈相钩连。上有六龙回日之高标，下有冲波逆折之回川。黄鹤之飞尚不得过，猿猱欲度愁攀援。青泥何盘盘，百步九折萦岩峦。扪参历井仰胁息，以手抚膺坐长叹。问君西游何时还？畏途巉岩不可攀。但见悲鸟号古木，雄飞雌从绕林间。又闻子规啼夜月，愁空山。蜀道之难，难于上青天，使人听此凋朱颜！连峰去天不盈尺，枯松倒挂倚绝壁。飞湍瀑流争喧豗，砯崖转石万壑雷。其险也如此，嗟尔远道之人胡为乎来哉！剑阁峥嵘而崔嵬，一夫当关，万夫莫开。所守或匪亲，化为狼与豺。朝避猛虎，夕避长蛇，磨牙吮血，杀人如麻。锦城虽云乐，不如早还家。蜀道之难，难于上青天，侧身西望长咨嗟";


    /// <summary>
    /// This bubble has text only and a Hover close type, with Top as its default position. It is
    /// not stored in a field, so repeated clicks each create a separate bubble.
    /// </summary>
    private void ClickPopContentBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetText(LongText);
        bubbleWrapper.CloseType = BubbleCloseType.Hover;
        bubbleWrapper.Show();
    }

    /// <summary>
    /// This handler shares the normal slot and opens upward with a zero offset. It uses an
    /// auto-close duration of 5 and closes on click.
    /// </summary>
    private void NormalWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_normalMildTip != null)
        {
            _normalMildTip.CloseTip();
            _normalMildTip = null;
        }
        _normalMildTip = CreatMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip", new CornerRadius(2), new Thickness(1), new(0, 0), null, DirectionType.Up, 5, true);
        _normalMildTip.OpenTip();
    }
    /// <summary>
    /// The warning, failure, success and loading handlers differ only in text, icon key and slot.
    /// Each opens Down with a zero offset, an auto-close duration of 5 and click-to-close.
    /// </summary>
    private void WarningWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_warningMildTip != null)
        {
            _warningMildTip.CloseTip();
            _warningMildTip = null;
        }
        _warningMildTip = CreatMildTip(sender as Button, "用于表示警告操作信息提示", "DrawingGroup.WarningTip", new CornerRadius(2), new Thickness(1), new(0, 0),null, DirectionType.Down, 5,true);
        _warningMildTip.OpenTip();
    }
    private void FailureWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_failureMildTip != null)
        {
            _failureMildTip.CloseTip();
            _failureMildTip = null;
        }
        _failureMildTip = CreatMildTip(sender as Button, "用于表示失败操作信息提示", "DrawingGroup.FailureTip", new CornerRadius(2), new Thickness(1), new(0, 0), null, DirectionType.Down, 5, true);
        _failureMildTip.OpenTip();
    }
    private void SuccessWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_successMildTip != null)
        {
            _successMildTip.CloseTip();
            _successMildTip = null;
        }
        _successMildTip = CreatMildTip(sender as Button, "用于表示成功操作信息提示", "DrawingGroup.SuccessTip", new CornerRadius(2), new Thickness(1), new(0, 0), null, DirectionType.Down, 5, true);
        _successMildTip.OpenTip();
    }
    private void LoadingWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_loadingMildTip != null)
        {
            _loadingMildTip.CloseTip();
            _loadingMildTip = null;
        }
        _loadingMildTip = CreatMildTip(sender as Button, "用于表示加载中操作信息提示", "DrawingGroup.LoadingTip", new CornerRadius(2), new Thickness(1), new(0, 0), null, DirectionType.Down, 5, true);
        _loadingMildTip.OpenTip();
    }

    /// <summary>
    /// This bubble has a title and text, and it closes only through its close button.
    /// ShowCloseButton is set alongside the ManuallyCloseButton close type so that button is shown.
    /// </summary>
    private void ClickPopTitleContentBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetTitle("蜀道难");
        bubbleWrapper.SetText(LongText);
        bubbleWrapper.ShowCloseButton = true;
        bubbleWrapper.CloseType = BubbleCloseType.ManuallyCloseButton;
        bubbleWrapper.Show();
    }

    /// <summary>
    /// This bubble combines title, text and a link, with manual close. AddLinkButton is called
    /// before Show, so the link is in place when the bubble appears.
    /// </summary>
    private void ClickPopTitleContentAndLinkBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetTitle("蜀道难");
        bubbleWrapper.SetText(LongText);
        bubbleWrapper.ShowCloseButton = true;
        bubbleWrapper.CloseType = BubbleCloseType.ManuallyCloseButton;
        // The returned link is cast to WeldalioLinkButton so its Click can go to OnClick.
        var link = bubbleWrapper.AddLinkButton("点击跳转");
        //添加按钮事件
        (link as WeldalioLinkButton).Click += this.OnClick;
        bubbleWrapper.Show();
    }
        
    /// <summary>
    /// This bubble has text and a link but no title, and it closes on hover. Clicking the link
    /// opens a window through OnClick.
    /// </summary>
    private void ClickPopContentAndLinkBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetText(LongText);
        bubbleWrapper.CloseType = BubbleCloseType.Hover;
        var link = bubbleWrapper.AddLinkButton("点击跳转");
        //添加按钮事件
        (link as WeldalioLinkButton).Click += this.OnClick;
        bubbleWrapper.Show();
    }


        

    /// <summary>
    /// This bubble has a title and a link but no body text, with a close button and manual close.
    /// </summary>
    private void ClickPopTitleLinkBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetTitle("蜀道难");
        bubbleWrapper.ShowCloseButton = true;
        bubbleWrapper.CloseType = BubbleCloseType.ManuallyCloseButton;
        var link = bubbleWrapper.AddLinkButton("点击跳转");
        //添加按钮事件
        (link as WeldalioLinkButton).Click += this.OnClick;
        bubbleWrapper.Show();
    }

    /// <summary>
    /// Uses the same title, text and close settings as ClickPopTitleContentBubbleWrapper.
    /// </summary>
    private void ClickPopTitleAndContentBubbleWrapper(object sender, RoutedEventArgs e)
    {
        var bubbleWrapper = new BubbleWrapper(sender as Button, defaultPositionType: PositionType.Top);
        bubbleWrapper.SetTitle("蜀道难");
        bubbleWrapper.SetText(LongText);
        bubbleWrapper.ShowCloseButton = true;
        bubbleWrapper.CloseType = BubbleCloseType.ManuallyCloseButton;
        bubbleWrapper.Show();
    }

    #region WithAction

    /// <summary>
    /// Reading OperationLinkButton here yields a new link already wired to OnClick, which becomes
    /// this tip's operation button. Passing it as the Button parameter compiles, so
    /// WeldalioLinkButton is assignable to Button.
    /// </summary>
    private void NormalWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_normalMildTip != null)
        {
            _normalMildTip.CloseTip();
            _normalMildTip = null;
        }
        _normalMildTip = CreatMildTip(sender as Button, "用于表示普通操作信息提示", "DrawingGroup.NormalTip", new CornerRadius(2), new Thickness(1), new(0, 0), OperationLinkButton,DirectionType.Down, 5, true);
        _normalMildTip.OpenTip();
    }
    /// <summary>
    /// The remaining WithAction handlers follow the same pattern with their own text, icon key and
    /// slot. Each gets its own new link from OperationLinkButton.
    /// </summary>
    private void WarningWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_warningMildTip != null)
        {
            _warningMildTip.CloseTip();
            _warningMildTip = null;
        }
        _warningMildTip = CreatMildTip(sender as Button, "用于表示警告操作信息提示", "DrawingGroup.WarningTip", new CornerRadius(2), new Thickness(1), new(0, 0), OperationLinkButton, DirectionType.Down, 5, true);
        _warningMildTip.OpenTip();
    }
    private void FailureWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_failureMildTip != null)
        {
            _failureMildTip.CloseTip();
            _failureMildTip = null;
        }
        _failureMildTip = CreatMildTip(sender as Button, "用于表示失败操作信息提示", "DrawingGroup.FailureTip", new CornerRadius(2), new Thickness(1), new(0, 0), OperationLinkButton, DirectionType.Down, 5, true);
        _failureMildTip.OpenTip();
    }
    private void SuccessWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_successMildTip != null)
        {
            _successMildTip.CloseTip();
            _successMildTip = null;
        }
        _successMildTip = CreatMildTip(sender as Button, "用于表示成功操作信息提示", "DrawingGroup.SuccessTip", new CornerRadius(2), new Thickness(1), new(0, 0), OperationLinkButton, DirectionType.Down, 5, true);
        _successMildTip.OpenTip();
    }
    private void LoadingWithActionWeldalioSecondaryBorderButtonOnClick(object sender, RoutedEventArgs e)
    {
        if (_loadingMildTip != null)
        {
            _loadingMildTip.CloseTip();
            _loadingMildTip = null;
        }
        _loadingMildTip = CreatMildTip(sender as Button, "用于表示加载中操作信息提示", "DrawingGroup.LoadingTip", new CornerRadius(2), new Thickness(1), new(0, 0), OperationLinkButton, DirectionType.Down, 5, true);
        _loadingMildTip.OpenTip();
    }

    #endregion
    private WeldalioControlPopup _weldalioControlPopup = new WeldalioControlPopup();


}
