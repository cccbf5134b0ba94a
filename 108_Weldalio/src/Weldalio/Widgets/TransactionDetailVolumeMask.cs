/*
 * A WPF control that shows a right-aligned text value followed by a direction icon picked from an
 * integer code. The constructor places the text block and icon label side by side in a horizontal
 * panel, and the ImageMask setter swaps the icon and the text brush together.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
namespace Weldalio.Widgets
{
	internal class TransactionDetailVolumeMask : System.Windows.Controls.UserControl
	{
		public TransactionDetailVolumeMask(string count, int mask)
		{
			System.Windows.Controls.StackPanel r = new System.Windows.Controls.StackPanel();
			r.Orientation = System.Windows.Controls.Orientation.Horizontal;
			string txt = count;
			label.Text = txt;
			// A starting code of -1 equals the field's initial value, so the setter does nothing
			// and no brush key is applied.
			this.ImageMask = mask;
			r.Children.Add(label);
			r.Children.Add(IconLab);
			this.Content = r;
		}

		string color_profile_name = null;

		private bool isHasListion;

		public System.Windows.Controls.TextBlock label = new System.Windows.Controls.TextBlock() { Width = 50, TextAlignment = System.Windows.TextAlignment.Right };
		private System.Windows.Controls.Label IconLab = new System.Windows.Controls.Label { VerticalAlignment = System.Windows.VerticalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Center };

		private string DrawingImageKey = string.Empty;

		//图像指示器
		//-1 不显示
		// 0 不变
		// 1 下降
		private int _ImageMask = -1;

		public int ImageMask
		{
			set
			{
				// Only a changed code rebuilds the icon and brush, so repeating a code keeps the
				// current icon.
				if (_ImageMask != value)
				{
					//直接显示Icon
					string BrushKey = Weldalio.UI.BrushKeys.DataWhite;
					// Codes 1 and 17 show a fall icon, and 5, 16 and 21 show a rise icon; any
					// other code except -1 shows the unchanged icon with the white brush.
					if (value == 1 || value == 17)
					{
						BrushKey = Weldalio.UI.BrushKeys.DataFall;
						IconLab.Content = new WeldalioIcon("Geometry.Fall", "PalleteBrush.Fall", "PalleteBrush.Fall") { Padding = new System.Windows.Thickness(2) };
					}
					else if (value == 5 || value == 16 || value == 21)
					{
						BrushKey = Weldalio.UI.BrushKeys.DataRise;
						IconLab.Content = new WeldalioIcon("Geometry.Rise", "PalleteBrush.Rise", "PalleteBrush.Rise") { Padding = new System.Windows.Thickness(2) };
					}
					else if (value == 0)
					{
						IconLab.Content = new WeldalioIcon("Geometry.Unchanged", "PalleteBrush.Unchanged", "PalleteBrush.Unchanged") { Padding = new System.Windows.Thickness(3) };
					}
					else if (value == -1)
					{
						IconLab.Content = "";
					}
					else
					{
						IconLab.Content = new WeldalioIcon("Geometry.Unchanged", "PalleteBrush.Unchanged", "PalleteBrush.Unchanged") { Padding = new System.Windows.Thickness(3) };
					}

					// Moving to -1 from another code still resets the text to the white brush.
					label.SetForegroundKey(BrushKey);
				}
				_ImageMask = value;
			}
			get { return _ImageMask; }
		}
	}
}
