/*
 * Popup code-behind that binds to its own TipText and closes when its close icon receives a mouse
 * press.
 */
using Weldalio.UI.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public partial class RectangleTipPopup : Popup, INotifyPropertyChanged
    {
        private string _tipText;

        public RectangleTipPopup(string text)
        {
            InitializeComponent();
            // DataContext is set before TipText so bindings pick up the first value. The setter
            // raises PropertyChanged even when the value is unchanged.
            DataContext = this;
            TipText = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string TipText
        {
            get => _tipText;
            set
            {
                _tipText = value;
                PropertyChanged?.Invoke(this, new(nameof(TipText)));
            }
        }

        private void CloseIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = false;
        }
    }
}
