/*
 * Raises BorderMouseUp with the Name of the Border the mouse is released over, so element names
 * serve as the identifiers listeners receive. CustomBorder_MouseDown opens a
 * DrawlineCustomToolWindow through ShowDialogWindow.
 */
using Weldalio.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DrawLineTool.UIControl
{
	/// <summary>
	/// DrawlineAllToolControl.xaml 的交互逻辑
	/// </summary>
	public partial class DrawlineAllToolControl : UserControl
	{
		public event Action<string> BorderMouseUp;

		public DrawlineAllToolControl()
		{
			// Added before InitializeComponent, so the implicit style is present when the XAML
			// content is built.
			Style style = Application.Current.Resources["DiyScrollViewer"] as Style;
			this.Resources.Add(typeof(ScrollViewer), style);
			InitializeComponent();
		}

		private void Border_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (sender != null)
			{
				Border editBorder = sender as Border;
				if (editBorder != null)
				{
					BorderMouseUp?.Invoke(editBorder.Name);
				}
			}
		}

		private void CustomBorder_MouseDown(object sender, MouseButtonEventArgs e)
		{
			DrawlineCustomToolWindow win = new DrawlineCustomToolWindow();
			win.ShowDialogWindow();
		}
	}
}
