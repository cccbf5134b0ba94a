/*
 * Shows a picture for one option strategy, loaded from a PNG file chosen by theme and strategy
 * name. Setting StrategyName triggers the load, and failures are logged instead of thrown.
 */
using System.IO;
using Weldalio.UI;
using System;
using Weldalio.Util;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// OptionStrategyInfoPop.xaml 的交互逻辑
    /// </summary>
    public partial class OptionStrategyInfoPop 
    {

        private string _themeColor = "Dark";
        private string _strategyName = "";

        public string StrategyName
        {
            get { return _strategyName; }
            set {
                _strategyName = value;
                UpdateImageSource();

            }
        }

        /// <summary>
        /// The images live under res\OptionStrategy next to the application's base directory.
        /// </summary>
        private readonly string _basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"res\OptionStrategy");

        /// <summary>
        /// Changing this value does not reload the image, so set it before StrategyName.
        /// </summary>
        public string ThemeColor
        {
            get { return _themeColor; }
            set
            {
                _themeColor = value;
            }
        }

        public OptionStrategyInfoPop()
        {
            InitializeComponent();

            // The light theme uses the "White" image folder, and every other theme keeps "Dark".
            if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
            {
                _themeColor = "White";
            }
        }

        private void UpdateImageSource()
        {
            try
            {
                if (string.IsNullOrEmpty(_strategyName))
                {
                    // An empty or null name leaves the current image unchanged.
                    return;
                }

                // For example, the light theme and a strategy named X give
                // <base>\res\OptionStrategy\White\X.png.
                string imagepath = _basePath + "\\" + _themeColor + "\\" + _strategyName + ".png";

                OptionStrategyImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imagepath));
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionStrategyInfoPop.UpdateImageSource");
            }

        }
    }
}
