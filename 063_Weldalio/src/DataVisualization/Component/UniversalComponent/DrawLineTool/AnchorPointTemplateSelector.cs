/*
 * Chooses the display template for each anchor point item by its orientation. An
 * AnchorPointValueModel whose Orientation is Vertical gets VerticalTemplate, and every other
 * orientation gets HorizontalTemplate. Items of any other type fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class AnchorPointTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HorizontalTemplate { get; set; }

        public DataTemplate VerticalTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var model = item as AnchorPointValueModel;
            if (model != null)
            {
                if (model.Orientation == Orientation.Vertical)
                {
                    return VerticalTemplate;
                }
                else
                {
                    return HorizontalTemplate;
                }
            }
            else
            {
                return base.SelectTemplate(item, container);
            }
        }
    }
}
