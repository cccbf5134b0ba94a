/*
 * Hosts a single word-cloud visual inside a WPF panel and forwards sizing and redraw calls to it.
 * The constructor switches text to display formatting with aliased rendering and adds one
 * WordCloudSeries. ResizeTitle must run before ReplotTitle, because the redraw uses the size set
 * there.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets.NewWordCloudImage
{
    /// <summary>
    /// 一个包含系列的容器视图。
    /// </summary>
    internal class DrawingWordCloudBoard : Panel
    {
        public List<DrawingVisual> _series { get; set; } =
     new List<DrawingVisual>();



        public DrawingWordCloudBoard()

        {
            // 像素字体平滑模式
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            // 开启 Aliased 的文本渲染，WPF 官方文档明确写了的，只有配合上面的模式，才会真的没有 ClearType 效果产生的抗锯齿的像素
            // https://docs.microsoft.com/zh-cn/dotnet/framework/wpf/advanced/optimizing-performance-controls#rendering-text-with-no-antialiasing
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);

            AddSeries(new WordCloudSeries());

        }




        /// <summary>
        /// Registering the visual as both a visual and a logical child lets WPF render the series
        /// and treat it as part of the panel's tree. The list is what GetVisualChild reads.
        /// </summary>
        private void AddSeries(DrawingVisual visual)
        {

            AddVisualChild(visual);
            AddLogicalChild(visual);
           

            _series.Add(visual);
        }

        #region 渲染视图


        /// <summary>
        /// Fixed at one to match the single series that the constructor adds.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0 && index < 1)
            {
                return _series[index];
            }

            return null;
        }
        #endregion


        public void ReplotTitle(List<TagData> items)
        {
            (_series[0] as WordCloudSeries).Replot(items);
        }
        public void ResizeTitle(System.Drawing.Size size)
        {
            (_series[0] as WordCloudSeries).Resize(size);
        }
    }


    /// <summary>
    /// A word and its weight. The series sizes each word from the base-10 log of its weight.
    /// </summary>
    public class TagData
    {
        public string Tag;

        public double Weight;

        public TagData(string Tag, double Weight)
        {
            this.Tag = Tag;
            this.Weight = Weight;
        }
    }


}
