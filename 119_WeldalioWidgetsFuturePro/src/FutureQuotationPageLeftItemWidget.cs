/*
 * Shows one security's name, code, latest price and rise percentage, plus an optional extra field
 * in the centre, inside a two-column grid. Assigning security shows or hides the main-contract
 * badge and calls RestartDataFeed. StartDataFeed adjusts the shared req_fields list, and
 * do_subscription subscribes to realtime pushes. OnPushed keeps only pushes for the current
 * security and runs update_data on the widget's dispatcher. A latest-price change plays a rise or
 * fall storyboard at most once per second, and HandleThemeColorChanged reloads the storyboards
 * when the theme name changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Native;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;


using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Weldalio.Widgets.FuturePro
{
    /// <summary>
    /// 期货行情列表页左下方Widget
    /// 显示单个品种的名称、代码、最新价和涨跌幅
    /// </summary>
    public class FutureQuotationPageLeftItemWidget : Widget, ISecuritySettable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Last rise percentage read from a push in update_data.
        /// </summary>
        private double percent = 0;
        /// <summary>
        /// Time of the last price flash. It defaults to DateTime.MinValue, so the first change is
        /// never throttled.
        /// </summary>
        private DateTime BackGroupChangeTime;

        // 调用爱问财金融客户端字段接口爱问财1-8数据项UI展示
        private readonly Dictionary<string, FieldValueFormat> iwencaidic = new Dictionary<string, FieldValueFormat>
        {
            { "融资融券",                 FieldValueFormat.WenCai_Stock_Short_Long }
           ,{ "昨日陆股通净买入额",        FieldValueFormat.Two_PointNumber }
           ,{ "昨日陆股通净买入量",        FieldValueFormat.Two_PointNumber }
           ,{ "昨日陆股通持股量",          FieldValueFormat.Two_PointNumber }
        };

        /// <summary>
        /// Shows the extra field's value. It stays collapsed until center_show_sort_field is set to
        /// something other than QuoteFields.zero.
        /// </summary>
        private TextBlock block = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        /// <summary>
        /// Its width and height are set from the widget size by the SizeChanged handler in the
        /// constructor.
        /// </summary>
        private Grid extra_Grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Visible, Margin = new Thickness(0, 7, 0, 7), };
        private TextBlock security_name = new TextBlock();
        private TextBlock security_code = new TextBlock();
        private TextBlock security_latest = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 6, 12, 0) };
        private TextBlock security_rise_percentage = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 12, 6) };
        /// <summary>
        /// Main-contract badge. It is built into the layout only when the licence config is on, and
        /// the security setter toggles its visibility.
        /// </summary>
        private Border mainContBorder = new Border() { CornerRadius = new CornerRadius(1), BorderThickness = new Thickness(1), Margin=new Thickness(4, 1, 0, 0), VerticalAlignment = VerticalAlignment.Center, Height = 12, Visibility = Visibility.Collapsed };
        private TextBlock text = new TextBlock() { Text = "主力", FontSize = 8, Margin = new Thickness(1, 0, 1, 1), TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center, };

        /// <summary>
        /// Shared by do_subscription, which requests these fields, and OnPushed, which parses
        /// pushes with them. center_show_sort_field can add to it, and StartDataFeed adds or
        /// removes pre_settlement.
        /// </summary>
        private readonly List<QuoteField> req_fields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.stop_brand
        };

        /// <summary>
        /// Builds a 3:2 star-width layout. Name (with the optional badge) sits above code on the
        /// left; latest sits above rise percentage, right-aligned; extra_Grid spans both rows.
        /// </summary>
        private Grid CreateNewGrid()
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    },
                RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength() },
                        new RowDefinition() { Height = new GridLength() },
                    }
            };

            security_name.SetFontSizeKey(FontKeys.Normal);

            security_code.SetFontSizeKey(FontKeys.Normal);

            security_latest.FontWeight = FontWeights.Bold;
            security_latest.SetFontSizeKey(FontKeys.Normal);

            security_rise_percentage.SetFontSizeKey(FontKeys.Normal);

            StackPanel stackPanel3 = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = new Thickness(8, 6, 0, 0) };
            stackPanel3.Children.Add(security_name);
            //增加主连标志
            if (Helpers.GetSpecialConfig(Functions.Index_License_Signal_Border))
            {
                text.SetForegroundKey(BrushKeys.DataMacro);
                mainContBorder.SetBorderBrushKey(BrushKeys.DataMacro);
                mainContBorder.Child = text;
                stackPanel3.Children.Add(mainContBorder);
            }

            block.SetFontSizeKey(FontKeys.Normal);
            extra_Grid.Children.Add(block);
            grid.AddChild(extra_Grid, 0, 2, row_span: 2);
            grid.AddChild(stackPanel3, 0, 0);

            StackPanel stackPanel4 = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = new Thickness(8, 0, 0, 6) };
            stackPanel4.Children.Add(security_code);
            grid.AddChild(stackPanel4, 0, 1);

            grid.AddChild(security_latest, 1, 0);
            grid.AddChild(security_rise_percentage, 1, 1);
            this.SetBackgroundKey(BrushKeys.Transparent);
            return grid;
        }

        /// <summary>
        /// Reloaded in HandleThemeColorChanged when the theme changes.
        /// </summary>
        private Color RiseFlash = Theme.ResourceColor("PalleteColor.Rise.Flash2");
        private Color FallFlash = Theme.ResourceColor("PalleteColor.Fall.Flash2");

        /// <summary>
        /// Static, so one storyboard instance is shared by every widget. It is loaded lazily on the
        /// first flash and replaced by any widget that sees a theme change.
        /// </summary>
        static private Storyboard RiseStoryBoard { get; set; }

        static private Storyboard FallStoryBoard { get; set; }

        private Security _security = Security.BadSecurity;

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get { return _security; }
            set
            {
                this._security = value;
                // The badge shows only when the config is on, the market is future or spot, and
                // MainContractClass reports a main contract.
                if (Helpers.GetSpecialConfig(Functions.Index_License_Signal_Border) && value.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(security))
                {
                    // 显示主连标识
                    mainContBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    mainContBorder.Visibility = Visibility.Collapsed;
                }

                RestartDataFeed();
            }
        }

        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        public override bool isLogicSealMember { get; set; }

        public string color_profile_name { get; set; } = Theme.LastThemeName;

        /// <summary>
        /// QuoteFields.zero means no extra field is shown.
        /// </summary>
        private Field _center_show_sort_field = QuoteFields.zero;
        public Field center_show_sort_field
        {
            set
            {
                _center_show_sort_field = value;
                // The field is requested from the next subscription onward, since this setter does
                // not resubscribe. Only a QuoteField is added, so an IwencaiField is not.
                // Switching to another field does not remove the previous one.
                if (!req_fields.Contains(value))
                {
                    var quoteField = value as QuoteField;
                    if (quoteField != null && quoteField != QuoteFields.zero)
                        req_fields.Add(quoteField);
                }
                if (value == QuoteFields.zero)
                    block.Visibility = Visibility.Collapsed;
                else
                    block.Visibility = Visibility.Visible;
            }

        }

        public FutureQuotationPageLeftItemWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = this.CreateNewGrid();
            Loaded += OnThemeColorLoaded;

            // The centre area tracks the widget size. For example, a 240×60 widget gives
            // extra_Grid 85 wide (240/3+5) and 44 high (60−16).
            SizeChanged += (sender, e) => 
            {
                extra_Grid.Width = e.NewSize.Width / 3 + 5;
                extra_Grid.Height = e.NewSize.Height - 16;
            };

        }

        /// <summary>
        /// Returns without subscribing when the security is null or bad, or when the widget is not
        /// visible.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security))
                return;

            if (!IsVisible)          //滚动列表可见性控制，切换页面会把不可见的代码取消
                return;

            // pre_settlement is kept only for futures, spot and options, so update_data can choose
            // the settlement-based colour. It is removed otherwise because req_fields persists
            // when the security changes.
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
            {
                //期货单独添加昨结算字段
                if (!req_fields.Contains(QuoteFields.pre_settlement))
                {
                    req_fields.Add(QuoteFields.pre_settlement);
                }
            }
            else
            {
                if (req_fields.Contains(QuoteFields.pre_settlement))
                {
                    req_fields.Remove(QuoteFields.pre_settlement);
                }
            }

            do_subscription();
        }
        /// <summary>
        /// Stops and clears earlier jobs first, so a widget holds at most one set of subscriptions.
        /// When it is invisible, it ends with none.
        /// </summary>
        private void do_subscription()
        {
            push_jobs?.Stop();
            push_jobs.Clear();

            if (IsVisible)
            {
                // QuoteFields.zero is only the "no field" marker and is never requested. Distinct
                // removes the pre_settlement added again below when StartDataFeed already put it
                // in req_fields.
                var filtered_req_fields = req_fields.Where(it => it != QuoteFields.zero).ToList();
                if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
                {
                    //期货单独添加昨结算字段
                    filtered_req_fields.Add(QuoteFields.pre_settlement);
                }

                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { _security }, filtered_req_fields.Distinct());
                foreach (var job in jobs)
                {
                    // Handlers are attached before the jobs are stored, so StopDataFeed can stop
                    // every job that delivers pushes.
                    job.Pushed += OnPushed;
                }
                push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// Parses the push with the current req_fields and blocks until update_data has run on the
        /// widget's dispatcher. _security is read again inside the dispatched call.
        /// </summary>
        private void OnPushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                return;
            }
            var reply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, req_fields);
            Dispatcher.Invoke(() =>
            {
                var dic = reply.find_data_by_security(_security);
                this.update_data(dic, true, _center_show_sort_field);
            });
        }

        public override void StopDataFeed()
        {

            push_jobs?.Stop();
            push_jobs.Clear();
        }

        /// <summary>
        /// Each label updates only when its field is in dic, so a partial push leaves the other
        /// labels as they are. is_push enables the price flash, and addfield feeds the centre
        /// block.
        /// </summary>
        public void update_data(Dictionary<Field, object> dic, bool is_push, Field addfield)
        {
            if (dic == null)
                return;

            if (dic.ContainsKey(QuoteFields.security_name))
            {
                var text = FieldTextConverter.Convert(this._security, QuoteFields.security_name, dic, FieldValueFormat.Default);
                security_name.Text = text;
                security_name.ToolTip = text;
                security_name.SetForegroundKey(FieldColorKeyCoverter.Convert(this._security, QuoteFields.security_name, dic, FieldValueColor.Default));
            }

            if (dic.ContainsKey(QuoteFields.full_code))
            {
                // Option and OTC fund codes come from an async lookup. lookup_security captures
                // the security at call time, so a result arriving after the security changed is
                // discarded.
                if (security.Market.IsOption() || security.IsOtcFund())
                {
                    var lookup_security = security;
                    Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        if (lookup_security.Market.IsOption() || lookup_security.IsOtcFund())
                        {
                            var code = await StockNameCache.instance.AsyncGetOptionCodeByKey(lookup_security);
                            if (lookup_security == _security)
                                security_code.Text = code;
                        }

                    }));
                }
                else
                {
                    security_code.Text = FieldTextConverter.Convert(this._security, QuoteFields.full_code, this._security.Code.ToString(), FieldValueFormat.Default, dic);
                }
                security_code.SetForegroundKey(FieldColorKeyCoverter.Convert(this._security, QuoteFields.full_code, dic, FieldValueColor.TextBlock_DataNormal));
            }

            if (dic.ContainsKey(QuoteFields.latest))
            {
                if (is_push)
                {
                    // Must run before the assignment below, because the flash compares the label's
                    // old text with the new text.
                    this.show_price_background_change(security_latest.Text, FieldTextConverter.Convert(this._security, QuoteFields.latest, dic, FieldValueFormat.ThreePointNumber));
                }
                security_latest.Text = FieldTextConverter.Convert(this._security, QuoteFields.latest, dic, FieldValueFormat.ThreePointNumber);

                FieldValueColor flag = FieldValueColor.TextBlock_Latest;

                // A numeric pre_settlement switches the colour rule to the settlement-based one. A
                // missing or NaN value keeps the default latest colour.
                if (dic.ContainsKey(QuoteFields.pre_settlement) && !double.IsNaN(dic[QuoteFields.pre_settlement].ValueAsDouble()))
                {
                    flag = FieldValueColor.SL_TBlk_Pre_Settlement;
                }
                security_latest.SetForegroundKey(FieldColorKeyCoverter.Convert(this._security, QuoteFields.latest, dic, flag));
            }
            if (dic.ContainsKey(QuoteFields.rise_percentage))
            {
                this.percent = dic[QuoteFields.rise_percentage].ValueAsDouble();
                security_rise_percentage.Text = FieldTextConverter.Convert(this._security, QuoteFields.rise_percentage, dic, FieldValueFormat.SignThreePointNumberPercent);
                security_rise_percentage.SetForegroundKey(FieldColorKeyCoverter.Convert(this._security, QuoteFields.rise_percentage, dic, FieldValueColor.TextBlock_StockPrice));
            }

            // The format starts at Default, then is overridden by TextMap, then by iwencaidic
            // using the field's ui_text. The colour comes from ColorMap or falls back to
            // TextBlock_Normal.
            if (dic.ContainsKey(addfield) && addfield != QuoteFields.zero)
            {
                var value = FieldValueFormat.Default;
                var color = FieldValueColor.TextBlock_Normal;

                FieldValueFormat tmp;
                if (FieldConvertors.TextMap.TryGetValue(addfield, out tmp))
                {
                    value = tmp;
                }

                var field_temp = addfield as IwencaiField;
                FieldValueFormat tmp1;
                if (field_temp != null && iwencaidic.TryGetValue(field_temp.ui_text, out tmp1))
                {
                    value = tmp1;
                }


                FieldValueColor tmp2;
                if (FieldConvertors.ColorMap.TryGetValue(addfield, out tmp2))
                {
                    color = tmp2;
                }

                // OnPushed passes _center_show_sort_field as addfield, so this writes the block
                // only while a real extra field is selected.
                if (this._center_show_sort_field != QuoteFields.zero && this._center_show_sort_field != null)
                {
                    block.Text = FieldTextConverter.Convert(this._security, addfield, dic, value);
                    block.SetForegroundKey(FieldColorKeyCoverter.Convert(this._security, addfield, dic, color));
                }
            }
        }

        /// <summary>
        /// Parses both label texts. An empty or unparsable old text gives 0, so the first price
        /// never flashes. Rounding to 6 decimals means 3000.0000001 against 3000 counts as equal,
        /// while "3512" to "3513" plays the rise storyboard. The timestamp is set before the new
        /// value is parsed, so an unparsable new value still uses up the one-second window.
        /// </summary>
        private void show_price_background_change(string oldvalue, string newvalue)
        {
            if (oldvalue != newvalue)
            {
                double old_value = 0;
                double.TryParse(oldvalue, out old_value);
                if (old_value <= 0)
                    return;

                var parent = this.get_nearest_parent_with_type<ListBoxItem>();
                // A selected list row is skipped so the flash does not paint over the selection.
                if (parent != null && parent.IsSelected == true)
                    return;

                if ((DateTime.Now - BackGroupChangeTime).TotalSeconds <= 1)             //1秒内，涨跌闪烁效果只触发一次
                    return;
                BackGroupChangeTime = DateTime.Now;

                double new_value = 0;
                if (double.TryParse(newvalue, out new_value))
                {
                    if (Math.Round(new_value, 6) > Math.Round(old_value, 6))
                    {
                        if (RiseStoryBoard == null)
                            RiseStoryBoard = Theme.ResourceAs<Storyboard>("RiseStoryBoard");
                        this.BeginStoryboard(RiseStoryBoard);
                    }
                    else if (Math.Round(new_value, 6) < Math.Round(old_value, 6))
                    {
                        if (FallStoryBoard == null)
                            FallStoryBoard = Theme.ResourceAs<Storyboard>("FallStoryBoard");
                        this.BeginStoryboard(FallStoryBoard);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when the theme name is unchanged. Because color_profile_name starts as the
        /// theme name at construction, the first Loaded call reloads only if the theme changed
        /// since then. The name is recorded even if a load throws, so that theme is not retried.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            if (this.color_profile_name != Theme.LastThemeName)
            {
                try
                {
                    RiseFlash = Theme.ResourceColor("PalleteColor.Rise.Flash2");
                    FallFlash = Theme.ResourceColor("PalleteColor.Fall.Flash2");
                    RiseStoryBoard = Theme.ResourceAs<Storyboard>("RiseStoryBoard");
                    FallStoryBoard = Theme.ResourceAs<Storyboard>("FallStoryBoard");
                }
                catch (Exception)
                {

                }
                this.color_profile_name = Theme.LastThemeName;
            }


        }

        /// <summary>
        /// Runs on Loaded so a theme switch made while the widget was unloaded is picked up.
        /// </summary>
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
            if (IsLoaded)
                HandleThemeColorChanged();
        }

        /// <summary>
        /// Restarts when a two-character market code is found at index 1 of the security's market
        /// string. For example, a market string "XAB" with market "AB" gives IndexOf 1 and restarts
        /// the feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                this.RestartDataFeed();
            }
        }
    }
}
