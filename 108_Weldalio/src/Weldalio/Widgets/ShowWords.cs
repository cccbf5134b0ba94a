/*
 * Builds one horizontal row for a financial indicator. On the left is a fixed-width bordered label
 * showing the module name. On the right is a wrapping text block whose sentence is chosen by the
 * module string, filled in from the value and coloured according to Is_red. Width changes reach
 * the rows through a static event shared by every instance: Trigger stores the width and calls the
 * handler of each loaded panel, so all rows resize together. Construct with module, properties and
 * value, then call CreatePanel, and call Trigger whenever the available width changes.
 */
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    class ShowWords
    {
        string _module;
        string _properties, _value;
        /// <summary>
        /// ToString is called on each argument at once, so a null argument throws here instead of
        /// during panel creation.
        /// </summary>
        public ShowWords(object module, object properties, object value)
        {
            _module = module.ToString();
            _properties = properties.ToString();
            _value = value.ToString();
        }
        /// <summary>
        /// Only properties text exactly equal to "财务亮点" selects the rise brush and the favourable
        /// sentence; any other text takes the fall brush and the unfavourable wording.
        /// </summary>
        public bool Is_red => _properties == "财务亮点";
        delegate void WidthChanged(double width);
        /// <summary>
        /// Static, so one invocation list serves every ShowWords instance and every panel they
        /// create.
        /// </summary>
        static event WidthChanged OnWidthChanged;
        /// <summary>
        /// The last width sent, applied again when a panel is loaded, since an unloaded panel
        /// misses the changes.
        /// </summary>
        static double? _lastWidth;
        public static void Trigger(double width)
        {
            _lastWidth = width;
            OnWidthChanged?.Invoke(width);
        }
        public StackPanel CreatePanel(double width)
        {
            // The row height of 40 equals the text block's MaxHeight, so text taller than that is
            // cut with a word ellipsis instead of growing the row.
            var panel = new StackPanel() { Orientation = Orientation.Horizontal, Height = 40, Margin = new Thickness(0, 2, 0, 0) };
            var border = new Hevoborder(VerticalAlignment.Center) { Width = 60, Margin = new Thickness(4, 4, 4, 0) };
            border.SetValue(BorderExtension.BorderBrushKeyProperty, Is_red ? BrushKeys.DataRise : BrushKeys.DataFall);
            border.Text = _module.GetCurrentLanguageText();
            border.SetForegroundKey(Is_red ? BrushKeys.DataRise : BrushKeys.DataFall);
            // The text block gets the row width minus the label's 60 width and its 4 + 4 side
            // margins; width 300 gives 232, and any width under 68 clamps to 0.
            var rightblock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap, TextTrimming= TextTrimming.WordEllipsis, MaxHeight = 40, Width = Math.Max(0, width - border.Width - border.Margin.Left - border.Margin.Right) };
            // The handler is on the static event only while the panel is loaded; Trigger resizes
            // all loaded panels together.
            WidthChanged width_handler = new_width => rightblock.Width = Math.Max(0, new_width - border.Width - border.Margin.Left - border.Margin.Right);
            // Removing before adding keeps a single registration when Loaded fires more than once,
            // so one Trigger never resizes the same block twice.
            panel.Loaded += (sender, e) => { OnWidthChanged -= width_handler; OnWidthChanged += width_handler; if (_lastWidth.HasValue) width_handler(_lastWidth.Value); };
            panel.Unloaded += (sender, e) => OnWidthChanged -= width_handler;
            // Once the text wraps to more than 20 pixels in height, the label moves to the top so
            // it lines up with the first line.
            rightblock.SizeChanged += (sender, e) =>
              border.VerticalAlignment = e.NewSize.Height > 20 ? VerticalAlignment.Top : VerticalAlignment.Center;
            TextBlockExtension.SetFontSizeKey(rightblock, FontKeys.Smaller);
            // A module string that matches no case leaves the text block empty, and only the label
            // is shown.
            switch (_module)
            {
                case "ROE":
                    var roe = Convert.ToDouble(_value).ToString("F2") + "%";
                    if (Is_red)
                        Addinline(rightblock, BrushKeys.DataRise, 1, "净资产收益率ttm达到", roe, "，公司经营效益较好");
                    else
                        Addinline(rightblock, BrushKeys.DataFall, 1, "净资产收益率ttm为", roe, "，公司经营效益较差");
                    break;
                case "业绩":
                    if (Is_red)
                    {
                        var profitGrowth = Convert.ToDouble(_value).ToString("F2") + "%";
                        Addinline(rightblock, BrushKeys.DataRise, 1, "扣非净利润同比增长", profitGrowth, "，企业盈利能力强");
                    }
                    else
                    {
                        // The unfavourable branch shows an amount formatted by get_volume with the
                        // yuan suffix, whereas the favourable branch shows a percentage.
                        var profit = Convert.ToDouble(_value);
                        Addinline(rightblock, BrushKeys.DataFall, 1, "扣非净利润为", FieldTextConverter.get_volume(profit, 1), "元，企业盈利能力不佳");
                    }
                    break;
                case "营收":
                    var revenueChange = Convert.ToDouble(_value).ToString("F2") + "%";
                    if (Is_red)
                        Addinline(rightblock, BrushKeys.DataRise, 1, "营业收入同比增长", revenueChange, "，企业在市场中扩张能力强");
                    else
                        Addinline(rightblock, BrushKeys.DataFall, 1, "营业收入下降", revenueChange, "，企业发展态势不佳");
                    break;
                case "毛利率":
                    if (Is_red)
                        Addinline(rightblock, "毛利率持续增高，企业获利能力强");
                    else
                        Addinline(rightblock, "毛利率持续提升，存货周转率却持续下降，有点异常");
                    break;
                case "审计意见":
                    // Any opinion text not listed here matches no case and leaves the text block
                    // empty.
                    switch (_value)
                    {
                        case "带强调事项段的无保留意见":
                            Addinline(rightblock, "带强调事项段的无保留意见");
                            break;
                        case "保留意见":
                            Addinline(rightblock, "保留意见，财报有风险");
                            break;
                        case "无法表示意见":
                            Addinline(rightblock, "无法表示意见，财报有风险");
                            break;
                        case "否定意见":
                            Addinline(rightblock, "否定意见，危险");
                            break;
                    }
                    break;
                case "存贷双高":
                    Addinline(rightblock, "公司货币资金和有息负债都很多");
                    break;
                case "净现背离":
                    Addinline(rightblock, "公司账上有利润却看不到经营性现金流流入");
                    break;
                case "应收":
                    var receivableDays = Convert.ToDouble(_value).ToString("F2");
                    if (Is_red)
                        Addinline(rightblock, BrushKeys.DataRise, 1, "应收账款周转天数", receivableDays, "天，坏账风险低");
                    else
                        Addinline(rightblock, BrushKeys.DataFall, 1, "应收账款周转天数", receivableDays, "天，坏账风险高");
                    break;
                case "存货周转":
                    var inventoryDays = Convert.ToDouble(_value).ToString("F2");
                    if (Is_red)
                        Addinline(rightblock, BrushKeys.DataRise, 1, "存货周转天数", inventoryDays, "天，存货变现速度快");
                    else
                        Addinline(rightblock, BrushKeys.DataFall, 1, "存货周转天数", inventoryDays, "天，有库存量过高的风险");
                    break;
                case "负债":
                    var debtRatio = Convert.ToDouble(_value).ToString("F2") + "%";
                    if (Is_red)
                        Addinline(rightblock, BrushKeys.DataRise, 1, "资产负债率为", debtRatio, "，债务偿付压力小");
                    else
                        Addinline(rightblock, BrushKeys.DataFall, 1, "有息负债占总资产达到", debtRatio, "，存量债务高，偿付压力大");
                    break;
                case "商誉":
                    var goodwillRatio = Convert.ToDouble(_value).ToString("F2") + "%";
                    Addinline(rightblock, BrushKeys.DataFall, 1, "商誉占所有者权益比例为", goodwillRatio, "，一旦减值，将对业绩产生影响");
                    break;
            }
                // Adding the label first places it on the left of the horizontal row.
                panel.Children.Add(border);
            panel.Children.Add(rightblock);
            return panel;
        }
        /// <summary>
        /// Builds the sentence as a run for each string, giving the run at index the brush_key
        /// colour and every other run C2; every call in this class passes 1, which highlights the
        /// middle value, such as "45.00%" between its prefix and suffix.
        /// </summary>
        void Addinline(TextBlock rightblock, string brush_key, int index, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                var run = new Run(values[i].GetCurrentLanguageText());
                if (i == index)
                    run.SetValue(RunExtension.ForegroundKeyProperty, brush_key);
                else
                    run.SetValue(RunExtension.ForegroundKeyProperty, BrushKeys.C2);
                rightblock.Inlines.Add(run);
            }
        }
        /// <summary>
        /// Used for fixed sentences with nothing to highlight: the whole text takes the single C2
        /// colour and sets Text instead of adding runs.
        /// </summary>
        void Addinline(TextBlock rightblock, string value)
        {
            rightblock.Text = value.GetCurrentLanguageText();
            rightblock.SetValue(TextBlockExtension.ForegroundKeyProperty, BrushKeys.C2);
        }
    }
}
