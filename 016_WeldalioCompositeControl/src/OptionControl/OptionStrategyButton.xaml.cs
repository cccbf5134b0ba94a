/*
 * Lets the user pick an option strategy and reports each pick to listeners. The button label
 * starts from the Loss strategy, and the Loaded handler announces that strategy once. Clicking
 * opens a popup that is created the first time and reused after that. Each strategy chosen in the
 * popup updates the label, raises OptionStrategyChangedEvent and sends an action to
 * BratenorControl. A one-time guide tip is placed in the owner window's root Grid, and a shared
 * config flag (ShowOptionStrategyComboxTip) records when it has been shown or dismissed. Dispose
 * releases the popup and takes the tip out of that grid.
 */
using Weldalio.Bratenor;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalsavan.Sdk;


namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// OptionStrategyButton.xaml 的交互逻辑
    /// </summary>
    public partial class OptionStrategyButton : UserControl, IDisposable
    {
        private OptionStrategy _optionStrategy;
        private OptionStrategyPopup _strategyPopup;
        private HornTipContainer tipGrid = null;

        public event Action<OptionStrategy> OptionStrategyChangedEvent;
        public OptionStrategyButton()
        {
            InitializeComponent();
            // Binding expressions in the XAML resolve against this control itself.
            this.DataContext = this;

            // Loss is the default strategy until the user picks another in the popup.
            _optionStrategy = OptionStrategyManage.Instance.DicAllStrategies[OptionStrategyType.Loss];

            Loaded += OptionStrategyButton_Loaded;
            IsVisibleChanged += OptionStrategyButton_IsVisibleChanged;
        }

        private void OptionStrategyButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The check runs only after loading, so a control that has not appeared yet never
            // touches the tip. Hiding the control collapses a visible tip and counts it as
            // dismissed.
            if(this.IsLoaded && !this.IsVisible)
            {
                if (tipGrid != null && tipGrid.IsVisible)
                {
                    tipGrid.Visibility = Visibility.Collapsed;
                    // true.ToString() yields "True", which is the value ShowGuideStrategyTip
                    // compares against without regard to case.
                    TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyComboxTip, true.ToString());
                }
            }
        }

        private void OptionStrategyButton_Loaded(object sender, RoutedEventArgs e)
        {
            ButtonNameTb.Text = _optionStrategy.StrategyName;
            // Only handlers subscribed before the first load receive the starting strategy.
            OptionStrategyChangedEvent?.Invoke(_optionStrategy);
            // Unsubscribing makes this handler run only once, even if the control is unloaded and
            // loaded again.
            Loaded -= OptionStrategyButton_Loaded;
            ShowGuideStrategyTip();
        }


        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built on the first click only, so its event handler is attached exactly
            // once.
            if (_strategyPopup == null)
            {
                _strategyPopup = new OptionStrategyPopup();
                _strategyPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _strategyPopup.PlacementTarget = this;
                _strategyPopup.OptionStrategyChangedEvent += StrategyPopup_OptionStrategyChanged;
            }
            _strategyPopup.IsOpen = true;

            // Opening the popup also dismisses the guide tip and records it as seen.
            if (tipGrid != null)
            {
                tipGrid.Visibility = Visibility.Collapsed;
                TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyComboxTip, true.ToString());
            }
        }

        private void StrategyPopup_OptionStrategyChanged(OptionStrategy strategy)
        {
            ButtonNameTb.Text = strategy.StrategyName;
            OptionStrategyChangedEvent?.Invoke(strategy); 
            //策略切换_bratenor
            BratenorControl.SendActionInPage(1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { "策略切换", strategy.StrategyName });
        }

        /// <summary>
        /// Shows the guide tip unless the config flag already reads "True".
        /// </summary>
        public void ShowGuideStrategyTip()
        {
            try
            {
                if (TitleBarUserConfigManagement.instance.GetValue(TitleBarUserConfigManagement.ShowOptionStrategyComboxTip).Equals("True", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // Without an owner window and its MainWidget there is nowhere to place the tip, so
                // the flag is left unset and a later call can try again.
                var window = this.GetOwnerWindow();
                if (window == null || window.MainWidget == null)
                {
                    return;
                }

                var contianer = (window.MainWidget as Decorator).Child as Grid;
                if (tipGrid == null)
                {
                    StackPanel panel = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                    };

                    TextBlock textBlock = new TextBlock()
                    {
                        Text = "期权策略上线了"
                    };
                    textBlock.SetForegroundKey(BrushKeys.Gray9);
                    textBlock.SetFontSizeKey(FontKeys.Small);

                    WeldalioIcon btn = new WeldalioIcon("GeometryGroup.CloseBtn")
                    {
                        Cursor = Cursors.Hand,
                        SizePattern = IconSizePattern.Small,
                        Margin = new Thickness(5, 0, 0, 0)
                    };
                    btn.MouseDown += OptionNewTabTipClose_MouseDown;

                    panel.Children.Add(textBlock);
                    panel.Children.Add(btn);

                    // The tip is built only once and reused on later calls.
                    tipGrid = new HornTipContainer(panel, 135, new Thickness(20, 0, 0, 0));
                    tipGrid.Visibility = Visibility.Collapsed;
                    int column = contianer.ColumnDefinitions.Count;
                    int row = contianer.RowDefinitions.Count;
                    // The tip spans every row and column from the top-left cell, so its Margin
                    // positions it against the whole grid.
                    contianer.AddChild(tipGrid, 0, column, 0, row);

                    // The highest z-index draws the tip above the grid's other children.
                    Panel.SetZIndex(tipGrid, int.MaxValue);
                }

                // Running at ApplicationIdle lets layout finish first, so TranslatePoint returns
                // this control's settled position.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    tipGrid.Visibility = Visibility.Visible;

                    Point borderPoint = this.TranslatePoint(new Point(0, 0), this.GetOwnerWindow());
                    // The tip sits 30 to the right of and 20 above the control's top-left corner.
                    // For example, a control at (200, 50) in window coordinates gives a margin of
                    // (230, 30).
                    tipGrid.Margin = new Thickness(borderPoint.X + 30, borderPoint.Y - 20, 0, 0);
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionDataBoardCtl.ShowBidAskCloumnTip");
            }

            // This line is reached after the tip has been scheduled or an exception has been
            // logged. Storing "True" makes later calls stop at the first check.
            TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyComboxTip, "True");
        }

        private void OptionNewTabTipClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The close icon hides the tip and stores the same flag as the other dismissal paths.
            tipGrid.Visibility = Visibility.Collapsed;
            TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyComboxTip, true.ToString());
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The popup is released and the tip is removed from the window grid.
            if (_strategyPopup != null)
            {
                _strategyPopup.Dispose();
            }
            (tipGrid?.Parent as Panel)?.Children.Remove(tipGrid);
        }

    }
}
