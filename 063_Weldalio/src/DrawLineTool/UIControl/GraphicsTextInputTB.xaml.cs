/*
 * A TextBox that serves as its own binding source, offering a placeholder text and a font size
 * that raise PropertyChanged whenever they are assigned.
 */
using Weldalio.Bratenor;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// GraphicsTextInputTB.xaml 的交互逻辑
    /// </summary>
    public partial class GraphicsTextInputTB : System.Windows.Controls.TextBox, INotifyPropertyChanged
    {
        public GraphicsTextInputTB()
        {
            InitializeComponent();

            // With the DataContext set to the control itself, bindings with no explicit source
            // resolve against BackgroundText and TextSize on this instance.
            this.DataContext = this;
        }

        /// <summary>
        /// Starts with a default prompt, so a placeholder exists before any caller sets one.
        /// </summary>
        private string _backgroundText = "请输入文字";
        /// <summary>
        /// 背景文字
        /// </summary>
        public string BackgroundText
        {
            set
            {
                _backgroundText = value;

                // Raised on every assignment, even an unchanged one; the name string must match
                // the property name or bound targets do not refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BackgroundText"));
            }
            get
            {
                return _backgroundText;
            }
        }

        private double _textSize;
        /// <summary>
        /// 输入字体大小
        /// </summary>
        public double TextSize
        {
            set
            {
                _textSize = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TextSize"));
            }
            get
            {
                return _textSize;
            }
        }


        /// <summary>
        /// 属性变化事件触发器
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged; 

    }
}
