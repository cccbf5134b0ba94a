/*
 * A TextBox subclass that exposes BackgroundText and TextSize as properties and raises
 * PropertyChanged whenever either is set. The constructor makes the control its own DataContext,
 * so bindings in its markup resolve against these two properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Weldalio.DrawLineLib
{
    public partial class GraphicsTextInputTB: TextBox,INotifyPropertyChanged
    {
        private string _backgroundText = "请输入文字";
        public GraphicsTextInputTB()
        {
            this.InitializeComponent();
            // This is set after InitializeComponent. Bindings declared in the markup then find
            // this instance as their source.
            this.DataContext = this;
        }

        public string BackgroundText
        {
            get
            {
                return _backgroundText;
            }
            set
            {
                _backgroundText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BackgroundText"));
            }
        }

        private double _textSize;

        public double TextSize
        {
            get { return _textSize; }
            // PropertyChanged fires on every assignment, even when the new value equals the old
            // one.
            set { _textSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TextSize"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
