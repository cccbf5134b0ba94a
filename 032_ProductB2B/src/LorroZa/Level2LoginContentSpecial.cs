/*
 * Level2LoginContent variant that sets its hosting window's border brush to the login line brush
 * once the content is loaded.
 */
using System.Windows;
using Weldalio.UI.Controls;

namespace Product.B2B.LorroZa
{
	internal class Level2LoginContentSpecial : Level2LoginContent
	{
		public Level2LoginContentSpecial() : base()
		{
			// The handler is attached in the constructor but does its work at Loaded, when the
			// content can have a parent window.
			Loaded += Level2LoginContentSpecial_Loaded;
		}

		private void Level2LoginContentSpecial_Loaded(object sender, RoutedEventArgs e)
		{
			var window = WeldalioWindow.GetParentWindow(this);
			// The null check skips the border change when no parent window is found.
			if (window != null)
			{
				window.SetBorderBrushKey(LoginBrushKeys.Line3);
			}
		}
	}
}
