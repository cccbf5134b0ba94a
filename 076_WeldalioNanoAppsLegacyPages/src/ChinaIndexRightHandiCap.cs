/*
 * Builds a calendar card showing the server date as a Gregorian month, a day number and a Chinese
 * lunisolar date, plus daily text, two lists and a trend line fetched as JSON from two HTTP
 * endpoints. CreateDefaultUi builds the visual tree and keeps its TextBlocks in fields.
 * RequestData later parses the responses and writes into those same fields through the dispatcher.
 * StartDataFeed fetches once straight away and starts a one-minute timer that refetches only while
 * the server hour is 0 or 8; StopDataFeed drops that timer. CircleText draws a single character on
 * a filled circle and heads both lists.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.DataModel;
using System.Text.Json;
using Weldalio.Sdk.Apm;
using System.Timers;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Widget whose labels start as "--" placeholders and are filled by RequestData. It must be
    /// constructed, which builds the labels, before StartDataFeed runs.
    /// </summary>
    internal class ChinaIndexRightHandiCap : Widget
    {
        /// <summary>
        /// Labels created in CreateDefaultUi and rewritten by RequestData. They are null until the
        /// constructor has run.
        /// </summary>
        private TextBlock global;
        private TextBlock dateCN;
        private TextBlock DateText;
        private TextBlock DailyText;
        private TextBlock somegoodthings;
        private TextBlock somebadthings;
        private TextBlock UpOrDownInfo;
        /// <summary>
        /// Refresh timer owned by this widget. StartDataFeed and StopDataFeed stop and discard it,
        /// so at most one of their timers is kept here.
        /// </summary>
        private System.Timers.Timer sub_timer;

        /// <summary>
        /// Returns an object whose "data" member holds "good.data", "bad.data" and "daily".
        /// </summary>
        private const string urlinter = "http://dailysign.example/java-extended-api/dailysign/todaydata";
        /// <summary>
        /// Returns an object whose "data" member is the trend text used for the colour choice.
        /// </summary>
        private const string urlUpOrDown = "http://dailysign.example/java-extended-api/dailysign/todaytrend";

        /// <summary>
        /// Ten stems, indexed by (year - 4) % 10 in GetChineseCalender.
        /// </summary>
        public readonly char[] YearArr1 = new char[] {'甲', '乙', '丙', '丁', '戊', '己', '庚', '辛', '壬', '癸'};
        //年地支
        public readonly char[] YearArr2 = new char[] {'子', '丑', '寅', '卯', '辰', '巳', '午', '未', '申', '酉', '戌', '亥'};
        //生肖
        public readonly char[] Zodiac = new char[] {'鼠', '牛', '虎', '兔', '龙', '蛇', '马', '羊', '猴', '鸡', '狗', '猪'};
        //农历月
        public readonly char[] ChineseMonth = new char[] {'无', '正', '二', '三', '四', '五', '六', '七', '八', '九', '十', '冬', '腊'};
        /// <summary>
        /// Prefix for the tens place of a lunar day, indexed by day / 10, with days 10 and 20
        /// adjusted by the caller.
        /// </summary>
        public readonly char[] Named = new char[] {'初', '十', '廿', '三'};
        /// <summary>
        /// Index 0 holds the character for ten, so a day divisible by ten ends with it.
        /// </summary>
        public readonly char[] ChineseNumer = new char[] {'十', '一', '二', '三', '四', '五', '六', '七', '八', '九'};

        /// <summary>
        /// Builds the whole UI at once so every label field exists before any data request writes
        /// to it.
        /// </summary>
        public ChinaIndexRightHandiCap(ViewableModule parent_module) : base(parent_module)
        {
            this.Child= CreateDefaultUi();
        }

        /// <summary>
        /// Always reports false, and any assigned value is discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns a bordered DockPanel whose children are all docked Top in insertion order.
        /// Because LastChildFill keeps its default, the bottom list strip takes any remaining
        /// height.
        /// </summary>
        public UIElement CreateDefaultUi()
        {
            Border b = new Border()
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
            };
            // Only the bottom edge is drawn (thickness 0,0,0,1), using the L2 brush key.
            BorderExtension.SetBorderBrushKey(b, BrushKeys.L2);

            DockPanel dock_panel = new DockPanel();
            DockPanelExtension.SetBackgroundKey(dock_panel, BrushKeys.F1);

            // The negative top margin pulls the right-aligned help icon 20 units up into the row
            // above, so it takes no full row of its own.
            Label help = new Label()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, -20, 8, 0),
                Content = new WeldalioIcon("DrawingGroup.About"),
            };
            TextBlock tip = new TextBlock
            {
                MaxWidth = 300,
                TextWrapping = TextWrapping.Wrap,
            };
            TextBlockExtension.SetTextKey(tip, "ChinaIndexRightHandiCap.TipGreat");
            help.ToolTip = tip;

            DockPanel line_panel_top = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin=new Thickness(8,8,0,0),
            };

            // The two 36-unit lines fade between the F1 background colour and L2, in opposite
            // directions, so they frame the lunar date text and blend into the background at their
            // outer ends.
            var line_left = new Line()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 36,
                Y2 = 0,
                StrokeThickness = 1,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Stroke = new LinearGradientBrush(
                    new GradientStopCollection()
                    {
                        new GradientStop(Theme.SolidColorBrushes[BrushKeys.F1].Color, 0),
                        new GradientStop(Theme.SolidColorBrushes[BrushKeys.L2].Color, 1),
                    })
                {
                    // Relative points run the gradient horizontally along the line.
                    StartPoint = new Point(0,0),
                    EndPoint=new Point(1,0)
                }
            };

            var line_right = new Line()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 36,
                Y2 = 0,
                StrokeThickness = 1,
                Margin = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Stroke = new LinearGradientBrush(
                    new GradientStopCollection()
                    {
                        new GradientStop(Theme.SolidColorBrushes[BrushKeys.L2].Color, 0),
                        new GradientStop(Theme.SolidColorBrushes[BrushKeys.F1].Color, 1),
                    })
                {
                    StartPoint = new Point(0,0),
                    EndPoint=new Point(1,0)
                }
            };

            // The Gregorian year and month, read from server time, not the local clock.
            global = new TextBlock()
            {
                Margin = new Thickness(0, 8, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = Theme.Languages.GetCurrentLanguageText($"{ServerTime.Year}年{ServerTime.Month}月")
            };
            TextBlockExtension.SetForegroundKey(global, BrushKeys.Gray6);
            TextBlockExtension.SetFontSizeKey(global, FontKeys.Smaller);
            // Order in the top row is left line, lunar date, right line.
            line_panel_top.AddChild(line_left);

            dateCN = new TextBlock();
            TextBlockExtension.SetFontSizeKey(dateCN, FontKeys.Smaller);
            // Initial lunar date. RequestData rewrites it so a refresh after midnight shows the
            // new day.
            dateCN.Text = Theme.Languages.GetCurrentLanguageText(GetChineseCalender(ServerTime));
            TextBlockExtension.SetForegroundKey(dateCN, BrushKeys.Gray6);

            line_panel_top.AddChild(dateCN);
            line_panel_top.AddChild(line_right);

            DateText = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0),
            };
            TextBlockExtension.SetForegroundKey(DateText, BrushKeys.Gray8);
            DateText.Text = Theme.Languages.GetCurrentLanguageText(ServerTime.Day.ToString());
            TextBlockExtension.SetFontSizeKey(DateText, FontKeys.FontSize36);
            DateText.FontWeight = FontWeights.Bold;

            UpOrDownInfo = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 8, 0, 0),
            };
            TextBlockExtension.SetFontSizeKey(UpOrDownInfo, FontKeys.Smaller);
            UpOrDownInfo.Text = "--";
            DailyText = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(8),
            };
            TextBlockExtension.SetForegroundKey(DailyText, BrushKeys.Gray8);
            TextBlockExtension.SetFontSizeKey(DailyText, FontKeys.Smaller);
            DailyText.TextWrapping = TextWrapping.Wrap;
            DailyText.TextAlignment = TextAlignment.Center;
            DailyText.Text = "--";

            // With LastChildFill off, the good list stays at the left and the bad list, docked
            // Right, stays at the right with free space between.
            DockPanel dock_bottom = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false
            };
            DockPanelExtension.SetBackgroundKey(dock_bottom, BrushKeys.F2);
            WrapPanel good_panle = new WrapPanel()
            {
                Margin = new Thickness(36, 8, 0, 8)
            };
            WrapPanel bad_panl = new WrapPanel()
            {
                Margin = new Thickness(0, 8, 36, 8),
            };
            // Circle headings for the two lists, each followed by a small C2 dot and its text.
            CircleText yi = new CircleText("宜");
            CircleText ji = new CircleText("忌");
            Ellipse ellipse_left = new Ellipse()
            {
                Width=5,
                Height=5,
                Fill=Theme.Brushes[BrushKeys.C2],
                Margin=new Thickness(4,3,4,3)
            };
            Ellipse ellipse_right = new Ellipse()
            {
                Width = 5,
                Height = 5,
                Fill = Theme.Brushes[BrushKeys.C2],
                Margin = new Thickness(4, 3, 4, 3)
            };
            somegoodthings = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 0, 3),
            };
            TextBlockExtension.SetFontSizeKey(somegoodthings, FontKeys.Smaller);
            TextBlockExtension.SetForegroundKey(somegoodthings, BrushKeys.Gray8);
            somegoodthings.Text = "--";
            somebadthings = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 0, 3),
            };
            TextBlockExtension.SetFontSizeKey(somebadthings, FontKeys.Smaller);
            TextBlockExtension.SetForegroundKey(somebadthings, BrushKeys.Gray8);
            somebadthings.Text = "--";
            good_panle.Children.Add(yi);
            good_panle.Children.Add(ellipse_left);
            good_panle.Children.Add(somegoodthings);
            bad_panl.Children.Add(ji);
            bad_panl.Children.Add(ellipse_right);
            bad_panl.Children.Add(somebadthings);
            dock_bottom.AddChild(good_panle);
            dock_bottom.AddChild(bad_panl, Dock.Right);


            dock_panel.Children.Add(line_panel_top);
            dock_panel.Children.Add(help);
            dock_panel.Children.Add(global);
            dock_panel.Children.Add(DateText);
            dock_panel.Children.Add(UpOrDownInfo);
            dock_panel.Children.Add(DailyText);
            dock_panel.Children.Add(dock_bottom);


            DockPanel.SetDock(line_panel_top, Dock.Top);
            DockPanel.SetDock(help, Dock.Top);
            DockPanel.SetDock(global, Dock.Top);
            DockPanel.SetDock(DateText, Dock.Top);
            DockPanel.SetDock(UpOrDownInfo, Dock.Top);
            DockPanel.SetDock(DailyText, Dock.Top);
            DockPanel.SetDock(dock_bottom, Dock.Top);


            b.Child = dock_panel;
            return b;
    }

        //农历
        /// <summary>
        /// 公历转农历
        /// </summary>
        /// <param name="datetime">公历时间</param>
        /// <param name="format">农历格式</param>
        /// <returns>农历时间</returns>

        public string GetChineseCalender(DateTime datetime, string format = "{0}{1} ({2})年 {3}月{4}{5}")
        {
            ChineseLunisolarCalendar chinaDate = new ChineseLunisolarCalendar();

            var year = chinaDate.GetYear(datetime);//农历年份
            var day = chinaDate.GetDayOfMonth(datetime);//农历日
            var month = chinaDate.GetMonth(datetime);//农历月份
            // In a year with a leap month, GetMonth numbers months 1 to 13. GetLeapMonth gives the
            // position of the extra month, and months from that position on are shifted back by
            // one. For example, with leapMonth 5, month 7 maps to index 6, and month 5 itself gets
            // the name of month 4.
            var leapMonth = chinaDate.GetLeapMonth(year);

            return string.Format(format,
                YearArr1[(year - 4) % 10],//年被十整除对应前面的天干
                YearArr2[(year - 4) % 12],//年被十二整除对应前面的地支
                Zodiac[(year - 4) % 12],//年被十二整除也对应前面的生肖
                ChineseMonth[leapMonth > 0 && leapMonth <= month ? month - 1 : month],//闰月及其之后的月份需减一
                day == 20 ? ChineseNumer[2] : Named[(day == 10 ? day - 1 : day) / 10],//其中特殊的是初十和二十，需要单独判定
                ChineseNumer[day % 10]);
        }

        /// <summary>
        /// Market changes do not affect this widget.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }
        /// <summary>
        /// All date displays and the refresh-hour check use the server's clock.
        /// </summary>
        private DateTime ServerTime
        {
            get { return DataCenter.Current.ServerTimeV2; }
        }

        /// <summary>
        /// Any earlier timer is stopped first, so repeated calls do not leave two timers firing.
        /// </summary>
        public override async void StartDataFeed()
        {
            if (sub_timer!=null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }

            sub_timer = new System.Timers.Timer();
            // 60,000 ms, so the server hour is checked once a minute.
            sub_timer.Interval =  1 * 60 * 1000;
            // System.Timers.Timer raises Elapsed on a thread-pool thread. That is why RequestData
            // switches to the dispatcher before touching controls.
            sub_timer.Elapsed += new ElapsedEventHandler(async (object sender, ElapsedEventArgs e) => {
                // While the server hour is 0 or 8, every tick requests data, which gives roughly
                // sixty refreshes in each of those hours and none at other times.
                if (ServerTime.Hour == 0 || ServerTime.Hour == 8)
                {
                await RequestData();
                }
            });
            sub_timer.Start();
            // An immediate fetch, so the card fills without waiting for the first tick at a
            // matching hour.
            await RequestData();
        }

        /// <summary>
        /// Fetches both payloads and parses them. It then updates every label in a single
        /// dispatcher call, which also redraws the dates from the current server time.
        /// </summary>
        private async Task RequestData()
        {
            string jsondata = await Globals.HttpGetStringAsync(urlinter);
            string updown = await Globals.HttpGetStringAsync(urlUpOrDown);
            // Parse and UI errors inside this block, such as a missing "bad", "good" or "daily"
            // member, which make GetProperty throw, are reported to the APM centre. The labels
            // then keep their previous text.
            try
            {
                using (JsonDocument document = JsonDocument.Parse(jsondata))
                {
                    JsonElement root = document.RootElement;

                    // If the payload has no "data" member, these stay empty and the labels are
                    // cleared rather than left at "--".
                    string good = string.Empty, bad = string.Empty, daily = string.Empty;
                    if (root.TryGetProperty("data", out JsonElement r))
                    {
                        JsonElement temp = r.GetProperty("bad");
                        temp = temp.GetProperty("data");
                        // JsonElement.ToString gives the plain value for a JSON string and the raw
                        // JSON text for other kinds.
                        bad =temp.ToString();

                        temp = r.GetProperty("good");
                        temp = temp.GetProperty("data");

                        good = temp.ToString();


                        temp = r.GetProperty("daily");
                        daily = temp.ToString();
                    }

                    using (JsonDocument document2 = JsonDocument.Parse(updown))
                    {
                        JsonElement root2 = document2.RootElement;

                        // Stays "--" when the trend payload has no "data" member, which leads to
                        // the unchanged colour.
                        string datain = "--";
                        if (root2.TryGetProperty("data", out JsonElement j))
                        {
                            datain = j.ToString();
                        }

                        //启用顶部线程更改UI界面相关数据
                        Dispatcher.Invoke(() =>
                        {
                            // The date labels are rebuilt here as well, so a refresh at hour 0
                            // moves the card to the new day.
                            global.Text = Theme.Languages.GetCurrentLanguageText($"{ServerTime.Year}年{ServerTime.Month}月");
                            dateCN.Text = Theme.Languages.GetCurrentLanguageText(GetChineseCalender(ServerTime));
                            DateText.Text = Theme.Languages.GetCurrentLanguageText(ServerTime.Day.ToString());
                            DailyText.Text = Theme.Languages.GetCurrentLanguageText(daily);
                            somegoodthings.Text = Theme.Languages.GetCurrentLanguageText(good);
                            somebadthings.Text = Theme.Languages.GetCurrentLanguageText(bad);
                            // A rise match is tested first. Text containing both characters is
                            // therefore coloured as a rise.
                            if (datain.Contains("涨"))
                            {
                                TextBlockExtension.SetForegroundKey(UpOrDownInfo, BrushKeys.DataRise);
                            }
                            else if (datain.Contains("跌"))
                            {
                                TextBlockExtension.SetForegroundKey(UpOrDownInfo, BrushKeys.DataFall);
                            }
                            else
                            {
                                TextBlockExtension.SetForegroundKey(UpOrDownInfo, BrushKeys.DataUnchanged);
                            }

                            UpOrDownInfo.Text =Theme.Languages.GetCurrentLanguageText(datain);
                        });
                    }

                }
            }
            catch (Exception e)
            {
                // Errors are recorded against this widget's name with the business tag
                // "RequestData".
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(ChinaIndexRightHandiCap), Business = "RequestData" }, e);
            }

        }

        /// <summary>
        /// Only future timer ticks stop. A request already running still completes and updates the
        /// labels.
        /// </summary>
        public override void StopDataFeed()
        {
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
        }
    }

    /// <summary>
    /// A fixed-size circle holding one piece of text. Styling comes from resource keys read once,
    /// while the layout is built.
    /// </summary>
    public class CircleText : UserControl, ICircleText
    {
        private TextBlock la;
        private Ellipse eli;

        /// <summary>
        /// Default 26 by 26. Changing it after construction does not resize the layout already
        /// built.
        /// </summary>
        private Size size = new Size(26, 26);

        public Size CSize
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// 字符文本
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 字符颜色
        /// </summary>
        public string TextForeground { get; set; } = BrushKeys.Gray9;

        /// <summary>
        /// 背景颜色
        /// </summary>
        public string CircleBackGround { get; set; } = BrushKeys.Red4;

        /// <summary>
        /// 字符大小
        /// </summary>
        public string TextSize { get; set; } = FontKeys.Smaller;

        /// <summary>
        /// Text is assigned before CreateLayout because the layout copies it once. Later changes to
        /// Text or the key properties are not shown.
        /// </summary>
        public CircleText(string text)
        {
            Text = text;
            this.Content = CreateLayout();
        }

        private Grid CreateLayout()
        {
            Grid grid = new Grid();
            grid.Width = CSize.Width;
            grid.Height = CSize.Height;

            eli = new Ellipse()
            {
                Width = CSize.Width,
                Height = CSize.Height
            };

            // SetResourceReference looks the brush up by key as a dynamic resource, so the fill
            // follows theme changes to that key.
            eli.SetResourceReference(Ellipse.FillProperty, CircleBackGround);

            grid.Children.Add(eli);

            la = new TextBlock()
            {
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            // Font size and colour are applied through key-based extensions rather than fixed
            // values, so the text keeps in step with the theme like the fill does.
            TextBlockExtension.SetFontSizeKey(la, TextSize);
            TextBlockExtension.SetForegroundKey(la, TextForeground);
            la.Text = Text;
            grid.Children.Add(la);
            return grid;
        }
    }
}
