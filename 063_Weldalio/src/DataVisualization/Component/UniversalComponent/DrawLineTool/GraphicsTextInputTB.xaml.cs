/*
 * A text box used for graphic text input that acts as its own binding source. The constructor
 * points DataContext at itself, and each setter raises PropertyChanged so bindings to
 * BackgroundText and TextSize update.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// GraphicsTextInputTB.xaml 的交互逻辑
    /// </summary>
    public partial class GraphicsTextInputTB : TextBox, INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;

		private string _backgroundText= "请输入文字";
		public string BackgroundText
		{
            // The event is raised on every assignment, even when the new value equals the old one.
            set
            {
                _backgroundText = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BackgroundText"));
                }
            }
            get { return _backgroundText; }
        }

        private double _textSize = 0;
        public double TextSize
        {
            set
            {
                _textSize = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TextSize"));
                }
            }
            get { return _textSize; }
        }
        public GraphicsTextInputTB()
        {
            this.InitializeComponent();
            // Bindings that rely on the inherited DataContext now resolve against this control's
            // own properties.
            this.DataContext = this;
        }
    }
}
