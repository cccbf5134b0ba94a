/*
 * A card showing a board's title, today's value and yesterday's value. TodayData and YesterdayData
 * are dependency properties, so they can be bound. BoardTitle, TodayDataColor and BoardBrushKey
 * are plain properties. Each one stores its value in a field and passes it to a named element as a
 * theme key: a text key for the title, a foreground key for today's value and a background key for
 * the panel.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public partial class Limitlabel : UserControl
    {
        string _boardTitle;
        string _todayDataColor;
        string _boardBrushKey;

        /// <summary>
        /// Stored in the dependency property system, so assigning it notifies bindings; no default
        /// value is registered.
        /// </summary>
        public static readonly DependencyProperty TodayDataProperty =
        DependencyProperty.Register("TodayData", typeof(string), typeof(Limitlabel));
        public string TodayData
        {
            get { return (string)GetValue(TodayDataProperty); }
            set { SetValue(TodayDataProperty, value); }
        }

        public string BoardTitle
        {
            get { return _boardTitle; }
            set
            {
                _boardTitle = value;
                // The value is used as a text key, so the shown text is what the key resolves to.
                TextBlockExtension.SetTextKey(BoardTitleTextBlock, value);
            }
        }

        public static readonly DependencyProperty YesterdayDataProperty =
        DependencyProperty.Register("YesterdayData", typeof(string), typeof(Limitlabel));
        public string YesterdayData
        {
            get { return (string)GetValue(YesterdayDataProperty); }
            set { SetValue(YesterdayDataProperty, value); }
        }

        public string TodayDataColor
        {
            get { return _todayDataColor; }
            set
            {
                _todayDataColor = value;
                // The value is a brush key, for example "Brush.C3", and it is applied as the
                // foreground of the TodayDataConfig element.
                TextBlockExtension.SetForegroundKey(TodayDataConfig, value);
            }
        }

        public string BoardBrushKey
        {
            get { return _boardBrushKey; }
            set
            {
                _boardBrushKey = value;
                // The value is a brush key applied as the background of BoardPanel.
                BorderExtension.SetBackgroundKey(BoardPanel, value);
            }
        }

        public Limitlabel()
        {
            this.InitializeComponent();
        }
    }
}
