/*
 * Keeps one shared, lazily created window that shows a time and a price beside a point; callers
 * get it through GetInstance, fill it with SetValue, then move, show or hide it with the other
 * methods.
 */
using System.Windows;

namespace Weldalio.DrawLineTool.UIControl
{
    /// <summary>
    /// AnchorPointValueWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AnchorPointValueWindow : Window
    {
        private static AnchorPointValueWindow _instance;
        private AnchorPointValueWindow()
        {
            InitializeComponent();
        }

        public static AnchorPointValueWindow GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AnchorPointValueWindow();
            }
            return _instance;
        }

        public void SetValue(string time, string price)
        {
            _instance.TimeValueTBK.Text = time;
            _instance.PriceValueTBK.Text = price;
        }

        public void ShowPointValueWindow(double left, double top)
        {
            // Places the window 10 pixels right of the given position and shows it only while
            // hidden, so repeated calls just move it.
            _instance.Left = left + 10;
            _instance.Top = top;
            if (!_instance.IsVisible)
            {
                _instance.Show();
            }
        }

        public void HidePointValueWindow()
        {
            if (_instance != null && _instance.IsVisible)
            {
                _instance.Hide();
            }
        }
    }
}
