/*
 * Popup showing bound tip text inside a rectangle with an optional triangle pointer; it closes and
 * raises CloseBtnClicked when its close icon is released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Reflection;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
	public partial class RectangleTipPopup : Popup, INotifyPropertyChanged
	{
		public event Action CloseBtnClicked;

		public RectangleTipPopup(string text, bool showTriangle)
		{
			InitializeComponent();
			this.DataContext = this;
			TipText = text;
			// With the triangle shown, the rectangle's border is set to zero; without it, the
			// triangle path is collapsed and the border keeps its XAML thickness.
			if (showTriangle)
			{
				RectangleBorder.BorderThickness = new Thickness(0);
			}
			else
			{
				TrianglePath.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		private string _tipText;
		public string TipText
		{
			get
			{
				return _tipText;
			}
			set
			{
				_tipText = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("TipText"));
				}
			}
		}

		/// <summary>
		/// Draws a closed triangle 10 wide and 6 tall with its apex at the top; startX 20 gives the
		/// points (20,6), (25,0) and (30,6).
		/// </summary>
		public void SetTrianglePathData(double startX)
		{
			System.Windows.Media.StreamGeometry data = new System.Windows.Media.StreamGeometry();
			using (StreamGeometryContext context = data.Open())
			{
				context.BeginFigure(new Point(startX, 6), true, true);
				context.LineTo(new Point(startX + 5, 0), true, true);
				context.LineTo(new Point(startX + 10, 6), true, true);
				context.Close();
			}
			TrianglePath.Data = data;
		}

		private void CloseIcon_MouseUp(object sender, MouseButtonEventArgs e)
		{
			IsOpen = false;
			if (CloseBtnClicked != null)
				CloseBtnClicked();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void UpdatePosition()
		{
			try
			{
				if (this.IsOpen)
				{
					// Calls Popup's non-public UpdatePosition through reflection to re-place the
					// popup; this runs only while it is open, and any exception is ignored.
					MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
					if (this.IsOpen)
						mi.Invoke(this, null);
				}
			}
			catch
			{ }
		}
	}
}
