/*
 * Builds a one-row caption/value display: a fixed caption on the left and a value on the right.
 * Callers set the value with a text and a brush key, or reset it to a placeholder.
 */
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    public class TongJiPanel:UserControl
    {
        private TextBlock LeftBlock,RightBlock;
        public double CalcNumer;
        public TongJiPanel(string leftstr)
        {
            LeftBlock = new TextBlock() { Margin = new System.Windows.Thickness(4,2,0,2) };
            RightBlock = new TextBlock() { Text = "--", Margin = new System.Windows.Thickness(0,2,4,2) };
            LeftBlock.FontSize = Fonts.Smaller;
            RightBlock.FontSize = Fonts.Smaller;
            // LastChildFill is off so the right block keeps to the right edge instead of
            // stretching, which leaves free space between the two texts.
            var dockPanel = new DockPanel() { LastChildFill = false};
            dockPanel.AddChild(LeftBlock, Dock.Left);
            dockPanel.AddChild(RightBlock, Dock.Right);

            LeftBlock.Text = leftstr;
            this.MinWidth = 200;
            this.Content = dockPanel;
        }

        public void SetData(string text,string brushkey)
        {
            RightBlock.Text = text;
            RightBlock.SetForegroundKey(brushkey);
        }

        public void Clear()
        {
            CalcNumer = 0;
            RightBlock.Text = "--";
            // Clear restores the placeholder text and also zeroes CalcNumer, a public number the
            // panel itself never reads.
            RightBlock.SetForegroundKey(BrushKeys.C2);
        }
    }
}
