/*
 * Shows a row with an AI icon followed by a wrap panel of chunk bubbles. The panel's first child
 * is the feedback grid, a bubble saying the question was not understood with a clickable "give
 * feedback" link that opens the feedback window. AddSomething appends SomethingItem bubbles after
 * that grid, and Clear removes everything except it. ShowFeedBack and HidenFeedBack only toggle
 * the grid's visibility. make_bubble is static so SomethingItem can reuse the same bordered look.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Module.TorteLio
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 策略生成的指标
    /// </summary>
    public class StrategyChunkInfo : UserControl
    {
        Grid feedback_grid;
        public WrapPanel main_panel = new WrapPanel { Orientation = Orientation.Horizontal,Height=44 };
        public DockPanel all_panel = new DockPanel();
        public StrategyChunkInfo()
        {
            this.Padding = new Thickness(0);
            Label title = new Label() { HorizontalAlignment = HorizontalAlignment.Center, 
                Padding = new Thickness(0), Margin = new Thickness(12, 6, 0, 6), VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment=VerticalAlignment.Top };

            WeldalioIconConst content = new WeldalioIconConst("DrawingGroup.AIHelper") { ToolTip = "AI智能解析" };
            title.Content = content;
            title.Width = 32;
            title.Height = 32;
            all_panel.AddChild(title, Dock.Left);
            feedback_grid = new Grid
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(15, 6, 0, 6)
            };
            all_panel.AddChild(main_panel, Dock.Left);
            // The grid is added before any item, so it sits at index 0, which Clear depends on.
            main_panel.Children.Add(feedback_grid);
            feedback_grid.AddColumn(GridLength.Auto);
            feedback_grid.AddRow(GridLength.Auto);
            TextBlock tb = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            tb.Inlines.Add("我没能看懂您的问句,");
            TextBlock tb2 = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            tb2.SetBackgroundKey("Brush.SecurityName");
            tb2.MouseDown += (sender, e) =>
            {
                Helpers.ShowFeedbackWindow();
            };
            tb2.Text = "反馈一下吧";
            tb2.SetForegroundKey("Brush.ImageBlue");
            // The hand cursor is set on the whole control while the pointer is over the link and
            // reset to the arrow on leave.
            tb2.MouseEnter += delegate(object sender, MouseEventArgs e)
            {
                this.Cursor = Cursors.Hand;
            };
            tb2.MouseLeave += delegate(object sender, MouseEventArgs e)
            {
                this.Cursor = Cursors.Arrow;
            };
            tb.Inlines.Add(tb2);
            tb.Padding = new Thickness(8, 6, 8, 6);
            Border bubble = make_bubble();
            // The bubble and the text share cell 0,0; the text, added second, is drawn on top of
            // the bubble.
            feedback_grid.AddElement(bubble, 0, 0, 1, 1);
            feedback_grid.AddElement(tb, 0, 0, 1, 1);
            // Hidden rather than Collapsed, so the grid keeps its space in the row even when not
            // shown.
            feedback_grid.Visibility = Visibility.Hidden;
            this.Content = all_panel;//存储容器
        }

        /// <summary>
        /// 添加不识别内容
        /// </summary>
        /// <param name="something"></param>
        public void AddSomething(string something)
        {
            SomethingItem item = new SomethingItem(something);
            item.Margin = new Thickness(15, 6, 0, 6);
            // Each new bubble goes after the feedback grid and any earlier bubbles.
            main_panel.Children.Add(item);
        }

        public void Clear() 
        {
            // Removes every child after index 0, keeping the feedback grid. With only the grid
            // present, the count is 0 and nothing is removed.
            main_panel.Children.RemoveRange(1, main_panel.Children.Count - 1);
        }

        public void ShowFeedBack() 
        {
            feedback_grid.Visibility = Visibility.Visible;
        }

        public void HidenFeedBack() 
        {
            feedback_grid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Creates a new border each call, with a 1-pixel themed border, 4-pixel rounded corners
        /// and the control background. The caller sets its child.
        /// </summary>
        public static Border make_bubble() 
        {
            Border border = new Border { 
                BorderThickness = new Thickness(1, 1, 1, 1), 
                Padding = new Thickness(0) };
            border.SetBorderBrushKey("Brush.Border");
            border.CornerRadius = new CornerRadius(4);
            border.SetBackgroundKey("Brush.Control");
            return border;
        }
    }
}
