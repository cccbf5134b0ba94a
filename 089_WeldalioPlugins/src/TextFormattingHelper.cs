/*
 * Lays out one text string as WPF FormattedText and, by default, first picks the largest font size
 * between MinFontSize and MaxFontSize that fits a given width and height. GetFormattedText caches
 * the result and rebuilds it only when the available size or the text differs from the last call.
 * CreateFormattedText rebuilds unconditionally and stores its result in the same cache. Text
 * passes through the theme's current-language lookup before layout and again during measuring.
 * Font, colour, direction and size bounds are public properties read at build time, so changes to
 * them take effect only on the next rebuild.
 */
using Weldalio.UI;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace Weldalio.Plugins;
/// <summary>
/// 文本自动格式化辅助器
/// </summary>
public class TextFormattingHelper
{

    /// <summary>
    /// 文本排版
    /// </summary>
    private FormattedText? _formattedText = null;

    #region  缩放字体参数
    /// <summary>
    /// 最小字体大小  
    /// </summary>
    public double MinFontSize { get; set; } = 6;//字体最小尺寸    
    /// <summary>
    /// Bounds for the font-size search. FontSize holds the result of the last fit, or keeps its own
    /// value when fitting is turned off.
    /// </summary>
    public double MaxFontSize { get; set; } = 30;//字体最大尺寸
    public double FontSize { get; set; } = 12;//字体当前尺寸
    #endregion
    /// <summary>
    /// 宽度
    /// </summary>
    public double MaxTextWidth { get; set; } = double.PositiveInfinity;//文本框的布局宽度

    /// <summary>
    /// 高度
    /// </summary>
    public double MaxTextHeight { get; set; } = double.PositiveInfinity;

    /// <summary>
    /// 默认字体
    /// </summary>
    public Typeface Typeface { get; set; } = new Typeface(new FontFamily("微软雅黑"), FontStyles.Normal,
                    FontWeights.Normal, FontStretches.Normal);
    /// <summary>
    /// 绘制颜色
    /// </summary>
    public Brush Foreground { get; set; } = Theme.Brushes["Brush.Gray9"];

    /// <summary>
    /// 文本方向
    /// </summary>
    public FlowDirection FlowDirection { get; set; }

    /// <summary>
    /// 文本内容
    /// </summary>
    public string Text { get; set; } 

    //默认情况下自动缩放
    /// <summary>
    /// 获取文本排版，如果文本发生了改变那么重新排版
    /// </summary>
    /// <param name="text">源字符串</param>
    /// <param name="availableWidth">控件绘制的最大宽度</param>
    /// <param name="availableHeight">控件绘制的最大高度</param>
    /// <returns></returns>
    public FormattedText GetFormattedText(string text,double availableWidth, double availableHeight, bool autoAdjust = true)
    {
    
        // The cache is reused only when width, height and text all match the last call; changing
        // only Typeface, Foreground or the font bounds does not trigger a rebuild.
        if (_formattedText == null || (MaxTextWidth != availableWidth || MaxTextHeight != availableHeight || text != Text))
        {
            Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(text, useJupName: true);
            MaxTextWidth = availableWidth;
            MaxTextHeight = availableHeight;
            _formattedText = this.CreateFormattedText(autoAdjust);
        }
        return _formattedText;
    }
    public FormattedText? GetFormattedText()
    {
        return _formattedText;
    }

    /// <summary>
    /// 创建FormattedText
    /// </summary>
    /// <returns></returns>
    public FormattedText CreateFormattedText(bool autoAdjust)
    {
        if (autoAdjust)
        {
            FontSize = AdjustFontSizeToFit(MaxTextWidth, MaxTextHeight);
        }
        // Pixels per DIP come from the main window's DPI, or default to 1.0 when there is no main
        // window.
        FormattedText tempFormattedText = new FormattedText(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Text, useJupName: true), 
                System.Globalization.CultureInfo.CurrentCulture, FlowDirection, Typeface, FontSize, Foreground, 
                pixelsPerDip: System.Windows.Application.Current.MainWindow is Window mainWindow ? VisualTreeHelper.GetDpi(mainWindow).PixelsPerDip : 1.0);

        // A size of zero or less leaves the layout unconstrained in that direction.
        if (MaxTextWidth > 0)
            tempFormattedText.MaxTextWidth = MaxTextWidth;

        if (MaxTextHeight > 0)
            tempFormattedText.MaxTextHeight = MaxTextHeight;

        this._formattedText = tempFormattedText;

        return tempFormattedText;
    }

    /// <summary>
    /// 自动调整文字字体
    /// </summary>
    /// <param name="availableWidth"></param>
    /// <param name="availableHeight"></param>
    private double AdjustFontSizeToFit(double availableWidth, double availableHeight)
    {
        // 尝试不同的字体大小，找到一个适合的FontSize
        
        // 初始字体大小
        double bestFontSize  = MinFontSize;

        // 二分法调整字体大小
        double minFontSize = MinFontSize;
        double maxFontSize = MaxFontSize;

        // Without a main window there is no DPI to measure with, so the unmeasured midpoint of the
        // bounds is returned: 18 with the defaults 6 and 30.
        if (Application.Current.MainWindow == null) return (minFontSize + maxFontSize) / 2;

        // Binary search in 0.5-point steps. With bounds 6 and 30 and text that fits up to 20
        // points: 18 fits, giving a range of 18.5 to 30; 24.25 fails, giving 18.5 to 23.75; 21.125
        // fails, giving 18.5 to 20.625; 19.5625 fits, giving 20.0625 to 20.625; 20.34375 fails, so
        // the upper bound drops below the lower one and 19.5625 is returned.
        while (minFontSize <= maxFontSize)
        {
            double midFontSize = (minFontSize + maxFontSize) / 2;
            FormattedText tempFormattedText = new FormattedText(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Text, useJupName: true),
                System.Globalization.CultureInfo.CurrentCulture, FlowDirection, Typeface, midFontSize, Foreground, 
                pixelsPerDip: VisualTreeHelper.GetDpi(System.Windows.Application.Current.MainWindow).PixelsPerDip);

            // Both width and height must fit; if no size fits, bestFontSize stays at MinFontSize
            // rather than MaxFontSize.
            if (tempFormattedText.Width <= availableWidth && tempFormattedText.Height <= availableHeight)
            {
                // 适合的最大字体大小
                bestFontSize = midFontSize;

                // 尝试更大的字体
                minFontSize = midFontSize + 0.5;
            }
            else
            {
                // 尝试更小的字体
                maxFontSize = midFontSize - 0.5;
            }
        }
        return bestFontSize;
    }
}
