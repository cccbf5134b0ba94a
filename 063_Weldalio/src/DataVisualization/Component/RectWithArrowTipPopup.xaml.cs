/*
 * A popup that shows a text tip at a given width and closes when its close icon is clicked. The
 * popup is its own DataContext, so bindings read TipText and ControlWidth. Each setter raises
 * PropertyChanged on every assignment, even when the value is unchanged.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// RectWithArrowTipPopup.xaml 的交互逻辑
    /// </summary>
    public partial class RectWithArrowTipPopup : System.Windows.Controls.Primitives.Popup,System.ComponentModel.INotifyPropertyChanged
    {
        public RectWithArrowTipPopup(string text,int width)
        {
            InitializeComponent();
            // Set before the properties so that their change notifications reach bindings that
            // already target this object.
            this.DataContext = this;
            this.TipText = text;
            this.ControlWidth = width;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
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
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TipText)));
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
                PropertyChanged?.Invoke(this,new System.ComponentModel.PropertyChangedEventArgs(nameof(ControlWidth)));
            }
        }
        private void CloseIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only hides the popup; setting IsOpen again reopens the same instance.
            this.IsOpen = false;
        }
    }
}
