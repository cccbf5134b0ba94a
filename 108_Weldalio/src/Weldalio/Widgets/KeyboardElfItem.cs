/*
 * A WPF list row that shows one code list entry as its code, localized name and market side by
 * side. The constructor lays the three text blocks into a dock panel once, and each assignment to
 * code_item refreshes their text.
 */
using System.Windows;
using System.Windows.Controls;

using Weldalio.Core.Common;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
	internal class KeyboardElfItem : UserControl
	{
		#region Public Properties

		public CodeListItem code_item
		{
			get
			{
				return _code_item;
			}
			set
			{
				// The value must not be null, because its members are read straight away; the
				// blocks show only the latest assignment.
				_code_item = value;
				CodeTextBlock.Text = value.code_display;
				NameTextBlock.Text = Languages.GetCurrentLanguageText(value.name, true);
				MarketTextBlock.Text = Languages.GetCurrentLanguageText(value.market_display, true);
			}
		}

		#endregion
		#region Private Fields

		private CodeListItem _code_item;

		private TextBlock CodeTextBlock { get; } = new TextBlock() { Width = 64 };
		private TextBlock NameTextBlock { get; } = new TextBlock() { Width = 128 };
		private TextBlock MarketTextBlock { get; } = new TextBlock();

		#endregion
		#region Constructor

		internal KeyboardElfItem()
		{
			base.Padding = new Thickness(2, 2, 0, 2);
			DockPanel.SetDock(CodeTextBlock, Dock.Left);
			CodeTextBlock.SetForegroundKey(BrushKeys.SecurityName);
			format_panel.Children.Add(CodeTextBlock);
			DockPanel.SetDock(NameTextBlock, Dock.Left);
			NameTextBlock.SetForegroundKey(BrushKeys.SecurityName);
			format_panel.Children.Add(NameTextBlock);
			// Docking right keeps the market text against the far edge.
			DockPanel.SetDock(MarketTextBlock, Dock.Right);
			MarketTextBlock.SetForegroundKey(BrushKeys.C4);
			format_panel.Children.Add(MarketTextBlock);
			base.Content = format_panel;
		}

		#endregion
		#region Private Properties

		/// <summary>
		/// The initializer runs before the constructor body even though it is declared later, so
		/// the panel exists when the children are added.
		/// </summary>
		private DockPanel format_panel { get; } = new DockPanel() { LastChildFill = false };

		#endregion
	}
}
