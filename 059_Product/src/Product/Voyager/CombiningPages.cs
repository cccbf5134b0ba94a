/*
 * Builds four WPF pieces: a two-column strategy stock-selection page, a page class that only
 * offers a layouter factory, a round icon button with a caption that changes colour on hover, and
 * a user-name box whose tail icon toggles a menu of registered user names. The strategy page puts
 * a helper bar on the left and a headerless tab container on the right, whose selected tab is
 * switched by a StrategyHelp event. The text box builds its menu and mouse handler on Loaded, and
 * rebuilds both each time Loaded fires.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using System.Windows.Shapes;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    /// <summary>
    /// 模块策略选股
    /// </summary>
    public class BlockStragePage : UserControl
    {
        // 侧边栏
        Widget bar;
        /// <summary>
        /// Right-hand pane holding the filter board tab; its tab strip is hidden below, so tabs are
        /// switched from code, as in the StrategyHelp handler.
        /// </summary>
        WidgetContainer RightContainer = new WidgetContainer(true);
        public BlockStragePage()
        {
            RecursiveLayouter panel = MakeRootLayouter();
            // Left column is sized to its content, the 250-pixel bar; the right column takes all
            // remaining width. Child_0 and Child_1 are read in that order.
            panel.DivideToChilds(Dock.Left, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            RecursiveLayouter left = panel.Child_0;
            RecursiveLayouter right = panel.Child_1;

            // The bar comes from the module registered under InternalKeys.BlockStrategyHelperBar;
            // the right and bottom border lines separate it from the right pane.
            bar = ModuleHost.GetViewableModule(InternalKeys.BlockStrategyHelperBar).CreateWidget();
            bar.Width = 250;
            bar.BorderThickness = new Thickness(0, 0, 1, 1);
            bar.SetBorderBrushKey("Brush.ContainerBorder");
            left.SetContent(bar);

            // 获取筛选列表
            Widget BlockStragey = ModuleHost.GetViewableModule(InternalKeys.BlockStrategyFilterBorad).CreateWidget();
            RightContainer.AddWidgetTextHeader(BlockStragey, "Common.Func.Strategy", "策略选股", Visibility.Visible);

            RightContainer.InnerTab.BorderThickness = new Thickness(0);
            RightContainer.InnerTab.HideHeader();

            // The cast assumes sender is a Widget whose Tag holds a PoolType; a sender of another
            // type or a null Tag throws. Senders tagged with any other pool type are ignored.
            StrategyHelp.NegativePoolVsFilterBoard += (object sender, int index) =>
            {
                if ((PoolType)(sender as Widget).Tag == PoolType.BlockOfStrategy)
                {
                    // Out-of-range indexes are dropped: with the single tab added above, index 0
                    // selects it, while -1 or 1 returns with no change.
                    if (index < 0 || index >= RightContainer.Items.Count) return;
                    RightContainer.SelectedIndex = index;
                }
            };

            right.SetContent(RightContainer);
            panel.HideSplitter();
            Content = panel;
        }

        public RecursiveLayouter MakeRootLayouter()
        {
            // Each call returns a new layouter with IsEditMode off; the caller divides it.
            RecursiveLayouter panel = new RecursiveLayouter { IsEditMode = false };
            return panel;
        }

    }

    /// <summary>
    /// Declares pane fields and the same layouter factory as BlockStragePage but sets no content.
    /// </summary>
    public class IntelligentGroupingPage : UserControl
    {
        WidgetContainer RightContainer;
        Widget bar;

        public RecursiveLayouter MakeRootLayouter()
        {
            RecursiveLayouter panel = new RecursiveLayouter { IsEditMode = false };
            return panel;
        }
    }

    // 其它登录按钮
    class OtherLoginButton : UserControl
    {
        Grid grid = new Grid();
        Ellipse circle = new Ellipse();
        Label text_label = new Label();
        /// <summary>
        /// The 36-pixel circle and the 20-pixel icon share row 0, so the fixed-size icon is centred
        /// over the circle; the caption sits in row 1.
        /// </summary>
        internal OtherLoginButton(WeldalioIcon icon, String text)
        {
            // A resource reference rather than a fixed brush, so a theme change recolours the
            // circle.
            circle.SetResourceReference(Ellipse.FillProperty, "Brush.QuetionTip");
            text_label.SetForegroundKey("Brush.QuetionTip");

            // Enter and leave switch the circle and caption between the same two brush keys, so
            // both always change together.
            this.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                circle.SetResourceReference(Ellipse.FillProperty, "Brush.ExtraHighLight");
                text_label.SetForegroundKey("Brush.ExtraHighLight");
            };

            this.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                circle.SetResourceReference(Ellipse.FillProperty, "Brush.QuetionTip");
                text_label.SetForegroundKey("Brush.QuetionTip");
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            circle.Width = 36;
            circle.Height = 36;
            Grid.SetRow(circle, 0);
            grid.Children.Add(circle);

            // The caller's icon size is overwritten here.
            icon.Width = 20;
            icon.Height = 20;
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);

            Grid.SetRow(text_label, 1);
            text_label.SetFontSizeKey("FontSize.Smallest");
            text_label.Content = text;
            text_label.HorizontalContentAlignment = HorizontalAlignment.Center;
            text_label.VerticalContentAlignment = VerticalAlignment.Center;
            grid.Children.Add(text_label);

            this.Content = grid;
        }
    }

    public class UserNameTextBox : IconTextBox
    {
        public UserNameTextBox()
        {
            // Looked up by type key because a derived class does not pick up the IconTextBox
            // implicit style by itself.
            SetResourceReference(StyleProperty, typeof(IconTextBox));
            Background = Brushes.Transparent;
            FontSize = 18;
            Height = 37;
            VerticalContentAlignment = VerticalAlignment.Center;
            Text = "";
            HeadIcon = new Label { Margin = new Thickness(5), Content = new WeldalioIcon("logo_user") };
            TailIcon = new Label { Margin = new Thickness(12), Content = new WeldalioIcon("logo_drop") };
            Name = "Username";
            // The menu is built on Loaded because ActualWidth is 0 until layout has run.
            Loaded += HandleLoaded;
        }

        /// <summary>
        /// Adds one item per registered user, each 2 pixels narrower than the box; clicking copies
        /// that user's name into Text. With no registered users the menu is empty, and duplicate
        /// names give duplicate items.
        /// </summary>
        ContextMenu MakeUserMenu()
        {
            var context_menu = new ContextMenu();

            foreach (var one_user in UserManagement.RegisteredUsers)
            {
                // Width is taken once, so later resizes are not followed until Loaded runs again.
                var mmi = new MenuItem { Header = one_user.user_name, Width = ActualWidth - 2 };
                context_menu.Items.Add(mmi);

                mmi.Click += (object sender1, RoutedEventArgs e1) =>
                {
                    Text = one_user.user_name;
                };
            }

            context_menu.PlacementTarget = this;
            context_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            return context_menu;
        }

        /// <summary>
        /// Remembered so the next Loaded can detach it; otherwise every reload would add another
        /// handler bound to its own menu.
        /// </summary>
        MouseButtonEventHandler tail_mouse_down;

        /// <summary>
        /// Loaded can fire more than once, for example after the control is re-attached. Each time
        /// builds a new menu and replaces the previous MouseDown handler.
        /// </summary>
        void HandleLoaded(object sender, RoutedEventArgs e)
        {
            var user_name_drop_menu = MakeUserMenu();

            if (TailBorder != null)
            {
                if (tail_mouse_down != null)
                    TailBorder.Child.MouseDown -= tail_mouse_down;
                tail_mouse_down = (object sender1, System.Windows.Input.MouseButtonEventArgs e1) =>
                {
                    // Toggles: a press while the menu is open closes it instead of reopening it.
                    if (user_name_drop_menu.IsOpen)
                    {
                        user_name_drop_menu.IsOpen = false;
                    }
                    else
                    {
                        user_name_drop_menu.IsOpen = true;
                    }
                    // Marked handled so the press does not bubble on to parent elements.
                    e1.Handled = true;
                };
                TailBorder.Child.MouseDown += tail_mouse_down;
            }
        }
    }

}
