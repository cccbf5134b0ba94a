/*
 * Builds two kinds of financial display. FinanceBoard is a three-column grid with one row per
 * entry of list. Most rows pair a translated gray label in column 1 with an empty, right-aligned
 * value text block in column 2, whose Tag holds the matching Taglist key. The four rows named in
 * Indexes become section headers, each with a red bar in column 0 and a text block ending in a Run
 * kept in Runs. ShowWords turns a module, property and value triple into a horizontal panel with a
 * coloured badge and a sentence, and all loaded panels resize together through one static width
 * event.
 */
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.Plugin;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PrefabComponent.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Rows are placed by list index, so list, Taglist and the hard-coded row count must stay the
    /// same length (27 each) and in the same order; LanguageChanged later retranslates the text
    /// blocks in column 1.
    /// </summary>
    public class FinanceBoard : Grid, ILanguageChangedInterface
    {
        /// <summary>
        /// Labels for column 1, also used as translation keys; position i is row i. Entries must
        /// stay distinct, because rows are placed with list.IndexOf, which returns the first match.
        /// </summary>
        private readonly List<string> list = new List<string>() {"指标来源","市盈率(TTM)","市净率","每股收益","每股净资产","毛利率","净利率","净资产收益率","资产负债率", 
                                                                 "商誉净资产比","质押总股本比", "利润表", "营业总收入", "营业收入同比", "净利润", "净利润同比", "扣非净利润", "扣非净利润同比", "资产负债表", "商誉","资产总计", "负债合计", "股东权益合计",
                                                                 "现金流量表", "经营现金流量净额", "投资现金流量净额", "筹资现金流净额"}; // 使用List存储字符串数组
        /// <summary>
        /// Tag values for the value text blocks, aligned by index with list; for example, index 13
        /// pairs the 营业收入同比 label with the 营业收入增长率 tag. The header positions are never read from
        /// this list.
        /// </summary>
        private readonly List<string> Taglist = new List<string>() {"指标来源","TTM市盈率","市净率","每股收益","每股净资产","毛利率","净利率","净资产收益率","资产负债率","商誉净资产比","质押总股本比", "利润表","营业总收入",
                                                                    "营业收入增长率","净利润", "净利润增长率", "扣非净利润", "扣非净利同比", "资产负债表","商誉", "资产总计", "负债合计", "股东权益合计", "现金流量表", "经营现金流量净额", "投资现金流量净额", "筹资现金流净额"};
        /// <summary>
        /// One Run per header row, in header order: Runs[0] belongs to row 0, Runs[1] to row 11,
        /// Runs[2] to row 18 and Runs[3] to row 23. Each starts empty and sits after the '-'
        /// separator.
        /// </summary>
        public List<Run> Runs { get; set; } = new List<Run>();

        /// <summary>
        /// Rows 0, 11, 18 and 23 are the header positions in list; the constructor, the cyan
        /// colouring and LanguageChanged all read these four numbers.
        /// </summary>
        public int[] Indexes { get;} = new int[] {0,11,18,23 }; // 研报rect的index

        public FinanceBoard() {
            this.SetBackgroundKey(BrushKeys.Transparent);

            // Adds 27 auto-height rows, one per list entry; if list grows, this count must grow
            // too, or WPF puts the extra children into the last row, where they overlap.
            Helpers.LoopAction(27, () =>
            {
                RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });

            // Column 0 holds the header bars, column 1 takes the remaining width for labels, and
            // column 2 sizes to the value text.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            for (int i = 0; i < list.Count; i++)
            {
                string item = list[i];

                // Header positions take the else branch; every other index becomes a label and
                // value pair.
                if (!Indexes.Contains(i))
                {
                    TextBlock textlock = new TextBlock()
                    {
                        Text = Theme.Languages.GetCurrentLanguageText(item, false, false),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0,2,0,2)
                    };
                    textlock.SetForegroundKey(BrushKeys.Gray8);
                    textlock.SetFontSizeKey(FontKeys.Smaller);
                    this.AddChild(textlock, 1, list.IndexOf(item));

                    TextBlock textlock2 = new TextBlock()
                    {
                        Tag = Taglist[i],
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(0,2,4,2)
                    };
                    // Only the first section (indexes 1 to 10) and the balance sheet section (19
                    // to 22) get cyan values; indexes 12 to 17 and 24 to 26 keep the default
                    // foreground.
                    if ((i > Indexes[0] && i < Indexes[1]) || (i > Indexes[2] && i < Indexes[3]))
                    {
                        textlock2.SetForegroundKey(BrushKeys.Cyan6);
                    }
                    textlock2.SetFontSizeKey(FontKeys.Smaller);
                    this.AddChild(textlock2, 2, list.IndexOf(item));
                }
                else
                {
                    // A red bar three units wide in column 0 marks the start of a section.
                    Rectangle rectangle = new Rectangle()
                    {
                        Margin =new Thickness(6,4,6,4),
                        Width = 3,
                        
                    };
                    rectangle.SetResourceReference(Rectangle.FillProperty, BrushKeys.Red6);
                    this.AddChild(rectangle,0, list.IndexOf(item));

                    var inline_block = new TextBlock()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(0, 4, 0, 4)
                    };
                    inline_block.SetForegroundKey(BrushKeys.Gray9);
                    inline_block.SetFontSizeKey(FontKeys.Smaller);
                    // The title is added as a string, so it becomes a Run and the first inline,
                    // which LanguageChanged relies on; then come the '-' separator and the empty
                    // Run exposed through Runs.
                    inline_block.Inlines.Add(Theme.Languages.GetCurrentLanguageText(item, false, false));
                    inline_block.Inlines.Add("-");
                    Run run = new Run();
                    Runs.Add(run);
                    inline_block.Inlines.Add(run);
                    this.AddChild(inline_block, 1, 2, list.IndexOf(item));
                }
            }
        }

        /// <summary>
        /// Retranslates every text block in column 1, passing the text it now shows as the lookup
        /// key; value blocks in other columns are left alone.
        /// </summary>
        public void LanguageChanged(object sender, EventArgs e)
        {
            foreach (var item in Children)
            {
                if (item is TextBlock text && GetColumn(text) == 1)
                {
                    if (!Indexes.Contains(GetRow(text)))
                    {
                        text.Text = Theme.Languages.GetCurrentLanguageText(text.Text, false, false);
                    }
                    else
                    {
                        // Setting Text on a header block would discard the separator and the Run
                        // held in Runs, so only the title Run is replaced.
                        Run run = text.Inlines.First() as Run;

                        run.Text = Theme.Languages.GetCurrentLanguageText(run.Text, false, false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Holds one financial highlight or warning as three strings and renders it as a panel; each
    /// constructor argument is converted with ToString, so a null argument throws
    /// NullReferenceException.
    /// </summary>
    class ShowWords
    {
        private readonly string _module;
        private readonly string _properties;
        private readonly string _value;

        public ShowWords(object module, object properties, object value)
        {
            this._module = module.ToString();
            this._properties = properties.ToString();
            this._value = value.ToString();
        }
        /// <summary>
        /// True only when the property string is exactly 财务亮点; it then selects the rise brush for
        /// the badge and the value run, otherwise the fall brush.
        /// </summary>
        public bool Is_red
        {
            get
            {
                return this._properties == "财务亮点";
            }
        }

        private delegate void WidthChanged(double width);

        /// <summary>
        /// This event is static and shared by all instances; each panel adds a handler while it is
        /// loaded and removes it when unloaded.
        /// </summary>
        private static event WidthChanged OnWidthChanged;

        /// <summary>
        /// The last width sent, applied again when a panel is loaded, since an unloaded panel
        /// misses the changes.
        /// </summary>
        private static double? _lastWidth;

        /// <summary>
        /// Call this with the new available width; each loaded panel recomputes its text width from
        /// it.
        /// </summary>
        public static void Trigger(double width)
        {
            _lastWidth = width;
            OnWidthChanged?.Invoke(width);
        }

        /// <summary>
        /// Returns the raw strings plus Is_red, with no formatting or translation.
        /// </summary>
        public (string module, string properties, string value, bool Is_red) GetMcpData()
        {
            return (
            this._module,
            this._properties,
            this._value,
            this.Is_red);
        }
        public StackPanel CreatePanel(double width)
        {
            // Height is fixed at 40, the same as the text block's MaxHeight, so longer text is
            // trimmed with an ellipsis.
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, Height = 40, Margin = new Thickness(0, 2, 0, 0) };

            Hevoborder border = new Hevoborder(VerticalAlignment.Center) { Width = 60,Margin=new Thickness(4,4,4,0)};
            border.SetBorderBrushKey(Is_red ? BrushKeys.DataRise : BrushKeys.DataFall);
            border.Text = Theme.Languages.GetCurrentLanguageText(_module, false, false);
            border.SetForegroundKey(Is_red ? BrushKeys.DataRise:BrushKeys.DataFall);

            TextBlock rightblock = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap,TextTrimming = TextTrimming.CharacterEllipsis,MaxHeight=40};
            // The text gets what is left after the badge: for width 300 that is 300 - 60 - 4 - 4 =
            // 232. Math.Max keeps it at 0 below a width of 68, because WPF rejects a negative
            // Width.
            rightblock.Width = Math.Max(0,width - border.Width-border.Margin.Left-border.Margin.Right); 

            // The lambda captures this panel's own rightblock and border, so each panel has a
            // separate handler.
            WidthChanged width_handler = (double new_width) => { 
                rightblock.Width = Math.Max(0, new_width - border.Width - border.Margin.Left - border.Margin.Right); 
            };
            // Removing before adding leaves a single subscription when Loaded fires more than
            // once; the static event holds the handler, and through it the panel, until Unloaded
            // removes it.
            panel.Loaded += (object sender, RoutedEventArgs e) => { OnWidthChanged -= width_handler; OnWidthChanged += width_handler; if (_lastWidth.HasValue) width_handler(_lastWidth.Value); };
            panel.Unloaded += (object sender, RoutedEventArgs e) => { OnWidthChanged -= width_handler; };

            rightblock.SizeChanged += (object sender, SizeChangedEventArgs e)=> {
                // Above a height of 20 the badge is pinned to the top, otherwise it is centred
                // against the text.
                if(e.NewSize.Height > 20)
                {
                    border.VerticalAlignment= VerticalAlignment.Top;
                }
                else
                {
                    border.VerticalAlignment = VerticalAlignment.Center;
                }
            };

            rightblock.SetFontSizeKey(FontKeys.Smaller);
            switch (_module)
            {
                case "ROE":
                    // Two decimals plus a percent sign: a value of 8.5 shows as 8.50%.
                    var val = Convert.ToDouble(_value).ToString("F2") + "%";
                    if (Is_red)
                    {                        
                        Addinline(rightblock, BrushKeys.DataRise, 1, "净资产收益率ttm达到", val, "，公司经营效益较好");
                    }
                    else
                    {
                        Addinline(rightblock, BrushKeys.DataFall, 1, "净资产收益率ttm为", val, "，公司经营效益较差");
                    }
                    break;
                case "业绩":
                    if (Is_red)
                    {
                        var val1 = Convert.ToDouble(_value).ToString("F2") + "%";
                        Addinline(rightblock, BrushKeys.DataRise, 1, "扣非净利润同比增长", val1, "，企业盈利能力强");
                    }
                    else
                    {
                        var val2 = Convert.ToDouble(_value);
                        Addinline(rightblock, BrushKeys.DataFall, 1, "扣非净利润为", FieldTextConverter.get_volume(val2, 1), "元，企业盈利能力不佳");
                    }
                    break;
                case "营收":
                    var val3 = Convert.ToDouble(_value).ToString("F2") + "%";
                    if (Is_red)
                    {
                        Addinline(rightblock, BrushKeys.DataRise, 1, "营业收入同比增长", val3, "，企业在市场中扩张能力强");
                    }
                    else
                    {
                        Addinline(rightblock, BrushKeys.DataFall, 1, "营业收入下降", val3, "，企业发展态势不佳");
                    }
                    break;
                case "毛利率":
                    if (Is_red)
                    {
                        Addinline(rightblock, "毛利率持续增高，企业获利能力强");
                    }
                    else
                    {
                        Addinline(rightblock, "毛利率持续提升，存货周转率却持续下降，有点异常");
                    }
                    break;
                case "审计意见":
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
                    // Turnover days use two decimals and no percent sign; 45 shows as 45.00,
                    // followed by 天 from the suffix piece.
                    var val4 = Convert.ToDouble(_value).ToString("F2");
                    if (Is_red)
                    {
                        Addinline(rightblock, BrushKeys.DataRise, 1, "应收账款周转天数", val4, "天，坏账风险低");
                    }
                    else
                    {
                        Addinline(rightblock, BrushKeys.DataFall, 1, "应收账款周转天数", val4, "天，坏账风险高");
                    }
                    break;
                case "存货周转":
                    var val5 = Convert.ToDouble(_value).ToString("F2");
                    if (Is_red)
                    {                        
                        Addinline(rightblock, BrushKeys.DataRise, 1, "存货周转天数", val5, "天，存货变现速度快");
                    }
                    else
                    {
                        Addinline(rightblock, BrushKeys.DataFall, 1, "存货周转天数", val5, "天，有库存量过高的风险");
                    }
                    break;
                case "负债":
                    var val6 = Convert.ToDouble(_value).ToString("F2") +"%";
                    if (Is_red)
                    {
                        Addinline(rightblock, BrushKeys.DataRise, 1,"资产负债率为", val6,"，债务偿付压力小");
                    }
                    else
                    {
                        Addinline(rightblock, BrushKeys.DataFall, 1, "有息负债占总资产达到", val6, "，存量债务高，偿付压力大");
                    }
                    break;
                case "商誉":
                    var val7 = Convert.ToDouble(_value).ToString("F2") +"%";
                    // The value run always uses the fall brush here, whatever Is_red is; the badge
                    // still follows Is_red.
                    Addinline(rightblock, BrushKeys.DataFall, 1, "商誉占所有者权益比例为", val7, "，一旦减值，将对业绩产生影响");
                    break;
            }
            panel.Children.Add(border);
            panel.Children.Add(rightblock);
            return panel;
        }

        /// <summary>
        /// Appends each piece as its own translated Run; only the piece at position index gets
        /// brush_key, and the rest use C2. With index 1 and pieces (prefix, value, suffix), only
        /// the value is coloured, and the formatted number also goes through the translation
        /// lookup.
        /// </summary>
        private static void Addinline(TextBlock rightblock, string brush_key, int index, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                var value = values[i];
                var run = new Run(Theme.Languages.GetCurrentLanguageText(value, false, false));                
                if (i == index)
                {
                    run.SetForegroundKey(brush_key);
                }
                else
                {
                    run.SetForegroundKey(BrushKeys.C2);
                }
                rightblock.Inlines.Add(run);
            }
        }

        /// <summary>
        /// Setting Text replaces any existing inlines; the whole block is coloured with C2.
        /// </summary>
        private static void Addinline(TextBlock rightblock, string value)
        {
            rightblock.Text = Theme.Languages.GetCurrentLanguageText(value, false, false); 
            rightblock.SetForegroundKey(BrushKeys.C2);
        }
    }
}
