/*
 * Builds a title row: a localized, theme-colored TextBlock followed by a rise arrow and a fall
 * arrow, each a path inside its own TextBlock. The constructor calls UpdateTitle once, and it can
 * be called again to change the text, color key and arrow state. Null hides both arrows, true
 * shows only the rise arrow, and false shows only the fall arrow.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Weldalio.DataVisualization
{
    public class MainTitleControl : DockPanel
	{
		private TextBlock titleBlock = new TextBlock();
		private TextBlock arrowRiseBlock = new TextBlock();
		private TextBlock arrowDownBlock = new TextBlock();

		public MainTitleControl(string titleMsg, string titleBrushKey, bool? isRise, Thickness thickness)
		{
			// Keeps the children docked at the left, so the last arrow does not stretch across the
			// remaining width.
			LastChildFill = false;
			this.titleBlock.SetForegroundKey(titleBrushKey);
			this.titleBlock.FontSize = Weldalio.UI.Theme.Fonts.Smaller;
			titleBlock.VerticalAlignment = VerticalAlignment.Center;

			// Both arrows use fixed 6x12 sizes and trimming off so the glyph is never cut.
			Path pathRise = Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
			pathRise.Height = 12;
			pathRise.Width = 6;
			arrowRiseBlock.VerticalAlignment = VerticalAlignment.Center;
			arrowRiseBlock.Inlines.Add(pathRise);
			arrowRiseBlock.TextTrimming = TextTrimming.None;

			Path pathFall = Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
			pathFall.Height = 12;
			pathFall.Width = 6;
			pathFall.HorizontalAlignment = HorizontalAlignment.Left;
			arrowDownBlock.VerticalAlignment = VerticalAlignment.Center;
			arrowDownBlock.Inlines.Add(pathFall);
			arrowDownBlock.TextTrimming = TextTrimming.None;

			Children.Add(titleBlock);
			Children.Add(arrowRiseBlock);
			Children.Add(arrowDownBlock);
			UpdateTitle(titleMsg, titleBrushKey, isRise);
			this.Margin = thickness;
		}

		public void UpdateTitle(string title, string brushKey, bool? rise)
		{
			// The false argument is passed through to the language lookup unchanged.
			titleBlock.Text = Languages.GetCurrentLanguageText(title, false);
			// Compares by reference against the brush currently stored under brushKey, and rebinds
			// the foreground only when they differ.
			if (titleBlock.Foreground != Weldalio.UI.Theme.Brushes[brushKey])
			{
				titleBlock.SetForegroundKey(brushKey);
			}
			if (!rise.HasValue)
			{
				arrowRiseBlock.Visibility = Visibility.Collapsed;
				arrowDownBlock.Visibility = Visibility.Collapsed;
			}
			else
			{
				if (rise == true)
				{
					// Visibility is assigned only when it actually changes, which avoids redundant
					// property writes and layout passes.
					if(arrowRiseBlock.Visibility != Visibility.Visible)
					{
						arrowRiseBlock.Visibility = Visibility.Visible;
					}
					if(arrowDownBlock.Visibility != Visibility.Collapsed)
					{
						arrowDownBlock.Visibility = Visibility.Collapsed;
					}
				}
				else
				{
					if (arrowRiseBlock.Visibility != Visibility.Collapsed)
					{
						arrowRiseBlock.Visibility = Visibility.Collapsed;
					}
					if (arrowDownBlock.Visibility != Visibility.Visible)
					{
						arrowDownBlock.Visibility = Visibility.Visible;
					}
				}
			}
		}

	}
}
