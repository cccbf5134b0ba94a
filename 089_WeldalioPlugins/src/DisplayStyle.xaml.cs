/*
 * Code-behind for a display settings panel. Each checked radio button writes its Tag, cast to the
 * matching enum, into the BlockSameMTGeneralSettings DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
	public partial class DisplayStyle : UserControl
	{
		public DisplayStyle()
		{
			InitializeComponent();
		}

		private void ModelRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			if (sender is RadioButton radioButton)
			{
				// The Tag must hold a GridStyleType, otherwise the cast throws.
				var type = (GridStyleType)radioButton.Tag;
				(DataContext as BlockSameMTGeneralSettings).ModelType = type;
			}
		}

		private void FontSizeRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			if (sender is RadioButton radioButton)
			{
				var type = (FontSizeModelType)radioButton.Tag;
				(DataContext as BlockSameMTGeneralSettings).FontSizeType = type;
			}
		}
	}
}
