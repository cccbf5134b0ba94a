/*
 * Renders one row of a left-hand quote list: the security's name and code, latest price, rise
 * percentage, and an extra area that shows either a sort-field value or a style-chosen element (a
 * mini chart or a text value). Setting Security stops the old feeds and, when the row is visible,
 * runs a one-shot request (do_request) and a realtime push subscription (do_subscription). Both
 * paths feed the same update_data method on the UI thread. Some fields are also polled by a global
 * timer through TimerElapedCallBack. Most paths are steered by two pieces of shared state:
 * _center_show_sort_field and _leftItemstyle. Async replies are dropped when either of these, or
 * the security, has changed since the request was sent.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using Weldalio.Sdk.Datas.Telsatix;
using StockNameCache = Weldalio.Sdk.StockNameQuery.StockNameCache;
using Weldalio.Table;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// List row widget. It accepts a security, a style for the extra area, an optional sort field
    /// and timer callbacks. Before update_data or GetPluginContext run, the current style must
    /// already have an entry in customizelist, because both index it directly.
    /// </summary>
    public class QuotationPageLeftItemWidget : Widget, Weldalio.Context.ISecuritySettable, Weldalio.UI.INewThemeColorChangedInterface, Weldalio.Sdk.ModuleModel.ILeftItemStyleSettable, Weldalio.Sdk.ModuleModel.ILeftListWidgetSecuritiesSettable, Weldalio.Core.ITimerCallBackSettable
    {
        /// <summary>
        /// Maps iwencai field captions to number formats. The keys are regular expressions matched
        /// anywhere in the caption with Regex.IsMatch. The first four keys are literal text and the
        /// last uses wildcards, so any caption containing that text matches.
        /// </summary>
        private readonly Dictionary<string, FieldValueFormat> iwencaidic = new Dictionary<string, FieldValueFormat>
        {
            { "融资融券", FieldValueFormat.Amount }, { "昨日陆股通净买入额", FieldValueFormat.Volume }, { "昨日陆股通净买入量", FieldValueFormat.Volume },  { "昨日陆股通持股量", FieldValueFormat.Volume },  { ".*涨跌幅.*", FieldValueFormat.Percent }
        };
        /// <summary>
        /// Shared by every instance. The list order decides which service claims a field:
        /// do_request lets each service take the fields its IsFilter accepts and removes them
        /// before the next service is asked.
        /// </summary>
        public static List<IFieldRquestInterface> RequestServices { get; } =
               new List<IFieldRquestInterface>
            {
               new RequestV3Statscalc(),
               new RequestV2WithCache()
            };

        /// <summary>
        /// Holds at most one element per style, each also a child of extra_Grid. Exactly one of
        /// these elements is made visible at a time, unless a sort field is shown.
        /// </summary>
        private Dictionary<Weldalio.Sdk.ModuleModel.LeftItemStyle, UIElement> customizelist = new Dictionary<LeftItemStyle, UIElement>();

        /// <summary>
        /// Shows the value of the current sort field in the bottom-right of extra_Grid. It is
        /// visible only while a sort field is set.
        /// </summary>
        private TextBlock block = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };


        /// <summary>
        /// Holds the sort-field block and the style elements. It is sized in the SizeChanged
        /// handler and spans the whole row grid.
        /// </summary>
        private Grid extra_Grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Visible, Margin = new Thickness(0, 7, 0, 7) };

        private TextBlock security_name = new TextBlock();

        private TextBlock security_code = new TextBlock();

        private TextBlock security_latest = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 6, 12, 0) };

        private TextBlock security_rise_percentage = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 12, 6) };

        /// <summary>
        /// Star marking a security that is in the local security list. Its visibility is refreshed
        /// after each request.
        /// </summary>
        private WeldalioIcon selected_star = new WeldalioIcon("System.UserStar", BrushKeys.Gold7, BrushKeys.Gold7) { Visibility = Visibility.Collapsed };
        /// <summary>
        /// Frame for the small fixed label beside the name. It is added to the name row only when
        /// the IsDisplayMainForce config is on.
        /// </summary>
        private Border mainContBorder = new Border { CornerRadius = new CornerRadius(1), BorderThickness = new Thickness(1), Margin = new Thickness(4, 1, 0, 0), VerticalAlignment = VerticalAlignment.Center, Height = 12, Visibility = Visibility.Collapsed };
        private TextBlock text = new TextBlock() { Text = "主力", FontSize = 8, Margin = new Thickness(1, 0, 1, 1), TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// Base fields for every request and subscription. The Security setter adds or removes
        /// pre_settlement on this list depending on the market, so the list changes as securities
        /// change.
        /// </summary>
        private readonly List<QuoteField> req_fields = new List<QuoteField>
        {
            QuoteFields.security_name, QuoteFields.full_code, QuoteFields.latest, QuoteFields.rise_percentage, QuoteFields.stop_brand
        };

        //涨停 跌停
        private readonly List<QuoteField> ListFields = new List<QuoteField>
        {
            QuoteFields.upperlim, QuoteFields.lowerlim
        };

        /// <summary>
        /// Starts as BadSecurity. Until a real security is set, the feed methods return early.
        /// </summary>
        private Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;

        /// <summary>
        /// Live push jobs for the current security. do_subscription and StopDataFeed always stop
        /// and clear these before anything new is added.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();


        public QuotationPageLeftItemWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Builds the fixed layout once. The style elements are added to extra_Grid later, when
            // leftItemstyle is set.
            this.Child = CreateNewGrid();

            SizeChanged += (sender, e) =>
            {
                // The extra area takes a third of the row plus 5. A 300 by 60 row gives 105 by 44.
                // Math.Max keeps the height at 0 for rows shorter than 16.
                this.extra_Grid.Width = e.NewSize.Width / 3 + 5;
                this.extra_Grid.Height = Math.Max(e.NewSize.Height - 16, 0);

                return;
            };
        }

        /// <summary>
        /// The list-setting subscription lives only while the row is visible and is removed in
        /// UnSubscribeWhenDisvisible.
        /// </summary>
        public override void SubscribeWhenVisible()
        {
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
        }

        public override void UnSubscribeWhenDisvisible()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
        }

        /// <summary>
        /// Recolours the rise percentage when list settings change, without a new request. It
        /// rebuilds a one-field dictionary from the text already on screen.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent arg_event)
        {
            if (this.IsVisible)
            {
                var percent = 0d;
                // For example, "2.35%" becomes 2.35 after the percent sign is trimmed. Text that
                // does not parse, such as a placeholder, leaves the colour unchanged.
                var text = this.security_rise_percentage.Text.ToString().TrimEnd('%');
                if (text.TryValueAsDouble(out percent))
                {
                    var loc_dic = new Dictionary<Field, object>();
                    loc_dic[QuoteFields.rise_percentage] = percent;
                    this.security_rise_percentage.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.rise_percentage, loc_dic, FieldValueColor.Average, FieldColorKeyCoverter.ConvertStatus.Answer));
                }
            }
        }

        /// <summary>
        /// Builds the element for a style and registers it once. A later call for a style that is
        /// already in customizelist creates a new element, but only the first registered one is
        /// kept and shown.
        /// </summary>
        private void CreateCustomizecontrol(Weldalio.Sdk.ModuleModel.LeftItemStyle style)
        {

            UIElement elemet;
            switch (style)
            {
                case LeftItemStyle.TimeShareChars:
                    {
                        // The time-share style hosts a data analysis widget set to a single
                        // MiniMinute chart. It has a transparent background and no cell border.
                        elemet = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                        (elemet as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[] { Weldalio.Sdk.DataAnalysis.MiniMinute };
                        (elemet as IDataAnalysisLayoutConfigurable).CellBorderThickness = new Thickness(0);
                        (elemet as Widget).SizeChanged += this.QuotationPageLeftItemWidget_SizeChanged;
                        (elemet as Widget).SetBackgroundKey(Weldalio.UI.BrushKeys.Transparent);
                        // The chart only receives the security once it becomes visible (see
                        // Mini_IsVisibleChanged).
                        elemet.IsVisibleChanged += Mini_IsVisibleChanged;
                    }
                    break;

                case LeftItemStyle.KLineChars:
                    {
                        // The K-line style is built the same way with MiniDaily60, plus a small
                        // caption pinned to the top-left corner.
                        elemet = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                        (elemet as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[] { Weldalio.Sdk.DataAnalysis.MiniDaily60 };
                        (elemet as Widget).SizeChanged += this.QuotationPageLeftItemWidget_SizeChanged;
                        (elemet as IDataAnalysisLayoutConfigurable).CellBorderThickness = new Thickness(0);
                        (elemet as Widget).SetBackgroundKey(Weldalio.UI.BrushKeys.Transparent);

                        var cycledescription = new TextBlock
                        {
                            Text = "60日",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top
                        };
                        cycledescription.SetFontSizeKey(FontKeys.Smallest);
                        cycledescription.SetForegroundKey(BrushKeys.C3);

                        ((((elemet as Widget).Child as Grid) as Panel).Children as UIElementCollection).Add(cycledescription);

                        elemet.IsVisibleChanged += Mini_IsVisibleChanged;
                    }
                    break;
                case LeftItemStyle.industry:
                    {
                        // The industry text trims with an ellipsis because block names can be
                        // longer than the extra area.
                        var tb = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom, TextTrimming = TextTrimming.CharacterEllipsis };
                        elemet = tb;
                        (elemet as TextBlock).SetFontSizeKey(FontKeys.Normal);
                    }
                    break;

                // PE and money-flow values share one right-aligned text block layout.
                case LeftItemStyle.PE:
                case LeftItemStyle.IncomingFolw:
                    {
                        var tb = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
                        elemet = tb;
                        (elemet as TextBlock).SetFontSizeKey(FontKeys.Normal);
                    }
                    break;

                default:
                    // Other styles get an empty placeholder element. This keeps
                    // customizelist[_leftItemstyle] lookups valid for them.
                    elemet = new UIElement();
                    break;
            }
            if (!customizelist.ContainsKey(style))
            {
                customizelist.Add(style, elemet);
                this.extra_Grid.Children.Add(elemet);
            }
        }

        /// <summary>
        /// When a mini chart becomes visible, each of its charts is pointed at the current
        /// security. A chart that was hidden while the security changed catches up this way.
        /// </summary>
        private void Mini_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(true))
            {
                foreach (var chart in (sender as Weldalio.Sdk.IDataAnalysisConfigurable).Charts)
                {
                    (chart as ISecuritySettable).Security = _security;
                }
            }
        }

        private void QuotationPageLeftItemWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (sender as Weldalio.Sdk.IDataAnalysisConfigurable).Resize(1,1);
        }

        /// <summary>
        /// Two star columns split the width 4:3, so a 700-wide row gives 400 to the name and code
        /// and 300 to the price and percentage. Both rows size to their content.
        /// </summary>
        private Grid CreateNewGrid()
        {
            var gridres = new Grid
            {
                ColumnDefinitions = {
                    new ColumnDefinition() { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) },
                }
            };

            gridres.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            gridres.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            security_name.SetFontSizeKey(FontKeys.Normal);
            security_code.SetFontSizeKey(FontKeys.Normal);
            security_latest.FontWeight = FontWeights.Bold;
            security_latest.SetFontSizeKey(FontKeys.Normal);
            security_rise_percentage.SetFontSizeKey(FontKeys.Normal);

            StackPanel stack0 = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(8, 6, 0, 0) };
            stack0.Children.Add(security_name);
            // The framed label appears after the name only when this special config is enabled.
            // Otherwise the border is never parented.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.IsDisplayMainForce))
            {
                text.SetForegroundKey(BrushKeys.DataFieldValue);
                mainContBorder.SetBorderBrushKey(BrushKeys.DataFieldValue);
                mainContBorder.Child = text;
                stack0.Children.Add(mainContBorder);
            }

            block.SetFontSizeKey(FontKeys.Normal);
            // The sort-field block is added to extra_Grid first, before any style element.
            this.extra_Grid.Children.Add(block);

            // extra_Grid is added to the grid before the text stacks. WPF draws later children on
            // top, so the name, code and prices render above the chart or value area.
            gridres.AddChild(extra_Grid, 0, 2, 0, 2);
            gridres.AddChild(stack0, 0, 0);
            StackPanel stack1 = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(8, 0, 0, 6) };
            System.Windows.Controls.Label label = new System.Windows.Controls.Label
            {
                Height = 16,
                Width = 16,
                Margin = new Thickness(4, 0, 0, 0)
            };
            // The star is wrapped in a fixed 16 by 16 label so the code row keeps its height
            // whether or not the star shows.
            label.Content = selected_star;
            stack1.Children.Add(security_code);
            stack1.Children.Add(label);

            gridres.AddChild(stack1, 0, 1);
            gridres.AddChild(security_latest, 1, 0);
            gridres.AddChild(security_rise_percentage, 1, 1);

            this.SetBackgroundKey(BrushKeys.Transparent);

            return gridres;
        }

        /// <summary>
        /// Setting the security always stops the old feeds first. A bad security, or a hidden row,
        /// therefore leaves the row with no feed until StartDataFeed runs again.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;

                StopDataFeed();

                if (Weldalio.Core.Security.IsNullOrBad(_security) || !this.IsVisible) return;

                // Markets whose rise is computed from the previous settlement, and option markets,
                // need pre_settlement. For every other market it is removed from the shared field
                // list.
                if (_security.Market.IsCalRisePercentByPreSettle() || _security.Market.IsOption())
                    req_fields.TryAddWithoutDuplicates(QuoteFields.pre_settlement);
                else
                    req_fields.Remove(QuoteFields.pre_settlement);

                // Attention rows run the full request on a worker thread. Other rows update the
                // mini charts and star right away and rely on the subscription for values.
                if (is_attention)
                {
                    Task.Run(do_request);
                }
                else
                {
                    if (_leftItemstyle == LeftItemStyle.TimeShareChars || _leftItemstyle == LeftItemStyle.KLineChars)
                    {
                        // Only the chart styles reach this lookup, and their element was created
                        // when leftItemstyle was set.
                        foreach (var chart in (customizelist[_leftItemstyle] as Weldalio.Sdk.IDataAnalysisConfigurable).Charts)
                        {
                            (chart as ISecuritySettable).Security = _security;
                        }
                    }

                    // Invoke is synchronous, so the star reflects the new security before the
                    // subscription starts.
                    Dispatcher.Invoke(new Action(() => { selected_star.Visibility = (SecurityLocalConfig.SecurityLocal.LocalSecurityList.Contains(_security)) ? Visibility.Visible : Visibility.Collapsed; }));
                }
                do_subscription();
            }
        }

        public override bool isLogicSealMember { get; set; }

        private Weldalio.Sdk.ModuleModel.LeftItemStyle _leftItemstyle = LeftItemStyle.Default;

        /// <summary>
        /// Changing the style is ignored while a non-zero sort field is set. For example, with a PE
        /// sort field active, assigning KLineChars does nothing.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.LeftItemStyle leftItemstyle
        {
            get
            {
                return _leftItemstyle;
            }
            set
            {
                // The sort field takes priority over the style for the extra area.
                if (!IsNoSortField(this._center_show_sort_field)) return;
                _leftItemstyle = value;

                CreateCustomizecontrol(_leftItemstyle);
                // Only the element of the chosen style stays visible, and the others collapse.
                // RestartDataFeed is then called so the field tied to the new style is requested.
                foreach (var iter in customizelist)
                {
                    if (iter.Key == _leftItemstyle)
                        iter.Value.Visibility = Visibility.Visible;
                    else
                        iter.Value.Visibility = Visibility.Collapsed;
                }
                this.RestartDataFeed();
            }
        }

        /// <summary>
        /// A null field and the zero field both mean that no sort field is chosen.
        /// </summary>
        private static bool IsNoSortField(Field field)
        {
            return null == field || field.Equals(QuoteFields.zero);
        }

        private Field _center_show_sort_field = QuoteFields.zero;

        public Field center_show_sort_field
        {
            set
            {
                // Null is stored as the zero field, so later Equals calls on
                // _center_show_sort_field cannot hit null.
                _center_show_sort_field = IsNoSortField(value) ? QuoteFields.zero : value;
                // Without a sort field, the style element shows and the block hides. With one,
                // every style element hides and the block shows the field's value.
                if (IsNoSortField(value))
                {
                    this.block.Visibility = Visibility.Collapsed;
                    foreach (var iter in customizelist)
                    {
                        if (iter.Key == _leftItemstyle)
                            iter.Value.Visibility = Visibility.Visible;
                        else
                            iter.Value.Visibility = Visibility.Collapsed;
                    }
                    return;
                }
                foreach (var iter in customizelist)
                {
                    iter.Value.Visibility = Visibility.Collapsed;
                }
                this.block.Visibility = Visibility.Visible;
            }
        }
        public bool is_attention { get; set; }

        public bool IsShowAddAttention { get; set; }

        private async Task do_request()
        {
            /*
             * 多处调用 do_request 时
             * fields 和 _center_show_sort_field 的值可能发生变化
             * 从请求回来数据分发时 设置焦点的状态不同
             */
            Field old_center_show_sort_field = _center_show_sort_field;
            // These snapshots let the result be dropped if the security, sort field or style
            // changes while the request awaits.
            LeftItemStyle old_leftItemstyle = _leftItemstyle;
            // The extra field is the sort field if one is set. Otherwise the style picks it: money
            // flow for IncomingFolw, PE TTM for PE, industry for industry. Chart styles get no
            // field but have their charts pointed at the security.
            Field add_field = _center_show_sort_field;

            if (add_field.Equals(QuoteFields.zero))
            {
                switch (_leftItemstyle)
                {
                    case LeftItemStyle.IncomingFolw:
                        {
                            add_field = QuoteFields.DDE_MONEY;
                        }
                        break;
                    case LeftItemStyle.PE:
                        add_field = QuoteFields.price_earnings_ttm;
                        break;
                    case LeftItemStyle.industry:
                        add_field = QuoteFields.industry;
                        break;
                    case LeftItemStyle.TimeShareChars:
                    case LeftItemStyle.KLineChars:
                        if (customizelist.TryGetValue(_leftItemstyle, out var ele))
                        {
                            foreach (var chart in (ele as Weldalio.Sdk.IDataAnalysisConfigurable).Charts)
                            {
                                (chart as ISecuritySettable).Security = _security;
                            }
                        }
                        break;

                    default:
                        break;
                }
            }


            // The zero field is filtered out so it is never requested.
            var fields = this.req_fields.Where(it => it != QuoteFields.zero).ToList();
            if (_security.Market.IsCalRisePercentByPreSettle() || _security.Market.IsOption())
            {
                fields.Add(QuoteFields.pre_settlement);
            }

            // Industry and the Optional* fields are kept out of the generic field request.
            // Industry is fetched separately below, and the Optional* fields are not fetched here
            // at all.
            if (add_field is QuoteField field && field != QuoteFields.zero && field != QuoteFields.industry && field != QuoteFields.OptionalTime && field != QuoteFields.OptionalProfit && field != QuoteFields.OptionalPrice)
            {
                fields.Add(field);
            }

            var req_security = _security;
            var dic = new Dictionary<Field, object>();
            // Industry comes from one of two calls. A sort on industry asks for the belonging
            // industry name, while the industry style parses the block name list.
            if (add_field.Equals(QuoteFields.industry))
            {
                if (_center_show_sort_field.Equals(QuoteFields.industry))
                {
                    var rsp = await Weldalio.Sdk.NewProtocol.DataCenter.RequestBelongIndustryNameV2(new List<Security> { req_security });
                    // The first reply row is read. A null value for the field shows as "--".
                    dic[add_field] = (new RealtimeReplyData(rsp)).data.Values.FirstOrDefault()[add_field] ?? "--";
                }
                else
                {
                    // The reply is a semicolon-separated list of comma-separated records. "--"
                    // stays in place unless a record qualifies.
                    var text = (await Weldalio.Sdk.NewProtocol.DataCenter.RequestSecurityBlockNamesV2(req_security)).AsString();
                    dic[add_field] = "--";
                    try
                    {
                        foreach (var iter in text.Split(';'))
                        {
                            if (iter != "0,,,0" && !string.IsNullOrEmpty(iter))
                            {

                                var arr = iter.Split(',');
                                // The first record with more than four parts, a non-empty second
                                // part and a fifth part equal to "1" wins. For example,
                                // "7,Metals,x,y,1" yields "Metals". Any "Ⅲ" characters are then
                                // removed from the name.
                                if (arr.Length > 4 && !string.IsNullOrEmpty(arr[1]) && arr[4] == "1")
                                {
                                    if (string.IsNullOrWhiteSpace(arr[1])) break;
                                    dic[add_field] = arr[1].Trim().Replace("Ⅲ", "");
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parse failure falls back to "--" and is reported to the APM centre
                        // instead of being rethrown.
                        dic[add_field] = "--";
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(QuotationPageLeftItemWidget), Business = "do_request" }, ex);
                    }
                }
            }

            // If the row moved to another security, sort field or style during the industry await,
            // this reply is stale and nothing is shown.
            if ((req_security != _security) ||
                (old_center_show_sort_field != this._center_show_sort_field) ||
                (old_leftItemstyle != this._leftItemstyle))
            {
                return;
            }

            foreach (var iter in RequestServices)
            {
                {
                    // Each service claims the fields it filters, and those fields are removed so
                    // later services do not ask for them again.
                    var iterFields = fields.Where(it => iter.IsFilter(it as Field)).OfType<Field>().ToList();
                    fields.RemoveAll(it => iterFields.Contains(it));
                    if (iterFields.Any())
                    {
                        var ret = await iter.GetFieldData(new List<Security>() { _security }, iterFields);
                        if (ret.ContainsKey(_security))
                        {
                            foreach (var i in ret[_security])
                            {
                                dic[i.Key] = i.Value;
                            }
                        }
                        else
                        {
                            // A reply missing the security sets the dictionary to null.
                            // update_data then shows placeholders for the whole row.
                            dic = null;
                            Logger.Error($"do_request{_security}请求坏包");
                        }
                    }
                }
            }

            // Results are applied on the UI thread, together with a refresh of the star.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.selected_star.Visibility = (SecurityLocalConfig.SecurityLocal.LocalSecurityList.Contains(_security)) ? Visibility.Visible : Visibility.Collapsed;
                update_data(dic, false, add_field);
            }));
        }

        /// <summary>
        /// Does nothing for a bad security or a hidden row. Otherwise it starts the one-shot
        /// request in the background and subscribes to pushes.
        /// </summary>
        public override void StartDataFeed()
        {

            if (Weldalio.Core.Security.IsNullOrBad(_security) || !this.IsVisible)
                return;

            Task.Run(do_request);
            do_subscription();
        }

        /// <summary>
        /// Stops both live sources: the global timer and the push jobs.
        /// </summary>
        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
            push_jobs?.Stop();
            push_jobs?.Clear();
        }

        /// <summary>
        /// Timer tick. It polls only the field named by TimerRequest and passes the row to
        /// update_data as a non-push update, so the price flash is not triggered.
        /// </summary>
        public async void TimerElapedCallBack()
        {
            List<QuoteField> fields = new List<QuoteField>(2);
            fields.Add(TimerRequest);
            var data = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(this._security, fields);
            var rtwc = new RealtimeReplyData(data, fields, null);
            if (rtwc.data.TryGetValue(this._security, out var dic))
            {
                this.update_data(dic, false, TimerRequest);
            }
        }
        /// <summary>
        /// Chooses the field that needs timer polling. These are PE TTM, money flow and the two
        /// price-cage limits when they are the sort field, or money flow and PE TTM when no sort
        /// field is set and the style asks for them. The zero field means no polling.
        /// </summary>
        private QuoteField TimerRequest
        {
            get
            {
                QuoteField request = QuoteFields.zero;
                if (_center_show_sort_field.Equals(QuoteFields.price_earnings_ttm) || _center_show_sort_field.Equals(QuoteFields.DDE_MONEY) || _center_show_sort_field.Equals(QuoteFields.PriceCageDownLimit) || _center_show_sort_field.Equals(QuoteFields.PriceCageUpLimit))
                {
                    request = _center_show_sort_field as QuoteField;
                }
                else if (_center_show_sort_field.Equals(QuoteFields.zero) && _leftItemstyle == LeftItemStyle.IncomingFolw)
                {
                    request = QuoteFields.DDE_MONEY;
                }
                else if (_center_show_sort_field.Equals(QuoteFields.zero) && _leftItemstyle == LeftItemStyle.PE)
                {
                    request = QuoteFields.price_earnings_ttm;
                }
                return request;
            }
        }

        /// <summary>
        /// Rebuilds the push subscription from scratch. Old jobs and the timer registration are
        /// cleared first, so repeated calls never stack handlers.
        /// </summary>
        private void do_subscription()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            GlobalTimers.Instance.UnRegistry(this);
            if (this.IsVisible)
            {
                QuoteField add_field = QuoteFields.zero;
                // Only a QuoteField sort field is subscribed. Any other field type falls back to
                // the style default.
                if (_center_show_sort_field is QuoteField field)
                    add_field = field;

                if (add_field.Equals(QuoteFields.zero))
                {
                    switch (_leftItemstyle)
                    {
                        case LeftItemStyle.PE:
                            add_field = QuoteFields.price_earnings_ttm;
                            break;
                        case LeftItemStyle.IncomingFolw:
                            add_field = QuoteFields.DDE_MONEY;
                            break;
                        default:
                            break;
                    }
                }

                var fields = this.req_fields.ToList();
                fields.Add(add_field);
                // The zero entry is dropped after adding, which covers both the style cases with
                // no extra field and an unset sort field.
                fields = fields.Where(it => it != QuoteFields.zero).ToList();
                if (_security.Market.IsCalRisePercentByPreSettle() || _security.Market.IsOption())
                {
                    fields.Add(QuoteFields.pre_settlement);
                }

                var new_jobs = Weldalio.Core.DataCenterExtension.SubscribeRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, new List<Security> { _security }, fields);

                foreach (var iter in new_jobs)
                {
                    iter.Pushed += (pushjob, rsp_v2) =>
                    {
                        // Only pushes that changed this security's data are applied.
                        if ((rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
                        {
                            // The security is captured before dispatching. If the row has been
                            // reused for another security when the dispatch runs, the update is
                            // skipped.
                            var securityBeforeUpdate = _security;
                            var reply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fields);

                            this.Dispatcher.InvokeAsync(new Action(() =>
                            {
                                if (securityBeforeUpdate != _security)
                                    return;

                                // Push updates pass true so that price flashes run and the name
                                // and code are left alone.
                                update_data(
                                    (Dictionary<Field, object>)reply.find_data_by_security(_security)
                                    , true
                                    , add_field);
                            }));
                        }
                    };
                }
                push_jobs.AddRange(new_jobs);

                if (!TimerRequest.Equals(QuoteFields.zero))
                {
                    // Registers for timer callbacks, with interval argument 8, only when
                    // TimerRequest names a field.
                    GlobalTimers.Instance.Registry(this, 8);
                }
            }
        }



        /// <summary>
        /// Applies a field dictionary to the row. A null dictionary means a failed request and
        /// fills the row with placeholders. Non-push updates also refresh the name and code. Every
        /// update refreshes the price, percentage and extra field when present.
        /// </summary>
        public async Task update_data(Dictionary<Field, object> dic, bool is_push, Field addfield)
        {
            if (dic is null)
            {
                this.security_name.Text = "--";
                this.security_name.SetForegroundKey(Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(_security));
                // The code is still shown from the security itself, so the row stays identifiable
                // even without data.
                this.security_code.Text = FieldTextConverter.Convert(_security, QuoteFields.full_code, _security.Code.ToString(), 0, dic);
                this.security_code.SetForegroundKey(BrushKeys.C2);

                this.security_latest.Text = "--";
                this.security_latest.SetForegroundKey(BrushKeys.C2);

                this.security_rise_percentage.Text = "--";
                this.security_rise_percentage.SetForegroundKey(BrushKeys.C2);

                // Text styles show "--", in the data value colour for PE and C2 otherwise. A chart
                // style hides its chart instead.
                if (customizelist[_leftItemstyle] is TextBlock tb)
                {
                    tb.Text = "--";

                    tb.SetForegroundKey(_leftItemstyle == LeftItemStyle.PE ? BrushKeys.DataFieldValue : BrushKeys.C2); 
                }
                else
                {
                    customizelist[_leftItemstyle].Visibility = Visibility.Collapsed;
                }

                return;
            }


            if (!is_push)
            {
                // A fresh request brings the style element back when no sort field is set, undoing
                // the collapse done for a null reply.
                if (_center_show_sort_field.Equals(QuoteFields.zero))
                {
                    customizelist[_leftItemstyle].Visibility = Visibility.Visible;
                }

                if (dic.ContainsKey(QuoteFields.security_name))
                {
                    var name = FieldTextConverter.Convert(_security, QuoteFields.security_name, dic, FieldValueFormat.text);
                    var formattedText = Theme.Fonts.MakeFormattedText(name, Brushes.Black, Theme.Fonts.Normal);
                    var nameWidth = formattedText.Width + this.Margin.Left;
                    
                    security_name.Text = name;
                    this.security_name.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.security_name, dic, FieldValueColor.SecurityName, FieldColorKeyCoverter.ConvertStatus.Answer));
                    // Fades the name's right edge when it would run into the chart area. This
                    // happens when the text width plus half the extra area exceeds half the row
                    // width by more than 8. For example, with a 300-wide row and a 105-wide area,
                    // a 110-wide name gives 110 + 52.5 - 150 = 12.5, so the mask is applied.
                    if (nameWidth + this.extra_Grid.ActualWidth / 2 - this.ActualWidth / 2 > 8 && this.ActualWidth != 0
                        && (_leftItemstyle == LeftItemStyle.TimeShareChars || _leftItemstyle == LeftItemStyle.KLineChars))
                    {
                        Color color = Colors.Black;
                        // Left to right, the name is fully opaque up to 20% of its width and then
                        // fades to alpha 25 at the right edge.
                        var maskBrush = new LinearGradientBrush
                        {
                            StartPoint = new System.Windows.Point(0, 0),
                            EndPoint = new System.Windows.Point(1, 0),
                            GradientStops = new GradientStopCollection
                            {
                                new GradientStop{ Offset = 0, Color = color },
                                new GradientStop{ Offset = .2, Color = color},
                                new GradientStop{ Offset =1, Color = Color.FromArgb(25, color.R, color.G, color.B)}
                            }
                        };
                        this.security_name.OpacityMask = maskBrush;
                    }
                    else
                    {
                        this.security_name.OpacityMask = null;
                    }
                }

                if (dic.ContainsKey(QuoteFields.full_code))
                {
                    var full_code = "";
                    // Option and OTC fund codes come from an async cache lookup. Until it returns,
                    // full_code is empty, so the code text is briefly cleared. It is filled in
                    // later only if the security has not changed.
                    if (Security.Market.IsOption()||Security.IsOtcFund())
                    {
                        var lookup_security = Security;
                        Dispatcher.BeginInvoke((Action)(async () =>
                        {
                            full_code = await StockNameCache.instance.AsyncGetOptionCodeByKey(lookup_security);
                            if (lookup_security == _security)
                                this.security_code.Text = full_code;
                        }));
                    }
                    else {
                        full_code = FieldTextConverter.Convert(_security, QuoteFields.full_code, _security.Code.ToString(), 0, dic);
                    }
                    var nameWidth = Theme.Fonts.MakeFormattedText(full_code, Brushes.Black, Theme.Fonts.Normal).Width + this.Margin.Left;

                    this.security_code.Text = full_code;
                    this.security_code.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.full_code, dic, FieldValueColor.Detail2, FieldColorKeyCoverter.ConvertStatus.Answer));

                    // Same fade rule as the name, measured on the code text.
                    if (nameWidth + this.extra_Grid.ActualWidth / 2 - this.ActualWidth / 2 > 8 && this.ActualWidth != 0
                        && (_leftItemstyle == LeftItemStyle.TimeShareChars || _leftItemstyle == LeftItemStyle.KLineChars))
                    {
                        Color color = Colors.Black;
                        var maskBrush = new LinearGradientBrush
                        {
                            StartPoint = new System.Windows.Point(0, 0),
                            EndPoint = new System.Windows.Point(1, 0),
                            GradientStops = new GradientStopCollection
                            {
                                new GradientStop{ Offset = 0, Color = color },
                                new GradientStop{ Offset = .2, Color = color},
                                new GradientStop{ Offset =1, Color = Color.FromArgb(25, color.R, color.G, color.B)}
                            }
                        };
                        this.security_code.OpacityMask = maskBrush;
                    }
                    else
                    {
                        this.security_code.OpacityMask = null;
                    }
                }
            }
            if (dic.ContainsKey(QuoteFields.latest))
            {
                // On pushes, the old and new price text are compared before the text is replaced,
                // so a change can flash the row.
                if (is_push)
                {
                    show_price_background_change(security_latest.Text, FieldTextConverter.Convert(_security, QuoteFields.latest, dic, FieldValueFormat.Price));
                }
                this.security_latest.Text = FieldTextConverter.Convert(_security, QuoteFields.latest, dic, FieldValueFormat.Price);
                // For the listed A-share and related markets, the limit prices are fetched on each
                // update. The price is underlined when it sits at a limit.
                if (this._security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
                {
                    var latest = RealtimeRowExtension.get_value(dic, QuoteFields.latest);
                    var rsp = new RealtimeReplyDataWithCache(await Weldalio.Core.DataCenterExtension.RequestRealTimeV2WithCache(Weldalio.Sdk.NewProtocol.DataCenter, new List<Security> { this._security }, this.ListFields), this.ListFields);
                    if (rsp.Data.TryGetValue(this._security, out var dic1))
                    {
                        var up = RealtimeRowExtension.get_value(dic1, QuoteFields.upperlim);
                        var down = RealtimeRowExtension.get_value(dic1, QuoteFields.lowerlim);
                        if (Helpers.IsLimitUpOrLimitDown(latest, up, down))
                        {
                            this.security_latest.TextDecorations = TextDecorations.Underline;
                        }
                        else if (this.security_latest.TextDecorations != null)
                        {
                            this.security_latest.TextDecorations = null;
                        }
                    }
                }
                else
                {
                    if (this.security_latest.TextDecorations != null)
                    {
                        this.security_latest.TextDecorations = null;
                    }
                }
                var color = FieldValueColor.Detail3;
                // A usable pre_settlement switches the price colour option from Detail3 to Rise.
                if (dic.ContainsKey(QuoteFields.pre_settlement) && !double.IsNaN(dic[QuoteFields.pre_settlement].ValueAsDouble()))
                {
                    color = FieldValueColor.Rise;
                }

                this.security_latest.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.latest, dic, color, FieldColorKeyCoverter.ConvertStatus.Answer));
            }

            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                // Kept in a field so that HandleThemeColorChanged can rebuild the attention
                // background later.
                percent = dic[QuoteFields.rise_percentage].ValueAsDouble();
                if (is_attention)
                {
                    // Zero and positive values use the red key, and negative values use green. The
                    // parent list item fades from transparent on the left to that colour on the
                    // right.
                    Color color = percent >= 0 ? Weldalio.UI.Theme.SolidColorBrushes[Weldalio.UI.BrushKeys.Red2].Color : Weldalio.UI.Theme.SolidColorBrushes[Weldalio.UI.BrushKeys.Green2].Color;
                    (this.Parent as ListBoxItem).Background = new LinearGradientBrush(Color.FromArgb(0, color.R, color.G, color.B), color, new Point(0, 0), new Point(1, 0));
                }
                
                this.security_rise_percentage.Text = FieldTextConverter.Convert(_security, QuoteFields.rise_percentage, dic, FieldValueFormat.RisePercent);
                this.security_rise_percentage.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, QuoteFields.rise_percentage, dic, FieldValueColor.Average, FieldColorKeyCoverter.ConvertStatus.Answer));
            }

            // The extra field is formatted from TextMap when it has an entry, and the iwencai and
            // Telsatix rules below replace it, with the later rule winning. The colour comes from
            // ColorMap, falling back to Detail.
            if (dic.ContainsKey(addfield) && addfield != QuoteFields.zero)
            {
                var FormatOption = FieldValueFormat.Normal;
                var colorOption = FieldValueColor.Detail;
                if (Weldalio.Sdk.FieldConvertors.TextMap.TryGetValue(addfield, out var major))
                {
                    FormatOption = major;
                }
                // For iwencai fields, the first dictionary pattern matching the ui_text decides
                // the format, overriding TextMap; for Telsatix fields, the field type decides the
                // format.
                if (addfield is IwencaiField addiwencaifield)
                {
                    if (this.iwencaidic.Any(it => Regex.IsMatch(addiwencaifield.ui_text, it.Key)))
                    {
                        FormatOption = this.iwencaidic.First(it => Regex.IsMatch(addiwencaifield.ui_text, it.Key)).Value;
                    }
                }
                if (addfield is TelsatixField telsatixField)
                {
                    FormatOption = FieldTypeConvert.GetTelsatixDataFormat(telsatixField.type);
                }
                if (Weldalio.Sdk.FieldConvertors.ColorMap.TryGetValue(addfield, out var detail))
                {
                    colorOption = detail;
                }

                // With a sort field, the value goes to the block. Otherwise it goes to the style's
                // text element. Chart styles have no text element, so the value is not shown.
                if (!IsNoSortField(this._center_show_sort_field))
                {
                    
                    this.block.Text = FieldTextConverter.Convert(_security, addfield, dic, FormatOption);
                    this.block.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, addfield, dic, colorOption, FieldColorKeyCoverter.ConvertStatus.Answer));
                }
                else
                {
                    if (customizelist[_leftItemstyle] is TextBlock tb)
                    {
                        tb.Text = FieldTextConverter.Convert(_security, addfield, dic, FormatOption);
                        tb.SetForegroundKey(FieldColorKeyCoverter.Convert(_security, addfield, dic, colorOption, FieldColorKeyCoverter.ConvertStatus.Answer));
                    }
                }
            }

        }

        /// <summary>
        /// Resets only the name colour to the self-stock colour key, leaving the text alone.
        /// </summary>
        public void UpdateSecurityNameColor()
        {
            this.security_name.SetForegroundKey(Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(_security));
        }

        public event SecuritiesAddOrDeleteDelegate OnAddSecuritiesAttention;

        /// <summary>
        /// Flashes the row green or red when the displayed price changes.
        /// </summary>
        private void show_price_background_change(string oldvalue, string newvalue)
        {
            if (oldvalue != newvalue)
            {
                // The old text must parse to a positive price. A placeholder or empty text parses
                // as 0 and stops here.
                double.TryParse(oldvalue, out double old_value);
                if (old_value <= 0)
                {
                    return;
                }
                // Selected rows are not flashed.
                var isSelect = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ListBoxItem>(this) is ListBoxItem lbi && lbi.IsSelected;
                if (isSelect)
                {
                    return;
                }
                // At most one flash per second: a change within one second of the last flash is
                // skipped.
                if ((DateTime.Now - this.BackGroupChangeTime).TotalSeconds <= 1)
                {
                    return;
                }
                BackGroupChangeTime = DateTime.Now;
                double.TryParse(newvalue, out double new_value);
                // Prices are compared to 6 decimals. For example, "10.00" to "10.01" plays the
                // rise storyboard, and equal rounded values play nothing.
                if (Math.Round(new_value, 6) > Math.Round(old_value, 6))
                {
                    this.BeginStoryboard(Theme.Storyboards["RiseStoryBoard"]);
                }
                else if (Math.Round(new_value, 6) < Math.Round(old_value, 6))
                {
                    this.BeginStoryboard(Theme.Storyboards["FallStoryBoard"]);
                }
            }
        }

        /// <summary>
        /// Last rise percentage applied. It is 0 until the first update, which counts as a rise for
        /// the attention colour.
        /// </summary>
        private double percent = 0;
        /// <summary>
        /// Time of the last flash, used for the one-second gap.
        /// </summary>
        private DateTime BackGroupChangeTime = DateTime.Now;

        /// <summary>
        /// Re-applies the attention gradient with the new theme's red or green, using the last
        /// stored percentage. Failures are reported to the APM centre instead of thrown.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            try
            {
                if (is_attention)
                {
                    Color color = percent >= 0 ? Weldalio.UI.Theme.SolidColorBrushes[Weldalio.UI.BrushKeys.Red2].Color : Weldalio.UI.Theme.SolidColorBrushes[Weldalio.UI.BrushKeys.Green2].Color;
                    (this.Parent as ListBoxItem).Background = new LinearGradientBrush(Color.FromArgb(0, color.R, color.G, color.B), color, new Point(0, 0), new Point(1, 0));
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(QuotationPageLeftItemWidget), Business = "HandleThemeColorChanged" }, ex);
            }
        }

        /// <summary>
        /// Restarts the feed only for a two-character market code that appears in the security's
        /// market text starting at its second character. Any other market code leaves the row
        /// untouched.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }
        /// <summary>
        /// Exports the row's visible texts as JSON. The style's text is added under the style name
        /// only when it is visible and holds a real value, not empty or "--".
        /// </summary>
        public JObject GetPluginContext()
        {
            var json = new JObject
            {
                ["SecurityName"] = security_name.Text,
                ["SecurityCode"] = security_code.Text,
                ["SecurityLatest"] = security_latest.Text,
                ["SecurityRisePercentage"] = security_rise_percentage.Text,
            };
            if (customizelist[_leftItemstyle] is TextBlock tb && tb.IsVisible && !string.IsNullOrEmpty(tb.Text) && tb.Text != "--")
            {
                json.Add(_leftItemstyle.ToString(), tb.Text);
            }
            return json;
        }
    }
}
