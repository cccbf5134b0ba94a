/*
 * Builds a fixed 292 by 119 tip panel entirely in code: a themed border around a two-row grid,
 * with a wrapped message in the top row and two buttons in the bottom row. The message embeds the
 * remaining days read from UserInfoCenter.leftDays when the panel is constructed. The left button
 * records an action and then opens the level-2 page, while the right button closes whichever Popup
 * hosts the panel.
 */
namespace Product.Voyager
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Util;
    using Weldalio.Context.Misc;
    using Weldalio.UI;
    using Weldalio.UI.Attach;
    using Weldalio.UI.Controls;

    public class UserLevel2DaysIsNotSupplyTip : UserControl
    {
        public UserLevel2DaysIsNotSupplyTip()
        {
            var border = new Border
            {
                BorderThickness = new Thickness(1)
            };
            // The border brush comes from a resource key rather than a fixed colour, so it follows
            // the active theme.
            BorderExtension.SetBorderBrushKey(border, BrushKeys.L2);

            // SetResourceReference makes the background a dynamic resource, so it updates if the
            // theme resources are swapped.
            this.SetResourceReference(BackgroundProperty, BrushKeys.F2);

            var grid = new Grid
            {
                Height = 119,
                Width = 292
            };

            // The row heights of 66 and 53 add up to the grid's height of 119, so the two rows
            // fill it exactly.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(66) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(53) });
            var razor = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Width = 252
            };
            TextBlockExtension.SetFontSizeKey(razor, FontKeys.Smaller);
            var run = new Run("尊敬的L2用户:您的L2权限将于");
            RunExtension.SetForegroundKey(run, BrushKeys.C3);

            razor.Inlines.Add(run);
            // A NaN day count shows "--"; otherwise the double uses its default ToString, so 3
            // shows "3". The text is read once here and does not refresh later.
            run = new Run(double.IsNaN(UserInfoCenter.leftDays) ? "--" : UserInfoCenter.leftDays.ToString());
            RunExtension.SetForegroundKey(run, BrushKeys.DataRise);
            razor.Inlines.Add(run);
            run = new Run("天后失效，期待在股海沉浮中继续为您护航");
            RunExtension.SetForegroundKey(run, BrushKeys.C3);
            razor.Inlines.Add(run);
            razor.TextWrapping = TextWrapping.Wrap;
            grid.Children.Add(razor);

            var button = new WeldalioFuncPrimaryButton
            {
                Content = "续费",
                FuncColorType = Weldalio.UI.Attach.ColorType.Profit,
                Size = WidgetSize.Normal,
                Margin = new Thickness(56, 0, 0, 0),
                MinWidth = 80,
                Height = 28
            };

            button.Click += (sender, e) =>
            {
                // Sends action 25030 before navigating, passing the click's sender on with null
                // event arguments.
                WeldalioBratenor.Current.SendActionAnywhere(25030, PageNames.GlobalPage, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown, "L2续费", "账户设置");
                UserInfoCenter.GotoLevel2Page(sender, null);
            };
            grid.Children.Add(button);
            ContentControlExtension.SetForegroundKey(button, BrushKeys.C1);
            button.HorizontalAlignment = HorizontalAlignment.Left;
            Grid.SetRow(button, 1);

            var secondaryButton = new WeldalioSecondaryButton
            {
                Content = "关闭",
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 56, 0),
                MinWidth = 80,
                Height = 28
            };

            secondaryButton.Click += (sender, e) =>
            {
                // Walks up the logical tree to the nearest Popup; if there is none, the click does
                // nothing.
                var popup = WindowHelpers.GetNearestLogicalParentWithType<Popup>(this);
                if (popup != null)
                {
                    popup.IsOpen = false;
                }
            };

            Grid.SetRow(secondaryButton, 1);
            grid.Children.Add(secondaryButton);
            secondaryButton.HorizontalAlignment = HorizontalAlignment.Right;

            border.Child = grid;
            this.Content = border;
        }
    }
}
