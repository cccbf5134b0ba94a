/*
 * Builds a fixed row of toolbar buttons and shows it as the control's content. The constructor
 * calls MakeToolBar, which lists every item in display order. Icon buttons take a resource key
 * string and wrap a WeldalioIcon or WeldalioIconConst built from it, while text buttons take their
 * label directly. The small-button factories feed MakeDualSmallButtonPanel, which stacks two
 * 20-high buttons into one 40-high column so it lines up with the 40×40 big buttons.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.TitleBar
{
    /// <summary>
    /// 传统工具栏
    /// </summary>
    class ClassicTopBar : UserControl
    {
        ToolBar main_toolbar;
        /// <summary>
        /// The field initializer creates this, so the tray already exists when the constructor adds
        /// the toolbar to it.
        /// </summary>
        ToolBarTray tool_bar_tray = new ToolBarTray();

        internal ClassicTopBar()
        {
            main_toolbar = MakeToolBar();
            tool_bar_tray.ToolBars.Add(main_toolbar);
            // Content is the tray, so the control's visual tree runs tray, then toolbar, then
            // buttons.
            this.Content = tool_bar_tray;
        }

        ToolBar MakeToolBar()
        {
            // Items appear left to right in list order. There are 30 entries, each 40 wide, giving
            // about 1200 device-independent pixels before toolbar chrome. In a narrower space the
            // WPF ToolBar moves trailing items into its overflow menu. A stacked pair counts as
            // one entry.
            return new ToolBar
            {
                Items =
                {
                    MakeBigCosntIconButton("Drawing.AppStore.Category.Default"),
                    MakeBigIconButton("Geometry.Arrow.Left"),
                    MakeBigIconButton("Geometry.Arrow.Right"),
                    MakeDualSmallButtonPanel(MakeSmallIconButton("Geometry.Arrow.Up"),MakeSmallIconButton("Geometry.Arrow.Down")),
                    MakeBigIconButton("Geometry.Refresh"),
                    MakeBigIconButton("Geometry.NetworkTest"),
                    MakeBigIconButton("Geometry.Buy"),
                    MakeBigIconButton("Geometry.Sell"),
                    MakeBigIconButton("Geometry.Favourite"),
                    MakeBigIconButton("Geometry.Period"),
                    MakeBigIconButton("Geometry.F10F9"),
                    MakeBigIconButton("Geometry.DrawLine"),
                    MakeBigIconButton("Geometry.AiRadar"),
                    MakeBigIconButton("Geometry.Forum"),
                    MakeBigIconButton("Geometry.News"),
                    MakeBigIconButton("Geometry.DDE"),
                    MakeBigIconButton("Geometry.ScreenLayout"),
                    MakeDualSmallButtonPanel(MakeSmallButton("研报"),MakeSmallButton("预测")),
                    MakeBigIconButton("Geometry.Data"),
                    MakeBigIconButton("Geometry.Hot"),
                    MakeBigIconButton("Geometry.IPO"),
                    MakeDualSmallButtonPanel(MakeSmallButton("指数"),MakeSmallButton("个股")),
                    MakeDualSmallButtonPanel(MakeSmallButton("全球"),MakeSmallButton("板块")),
                    MakeDualSmallButtonPanel(MakeSmallButton("股指"),MakeSmallButton("期货")),
                    MakeDualSmallButtonPanel(MakeSmallButton("期权"),MakeSmallButton("基金")),
                    MakeDualSmallButtonPanel(MakeSmallButton("港股"),MakeSmallButton("外汇")),
                    MakeDualSmallButtonPanel(MakeSmallButton("债券"),MakeSmallButton("美股")),
                    MakeBigIconButton("Geometry.CustomLayout"),
                    MakeBigIconButton("Geometry.MultiWindow"),
                    MakeBigIconButton("Geometry.Homepage")
                }
            };
        }

        Button MakeSmallButton(object content)
        {
            // Padding 2 on a 40×20 box leaves about 36×16 for the label or icon.
            var button = new Button { Padding = new Thickness(2), Width = 40, Height = 20, Content=content, };
            // This is a resource reference rather than a fixed size, so the font follows the
            // current value of the FontKeys.Smaller resource, including later changes to it.
            button.SetResourceReference(Button.FontSizeProperty, FontKeys.Smaller);
            button.SetResourceReference(Button.StyleProperty, ToolBar.ButtonStyleKey);
            return button;
        }

        Button MakeSmallIconButton(string res_key)
        {
            // WeldalioIcon shows no text, so this is an icon-only glyph. Hover change lets the icon react to the
            // mouse.
            var img = new WeldalioIcon(res_key) { IsEnableHoverChange=true };
            return MakeSmallButton(img);
        }

        Button MakeBigButton(object content)
        {
            // Padding 8 on every side of a 40×40 button leaves a 24×24 area for the icon.
            var button = new Button { Padding = new Thickness(8), Width = 40, Height = 40, Content = content, };
            button.SetResourceReference(Button.StyleProperty, ToolBar.ButtonStyleKey);
            return button;
        }

        Button MakeBigIconButton(string res_key)
        {
            var img = new WeldalioIcon(res_key) { IsEnableHoverChange = true };
            return MakeBigButton(img);
        }

        Button MakeBigCosntIconButton(string res_key)
        {
            // This uses the WeldalioIconConst variant rather than WeldalioIcon, and does not set the hover
            // options.
            var icon = new WeldalioIconConst(res_key);
            return MakeBigButton(icon);
        }

        /// <summary>
        /// 按钮上下排列
        /// </summary>
        StackPanel MakeDualSmallButtonPanel(Button button_0, Button button_1)
        {
            // Buttons inside a StackPanel are not direct ToolBar items, so the toolbar's own
            // button styling would not reach them. The style is therefore bound here for whatever
            // buttons are passed in.
            button_0.SetResourceReference(Button.StyleProperty, ToolBar.ButtonStyleKey);
            button_1.SetResourceReference(Button.StyleProperty, ToolBar.ButtonStyleKey);
            // Stacking two 40×20 buttons gives a 40×40 column, the same footprint as one big
            // button. Passing one Button as both arguments would throw, because a WPF element can
            // belong to only one parent panel.
            return new StackPanel { Orientation = Orientation.Vertical, Children = { button_0, button_1 } };
        }
    }
}
