/*
 * Chooses the template for a BindingDataRow by its BTSType: Candle rows get Candle and every other
 * type gets Trend, while any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
	public class BTSTemplateSelector : DataTemplateSelector
	{
		public DataTemplate Candle { get; set; }
		public DataTemplate Trend { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is BindingDataRow row)
			{
				return row.BTSType switch
				{
					BTSType.Candle => Candle,
					_ => Trend,
				};
			}
			return base.SelectTemplate(item, container);
		}
	}
}
