/*
 * Builds a one-line title bar: a localized text followed by an optional up or down arrow that
 * signals a rise or a fall. The constructor creates the three children once and adds them. It then
 * calls UpdateTitle, which sets the text, the brush and which arrow shows. Callers can call
 * UpdateTitle again later to change all three on the same children, without rebuilding the bar.
 */
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Cursors = System.Windows.Input.Cursors;
using DataGrid = System.Windows.Controls.DataGrid;
using UserControl = System.Windows.Controls.UserControl;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using Binding = System.Windows.Data.Binding;
using Orientation = System.Windows.Controls.Orientation;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Path = System.Windows.Shapes.Path;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.UI.Controls
{
    public class MainTitleControl : DockPanel
    {
        #region 控件
        /// <summary>
        /// 标题文本
        /// </summary>
        TextBlock titleBlock = new TextBlock();

        /// <summary>
        /// 涨字样
        /// </summary>
        TextBlock arrowRiseBlock = new TextBlock();

        /// <summary>
        /// 跌字样
        /// </summary>    
        TextBlock arrowDownBlock = new TextBlock();
        #endregion

        public MainTitleControl(string titleMsg, string titleBrushKey, bool? isRise, Thickness thickness)
        {       
            // With LastChildFill off, the last child (the down-arrow block) keeps its own width
            // instead of stretching over the rest of the bar.
            LastChildFill = false;
            //TITLE显示
            titleBlock.SetForegroundKey(titleBrushKey);
            titleBlock.FontSize = Theme.Fonts.Smaller;
            titleBlock.VerticalAlignment = VerticalAlignment.Center;
          
            // Each arrow is a 12×6 path built from a drawing key and a brush key. The rise and
            // fall arrows use different brush keys, so they are told apart by colour as well as by
            // direction.
            var arrowUp  = Theme.Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", "Brush.DataRise");
            arrowUp.Height = 12;
            arrowUp.Width = 6;
            arrowRiseBlock.VerticalAlignment = VerticalAlignment.Center;
            // Adding a UIElement to Inlines wraps it in an inline container, so the arrow path
            // sits inside the TextBlock like a glyph.
            arrowRiseBlock.Inlines.Add(arrowUp);
            arrowRiseBlock.TextTrimming = TextTrimming.None;

            Path arrowDown = Theme.Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", "Brush.DataFall");
            arrowDown.Height = 12;
            arrowDown.Width = 6;
            arrowDown.HorizontalAlignment = HorizontalAlignment.Left;
            arrowDownBlock.VerticalAlignment = VerticalAlignment.Center;
            arrowDownBlock.Inlines.Add(arrowDown);
            arrowDownBlock.TextTrimming = TextTrimming.None;

            //加入到这个控件上
            Children.Add(titleBlock);
            // No Dock is set on any child, so each uses DockPanel's default Left docking and they
            // line up left to right in this order: title, rise arrow, fall arrow.
            Children.Add(arrowRiseBlock);
            Children.Add(arrowDownBlock);

            // Runs after the children are added, so the first text, brush and arrow state follow
            // the same rules as any later update.
            UpdateTitle(titleMsg, titleBrushKey, isRise);

            Margin = thickness;
        }

        #region 改变布局
        /// <summary>
        /// 更新标题文本、颜色和涨跌箭头
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="brushKey">brushkey</param>
        /// <param name="rise">是否涨，箭头方向</param>
        public void UpdateTitle(string title, string brushKey, bool? rise)
        {
            // The title is passed through the current-language lookup, so callers pass the lookup
            // text, not the final display string.
            titleBlock.Text = Theme.Languages.GetCurrentLanguageText(title, true);
            // The brush key is reapplied only when the current foreground differs from the brush
            // stored under that key in the theme.
            if (titleBlock.Foreground != Theme.Brushes[brushKey])
                titleBlock.SetForegroundKey(brushKey);

            // Three states: null hides both arrows; true shows only the rise arrow; false shows
            // only the fall arrow. At most one arrow is ever visible.
            if (rise == null)
            {
                arrowRiseBlock.Visibility = System.Windows.Visibility.Collapsed;
                arrowDownBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (rise == true)
            {
                // Visibility is written only when it would change, so repeated calls with the same
                // rise value leave the blocks untouched.
                if (arrowRiseBlock.Visibility != System.Windows.Visibility.Visible)
                    arrowRiseBlock.Visibility = System.Windows.Visibility.Visible;
                if (arrowDownBlock.Visibility != System.Windows.Visibility.Collapsed)
                    arrowDownBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (arrowRiseBlock.Visibility != System.Windows.Visibility.Collapsed)
                    arrowRiseBlock.Visibility = System.Windows.Visibility.Collapsed;
                if (arrowDownBlock.Visibility != System.Windows.Visibility.Visible)
                    arrowDownBlock.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion
    }
}
