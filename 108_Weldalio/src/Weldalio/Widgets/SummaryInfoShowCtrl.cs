/*
 * Stacks a title, a one-unit separator and a wrapping summary vertically. Callers write the text
 * straight into the two public text blocks.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
	public class SummaryInfoShowCtrl : UserControl
	{
		public TextBlock TitleLabel = new TextBlock
		{
			Padding = new Thickness(6, 20, 6, 0),
			FontSize = 16,
		};
		public TextBlock SummaryLabel = new TextBlock
		{
			Padding = new Thickness(6, 20, 6, 0),
			TextWrapping = TextWrapping.Wrap,
		};
		public SummaryInfoShowCtrl()
		{
			StackPanel SpView = new StackPanel
			{
				Orientation = System.Windows.Controls.Orientation.Vertical,
			};
			SpView.Children.Add(TitleLabel);
			var separator = new Separator
			{
				Height = 1,
				VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
			};
			// The brush is bound by resource reference rather than set once, so the separator
			// follows changes to that theme resource.
			separator.SetResourceReference(Separator.BackgroundProperty, BrushKeys.L2);
			SpView.Children.Add(separator);
			SpView.Children.Add(SummaryLabel);
			Content = SpView;
		}
	}
}
