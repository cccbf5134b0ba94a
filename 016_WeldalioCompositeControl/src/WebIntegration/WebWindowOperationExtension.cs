/*
 * Adds an extension that keeps a WeldalioWindow's caption bar visible only while the window is
 * maximized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace  Weldalio.CompositeControl.WebIntegration {
	/// <summary>
	/// Web模块flash窗口操作扩展
	/// </summary>
	public static class WebWindowOperationExtension
	{
		/// <summary>
		/// 窗口最大化时，显示captionbar
		/// </summary>
		/// <param name="window"></param>
		public static void WindowStateChangedCaptionBar(this WeldalioWindow window)
		{
			// Visibility is updated only on later state changes, not at subscription; a window
			// without a caption bar is left untouched.
			window.StateChanged += (sender, e) =>
			{
				WeldalioWindow tempwindown = sender as WeldalioWindow;
				if (tempwindown.CaptionBar != null)
				{
					if (tempwindown.WindowState == WindowState.Maximized)
					{
						tempwindown.CaptionBar.Visibility = Visibility.Visible;
					}
					else
					{
						tempwindown.CaptionBar.Visibility = Visibility.Collapsed;
					}
				}
			};
		}
	}
}
