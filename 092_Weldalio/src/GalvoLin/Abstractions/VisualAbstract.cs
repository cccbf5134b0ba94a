/*
 * Types shared by chart visuals: screen sides an axis can sit on, a pen setting for axis cross
 * lines, and a chart that exposes its series and X and Y axis lists and raises SeriesChanged. A
 * second namespace adds the small or big chart size and title or blur template styles.
 */
using Drawing.Abstraction.Interface;
using System.Windows;

namespace GalvoLin.Abstractions
{
    public enum AxisPosition
    {
        /// <summary>
        /// Each value is a distinct single bit (1, 2, 4, 8), so positions can be combined with
        /// bitwise OR, for example Left | Top is 9.
        /// </summary>
        Left=0x01,
        Buttom=0x02,
        Right=0x04,
        Top=0x08

    }

    public interface IAxisVisualConfiguare
    {
        System.Windows.Media.Pen CrossPen { set; get; }
    }

    public interface IChartComponentizable
    {
        System.Collections.Generic.List<SeriesVisual> SeriesCollection { get; }

        System.Collections.Generic.List<AxisVisual> AxisYCollection { get; }

        System.Collections.Generic.List<AxisVisual> AxisXCollection { get; }

        event VisualChangedHandler SeriesChanged;
    }
}

namespace Weldalio.Common
{
    //大图小图模版模式
    public enum ChartSize
    {
        Small,
        Big
    }

    public enum TemplateStyle
    {
        Default,
        NoneTitle,  //无标题模式
        EnalbeBlurry //启用模糊模式
    }

    public interface ITemplateConfiguarable
    {
        TemplateStyle TemplateStyle { set; get; }

        ChartSize ChartSize { set; get; }
    }
}
