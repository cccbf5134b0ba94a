/*
 * Shows a linked convertible bond and A-share pair as one line: the name, latest price and change
 * percentage of Security, followed by a conversion premium. The premium comes from Security's own
 * data when it is a bond, and from ParentSecurity's data when it is a Shanghai/Shenzhen A-share,
 * NEEQ or Beijing stock. Setting Security clears the feed and starts an awaited realtime request
 * for both securities. A complete reply fills two caches, redraws the view on the UI thread, then
 * opens a subscription whose pushes merge into those caches. Hovering the left part shows a chart
 * popup, hovering the right part shows a premium tooltip, and clicking jumps to the quotation
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Interfaces.Reponse;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core.Interfaces.Interface.Models;
using System.Collections.Concurrent;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Table.BaseModel;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Module entry that reports the BondLinkHs widget key and builds a BondLinkHsWidget bound to
    /// this module instance.
    /// </summary>
    public class BondLinkHsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.BondLinkHs;
            }
        }

        public override Widget CreateWidget()
        {
            return new BondLinkHsWidget(this);
        }
    }
    internal class Node
    {
        public Node Next { get; set; }
        public Security CurSecurity { get; set; }
    }

    /// <summary>
    /// The view's text is filled in by UpdateUI, and its Visibility is switched to Collapsed for
    /// any market that UpdateUI does not handle.
    /// </summary>
    public class BondLinkHsWidgetView : Border, IParentSecuritySettable, ISecuritySettable
    {
        readonly TextBlock StrBlock1;
        readonly TextBlock PriceAndRisePercentageBlock;
        readonly TextBlock StrBlock2;
        readonly TextBlock YiJiaBlock;
        readonly DockPanel MainDock;

      
        /// <summary>
        /// Backing field for Security, kept separate so the property setter can start a request on
        /// every assignment.
        /// </summary>
        Security _security;
        TopMostPopup trend_popup;
        ISecuritySettable PopupChart;
        /// <summary>
        /// Field cache for Security, built from the request reply and then merged with pushes.
        /// </summary>
        Dictionary<Field, Object> ViewSecurityData;

        /// <summary>
        /// Field cache for ParentSecurity, filled the same way as ViewSecurityData.
        /// </summary>
        Dictionary<Field, Object> WidgetSecurityData;

        /// <summary>
        /// The single live subscription. It is closed and replaced by DoSubscriptionAsync and
        /// closed by StopDataFeed.
        /// </summary>
        IPushWrapper<IRealtimeSubScribeData> _pushWrapper;

        /// <summary>
        /// Fields asked for in the one-shot request; they are converted to Field keys when the
        /// reply is cached.
        /// </summary>
        public List<QuoteField> RequestFields { get; set; }

        /// <summary>
        /// Fields passed to the realtime subscription in DoSubscriptionAsync.
        /// </summary>
        private List<QuoteField> SubscrFields
        {
            get;
        }

        /// <summary>
        /// Formatted conversion-price text shown in the premium tooltip. It stays null until a full
        /// reply carries BondConversionPrice.
        /// </summary>
        private string ZGJG
        {
            get;
            set;
        }

        /// <summary>
        /// Security's display name, reused as the prefix of the conversion-price line in the
        /// tooltip.
        /// </summary>
        private string BondCodeName
        {
            get;
            set;
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                // The returned Task is not awaited, so the setter returns at once and the view
                // updates later from HandleReplied. Assigning the same security again still
                // repeats the request.
                DoRequestAsync();
            }
        }

        public Security ParentSecurity { get; set; }

        void Docleft_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null or bad security makes the click do nothing.
            if (!Security.IsNullOrBad(Security))
            {
                var keyboardEventArgs = new KeyboardElfResultCastArgs
                {
                    new_security = Security,
                };
                // The quotation page is opened first, then the cast command hands it Security as
                // new_security, targeting the main window.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(keyboardEventArgs, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionAnywhere(25083, PageNames.QuotationPage, BratenorInputDevice.InputDeviceMouse, BratenorUserInput.Click, BratenorBurying.LongTimeBury, "股债关联");


            }
        }
        void Docleft_MouseEnter(object sender, MouseEventArgs e)
        {
            StrBlock1.TextDecorations = TextDecorations.Underline;
            PriceAndRisePercentageBlock.TextDecorations = TextDecorations.Underline;
            // The popup is built lazily on first hover and reused afterwards. PopupChart is
            // assigned inside MakeTrendPopup, so it is only set after this call.
            if (trend_popup == null)
            {
                trend_popup = MakeTrendPopup();
            }
            if (!Security.IsNullOrBad(Security))
            {
                this.PopupChart.Security = Security;
                // The popup is anchored to the hovered element, and PlacementMode.Left puts the
                // chart to that element's left.
                trend_popup.PlacementTarget = sender as UIElement;
                trend_popup.IsOpen = true;
            }
            WeldalioBratenor.Current.SendActionAnywhere(25084, PageNames.QuotationPage, BratenorInputDevice.InputDeviceMouse, BratenorUserInput.Hover, BratenorBurying.LongTimeBury, "股债关联", "浮窗查看");

        }
        void Docleft_MouseLeave(object sender, MouseEventArgs e)
        {
            StrBlock1.TextDecorations = null;
            PriceAndRisePercentageBlock.TextDecorations = null;
            // Leaving only closes the popup, so the next hover reopens the same chart.
            if (trend_popup != null)
            {
                trend_popup.IsOpen = false;
            }

        }

        void Docright_MouseEnter(object sender, MouseEventArgs e)
        {
            var helpDock = sender as DockPanel;
            // An empty or missing conversion price is shown as "--". The tooltip is rebuilt on
            // every hover so it reflects the latest ZGJG and BondCodeName.
            var ZGJG_ = string.IsNullOrEmpty(ZGJG) ? "--" : ZGJG;
            helpDock.ToolTip = Languages.GetCurrentLanguageText("溢价率是指转股溢价率,指可转债价格相对于转换价值的溢价\r\n程度，其计算公式=((转债价格-转股价值)/转股价值)*100%，\r\n转股溢价率越高，说明可转债价格相对于当前的正股价格\r\n虚高的成分越高，转股价值=(100*正股价格)/转股价格。\r\n它表示可转债投资人将所持可转债按照转股价格转换成股\r\n 票后的当前价值为多少。\r\n" + BondCodeName + "转股价格： " + ZGJG_);
        }

        TopMostPopup MakeTrendPopup()
        {
            var tooltip = new TopMostPopup()
            {
                Focusable = true,
                IsActiovePop = false,
                Topmost = false,
            };
            var chart = Weldalio.Sdk.Helpers.MakeChartNumber01(Weldalio.Sdk.ChartGroupBarTypes.None);
            this.PopupChart = chart as Weldalio.Context.ISecuritySettable;
            chart.CastGroup = Sdk.ModuleModel.WidgetGroups.InLayout;
            var dping = new System.Windows.Controls.DockPanel();
            dping.Children.Add(chart);
            tooltip.Width = 400;
            tooltip.Height = 270;
            tooltip.Placement = PlacementMode.Left;
            // StaysOpen keeps the popup open on outside clicks, so Docleft_MouseLeave is what
            // closes it.
            tooltip.StaysOpen = true;
            Border border = new Border();
            border.SetBorderBrushKey(BrushKeys.L4);
            border.BorderThickness = new Thickness(1);
            border.Child = dping;
            tooltip.Child = border;
            return tooltip;
        }

        async Task DoRequestAsync()
        {
            // Stopping first closes the old subscription and clears both caches, so pushes for a
            // previous security cannot merge into the new data.
            StopDataFeed();
            var reply = await RequestRealtimeDataAsync(new[] { Security, ParentSecurity }, this.RequestFields);
            // A null reply or null Data becomes an empty dictionary, which HandleReplied rejects.
            HandleReplied(ConvertDictionary(reply?.Data));

        }

        /// <summary>
        /// Re-keys each security's QuoteField map by casting to Field, the key type the caches and
        /// UpdateUI use. A null input yields an empty result.
        /// </summary>
        Dictionary<Security, Dictionary<Field, object>> ConvertDictionary(IDictionary<Security, IDictionary<QuoteField, object>> dic)
        {
            var _dic = new Dictionary<Security, Dictionary<Field, object>>();
            if (dic == null)
            {
                return _dic;
            }
            foreach (var item in dic)
            {
                _dic[item.Key] = item.Value.ToDictionary(it => (Field)it.Key, it => it.Value);

            }
            return _dic;
        }

        /// <summary>
        /// Resolved on each access from the shared context; it is null while no context exists.
        /// </summary>
        static Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor DataAccessor
        {
            get
            {
                return Weldalio.Sdk.WeldalioContextHelper.WeldalioContext?.DataAccessor;
            }
        }
        internal async Task<IRealtimeReplyData> RequestRealtimeDataAsync(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var accesser = DataAccessor;
            // Builds the realtime parameter from the given securities and fields through the
            // accessor's factory, then awaits the reply.
            return await accesser?.RequestRealtimeDataAsync(accesser?.ParameterFactory.Realtime.Create(securities, fields));
        }
        void HandleReplied(Dictionary<Security, Dictionary<Field, object>> data)
        {
            // Both securities must be in the reply. Otherwise the caches keep their cleared state,
            // the UI is left as it was, and no subscription starts.
            if (data == null || !data.ContainsKey(Security) || !data.ContainsKey(ParentSecurity))
            {
                return;
            }
            ViewSecurityData = data[Security];
            WidgetSecurityData = data[ParentSecurity];
            // Invoke runs UpdateUI synchronously on the UI thread, whichever thread the await
            // resumed on.
            this.Dispatcher.Invoke(() => UpdateUI());
            // Subscribing only after a complete reply means later pushes merge into caches that
            // already hold the full field set.
            DoSubscriptionAsync();
        }
        /// <summary>
        /// With ispush false (full reply) the labels, name and conversion price are set as well.
        /// With ispush true (pushes) only the premium, price and change are refreshed.
        /// </summary>
        void UpdateUI(bool ispush = false)
        {

            // Shown again on each update because an earlier call for another market may have
            // collapsed the view.
            this.Visibility = Visibility.Visible;
            if (Security.Market.IsOneofBonds())
            {
                if (!ispush)
                {
                    StrBlock1.Text = Languages.GetCurrentLanguageText("可转债: ");
                    if (ViewSecurityData.ContainsKey(QuoteFields.security_name))
                    {
                        var Security_Name = ViewSecurityData[QuoteFields.security_name].ValueAsString();
                        BondCodeName = Security_Name;
                        // When the name is present it replaces the language label, so the label is
                        // only the fallback.
                        StrBlock1.Text = Security_Name + "：";
                    }
                    if (ViewSecurityData.ContainsKey(DataApiFields.BondConversionPrice))
                    {
                      
                        var ZGJG0 = ViewSecurityData[DataApiFields.BondConversionPrice].ValueAsDouble();
                        ZGJG = Sdk.ModuleModel.FieldTextConverter.Convert(Security, DataApiFields.BondConversionPrice, ZGJG0, FieldValueFormat.FormatText_8, ViewSecurityData);
                    }
                }
                
                if (ViewSecurityData.ContainsKey(DataApiFields.BondConversionPremium))
                {
                    var YiJia = ViewSecurityData[DataApiFields.BondConversionPremium].ValueAsDouble();
                    YiJiaBlock.Text = Sdk.ModuleModel.FieldTextConverter.Convert(Security, DataApiFields.BondConversionPremium, YiJia, FieldValueFormat.FormatText_75, ViewSecurityData);
                    YiJiaBlock.SetForegroundKey(Sdk.ModuleModel.FieldColorKeyCoverter.Convert(Security, DataApiFields.BondConversionPremium, ViewSecurityData, FieldValueColor.ThemeColor_12));
                }

            }
            else if (Security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market.IsOneOfNewThreeOrBeiJing())
            {
                if (!ispush)
                {
                    // Here the "A股" label stays. The name is kept only for the tooltip, and the
                    // conversion figures come from WidgetSecurityData with ParentSecurity.
                    StrBlock1.Text = Languages.GetCurrentLanguageText("A股: ");
                    if (ViewSecurityData.ContainsKey(QuoteFields.security_name))
                    {
                        var Security_Name = ViewSecurityData[QuoteFields.security_name].ValueAsString();
                        BondCodeName = Security_Name;
                     }
                    if (WidgetSecurityData.ContainsKey(DataApiFields.BondConversionPrice))
                    {
                        var ZGJG0 = WidgetSecurityData[DataApiFields.BondConversionPrice].ValueAsDouble();
                        ZGJG = Sdk.ModuleModel.FieldTextConverter.Convert(ParentSecurity, DataApiFields.BondConversionPrice, ZGJG0, FieldValueFormat.FormatText_8, WidgetSecurityData);
                    }
                }
               
                if (WidgetSecurityData.ContainsKey(DataApiFields.BondConversionPremium))
                {
                    var YiJia = WidgetSecurityData[DataApiFields.BondConversionPremium].ValueAsDouble();
                    YiJiaBlock.Text = Sdk.ModuleModel.FieldTextConverter.Convert(ParentSecurity, DataApiFields.BondConversionPremium, YiJia, FieldValueFormat.FormatText_75, WidgetSecurityData);
                    YiJiaBlock.SetForegroundKey(Sdk.ModuleModel.FieldColorKeyCoverter.Convert(ParentSecurity, DataApiFields.BondConversionPremium, WidgetSecurityData, FieldValueColor.ThemeColor_12));
                }
            }
            else
            {
                this.Visibility = Visibility.Collapsed;

                return;
            }
            // Missing fields display as "--", for example "-- (--)" when neither latest nor
            // rise_percentage arrived.
            var latest = "--";
           var rise_percentage= "--";
            if (ViewSecurityData.ContainsKey(QuoteFields.latest))

            {
                latest = Sdk.ModuleModel.FieldTextConverter.Convert(Security, QuoteFields.latest, ViewSecurityData[QuoteFields.latest].ValueAsDouble(), Weldalio.Table.BaseModel.FieldValueFormat.FormatText_40, ViewSecurityData);
            }
            if (ViewSecurityData.ContainsKey(QuoteFields.rise_percentage))
            {
                rise_percentage = Sdk.ModuleModel.FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, ViewSecurityData[QuoteFields.rise_percentage].ValueAsString(), Weldalio.Table.BaseModel.FieldValueFormat.FormatText_41, ViewSecurityData);
                // The colour compares the change with 0: 1.5 gives the rise brush, -0.3 the fall
                // brush.
                PriceAndRisePercentageBlock.SetForegroundKey(Sdk.ModuleModel.FieldColorKeyCoverter.get_compare_base_brush(ViewSecurityData[QuoteFields.rise_percentage].ValueAsDouble(), 0));
            }        
            // For example, latest text 12.34 and change text 1.50% produce "12.34 (1.50%)".
            PriceAndRisePercentageBlock.Text = latest + " (" + rise_percentage + ")";
            StrBlock2.Text = Languages.GetCurrentLanguageText("转股溢价: ");
            
        }
        /// <summary>
        /// The previous subscription is always closed. A new one opens only while the view is
        /// visible; otherwise nothing is pushed until the next request.
        /// </summary>
        void DoSubscriptionAsync()
        {
            _pushWrapper?.Close();
            _pushWrapper = null;
            if (IsVisible){
                _pushWrapper = DataAccessor.SubscribeRealtime(DataAccessor.ParameterFactory.Realtime.Create(new List<Security> { Security, ParentSecurity }, this.SubscrFields));
                _pushWrapper.ParseDataPushed += OnPushed;
            }
        }

        /// <summary>
        /// Pushes carry partial field sets. Each pushed key overwrites the cached value and all
        /// other cached keys are kept.
        /// </summary>
        void OnPushed(IPushWrapper<IRealtimeSubScribeData> wrapper, IRealtimeSubScribeData pushdata)
        {
            var data = pushdata?.Data;
            if (data == null)
            {
                return;
            }

            // Pushes arrive off the UI thread; the caches are merged on the UI thread, where
            // StopDataFeed clears them.
            this.Dispatcher.Invoke(() =>
            {
                if (data.TryGetValue(Security, out var tempData) && tempData != null)
                {
                    ViewSecurityData = ViewSecurityData ?? new Dictionary<Field, object>();

                    foreach (var num in tempData)
                    {
                        ViewSecurityData[num.Key] = num.Value;
                    }
                }
            
                if (data.TryGetValue(ParentSecurity, out var tempData2) && tempData2 != null)
                {
                    WidgetSecurityData = WidgetSecurityData ?? new Dictionary<Field, object>();

                    foreach (var num in tempData2)
                    {
                        WidgetSecurityData[num.Key] = num.Value;
                    }
                }

                // Redraws only once both securities have a latest value and Security has a change
                // percentage.
                if (ViewSecurityData.ContainsKey(QuoteFields.latest) && WidgetSecurityData.ContainsKey(QuoteFields.latest) && ViewSecurityData.ContainsKey(QuoteFields.rise_percentage)) {

                    UpdateUI(true);
                }
            });
        }


        /// <summary>
        /// Returns null when the map is null or lacks latest, otherwise the same instance
        /// unchanged.
        /// </summary>
        Dictionary<Field, Object> FilterPushedData(Dictionary<Field, Object> data)
        {
            if (data == null || !data.ContainsKey(QuoteFields.latest))
            {
                return null;
            }
            return data;
        }
        /// <summary>
        /// Maps a comparison to a brush key, with NaN counted as unchanged. For example, 10.2
        /// against 10.0 gives DataRise and 9.8 gives DataFall.
        /// </summary>
        public static string GetBrush(double value, double base_value)
        {
            if (value.Equals(base_value) || double.IsNaN(value))
            {
                return UI.BrushKeys.DataUnchanged;
            }
            else if (value > base_value)
            {
                return UI.BrushKeys.DataRise;
            }
            return UI.BrushKeys.DataFall;
        }
        public void StartDataFeed()
        {
            // Repeats the full request-then-subscribe cycle for the current Security.
            DoRequestAsync();
        }

        /// <summary>
        /// The caches are cleared rather than set to null, so the same dictionary instances are
        /// refilled by the next reply or push.
        /// </summary>
        public void StopDataFeed()
        {
            _pushWrapper?.Close();
            _pushWrapper = null;
            ViewSecurityData?.Clear();
            WidgetSecurityData?.Clear();
        }
    }
}
