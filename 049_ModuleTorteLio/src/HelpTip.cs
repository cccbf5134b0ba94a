/*
 * Builds a bordered help panel: one wrapping text block made of themed text runs, then a
 * right-aligned, underlined line held in the public help field. The runs explain how to enter
 * stock-selection conditions. Example conditions use the Brush.SecurityCode brush, while the
 * surrounding text uses Brush.Text.
 */
namespace Module.TorteLio
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using Weldalio.Sdk.Controls;
    using Weldalio.UI.Controls;

    internal class HelpTip : UserControl
    {
        private TextBlock block = new TextBlock();

        /// <summary>
        /// Public field, so code outside the control can reach this underlined line directly; it is
        /// added below the wrapping block.
        /// </summary>
        public TextBlock help = new TextBlock();
        public HelpTip()
        {
            Border border = new Border();
            border.BorderThickness = new Thickness(1, 1, 1, 1);
            border.SetBorderBrushKey("Brush.Border");

            StackPanel mainpanel = new StackPanel { Orientation = Orientation.Vertical };

            mainpanel.SetBackgroundKey("Brush.Module");

            block.TextWrapping = TextWrapping.Wrap;

            // One Run variable is reused, and each new Run is appended to block.Inlines in turn,
            // so the order of these statements is the reading order of the text.
            Run run;

            // ... Create inline Run elements.
            run = new Run("策略板块能根据条件");
            block.Inlines.Add(run);
            run.SetForegroundKey("Brush.Text");

            run = new Run("实时更新");
            run.SetForegroundKey("Brush.SecurityCode");
            block.Inlines.Add(run);

            // The \n inside a Run breaks the line within the same TextBlock, so the whole tip
            // stays one wrapping block.
            run = new Run("选股结果\n");
            run.SetForegroundKey("Brush.Text");
            block.Inlines.Add(run);

            run = new Run("如何新建策略板块\n");
            run.SetForegroundKey("Brush.Text");
            block.Inlines.Add(run);

            run = new Run("1.输入条件，例如");
            run.SetForegroundKey("Brush.Text");
            block.Inlines.Add(run);

            run = new Run("MACD金叉\n");
            run.SetForegroundKey("Brush.SecurityCode");
            block.Inlines.Add(run);

            // The text names semicolon, space and comma as separators for multiple conditions; the
            // example run below uses a comma.
            run = new Run("2.输入多条件，使用分号、空格、逗号进行分割，\n例如");
            run.SetForegroundKey("Brush.Text");
            block.Inlines.Add(run);

            run = new Run("MACD金叉,KDJ金叉");
            run.SetForegroundKey("Brush.SecurityCode");
            block.Inlines.Add(run);

            mainpanel.Children.Add(block);

            help.Text = "该输入什么";
            help.SetForegroundKey("Brush.Text");
            help.TextDecorations = TextDecorations.Underline;
            help.HorizontalAlignment = HorizontalAlignment.Right;

            mainpanel.Children.Add(help);
            // Padding set after the children are added still takes effect, because it is applied
            // at layout time.
            help.Padding = new Thickness(6, 6, 6, 6);
            block.Padding = new Thickness(6, 6, 6, 6);

            border.Child = mainpanel;
            this.Content = border;
        }
    }
}
