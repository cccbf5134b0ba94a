/*
 * Shows a fixed-size dialog, centred on screen and without maximise or minimise buttons, that
 * displays three explanatory images (trend marks, candle marks and mark rules) loaded from the
 * res/BSMark folder under the application base directory.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Jalsavan.Sdk;


namespace Weldalio.CompositeControl
{
    public partial class BSMarkIntroduceWindow : WeldalioWindow
    {
        public BSMarkIntroduceWindow() : base(false, false)
        {
            InitializeComponent();
            this.HideMaxAndMinBtn(); 
            this.SetTitleContent("成交点标注说明");
            // Size limits are applied first, and then resizing is switched off so the user cannot
            // change the window size afterwards.
            WeldalioWindowExtension.LimitWindowSize(this);
            this.ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Each image uses an absolute file URI built from the base directory, so these three
            // PNG files must be deployed beside the executable.
            this._imgTrendMark.Source = new BitmapImage(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res/BSMark/TrendMark.png")));
            this._imgCandleMark.Source = new BitmapImage(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res/BSMark/CandleMark.png")));
            this._imgMarkRules.Source = new BitmapImage(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res/BSMark/MarkRules.png")));

        }
    }
}
