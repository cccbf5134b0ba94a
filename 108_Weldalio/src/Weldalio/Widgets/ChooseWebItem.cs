/*
 * Builds a fixed-size 245×58 list tile that shows an entry's wrapped title and its month-day date,
 * and lets the caller mark it selected. The title and date share one grid inside a border, which
 * becomes the control's content.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
	public class ChooseWebItem : UserControl
	{
		Border boder = new Border { BorderThickness = new Thickness(0, 0, 0, 0) };
		DateTime time;
		public string Title;
		public string Summary;
		public string url;
		public ChooseWebItem(DateTime time,string Title, string url,string Summary)
		{
			this.time = time;
			this.Title = Title;
			this.url = url;
			this.Summary = Summary;
			var grid = new Grid
			{
				Height = 58,
				Width = 245,
			};
			boder.Child = grid;
			boder.SetResourceReference(Border.BorderBrushProperty, BrushKeys.Transparent);

			// The star heights split the 58 units in the ratio 32:26, so the title row gets about
			// 32 units and the date row about 26.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(26, GridUnitType.Star) });

			var label = new Label
			{
				Content = Title,
				VerticalAlignment = System.Windows.VerticalAlignment.Top
			};
			label.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
			grid.Children.Add(label);
			label.SetForegroundKey(BrushKeys.C2);

			// The variable is reused for the date label, which goes in row 1 while the title stays
			// in row 0 by default; March 5 shows as "03-05".
			label = new Label
			{
				Content = time.ToString("MM-dd"),
				VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
				Margin = new Thickness(0,0,6,0),
			};
			grid.Children.Add(label);
			label.SetFontSizeKey(FontKeys.Smaller);
			label.SetForegroundKey(BrushKeys.C3);
			Grid.SetRow(label, 1);
			Content = boder;
		}
		/// <summary>
		/// Write-only; each set swaps the border brush's resource reference between two theme keys.
		/// </summary>
		public bool isSelected
		{
			set
			{
				boder.SetResourceReference(Border.BorderBrushProperty, value ? BrushKeys.L4 : BrushKeys.Transparent);
			}
		}
	}
}
