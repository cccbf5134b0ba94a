/*
 * Popup whose XAML binds to its own TipText and ControlWidth, both set from the constructor
 * arguments, and which closes when its close icon is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
	public partial class RectWithArrowTipPopup : Popup, INotifyPropertyChanged
	{
		public RectWithArrowTipPopup(string text, int width)
		{
			InitializeComponent();
			// The popup is its own DataContext, so the change events raised by TipText and
			// ControlWidth refresh the bound elements.
			this.DataContext = this;
			TipText = text;
			this.ControlWidth = width;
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
		private int _controlWidth;
		public int ControlWidth
		{
			get
			{
				return _controlWidth;
			}
			set
			{
				_controlWidth = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("ControlWidth"));

				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		private void CloseIcon_MouseDown(object sender, MouseButtonEventArgs e)
		{
			IsOpen = false;
		}
	}
}
