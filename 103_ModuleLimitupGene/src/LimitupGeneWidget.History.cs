/*
 * Shows a stock's limit-up history fetched over HTTP. The view has a header with the stock name
 * and a date range, several counters, a two-column grid of next-day figures, and a grid of past
 * limit-up days. CreateDefaultLayout must run first, because it builds every panel and the grid
 * that later code fills or collapses. Setting security or calling StartDataFeed leads to
 * do_request, which sends two requests. The stock reply passes through update_data, then
 * BuildDicionary, then Update_normal_data, which writes values into text blocks tagged with a
 * GeneField. The trade-day reply fills only the two date fields. StopDataFeed cancels the stock
 * request and blanks the view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Module.LimitupGene.GridEx;
using Module.LimitupGene.GridEx.Design;
using Weldalio.Sdk.Controls;
using System.Resources;


using Module.LimitupGene;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;


using ReplyData = Weldalio.Sdk.ReplyData;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Core.Extension;
using Weldalio.UI.Controls;

namespace Module.LimitupGene
{
    public class LimitupGeneWidget : Widget, ISecuritySettable, IShowGene
    {
        /// <summary>
        /// Selects how NullNum (and parse) treat a raw string: datetime expects yyyyMMdd text, and
        /// content is shown as is.
        /// </summary>
        private enum DataType
        {
            datetime,
            content
        }
        /// <summary>
        /// Selects a formatting rule for Format; percentage is the only case, so every call appends
        /// "%".
        /// </summary>
        private enum ValueType
        {
            percentage
        }


        /// <summary>
        /// Shape of the "data" object in a normal reply, where the four rate fields arrive as
        /// strings. BuildDicionary turns it into field values, and clear_data uses a default
        /// instance to blank the view.
        /// </summary>
        public class Data
        {
            public int id { get; set; }
            public string stock_code { get; set; }
            public string stock_name { get; set; }
            public int limitup_times { get; set; }
            public int natural_limitup_times { get; set; }
            public string high_probability { get; set; }
            public string average_openincome { get; set; }
            public int hit_times { get; set; }
            public string nextday_rise_rate { get; set; }
            public string avg_rise_rate { get; set; }
            /// <summary>
            /// Holds JSON array text that update_data deserializes into a List&lt;LimitupData&gt;.
            /// It defaults to empty, so a missing value yields no rows instead of a null.
            /// </summary>
            public string limitup_data { get; set; } = string.Empty;
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }
        /// <summary>
        /// Same reply shape as Data but with numeric rates and a nullable natural count.
        /// update_data uses it only when its istest argument is true, and do_request passes false.
        /// </summary>
        public class DataTest
        {
            public int id { get; set; }
            public string stock_code { get; set; }
            public string stock_name { get; set; }
            public int limitup_times { get; set; }
            public Nullable<int> natural_limitup_times { get; set; }
            public double high_probability { get; set; }
            public double average_openincome { get; set; }
            public int hit_times { get; set; }
            public double nextday_rise_rate { get; set; }
            public double avg_rise_rate { get; set; }
            public string limitup_data { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }


        /// <summary>
        /// Builds the limit-up day grid from the GridColumn attributes on LimitupData, and builds
        /// the bordered cells of the next-day grid.
        /// </summary>
        private GridFactory gf = new GridFactory();

        /// <summary>
        /// Converter attached to LimitupData.desc. It passes a string token through unchanged and
        /// turns a float or integer token into its text with "%" appended, so 9.98 becomes "9.98%".
        /// A null token is accepted for a nullable or reference target, and every other token type
        /// throws.
        /// </summary>
        public class MuliplyConvert : JsonConverter
        {

            public override bool CanConvert(System.Type objectType)
            {
                return true;
            }
            public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                System.Type valueType = IsNullableType(objectType) ? System.Nullable.GetUnderlyingType(objectType) : objectType;
 
                if (reader.TokenType == JsonToken.Null)
                {
                    if (objectType.IsValueType && !IsNullableType(objectType))
                        throw new System.Exception(string.Format("不能转换Null value to {0}", objectType));
                    return null;
                }
               try
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        return reader.Value.ToString();
                    }
                    else if(reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer)
                    {
                        return reader.Value.ToString()+"%";
                    }
                }      
                catch (System.Exception ex)
                {   
                    
                    throw new System.Exception(string.Format(""));
                 
                }

                throw new System.Exception("");
                
            }

            private string UnicodeToString(string srcText)
            {
                string dst = "";
                string src = srcText;
                int len = srcText.Length / 6;
                for (int i = 0; i < len; i++)
                {
                    string str = "";
                    str = src.Substring(0, 6).Substring(2);
                    src = src.Substring(6);
                    byte[] bytes = new byte[2];
                    bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    dst += Encoding.Unicode.GetString(bytes);
                }
                return dst;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
               
            }
      
            public bool IsNullableType(System.Type t)
            {
                if (t == null)
                {
                    throw new ArgumentException("t");
                }
                return t.BaseType.FullName == "System.ValueType" && t.GetGenericTypeDefinition() == typeof(Nullable<>);
            }
        }


        /// <summary>
        /// One row of the limit-up day grid. GridFactory reads the Grid and GridColumn attributes
        /// to decide font size, row height, column order, widths and formatting.
        /// </summary>
        [Grid(FontSize = "FontSize.Smaller", RowHeight = 22)]
        public class LimitupData
        {
            /// <summary>
            /// Column 1 holds the date. update_data rewrites it to yyyy/MM/dd before binding, and
            /// the row click and hover handlers parse this text back into a DateTime.
            /// </summary>
            [GridColumn(HeaderText = "日期", Order = 1, BingdingFieldID = 16, Width = 40, UnitType = GridUnitType.Star, HorizontalAlignment = HorizontalAlignment.Center)]

            public string date { get; set; }
            /// <summary>
            /// Column 2 uses MuliplyConvert, so a numeric JSON value arrives here already as text
            /// ending in "%", while a string value such as the limit-up literal is kept as is.
            /// </summary>
            [JsonConverter(typeof(MuliplyConvert))]
            [GridColumn(HeaderText = "收盘", Order = 2, BingdingFieldID = 17, Width = 30, UnitType = GridUnitType.Star, Format = Weldalio.Sdk.ModuleModel.FieldValueFormat.Decimal2Percentage, HorizontalAlignment = HorizontalAlignment.Center, Color= Weldalio.Sdk.ModuleModel.FieldValueColor.RankColor)]
            public string desc { get; set; }
            [GridColumn(HeaderText = "涨停原因", Order = 3, BingdingFieldID = 18, Width = 30, UnitType = GridUnitType.Star, HorizontalAlignment = HorizontalAlignment.Center)]
            public string reason { get; set; }
        }

        /// <summary>
        /// The grid and the three separators are assigned in CreateDefaultLayout. CosplsedSomeGrid
        /// and update_data use them, so they rely on the layout having been built first.
        /// </summary>
        GridModel<LimitupData> thisyear_limitup_Grid;
       Separator sepOne, sepTwo, sepThree;

        /// <summary>
        /// Stock name taken from the last successful reply. ShowPop passes it to the history chart.
        /// </summary>
        private string security_name;

        /// <summary>
        /// The stock request in flight. It is cancelled before a new one is sent and in
        /// StopDataFeed; the trade-day request is not kept here.
        /// </summary>
        public Requestor requestor;

        StackPanel mainPanel = new StackPanel() { Orientation = Orientation.Vertical };

        /// <summary>
        /// Read only when a separator or the feedback panel margin is created, so changing it later
        /// does not move elements that already exist.
        /// </summary>
        private int _vertical_spacing = 2;

        TextBlock tb_feedback = new TextBlock();

        DockPanel feedbackPanel = new DockPanel();
        Label lbl = new Label() { Content=" "};
        /// <summary>
        /// InitNextDayGrid fills this same instance and returns it, so the field and the child
        /// added to mainPanel are one object.
        /// </summary>
        KeyValueGrid nextday_behavior_grid = new KeyValueGrid() { ShowGridLines = false };
        
        DockPanel nextday_behavior_panel = new DockPanel();
        DockPanel thisYearPanel = new DockPanel();

        /// <summary>
        /// InitNextDayGrid adds _colCount - 1 columns, which is 2 here: column 0 for labels and
        /// column 1 for values.
        /// </summary>
        int _colCount = 3;

        private string[] HistoryInfo = new string[3];

        private Thickness padding = new Thickness(1, 1, 1, 1);
        private readonly DispatcherTimer pop_timer = new DispatcherTimer(DispatcherPriority.Send);

        /// <summary>
        /// Starts as BadSecurity. The security setter rejects bad values, so once a real security
        /// is set it cannot be reset to bad through the property.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private bool _isShowGene = true;

        /// <summary>
        /// Indexed by (int)DayOfWeek, where Sunday is 0, so index 0 must stay the Sunday name.
        /// </summary>
        private string[] weekdays = new string[7] { "星期天", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        /// <summary>
        /// Replaced by a new Popup on every row hover. The MouseLeave handler closes whichever
        /// instance the field holds at that moment.
        /// </summary>
        private Popup pop = new Popup();

        private string test_urlFormat = "http://test.ai.limitup.example/transfer/index/index/?app={0}&code={1}";
        /// <summary>
        /// Placeholder {0} is the app parameter and {1} is the security code. do_request fills them
        /// with "21" and _security.Code.
        /// </summary>
        private string urlFormat = "http://ai.limitup.example/transfer/index/index/?app={0}&code={1}";

        public LimitupGeneWidget(ViewableModule parent_module) : base(parent_module)
        {

        }

        /// <summary>
        /// Collapses the next-day section, the limit-up day grid, sepOne, sepTwo, sepThree, the
        /// spacer label and the feedback link. The name header, the date range, the first separator
        /// and the four counter rows stay visible. It also sets _vertical_spacing to 0, which
        /// affects only separators created afterwards.
        /// </summary>
        void CosplsedSomeGrid()
        {
            thisyear_limitup_Grid.Visibility = Visibility.Collapsed;
            nextday_behavior_grid.Visibility = Visibility.Collapsed;
            nextday_behavior_panel.Visibility = Visibility.Collapsed;
            thisYearPanel.Visibility = Visibility.Collapsed;
            sepOne.Visibility = Visibility.Collapsed;
            sepTwo.Visibility = Visibility.Collapsed;
            lbl.Visibility = Visibility.Collapsed;
            sepThree.Visibility = Visibility.Collapsed;
            _vertical_spacing = 0;
            feedbackPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The interface property forwards to the public security property, so both ways of setting
        /// the stock pass through the same checks.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// The setter ignores a value equal to the current one or a bad value. Otherwise it stores
        /// the value and requests data only when the widget is visible and, if it sits in a
        /// TabItem, that tab is selected. In any other case the stored security waits until
        /// StartDataFeed is called.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                {
                    return;
                }
                if (value.IsBad)
                {
                    return;
                }

                _security = value;

                if (!IsVisible)
                {
                    return;
                }
                if (Parent is TabItem && !(Parent as TabItem).IsSelected)
                {
                    return;
                }

                // Cancels the old request and blanks the view before the new request, so a late
                // reply for the previous stock is not applied and its values are not shown
                // meanwhile.
                StopDataFeed();

                this.do_request();
            }
        }

        #region IShowGene 成员

        /// <summary>
        /// Setting false collapses the detail sections at once and stops update_data and clear_data
        /// from binding the limit-up grid. Setting true only re-enables the binding; it does not
        /// make the collapsed elements visible again.
        /// </summary>
        public bool isShowGene
        {
            get
            {
                return _isShowGene;
            }
            set
            {
                _isShowGene = value;
                if (!_isShowGene)
                {
                    CosplsedSomeGrid();
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the whole view top to bottom inside a vertical StackPanel in a ScrollViewer that
        /// scrolls only vertically. Update_normal_data later walks the direct DockPanel and
        /// KeyValueGrid children of mainPanel to find tagged text blocks, so a value text block
        /// must sit inside one of those to be updated.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout widget = new WidgetLayout();

            DockPanel day_limitup_info_panel = new DockPanel();

            var day_limitup_info_panel_t1 = new TextBlock() { Padding = padding };
            day_limitup_info_panel_t1.SetResourceReference(TextBlock.TextProperty, "LimitupGene.LimitupGene");

            // The returned text block carries the field in its Tag and starts empty. The stock
            // name is filled when the stock reply arrives.
            var earilest_limitup_tw = MakeFieldTextblock(GeneFields.field_stock_name);
            earilest_limitup_tw.Padding = padding;

            day_limitup_info_panel.AddChild(day_limitup_info_panel_t1, Dock.Left);
            day_limitup_info_panel.AddChild(earilest_limitup_tw, Dock.Left);
            day_limitup_info_panel.AddChild(new TextBlock() { Text = ")" , Padding=padding }, Dock.Left);


            var limitup_last_time_panel = new DockPanel();
       
            var now = DateTime.Now;
            var last_week_t1 = new TextBlock();
            last_week_t1.SetResourceReference(TextBlock.TextProperty, "LimitupGene.LastestDate");

            // These two tagged blocks receive field_last_year and field_updated_at from the
            // trade-day reply, which renders as "start-end)" after the resource text.
            var last_week_mouth_day = MakeFieldTextblock(GeneFields.field_last_year);
            var last_week_mouth_day2 = MakeFieldTextblock(GeneFields.field_updated_at);


            limitup_last_time_panel.AddChild(last_week_t1, Dock.Left);
            limitup_last_time_panel.AddChild(last_week_mouth_day, Dock.Left);
            limitup_last_time_panel.AddChild(new TextBlock() { Text = "-" }, Dock.Left);
            limitup_last_time_panel.AddChild(last_week_mouth_day2, Dock.Left);
            limitup_last_time_panel.AddChild(new TextBlock() { Text = ")" }, Dock.Left);
       

            // sepThree is kept in a field so CosplsedSomeGrid can hide it. The separator created
            // inline at the top of the list is not kept and stays visible.
            sepThree = createSepararot();
            var limitup_infos = new List<UIElement>() { 
                createSepararot(),
                ToDockPanel("LimitupGene.LimitupTimes", GeneFields.field_limitup_times),
                ToDockPanel("LimitupGene.FyzLimitupTimes", GeneFields.field_fyz_limitup_times),
                ToDockPanel("LimitupGene.HitTimes", GeneFields.field_hit_times),
                ToDockPanel("LimitupGene.SuccessPercent", GeneFields.field_success_percent),
                sepThree
            };

            var nextday_behavior_info_panel_t1 = new TextBlock() { Padding = padding };
            nextday_behavior_info_panel_t1.SetResourceReference(TextBlock.TextProperty, "LimitupGene.NextdayBehavior");

            nextday_behavior_panel.AddChild(nextday_behavior_info_panel_t1, Dock.Left);

            var thisyear_limitup_info_panel_t1 = new TextBlock() { Padding = padding };
            thisyear_limitup_info_panel_t1.SetResourceReference(TextBlock.TextProperty, "LimitupGene.NearlyStopAnalysis");

            thisYearPanel.AddChild(thisyear_limitup_info_panel_t1, Dock.Left);
           
            // feedbackPanel and tb_feedback are replaced here with new instances, so the ones
            // built by the field initializers never reach the view.
            feedbackPanel = new DockPanel();
            tb_feedback = new TextBlock() { TextDecorations = TextDecorations.Underline };
            tb_feedback.SetResourceReference(TextBlock.TextProperty, "LimitupGene.FeedBack");
            tb_feedback.MouseDown += new MouseButtonEventHandler((s, e) => { Helpers.ShowFeedbackWindow(); });
            tb_feedback.MouseEnter += new MouseEventHandler((s1, e1) => { tb_feedback.Cursor = Cursors.Hand; });

            feedbackPanel.AddChild(tb_feedback, Dock.Left);
            // Uses _vertical_spacing as it is now: 2 by default, or 0 if isShowGene was set to
            // false earlier.
            feedbackPanel.Margin = new Thickness(0, _vertical_spacing, 0, 0);

            mainPanel.Children.Add(day_limitup_info_panel);
            mainPanel.Children.Add(limitup_last_time_panel);

            foreach (var element in limitup_infos)
            {
                mainPanel.Children.Add(element);
            }
            mainPanel.Children.Add(nextday_behavior_panel);
            // The returned grid is the nextday_behavior_grid instance, now holding one label and
            // value pair per entry in GeneFields.fileds_nextday.
            nextday_behavior_grid = InitNextDayGrid();
            mainPanel.Children.Add(nextday_behavior_grid);
            sepTwo = createSepararot();
            mainPanel.Children.Add(sepTwo);

            // The grid is built from the LimitupData attributes. The cast matters because
            // WhenTodoWhat, DataSource and DataRows are used through GridModel<LimitupData>.
            thisyear_limitup_Grid = gf.GridForEx<LimitupData>() as GridModel<LimitupData>;
            // The predicate is always true, so every row gets the module background, the hover
            // popup, the close on mouse leave and the click navigation.
            thisyear_limitup_Grid.WhenTodoWhat.Add(data =>true, (Grid row)=>
             {
            row.SetBackgroundKey("Brush.Module");


            row.MouseEnter += this.ShowPop;
            row.MouseLeave += (sender, e) =>
                {
                    pop.IsOpen = false;
                };
            row.MouseLeftButtonDown += (sender, e) =>
                {
                    // Reads the first TextBlock under the row's first child, the date column in
                    // yyyy/MM/dd form. Rows with an empty date do nothing when clicked.
                    var t = Helpers.find_logic_children<TextBlock>((sender as Grid).Children[0]).FirstOrDefault();
                    if (t != null && !string.IsNullOrEmpty(t.Text))
                    {
                        // DateTime.Parse uses the current culture, so it depends on that culture
                        // accepting the yyyy/MM/dd text that GetDateTimeString produced.
                        var _dt = DateTime.Parse(t.Text);
                        // Navigates to the quotation page with the fixed SPECIAL/CANDLE security
                        // and passes the clicked day under the "location_time" key in
                        // extra_params.
                        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                        {
                            new_security = new Security((Market)"SPECIAL", new Code("CANDLE")),
                            from_type = where_from_type.link_to,
                            extra_params = new Dictionary<string, object>()

                        };

                        args.extra_params.Add("location_time", _dt);
                        ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                    }
                }; 
                });
            // Rows whose desc equals this literal also get the Brush.Window background, which
            // marks them apart from the other rows.
            thisyear_limitup_Grid.WhenTodoWhat.Add(data => data.desc == "涨停板", (Grid row) =>
            {
                row.SetBackgroundKey("Brush.Window");
            });
            
            mainPanel.Children.Add(thisYearPanel);
            mainPanel.Children.Add(thisyear_limitup_Grid);
            sepOne = createSepararot();
            mainPanel.Children.Add(sepOne);
            mainPanel.Children.Add(lbl);
            mainPanel.Children.Add(feedbackPanel);

            // The top margin of 2 and the side margins of 4 frame the stacked content inside the
            // scroll viewer.
            mainPanel.Margin = new System.Windows.Thickness(4, 2, 4, 0);
            var scrollviewer = new ScrollViewer()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = mainPanel
            };

            widget.Content = scrollviewer;

            return widget;
        }

        /// <summary>
        /// Adds one row of fixed height 22 for each entry in GeneFields.fileds_nextday. Each row
        /// holds a border in column 0 with the label from the entry's ShowTextKey and a border in
        /// column 1 with a text block tagged with the entry. For example, four entries give four
        /// rows and eight borders, and Update_normal_data later fills the four value blocks.
        /// </summary>
        private KeyValueGrid InitNextDayGrid()
        {
            int fileds_count = GeneFields.fileds_nextday.Count;


            Helpers.LoopAction(_colCount - 1, () =>
            {
                nextday_behavior_grid.ColumnDefinitions.Add(new ColumnDefinition());
            });

            Helpers.LoopAction(fileds_count, () =>
            {
                nextday_behavior_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(22) });
            });


            // index advances together with i, so the row position passed to CreatDefaultBorder
            // always equals the row number used with SetRow.
            int index = 0;
            for (int i = 0; i < fileds_count; i++)
            {
                var b1Content = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
                b1Content.SetResourceReference(TextBlock.TextProperty, GeneFields.fileds_nextday[i].ShowTextKey);
                b1Content.SetFontSizeKey("FontSize.Smaller");

                var b2Content = MakeFieldTextblock(GeneFields.fileds_nextday[i]); b2Content.HorizontalAlignment = HorizontalAlignment.Center;
                b2Content.SetFontSizeKey("FontSize.Smaller");
                var b1 = gf.CreatDefaultBorder(b1Content, 0, index, fileds_count, 2);
                var b2 = gf.CreatDefaultBorder(b2Content, 1, index, fileds_count, 2);

                Grid.SetColumn(b1, 0);
                Grid.SetRow(b1, i);

                Grid.SetColumn(b2, 1);
                Grid.SetRow(b2, i);

                nextday_behavior_grid.AddElement(b1, 0, i);
                nextday_behavior_grid.AddElement(b2, 1, i);
                index++;
            }
            return nextday_behavior_grid;
        }

        private void SetEvent(Grid grid)
        {
            foreach (Border border in grid.Children)
            {
                var childUI = border.Child;
            }

        }

        /// <summary>
        /// Builds one bordered cell at (row, column): the date, a separator, then desc. Every cell
        /// drops its right border except in the last column, so neighbouring cells do not draw a
        /// double line. If date is non-empty, a click parses the shown date and opens the quotation
        /// page the same way the row click does.
        /// </summary>
        public void setGridChildren(Grid grid, LimitupData data, int row, int column)
        {
            Border b = new Border() { Padding = new Thickness(0), Margin = new Thickness(0) };
            b.SetBorderBrushKey("Brush.Border");
            b.BorderThickness = new Thickness(1, 1, 0, 1);
            if (column == grid.ColumnDefinitions.Count - 1)
            {
                b.BorderThickness = new Thickness(1, 1, 1, 1);
            }

            StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical };

            TextBlock tb = new TextBlock()
            {
                Text = NullNum(data.date, DataType.datetime),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                TextAlignment = System.Windows.TextAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
            tb.SetFontSizeKey("FontSize.Smaller");

            TextBlock tb1 = new TextBlock() { Text = NullNum(data.desc?.ToString(), DataType.content) };
            tb1.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            tb1.TextAlignment = System.Windows.TextAlignment.Center;

            // The limit-up literal gets the rise brush and the Window background. Text containing
            // "--" is a placeholder and keeps the default colour. Any other text with "-" is taken
            // as negative, so "-3.20%" gets Fall and "3.20%" gets Rise.
            if (tb1.Text == "涨停板")
            {
                sp.SetBackgroundKey("Brush.Window");
                tb1.SetForegroundKey("Brush.Rise");
            }
            else if (!tb1.Text.Contains("--"))
            {
                if (tb1.Text.Contains("-"))
                {
                    tb1.SetForegroundKey("Brush.Fall");
                }
                else
                {
                    tb1.SetForegroundKey("Brush.Rise");
                }
            }

            sp.Children.Add(tb);
            Separator sep = new Separator() { Margin = new Thickness(0) };
            sep.SetBackgroundKey("Brush.Border");

            sp.Children.Add(sep);
            sp.Children.Add(tb1);

            if (!string.IsNullOrEmpty(data.date))
            {
                b.MouseLeftButtonDown += (sender, e) =>
                {
                    (sender as Border).Cursor = Cursors.Hand;
                    // The cell's StackPanel holds the date TextBlock as child 0, so this reads
                    // back the yyyy/MM/dd text made by NullNum.
                    var dt = DateTime.Parse(((((sender as Border).Child as StackPanel).Children[0] as TextBlock)).Text);
                    KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
                    {
                        new_security = new Security((Market)"SPECIAL", new Code("CANDLE")),
                        from_type = where_from_type.link_to,
                        extra_params = new Dictionary<string, object>()

                    };
                    args.extra_params.Add("location_time", dt);
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                };
            }

            b.Child = sp;

            grid.Children.Add(b);

            Grid.SetColumn(b, column);
            Grid.SetRow(b, row);
        }


        /// <summary>
        /// Opens a 400x270 popup to the left of the hovered row. It shows a day-history chart for
        /// that row's date, with a title giving the date and weekday. A new chart widget is created
        /// on every hover; the popup does not close on its own and is closed by the row's
        /// MouseLeave handler.
        /// </summary>
        void ShowPop(object sender, MouseEventArgs args)
        {
            pop = new Popup() { Width = 400, Height = 270, Placement = PlacementMode.Left, StaysOpen = true };

            Grid grid = sender as Grid;
            grid.Cursor = Cursors.Hand;
            // Expects the row's first child to be a Border whose Child is a TextBlock holding the
            // date. That is the cell layout GridModel produces for the date column.
            var selectDateTime = DateTime.Parse(((((grid.Children[0] as Border).Child as TextBlock)).Text));
            string local_code = _security.Code.ToString();
            var row_id = (grid.Parent as GridModel<LimitupData>).DataRows.IndexOf(grid);
            var chart_widget = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            chart_widget.CastGroup = WidgetGroups.InLayout;

            (chart_widget as IChartFamilySettable).family = chart_family.dayhistory_with_jalsavan_amp;
            (chart_widget as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            (chart_widget as IChartGroupConfigurable).show_tag = false;
            chart_widget.BorderThickness = new Thickness(2);

            (chart_widget as IHistroyCharting).set_history_trend(chart_widget, new KeyValuePair<DateTime, bool>(selectDateTime, false), security_name, local_code);
            (chart_widget as ISecuritySettable).Security = _security;

            DockPanel dp = new DockPanel();

            DockPanel dta_dp = new DockPanel() { };
            dta_dp.SetBackgroundKey("Brush.Module");

            // The title joins the literal prefix, the date as yyyy/MM/dd and
            // weekdays[(int)DayOfWeek]. A Sunday picks index 0.
            dta_dp.Children.Add(new TextBlock() { Text = "历史分时-" + selectDateTime.ToString("yyyy/MM/dd") + " " + weekdays[(int)selectDateTime.DayOfWeek], Padding = new Thickness(3, 3, 3, 3) });
            dp.AddChild(dta_dp, Dock.Top);

            dp.AddChild(chart_widget, Dock.Top);

            Border br = new Border();
            br.SetBorderBrushKey("pop_window_border");
            br.BorderThickness = new Thickness(1);
            br.Child = dp;
            pop.Child = br;

            pop.PlacementTarget = grid;
            pop.IsOpen = true;
        }


        private void B_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Border).Cursor = Cursors.Hand;
        }



        private void EnterHandler(object sender, MouseEventArgs args)
        {
            (sender as StackPanel).Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Nothing calls parse. For content it returns null.
        /// </summary>
        private object parse(string num, DataType type)
        {
            switch (type)
            {
                case DataType.datetime:
                        return DateTime.ParseExact(num, "yyyyMMdd", null, DateTimeStyles.AllowWhiteSpaces);
                case DataType.content:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Turns null or empty input into "--" in both modes. In datetime mode, other text must
        /// match yyyyMMdd exactly (surrounding white space allowed), or ParseExact throws; it is
        /// returned as yyyy/MM/dd.
        /// </summary>
        private string NullNum(string num, DataType type)
        {
            switch (type)
            {
                case DataType.datetime:
                    if (string.IsNullOrEmpty(num))
                    {
                        return "--";
                    }
                    else
                    {
                        return DateTime.ParseExact(num, "yyyyMMdd", null, DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
                    }
                case DataType.content:
                    if (string.IsNullOrEmpty(num))
                    {
                        return "--";
                    }
                    return num;
            }
            return num;
        }

        /// <summary>
        /// 返回实行分割
        /// </summary>
        /// <returns></returns>
        private Separator createSepararot()
        {
            // Margins use _vertical_spacing at creation time, so separators made after
            // CosplsedSomeGrid have no vertical gap.
            Separator sep = new Separator();
            sep.SetBackgroundKey("Brush.Border");
            sep.Margin = new Thickness(0, _vertical_spacing, 0, _vertical_spacing);

            return sep;
        }


        /// <summary>
        /// The GeneField in Tag is how Update_normal_data finds the block and decides what to write
        /// into it.
        /// </summary>
        private TextBlock MakeFieldTextblock(GeneField genefiled )
        {
            TextBlock tb = new TextBlock();
            


            tb.Tag = genefiled;

            return tb;
        }

        /// <summary>
        /// Builds a row with a resource label and a value text block tagged with the field. The
        /// value is empty until Update_normal_data has a value for that field.
        /// </summary>
        private DockPanel ToDockPanel(string content_key, GeneField gf)
        {
            DockPanel dp = new DockPanel();
            var content = new TextBlock() { Padding = padding };
            content.SetResourceReference(TextBlock.TextProperty, content_key);

            TextBlock value = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            value.Tag = gf;
            dp.AddChild(content, Dock.Left);
            dp.AddChild(value, Dock.Left);
            return dp;
        }

        /// <summary>
        /// Uses Convert.ToString, so numbers follow the current culture: 12.5 gives "12.5%" where
        /// the decimal separator is a point.
        /// </summary>
        private string Format(object value, ValueType type)
        {
            string result = string.Empty;
            switch (type)
            {
                case ValueType.percentage:
                    result = Convert.ToString(value) + "%";
                    break;
            }
            return result;
        }

      
        /// <summary>
        /// Same mapping as BuildDicionary, but for numeric test data. The four rates go through
        /// Format, so each gets a "%". A null natural count is first stored as a null value, then
        /// set to 0 only for the success rate. For example, hit_times 3 and natural 1 give 1 *
        /// 100.0 / 4 = "25.00%".
        /// </summary>
        private Dictionary<GeneField, FieldValue> BuildTestDicionary(DataTest data)
        {
            var m_dict = new Dictionary<GeneField, FieldValue>();

            if (data != null)
            {
                m_dict.Add(GeneFields.field_id, new FieldValue(data.id));
                m_dict.Add(GeneFields.field_stock_code, new FieldValue(data.stock_code));
                m_dict.Add(GeneFields.field_stock_name, new FieldValue(data.stock_name));
                var stock_name = data.stock_name; var isDelisting = string.IsNullOrEmpty(stock_name);
                m_dict.Add(GeneFields.field_limitup_times, new FieldValue(data.limitup_times));
                m_dict.Add(GeneFields.field_hit_times, new FieldValue(data.hit_times));
                m_dict.Add(GeneFields.field_fyz_limitup_times, new FieldValue(data.natural_limitup_times));

                // Only FieldIDs 7 to 10 get an entry. Any other next-day field is left out, so
                // Update_normal_data skips its text block and the old text stays.
                foreach (var item in GeneFields.fileds_nextday)
                {
                    switch (item.FieldID)
                    {
                        case 7:
                   
                                m_dict.Add(item, new FieldValue(Format(data.high_probability, ValueType.percentage)));
                            break;
                        case 8:
                      
                                m_dict.Add(item, new FieldValue(Format(data.average_openincome, ValueType.percentage)));
                            break;
                        case 9:
                      
                                m_dict.Add(item, new FieldValue(Format(data.nextday_rise_rate, ValueType.percentage)));
                            break;
                        case 10:
                       
                                m_dict.Add(item, new FieldValue(Format(data.avg_rise_rate, ValueType.percentage)));
                            break;
                    }
                }

                m_dict.Add(GeneFields.field_created_at, new FieldValue(data.created_at));

                try
                {
                    if (!data.natural_limitup_times.HasValue)
                    {
                        data.natural_limitup_times = 0;
                    }
                    var all_ = data.hit_times + data.natural_limitup_times.Value;
                    bool isZero = false;
                    string tt1 = "";
                    if (all_ == 0)
                    {
                        isZero = true;
                    }
                    else
                    {
                        tt1 = ((data.natural_limitup_times.Value * 100.0) / (all_)).ToString("f2")+"%";
                    }

                    if (isZero)
                    {
                        m_dict.Add(GeneFields.field_success_percent, new FieldValue());
                    }
                    else
                    {
                        m_dict.Add(GeneFields.field_success_percent, new FieldValue(tt1));
                    }
                }
                catch (Exception ex)
                {   
                    
                   
                }

            }


            return m_dict;
        }

        /// <summary>
        /// Treats "-1.00" and null or empty text as no value and returns an empty FieldValue. Any
        /// other text is wrapped unchanged, for example "3.50" stays "3.50".
        /// </summary>
        private FieldValue GetGridValue(string value)
        {
            FieldValue result;
            if (value == "-1.00" || string.IsNullOrEmpty(value))
            {
                result = new FieldValue();
            }
            else
            {
                result = new FieldValue(value);
            }
            return result;
        }

        /// <summary>
        /// Maps a normal reply to field values: id, code, name, counts, the four rates chosen by
        /// FieldID 7 to 10 through GetGridValue, and created_at. It then adds a success rate equal
        /// to natural_limitup_times / (hit_times + natural_limitup_times) as a percentage with two
        /// decimals and no "%". When both counts are 0, the rate is an empty FieldValue.
        /// </summary>
        private Dictionary<GeneField, FieldValue> BuildDicionary(Data data)
        {
            var m_dict = new Dictionary<GeneField, FieldValue>();

            if (data != null)
            {
                m_dict.Add(GeneFields.field_id, new FieldValue(data.id));
                m_dict.Add(GeneFields.field_stock_code, new FieldValue(data.stock_code));
                m_dict.Add(GeneFields.field_stock_name, new FieldValue(data.stock_name));
                var stock_name = data.stock_name; var isDelisting = string.IsNullOrEmpty(stock_name);             
                m_dict.Add(GeneFields.field_limitup_times, new FieldValue(data.limitup_times));
                m_dict.Add(GeneFields.field_hit_times, new FieldValue(data.hit_times));
                m_dict.Add(GeneFields.field_fyz_limitup_times, new FieldValue(data.natural_limitup_times));

                foreach (var item in GeneFields.fileds_nextday)
                {
                    switch (item.FieldID)
                    {
                        case 7:

                            m_dict.Add(item, GetGridValue(data.high_probability));
                            break;
                        case 8:

                            m_dict.Add(item, GetGridValue(data.average_openincome));
                            break;
                        case 9:

                            m_dict.Add(item, GetGridValue(data.nextday_rise_rate));
                            break;
                        case 10:

                            m_dict.Add(item, GetGridValue(data.avg_rise_rate));
                            break;
                    }
                }

                m_dict.Add(GeneFields.field_created_at, new FieldValue(data.created_at));

                try
                {
                    // Example: hit_times 3 and natural_limitup_times 1 give all_ = 4 and 1 * 100.0
                    // / 4 = 25, shown as "25.00". For a default Data, as in clear_data, all_ is 0
                    // and the rate stays empty.
                    var all_ = data.hit_times + data.natural_limitup_times;
                    bool isZero = false;
                    string tt1 = "";
                    if (all_==0)
                    {
                        isZero = true;
                    }
                    else
                    {
                        tt1 = ((data.natural_limitup_times * 100.0)/(all_)).ToString("f2");
                    }

                    if (isZero)
                    {
                        m_dict.Add(GeneFields.field_success_percent, new FieldValue());
                    }
                    else
                    {
                        m_dict.Add(GeneFields.field_success_percent, new FieldValue(tt1));
                    }
                }
                catch (Exception ex)
                {   
                    
                   
                }
            }


            return m_dict;
        }

        /// <summary>
        /// Updates only the text blocks whose Tag field appears in data, so a partial dictionary
        /// leaves every other value as it was. A field with a fixed Color key always gets that
        /// brush. Otherwise a RenderColor other than None is resolved through FieldColorKeyCoverter
        /// using the current security. When neither applies, the foreground is not reset.
        /// </summary>
        private void Update_normal_data(Dictionary<GeneField, FieldValue> data)
        {
            foreach (var item in mainPanel.Children)
            {
                if (item is DockPanel || item is KeyValueGrid)
                {
                    var tws = Helpers.find_logic_children<TextBlock>(item as Panel);

                    foreach (var tw in tws)
                    {
                        var gf_obj = tw.Tag;
                        if (gf_obj is GeneField)
                        {
                            var _item = gf_obj as GeneField;
                            FieldValue value = default(FieldValue);
                            if (!data.TryGetValue(_item, out value))
                            {
                                continue;
                            }
                            if (!string.IsNullOrEmpty(_item.Color))
                            {
                                tw.SetForegroundKey(_item.Color);
                            }
                            else if (_item.RenderColor != FieldValueColor.None)
                            {
                                var color = FieldColorKeyCoverter.Convert(_security, _item, new Dictionary<Field, FieldValue>() { { _item, value } }.ConvertToObjectDic(), _item.RenderColor);
                                tw.SetForegroundKey(color);
                            }

                            // ExtendUnit is appended only to a good value, so a blank value shows
                            // without a stray unit.
                            if (!string.IsNullOrEmpty(_item.ExtendUnit) && !value.IsBad)
                            {
                                tw.Text = value.ToString() + _item.ExtendUnit;
                            }
                            else
                            {
                                tw.Text = value.ToString();
                            }
                        }
                    }
                }
            }
        }

        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Cancels any earlier stock request, then sends two requests whose replies are handled
        /// through DoneUI. The stock request with app "21" feeds update_data. The trade-day request
        /// is not stored, so neither StopDataFeed nor the next call cancels it.
        /// </summary>
        void do_request()
        {
            if (requestor != null)
            {
                requestor.Cancel();
            }

            string singleURl = string.Empty;

            string url = string.Format(urlFormat, "21", _security.Code.ToString()); 
            http_RequestArgs request_args = new http_RequestArgs(url);
            requestor = DataService.Current.Provider.SendRequest(request_args);
            requestor.DoneUI((__, data) =>
            {
                update_data(data, false);
                GC_Timer_Instance.GetInstance().AddNewRequest(__);
            });


            string timeUrl = "http://tradeday.limitup.example/api/tradeday/get/";
            http_RequestArgs time_args = new http_RequestArgs(timeUrl);

            DataService.Current.Provider.SendRequest(time_args).DoneUI((s,e) =>
            {
                http_ReplyData reply_data = e as http_ReplyData;
                try
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(s);

                    var content = reply_data.data;
                    // Finds the first "result":[" marker, which is 11 characters long, and takes
                    // the next 8 characters as a yyyyMMdd day. If fewer than 8 characters follow,
                    // Substring throws and the empty catch leaves the date range unchanged.
                    var index = content.IndexOf("\"result\":[\"");
                    if (index>0)
                    {
                        var timeResult = content.Substring(index+11, 8);
                        if (timeResult.Length == 8)
                        {
                            var datetimeResult = DateTime.ParseExact(timeResult, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            // The range ends the day before the returned day and starts one year
                            // before that end. Both are written in yyyyMMdd form to
                            // field_updated_at and field_last_year and to no other field.
                            var yester = datetimeResult.AddDays(-1);
                            var yester_year = yester.AddYears(-1);

                            Update_normal_data(new Dictionary<GeneField, FieldValue>() { { GeneFields.field_updated_at, new FieldValue(yester.ToString("yyyyMMdd")) }, { GeneFields.field_last_year, new FieldValue(yester_year.ToString("yyyyMMdd")) } });
                        }
                    }
                }
                catch
                {
                }

            });
        }

        /// <summary>
        /// Fills the view from a stock reply only when "data" is present, non-empty, not "[]", and
        /// err_code parses to 0. Any other reply, or any parse failure, is swallowed by the outer
        /// catch, and the view keeps the blank state that clear_data set before the request.
        /// </summary>
        void update_data(ReplyData data, bool istest)
        {
            Data _data = new Data();
            DataTest _dataTest = new DataTest();
            List<LimitupData> _limitupData = new List<LimitupData>();
            try
            {
                JObject jsonObj = JObject.Parse((data as http_ReplyData).data.ToString());
                JToken dataToken = jsonObj["data"];
                if (dataToken != null && !string.IsNullOrEmpty(dataToken.ToString()) && !dataToken.ToString().Equals("[]"))
                {
                    if (int.Parse(jsonObj["err_code"].ToString()) == 0)  // 凡症的请求返回值直
                    {
                        try
                        {

                            if (!istest)
                            {
                                // Reply strings are deserialized into Data, whose rate fields are
                                // strings that BuildDicionary passes through GetGridValue.
                                _data = JsonConvert.DeserializeObject<Data>(dataToken.ToString());
                               
                                security_name = _data.stock_name;
                                if (!string.IsNullOrEmpty(_data.limitup_data))
                                {
                                    // Each row's date is changed in place from yyyyMMdd to
                                    // yyyy/MM/dd, then rows are sorted in descending text order.
                                    // When every date is zero-padded, the newest day comes first.
                                    _limitupData = JsonConvert.DeserializeObject<List<LimitupData>>(_data.limitup_data).Select(it =>
                                    {
                                        var datet = GetDateTimeString(it.date); it.date = datet; return it;
                                    }).OrderByDescending(it=>it.date).ToList();
                                }
                                var m_dict = BuildDicionary(_data);
                                Update_normal_data(m_dict);
                            }
                            else
                            {
                                _dataTest = JsonConvert.DeserializeObject<DataTest>(dataToken.ToString());
                                security_name = _dataTest.stock_name;
                                if (!string.IsNullOrEmpty(_dataTest.limitup_data))
                                {
                                    _limitupData = JsonConvert.DeserializeObject<List<LimitupData>>(_dataTest.limitup_data).Select(it =>
                                    {
                                        var datet = GetDateTimeString(it.date); it.date = datet; return it;
                                    }).OrderByDescending(it=>it.date).ToList();
                                }
                                var m_dict = BuildTestDicionary(_dataTest);
                                Update_normal_data(m_dict);
                            }

                        }
                         
                       
                        catch(Exception e)
                        {    
                            
                        }
                        finally
                        {
                            // Runs even when deserialization throws, so the grid is bound to
                            // whatever list was built, an empty list on failure, as long as
                            // isShowGene is still true.
                            if (isShowGene)
                            {
                                thisyear_limitup_Grid.DataSource = _limitupData;
                            }
                        }
                       
                       
                    }
                }
            }
            catch(Exception e)
            {
                 
            }
        }

        /// <summary>
        /// Inserts a slash after the four-digit year, then after the month: "yyyyMMdd" becomes
        /// "yyyy/MMdd" and then "yyyy/MM/dd". Text shorter than 7 characters makes Insert throw.
        /// </summary>
        private string GetDateTimeString(string date)
        {
            return date.Insert(4, "/").Insert(7,"/");
        }

        /// <summary>
        /// Building from a default Data gives zero id and counts, null code and name, empty rates,
        /// an empty success rate and a default created_at. Update_normal_data writes those into
        /// every tagged block that BuildDicionary covers.
        /// </summary>
        void clear_data()
        {
            var m_dict = BuildDicionary(new Data());
            Update_normal_data(m_dict);

            if (isShowGene)
            {
                thisyear_limitup_Grid.DataSource = new List<LimitupData>();
            }
        }


        /// <summary>
        /// Always blanks the view first, then requests only when the security's code and market
        /// pass the checks below. Any exception, including one thrown by clear_data, is swallowed.
        /// </summary>
        public override void StartDataFeed()
        {
            try
            {
                clear_data();


              
                    if (security.Code != new Code("") && security.Market != (Market)"")
                    {
                        do_request();
                    }

                
            }
            catch (Exception e)
            {
                
            }
           
        }

        /// <summary>
        /// Only the stock request is held in requestor, so only it is cancelled. Setting it to null
        /// lets do_request skip the cancel on the next start.
        /// </summary>
        public override void StopDataFeed()
        {
            if (requestor != null)
            {
                requestor.Cancel();
                requestor = null;
            }

            clear_data();
        }
    }
}
