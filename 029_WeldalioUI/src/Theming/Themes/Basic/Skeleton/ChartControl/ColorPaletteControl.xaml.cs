/*
 * Hosts a color palette and keeps three things in step with a brush key: the palette's selected
 * swatch, two preview elements painted with that key's theme brush, and any BrushKeyChangedEvent
 * listener. Swatch rectangles swap between two theme fills as the pointer enters and leaves.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
	/// <summary>
	/// ColorPaletteControl.xaml 的交互逻辑
	/// </summary>
	public partial class ColorPaletteControl : UserControl
	{
		public Action<string> BrushKeyChangedEvent;

		private string brushKey;
		public string BrushKey
		{
			get { return brushKey; }
			// The event is raised before the field is stored, so a handler that reads BrushKey
			// still sees the previous key.
			set
			{
				BrushKeyChangedEvent?.Invoke(value);
				brushKey = value;

				SelectColorBorder(value);

				boderIn.Background = Theme.Brushes[brushKey];
				lineIn.Background = Theme.Brushes[brushKey];
			}
		}

		public ColorPaletteControl()
		{
			this.InitializeComponent();
		}

		private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
		{
			(sender as System.Windows.Shapes.Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
		}

		private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
		{
			(sender as System.Windows.Shapes.Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
		}

		private void SelectColorBorder(string brushkey)
		{
			plColor.SetSelectedColorBorder(brushkey);
		}
	}
}
