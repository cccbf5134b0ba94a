/*
 * Code-behind for a user control that only initializes itself, plus a selector that picks
 * VerticalTemplate for AnchorPointValueModel items whose Orientation is Vertical and
 * HorizontalTemplate for all others.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.DrawLineLib.ConfigModels;

namespace Weldalio.DrawLineLib.UIControl
{
    /// <summary>
    /// AnchorPointValueControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnchorPointValueControl : UserControl
    {
        public AnchorPointValueControl()
        {
            InitializeComponent();
        }
    }

    public class AnchorPointTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HorizontalTemplate { get; set; }
        public DataTemplate VerticalTemplate { get; set; }
        /// <summary>
        /// Items that are not AnchorPointValueModel fall back to the base selector's result.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is AnchorPointValueModel model)
            {
                return model.Orientation is Orientation.Vertical ? VerticalTemplate : HorizontalTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
