using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 百分比线
    /// </summary>
    public class PercentageLine: MultiScaleLineBase
    {
        /// <summary>
        /// 是否可以向左延长
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否可以向右延长
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// 画线属性应用于新线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线的颜色
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 画线厚度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 显价显量的开关
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
        /// <summary>
        /// Rebuilds the scale list from the shared percentage-line default template. Clearing first
        /// means repeated calls replace the entries rather than adding duplicates.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            foreach (LinePropertyConfig config in NewLinePropertyManger.DrawlineDefaultProperty.PercentageLine.LinePropertyConfigs)
            {
                // Each entry is a new object, so later edits to this line's scales leave the
                // template's entries untouched. Content is not copied for this tool.
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 三角形
    /// </summary>
    public class Triangle
    {
        /// <summary>
        /// 边框虚实线类型
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 画线属性应用于新线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条颜色
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 线条厚度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条不透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景不透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;

        /// <summary>
        /// 显价显量的开关
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
    }

    /// <summary>
    /// 多空盈亏线线model
    /// </summary>
    public class BullProfitLossLine: MultiScaleLineBase
    {
        /// <summary>
        /// 边框虚实线类型
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 是否可以向左延长
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否可以向右延长
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// 画线属性应用于新线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线的颜色
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 画线厚度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 启用百分比
        /// </summary>
        public bool IsPercentageMode { get; set; } = false;

        /// <summary>
        /// 显价显量的开关
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
        /// <summary>
        /// Rebuilds the scale list from the shared bull profit/loss template. Clearing first means
        /// repeated calls replace the entries rather than adding to them.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            foreach (LinePropertyConfig config in NewLinePropertyManger.DrawlineDefaultProperty.BullProfitLoss.LinePropertyConfigs)
            {
                // New objects keep this line's scales apart from the template. Unlike the
                // percentage line, Content is copied as well.
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity,
                    Content = config.Content,
                });
            }
        }
    }


    /// <summary>
    /// 空头盈亏线线model
    /// </summary>
    public class BearProfitLossLine: MultiScaleLineBase
    {
        /// <summary>
        /// 边框虚实线类型
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 是否可以向左延长
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否可以向右延长
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// 画线属性应用于新线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线的颜色
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 画线厚度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线的透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 启用百分比
        /// </summary>
        public bool IsPercentageMode { get; set; } = false;

        /// <summary>
        /// 显价显量的开关
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
        /// <summary>
        /// Rebuilds the scale list from the shared bear profit/loss template. Clearing first means
        /// repeated calls replace the entries rather than adding to them.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            foreach (LinePropertyConfig config in NewLinePropertyManger.DrawlineDefaultProperty.BearProfitLoss.LinePropertyConfigs)
            {
                // New objects keep this line's scales apart from the template. Content is copied
                // together with the other scale fields.
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = config.Index,
                    IsChecked = config.IsChecked,
                    Scale = config.Scale,
                    Brushkey = config.Brushkey,
                    Opacity = config.Opacity,
                    Content = config.Content,
                });
            }
        }
    }

    /// <summary>
    /// 旗形通道线
    /// </summary>
    public class FlagChannelLine
    {
        /// <summary>
        /// 边框虚实线类型
        /// </summary>
        public int DashLineType { get; set; }

        /// <summary>
        /// 画线属性应用于新线
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条颜色
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 线条厚度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条不透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景不透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;

        /// <summary>
        /// 显价显量的开关
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
    }
}
