/*
 * Holds the data a chart draws for one series: SeriesPointItem is one time-stamped point with its
 * values and optional colour, text and width, and SeriesListPoint is a named series with its line
 * type, colour, dash style and visibility plus an ordered list of those points. Many
 * SeriesListPoint properties apply only to certain drawing kinds, noted in the trailing comments.
 */
using System;
using System.Collections.Generic;
using Weldalio.Widgets;


namespace Weldalio.DataVisualization
{
    public class SeriesPointItem
    {
        public DateTime time;
        public List<double> ListData = new List<double>();
        public List<double> ListOtherData = new List<double>();

        public int width = 1;
        public string Color = "";
        public string Text = "";

        /// <summary>
        /// The given list is stored by reference, not copied: later changes to it show in the
        /// point, and passing null leaves ListData null.
        /// </summary>
        public SeriesPointItem(DateTime ti, List<double> list)
        {
            time = ti;
            ListData = list;
        }

        public SeriesPointItem(DateTime ti, List<double> list, string Co)
        {
            time = ti;
            ListData = list;
            Color = Co;
        }

        /// <summary>
        /// Text comes before colour here, the reverse of the field order; width defaults to 1.
        /// </summary>
        public SeriesPointItem(DateTime ti, List<double> list, string te, string Co, int wd = 1)
        {
            time = ti;
            ListData = list;
            Color = Co;
            Text = te;
            width = wd;
        }
    }

    public class SeriesListPoint
    {
        public string name;
        public LineType type;
        /// <summary>
        /// Defaults to a solid line.
        /// </summary>
        public System.Windows.Media.DashStyle CurrentDashStyle { get; set; } = System.Windows.Media.DashStyles.Solid;
        public System.Windows.Media.Color color;
        public Color_Schemes schemes;
        public int width = 1;
        public bool IsShow = true;

        //扩展
        public bool IsFullWidthHorizontalLine { get; set; }//buySellPoint
        public double TextHorizontalOffset { get; set; }//mytext
        public double TextVerticalOffset { get; set; }//mytext
        public int TextFontSize { get; set; }//mytext
        public HorizonalTextAlign TextAlign { get; set; } = HorizonalTextAlign.CENTER;//mytext
        public VerticalTextAlign VTextAlign { get; set; } = VerticalTextAlign.CENTER;//mytext
        public int CandleBodyFilled { get; set; } = 0;//candle, buysellpoint
        public int Expand { get; set; } = 0;//mytextextend, buysellpoint
        public double StraightPrice1HorizontalOffset { get; set; }//StraightLine
        public double StraightPrice2HorizontalOffset { get; set; }//StraightLine
        public double Slope { get; set; }//StraightLine
        public System.Windows.Media.Color GradientColor1 { get; set; }//gradientBar
        public System.Windows.Media.Color GradientColor2 { get; set; }//gradientBar
        public int GradientDirection { get; set; } = 0;//gradientBar
        public int YAxisRangeStyle { get; set; }//深色底部价格线出现的时机，-1：从不出现，0：跟随周期，1：30m及以上显示，2：日线及以上显示
        public string ImageSourceName { get; set; }//image
        public int CheckLastIndex { get; set; }//check

        //lwc扩展
        public double low = double.NaN;//uPointLine
        public double high = double.NaN;//uPointLine
        /// <summary>
        /// Each tuple pairs two points, used by the cross-line drawing.
        /// </summary>
        public List<Tuple<SeriesPointItem, SeriesPointItem>> CrossList = new List<Tuple<SeriesPointItem, SeriesPointItem>>();//crossline

        /// <summary>
        /// Starts empty.
        /// </summary>
        public List<SeriesPointItem> ListData = new List<SeriesPointItem>();
    }
}
