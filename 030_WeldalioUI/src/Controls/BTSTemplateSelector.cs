/*
 * Picks the template for each BindingDataRow by its BTSType. Candle rows get the Candle template
 * and every other type gets Trend. Items that are not BindingDataRow fall back to the base
 * selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class BTSTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Candle
        {
            get;
            set;
        }

        public DataTemplate Trend
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BindingDataRow data)
            {
                return data.BTSType switch
                {
                    BTSType.Candle => Candle,
                    _ => Trend,
                };
            }
            return base.SelectTemplate(item, container);
        }
    }

}
