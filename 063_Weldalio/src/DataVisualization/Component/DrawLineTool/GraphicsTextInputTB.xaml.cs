/*
 * Text box that serves as its own binding source, so its XAML can show a placeholder text and size
 * through the BackgroundText and TextSize properties, with change notification through
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// GraphicsTextInputTB.xaml 的交互逻辑
    /// </summary>
    public partial class GraphicsTextInputTB : TextBox, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private String _backgroundText = "请输入文字";
        private double _textSize;

        public GraphicsTextInputTB()
        {
            InitializeComponent();
            // Setting DataContext to the control itself lets the XAML bind directly to
            // BackgroundText and TextSize.
            this.DataContext = this;
        }

        public string BackgroundText
        {
            set
            {
                this._backgroundText = value;
                // The event is raised on every set, even when the new value equals the old one.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BackgroundText"));
                }
            }

            get { return _backgroundText; }
        }

        public double TextSize
        {
            set
            {
                this._textSize = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TextSize"));
                }
            }

            get { return _textSize; }
        }
    }
}
