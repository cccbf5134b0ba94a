/*
 * Code-behind for one value tile. Today's and yesterday's values are string dependency properties
 * that the XAML can bind to. The title text, today's value colour and the panel background are
 * write-only properties that pass resource keys on to named elements.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Limitlabel.xaml 的交互逻辑
    /// </summary>
    public partial class Limitlabel : UserControl
    {
        public Limitlabel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty TodayDataProperty = DependencyProperty.Register("TodayDataProperty", typeof(string), typeof(Limitlabel));

        public string TodayData
        {
            get { return (string)GetValue(TodayDataProperty); }
            set { SetValue(TodayDataProperty, value); }
        }

        /// <summary>
        /// Write-only: passes the value to BoardTitleTextBlock as a text key instead of storing it.
        /// </summary>
        public string BoardTitle
        {
            set { BoardTitleTextBlock.SetTextKey(value); }
        }

        public static readonly DependencyProperty YesterdayDataProperty = DependencyProperty.Register("YesterdayDataProperty", typeof(string), typeof(Limitlabel));
        public string YesterdayData
        {
            get { return (string)GetValue(YesterdayDataProperty); }
            set { SetValue(YesterdayDataProperty, value); }
        }

        public string TodayDataColor
        {
            set { TodayDataConfig.SetForegroundKey(value); }
        }

        public string BoardBrushKey
        {
            set { BoardPanel.SetBackgroundKey(value); }
        }
    }
}
