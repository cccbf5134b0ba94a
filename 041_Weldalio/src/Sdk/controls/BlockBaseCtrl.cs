/*
 * Builds the body of a dialog for naming a block: an icon beside a title and an input area, with
 * two buttons centred beneath. ElementInit puts the public fields together into MainPanel and sets
 * it as Content, so it has to run before the control shows anything. Subclasses supply the primary
 * action by overriding on_leftbutton_click, while the right button closes the parent window with a
 * false result. MakeNotifyWindow wraps such content in a WeldalioWindow without maximize and
 * minimize buttons. ForgroundAnimation fades a red brush to transparent and then sets the window's
 * result to true if nothing has set it yet.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static Weldalio.Sdk.Helpers;

namespace Weldalio.Sdk.Controls
{
    public class BlockBaseCtrl : UserControl
    {
        public DockPanel MainPanel = new DockPanel();
        public Grid BottomButtonPanel = new Grid
        {
            Margin = new Thickness(0, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        public Label ImageLabel = new Label { Width = 60, Height = 60, Margin = new Thickness(0, 0, 0, 0), Padding = ThickNessHelper.zero };
        public Label MessageTitle = new Label { Width = 220, FontSize = 15 };
        public DockPanel MessageContent = new DockPanel { Margin = new Thickness(20, 0, 0, 0) };
        public Button LeftButton = new WeldalioPrimaryButton
        {
            Margin = new Thickness(0, 0, 5, 0),
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        public Button RightButton = new WeldalioSecondaryButton
        {
            Margin = new Thickness(5, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
        };

        public WeldalioStatisticsTextBox InputTextBox = new WeldalioStatisticsTextBox { ClearButtonVisible = Visibility.Visible, Width = 175, MaxLength = 20 };
        public TextBlock tip = new TextBlock
        {
            Width = 150,
            Height = 28,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        public Block Block = Blocks.bad;
        /// <summary>
        /// Shown at the left of the message grid, spanning both of its rows.
        /// </summary>
        protected WeldalioIcon image = new WeldalioIcon("DrawingGroup.BlueAsk", BrushKeys.C2, BrushKeys.C4)
        {
            SizePattern = IconSizePattern.Large,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        protected string DefaultName;
        /// <summary>
        /// Replaced with a new brush on each ForgroundAnimation call.
        /// </summary>
        protected SolidColorBrush forgroudBrush;
        protected MildTip NameMildTip;
        protected void ElementInit()
        {
            MessageTitle.SetForegroundKey(BrushKeys.C1);
            Grid MessageGrid = new Grid()
            {
                Margin = new Thickness(20, 10, 0, 0),
            };
            // Two auto-sized rows and two columns: the icon takes the first column across both
            // rows, and the title and content area stack in the second column.
            LoopAction(2, () => MessageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
            LoopAction(2, () => MessageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));
            MessageGrid.AddElement(image, 0, 0, 1, 2);
            MessageGrid.AddElement(MessageTitle, 1, 0);
            MessageGrid.AddElement(MessageContent, 1, 1);
            TextBlock textBlock = new TextBlock { Padding = new Thickness(3, 12, 6, 6) };
            textBlock.set_ui_text("CreateNewBlockCtrl.TipInputBlockName");
            // Each Dock.Top child stacks under the previous one, giving the order prompt, text
            // box, tip.
            MessageContent.AddChild(textBlock, Dock.Top);
            DockPanel panel = new DockPanel { Children = { InputTextBox } };
            MessageContent.AddChild(panel, Dock.Top);
            MessageContent.AddChild(tip, Dock.Top);
            tip.SetForegroundKey(BrushKeys.DataRise);
            Grid buttonGrid = new Grid();
            BottomButtonPanel.Children.Add(buttonGrid);
            // One row and two columns, so the buttons sit side by side; their inner margins of 5
            // each leave a 10 px gap, and BottomButtonPanel centres the pair.
            LoopAction(1, () => buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
            LoopAction(2, () => buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));
            buttonGrid.AddElement(LeftButton, 0,0);

            buttonGrid.AddElement(RightButton, 1, 0);
            MainPanel.AddChild(MessageGrid, Dock.Top);

            MainPanel.AddChild(BottomButtonPanel, Dock.Top );
        
            // Left-button behaviour is left to subclasses, since the base handler is empty.
            LeftButton.Click += on_leftbutton_click;
            // Closes the hosting window with a false result; the sender is used to find that
            // window.
            RightButton.Click += (sender, e) => WindowHelpers.SetParentWindowResult(sender as DependencyObject, false);

            Content = MainPanel;
        }
        protected virtual void on_leftbutton_click(object sender, RoutedEventArgs e)
        { 
        }
        /// <summary>
        /// Content is placed unchanged in a window that has no maximize or minimize buttons;
        /// MessageStr becomes the caption title.
        /// </summary>
        public static WeldalioWindow MakeNotifyWindow(object Content, double width, double height, WindowStartupLocation lacation,
          Window owner,string MessageStr)
        {
            WeldalioWindow module_window = new WeldalioWindow(false, false)
            {
                Content = Content,
                Owner = owner,
                Width = width,
                Height = height,
                WindowStartupLocation = lacation,
            };
            module_window.Focus();
            module_window.HideMaxAndMinBtn();
          
            // The title text and its 5 px left margin are applied once the window has loaded
            // rather than at construction.
            module_window.Loaded += (sender, e) => {
                module_window.SetTitleContent(MessageStr);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            return module_window;
          
        }
        /// <summary>
        /// Starts a 500 ms fade on a new brush from red to transparent; window must be the dialog
        /// whose result is decided when the fade ends.
        /// </summary>
        public void ForgroundAnimation(Window window)
        {
            forgroudBrush = new SolidColorBrush(Colors.Red);

            ColorAnimation animation = new ColorAnimation
            {
                From = Colors.Red,
                To = Colors.Transparent,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromMilliseconds(0),
            };
            animation.Completed += (sender2, e2) =>
            {
                // A result set earlier, such as false from the right button, is kept rather than
                // overwritten.
                if(window.DialogResult == null)
                {
                    window.DialogResult =true;
                    // Brings the application's main window back to the front after the dialog
                    // result is set.
                    Application.Current.MainWindow.Activate();
                }
            };
            // The animation drives the brush's Color property, so whatever paints with
            // forgroudBrush fades.
            forgroudBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }
    }
}
