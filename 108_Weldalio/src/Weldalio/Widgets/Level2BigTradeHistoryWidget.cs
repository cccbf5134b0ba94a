/*
 * Shows a big-trade view for one security: a title bar with the security's name, code, latest
 * price and rise percentage sits above two child widgets made through ModuleHost, a
 * single-security big-trade list and a trading-details panel linked to it. Setting Security
 * forwards the value to both children and, while visible, fetches a cached real-time snapshot. The
 * snapshot fills the title bar and then starts a push subscription for latest price and rise
 * percentage, whose pushes refresh the same labels. While visible, list-setting events recolor the
 * rise label from the text it already shows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using QuoteFields = Weldalio.Core.QuoteFields;
using WidgetKeys = Weldalio.Sdk.ModuleModel.WidgetKeys;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using static Weldalio.Table.PushJobsExtension;
#pragma warning disable DF0000

namespace Weldalio.Widgets {
    public class Level2BigTradeHistoryWidget : Widget, ISecuritySettable {
        Widget
            big_transaction_history,
            trade_detail_nav;

        /// <summary>
        /// Starts as Security.BadSecurity, so request_code_name does nothing until a real security
        /// is set.
        /// </summary>
        Security _security = Security.BadSecurity;

        TextBlock
                  txt_last = new TextBlock {
                      VerticalAlignment = VerticalAlignment.Center,
                      HorizontalAlignment = HorizontalAlignment.Right,
                  },
                  txt_title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        DockPanel dockpanel_title = new DockPanel() {
            Height = 20,
            Margin = new Thickness(15, 5, 15, 5),
            VerticalAlignment = VerticalAlignment.Center,
        };

        WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");

        DockPanel MainDoc = new DockPanel();

        /// <summary>
        /// Fields for the one-off snapshot; security_name is included here only to build the title
        /// text.
        /// </summary>
        List<QuoteField> _fields = new List<QuoteField> {
            QuoteFields.full_code,
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
        };

        Label
            LatestLabStr = new Label {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(60, 0, 0, 0),
            },
            RisePercentageLabStr = new Label {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
            },
            LatestLab = new Label {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            },
            RisePercentageLab = new Label {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            };

        /// <summary>
        /// Holds the current push jobs; DoSubscriptionAsync and StopDataFeed stop and clear it, so
        /// at most one subscription created here stays in the list.
        /// </summary>
        List<DataPushJob> LatestPushJobs = new List<DataPushJob>();

        String code_name = String.Empty;

        /// <summary>
        /// Narrower field set used for pushes and for reading push data, since the name does not
        /// change after the snapshot.
        /// </summary>
        List<QuoteField> DoSubscriptionAsync_fields = new List<QuoteField> {
            QuoteFields.latest,
            QuoteFields.rise_percentage,
        };

        /// <summary>
        /// Always reports true, and the setter ignores assigned values.
        /// </summary>
        public override Boolean isLogicSealMember { get => true; set { } }

        public Security Security {
            get => _security;
            set {
                // Setting the same security again returns early, so children are not re-set and no
                // new snapshot is requested.
                if (value == _security) {
                    return;
                }
                _security = value;
                ( big_transaction_history as ISecuritySettable ).Security = value;
                ( trade_detail_nav as ISecuritySettable ).Security = value;
                // The children get the new security even when hidden, but the snapshot and
                // subscription wait until StartDataFeed runs.
                if (!IsVisible) {
                    return;
                }
                request_code_name();
            }
        }

        public Level2BigTradeHistoryWidget(ViewableModule parent_module) : base(parent_module) {
            big_transaction_history = ModuleHost.CreateWidget(WidgetKeys.SingleBigTradeHistory);
            trade_detail_nav = ModuleHost.CreateWidget(WidgetKeys.TradingDetails);
            ( big_transaction_history as IFriendWidget ).FriendWidget = trade_detail_nav;
            // Child is assigned MainDoc's wrapper before MainDoc has children; the try block below
            // adds them to the same MainDoc instance.
            Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.Level2BigTradeHistory;
            try {
                txt_last.SetResourceReference(TextBlock.TextProperty, "Common.PageUpOrDown");
                LatestLabStr.SetContentKey("BigTradeHistory.Lastest");
                RisePercentageLabStr.SetContentKey("BigTradeHistory.Rise");
                InitTitleBar();
                ( trade_detail_nav as ISetBigTradeDetails ).IsBigTradeMode = true;
                DockPanel.SetDock(dockpanel_title, Dock.Top);
                DockPanel big_detail_panel = new DockPanel();
                // Both panels dock right in add order, so the history list is rightmost. Because a
                // DockPanel fills with its last child by default, trade_detail_nav takes the
                // remaining width.
                DockPanel.SetDock(big_transaction_history, Dock.Right);
                DockPanel.SetDock(trade_detail_nav, Dock.Right);
                big_detail_panel.Children.Add(big_transaction_history);
                big_detail_panel.Children.Add(trade_detail_nav);
                trade_detail_nav.Margin = new Thickness(0, 0, 10, 0);
                DockPanel.SetDock(big_detail_panel, Dock.Top);
                MainDoc.Children.Add(dockpanel_title);
                MainDoc.Children.Add(big_detail_panel);
                Background = Brushes.Transparent;
                Focusable = true;
                // Escape moves focus back to this widget; the quit label sends a synthetic Escape
                // to reach this handler and any other Escape handling.
                PreviewKeyDown += (sender, e) => { if (e.Key == Key.Escape) { Focus(); } };
                Loaded += (sender, e) => { Focus(); };
                this.SetBorderBrushKey(BrushKeys.L1);
            }
            catch { }
        }

        public override void SubscribeWhenVisible() {
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
        }
        public override void UnSubscribeWhenDisvisible() {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
        }

        /// <summary>
        /// Recolors the rise label from its shown text. For example "1.25%" is trimmed to "1.25",
        /// parsed to 1.25 and passed to the color converter as rise_percentage.
        /// </summary>
        void ListConfigChanged(ListSettingEvent argEvent) {
            if (IsVisible) {
                var val = 0.00D;
                // The content is empty before any data arrives. The parse then fails and the current
                // color is kept.
                if (Convert.ToString(RisePercentageLab.Content).TrimEnd('%').TryValueAsDouble(out val)) {
                    Dictionary<Field, Object> dic = new Dictionary<Field, Object> {
                                { QuoteFields.rise_percentage, val }
                            };
                    RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.bg4, FieldColorKeyCoverter.ConvertStatus.Forgournd));
                }
            }
        }
        void InitTitleBar() {
            dockpanel_title.LastChildFill = true;
            StackPanel stackpanel = new StackPanel {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The quit label carries the back icon; clicking it simulates Escape instead of
            // closing anything directly.
            Label quit_label = new Label {
                Content = QuitImage,
                Focusable= true,
                Margin = new Thickness(0,0,10,0),
                ToolTip ="返回",
                VerticalAlignment = VerticalAlignment.Center
            };
            quit_label.PreviewMouseLeftButtonDown += (sender, e) => {
                // Win32 keybd_event with virtual key 27 (Escape): flag 0 presses the key and flag
                // 2 (key up) releases it.
                WinApi.keybd_event((Byte)27, 0, 0, 0);
                WinApi.keybd_event((Byte)27, 0, 2, 0);
            };

            stackpanel.Children.Add(quit_label);
            stackpanel.Children.Add(txt_title);
            stackpanel.Children.Add(LatestLabStr);
            stackpanel.Children.Add(LatestLab);
            stackpanel.Children.Add(RisePercentageLabStr);
            stackpanel.Children.Add(RisePercentageLab);
            DockPanel.SetDock(stackpanel, Dock.Left);
            // txt_last is added last, so with LastChildFill it takes the remaining width and is
            // pushed to the right by its HorizontalAlignment.
            DockPanel.SetDock(txt_last, Dock.Right);
            dockpanel_title.Children.Add(stackpanel);
            dockpanel_title.Children.Add(txt_last);

            txt_title.HorizontalAlignment = HorizontalAlignment.Center;
            txt_title.VerticalAlignment = VerticalAlignment.Center;
            txt_title.Text = "";
            txt_title.SetFontSizeKey(FontKeys.Bigger);
            txt_last.SetFontSizeKey(FontKeys.Smaller);
        }
        /// <summary>
        /// async void: callers do not wait, and the steps after the await run once the cached
        /// snapshot arrives.
        /// </summary>
        async void request_code_name() {
            if (Security.IsNullOrBad(Security)) {
                return;
            }
            var replydata = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, _fields), _fields);
            // If the reply has no entry for the security, the title keeps its old text and no
            // subscription is started.
            if (!replydata.Data.ContainsKey(_security)) {
                return;
            }
            var dic = replydata.Data[Security];
            // code_name is set before UpdateInfo because the title text is built from it.
            code_name = dic[QuoteFields.security_name].ValueAsString();
            UpdateInfo(dic);

            // The push subscription starts only after the snapshot, so labels get a full value
            // first and later pushes update it.
            DoSubscriptionAsync();
        }
        void UpdateInfo(Dictionary<Field, Object> dic) {
            // Without a latest value nothing changes, so the labels keep their previous text and
            // colors.
            if (!dic.ContainsKey(QuoteFields.latest)) {
                return;
            }
            var latesttext = "--";
            var percentagetext = "--";
            // Latest uses the Float3 format and rise uses Percent2. The rise text ends with '%',
            // which ListConfigChanged trims off before parsing.
            latesttext = FieldTextConverter.Convert(Security, QuoteFields.latest, dic, FieldValueFormat.Float3);
            percentagetext = FieldTextConverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueFormat.Percent2);
            // Label and title updates go through the widget's Dispatcher, since UpdateInfo is
            // reached both after the awaited snapshot and from push callbacks.
            Dispatcher.Invoke(new Action(() => {
                txt_title.Text = $"{code_name} {_security.Code} 成交明细";
                LatestLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, dic, FieldValueColor.bg2, FieldColorKeyCoverter.ConvertStatus.Forgournd));
                RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, FieldValueColor.bg4, FieldColorKeyCoverter.ConvertStatus.Forgournd));
                LatestLab.Content = latesttext;
                RisePercentageLab.Content = percentagetext;
            }));
        }

        public UserControl CreateDefaultLayout() {
            UserControl layout = new UserControl();
            layout.Content =MainDoc;
            layout.SetDefaultFontConfig();
            return layout;
        }
        public override void StartDataFeed() {
            request_code_name();
        }
        /// <summary>
        /// Stops and clears any earlier jobs first, so pushes for a previous security no longer
        /// feed this list. A new job is created only while visible.
        /// </summary>
        void DoSubscriptionAsync() {
            LatestPushJobs?.Stop();
            LatestPushJobs?.Clear();
            if (IsVisible) {
                var latestpushjob = NewProtocol.DataCenter.SubscribeRealtimeV2(Security, DoSubscriptionAsync_fields);
                latestpushjob.Pushed += LatestPushJob_Pushed;
                LatestPushJobs.Add(latestpushjob);
            }
        }
        void LatestPushJob_Pushed(DataPushJob push_job, DataResponse data_response) {
            // Pushes whose changed set does not include the current security are ignored.
            if ((data_response as DataResponseV2).AsPushChanged().ContainsKey(_security)) {
                // Builds push data limited to latest and rise percentage, then reads the current
                // security's values to refresh the labels.
                var datasub = new Weldalio.Api.Quotes.GenericSubscribePushData(data_response as DataResponseV2, DoSubscriptionAsync_fields);
                UpdateInfo((Dictionary<Field, Object>)datasub.find_data_by_security(_security));
            }
        }

        /// <summary>
        /// Stops the push jobs; the title keeps its last values until the next StartDataFeed.
        /// </summary>
        public override void StopDataFeed() {
            LatestPushJobs?.Stop();
            LatestPushJobs?.Clear();
        }
        public override void MarketChanged(string market) {
            // Restarts only for a two-character market text found at index 1 of the security's
            // market string; for example, "AB" matches "XAB" but not "ABX".
            if(market.Length ==2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) ==1) {
                RestartDataFeed();
            }
        }
    }

    public class Level2BigTradeHistoryModule : ViewableModule {

        public override String WidgetKey => WidgetKeys.Level2BigTradeHistory;

        public override Widget CreateWidget() {
            return new Level2BigTradeHistoryWidget(this);
        }
    }
}
