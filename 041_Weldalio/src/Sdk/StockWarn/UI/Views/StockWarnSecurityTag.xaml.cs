/*
 * Shows one security as a left-to-right row of text labels, one per configured quote field,
 * optionally preceded by a market flag. SetDataList builds the row and is fed three ways: a
 * one-shot request in Dorefresh when IsAutoRequest is set, a realtime push job in DoSubScribe when
 * IsAutoRefresh is set, and callers through UpdateData. The feeds run only while the control is
 * visible and the security is valid; visibility changes and a new Security stop and restart them.
 * Two static caches shared by all instances keep the last good values and names, so a label can
 * fall back to old data when a reply lacks its field.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    public class StockWarnSecurityTag : WeakEventUserControl
    {
        /// <summary>
        /// Label configs in display order; each becomes one text block, docked left in this order,
        /// with its own margin, value format and colour rule.
        /// </summary>
        private readonly List<StockWarnTagLabelConfig> stockWarnTagLabelConfigs;

        /// <summary>
        /// Backing field of Security, read directly by the feed, cache and market code; it stays
        /// null until a security is given.
        /// </summary>
        private Security? security;
        public string SecurityCode { get; set; } = string.Empty;
        public string SecurityName { get; set; } = string.Empty;
        public bool IsShowMarketIcon { get; set; }
        public bool IsAutoRefresh { get; set; }
        /// <summary>
        /// 是否自动请求一次数据字段 
        /// </summary>
        internal bool IsAutoRequest { get; set; }

        /// <summary>行情数据缓存(跨实例共享)</summary>
        private static readonly Dictionary<Security, Dictionary<Field, object>> DataMap = new();

        /// <summary>证券名称缓存(跨实例共享)</summary>
        private static readonly Dictionary<Security, string> CodeNameMap = new();

        /// <summary>
        /// Holds the push job; DoSubScribe stops and clears it before adding a new one, so at most
        /// one job is live.
        /// </summary>
        private readonly List<DataPushJob> RealtimePushSecuritiesJobs = new();
        /// <summary>
        /// Configured quote fields minus security name and full code; when this is empty, the
        /// realtime subscription is skipped.
        /// </summary>
        private readonly List<QuoteField> subscribeFields;

        /// <summary>
        /// Fields asked for by the one-shot request, whatever the configs list; other configured
        /// fields get values only from pushes, UpdateData or the cache.
        /// </summary>
        private readonly List<QuoteField> requestFields = new()
        {
            QuoteFields.rise_percentage,
            QuoteFields.security_name,
        };
        /// <summary>
        /// One instance reused on every rebuild: SetDataList clears the panel and docks this same
        /// label first again.
        /// </summary>
        private readonly Label MarketLab = new()
        {
            Margin = new Thickness(1, 0, 4, 0),
            Padding = new Thickness(0, 1, 0, 1),
            VerticalContentAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        public Security? Security
        {
            get => security;
            set
            {
                // Stop runs before Start so the old security's push job and event subscription end
                // before new ones are made.
                security = value;
                StopDataFeed();
                StartDataFeed();
            }
        }
        public StockWarnSecurityTag(Security? security, List<StockWarnTagLabelConfig> stockWarnTagLabelConfigs, bool isEnableClick = false, bool isAutoRefresh = true, bool isShowMarketIcon = false)
        {
            SetIsEnableClick(isEnableClick);
            IsAutoRefresh = isAutoRefresh;
            IsShowMarketIcon = isShowMarketIcon;
            this.stockWarnTagLabelConfigs = stockWarnTagLabelConfigs;

            // This runs Stop and Start before subscribeFields and dockPanel are set; StartDataFeed
            // returns at once because the control is not shown yet, and the feed begins when
            // IsVisibleChanged reports true.
            this.Security = security;
            if (IsShowMarketIcon)
            {
                // The market tooltip and flag are set only here, from the constructor's security;
                // a later Security change leaves them unchanged.
                GetMarketName();
                UpdateMarketLab();
            }
            // Configs whose Field is not a QuoteField become null and are filtered out.
            subscribeFields = stockWarnTagLabelConfigs
            .Select(sw => sw.Field as QuoteField)
            .Where(field => field != null &&
                !field.Equals(QuoteFields.security_name) &&
                !field.Equals(QuoteFields.full_code)).ToList()!;
            IsVisibleChanged += SecurityTagIsVisibleChanged;
            PreviewMouseLeftButtonDown += SecurityTagPreviewMouseLeftButtonDown;
            // LastChildFill is off so the last label keeps its own width; the panel takes the
            // control's HorizontalAlignment as it is during construction.
            dockPanel = new()
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = this.HorizontalAlignment,
            };
            Child = dockPanel;
        }

        /// <summary>
        /// Only true has an effect: it adds hover-cursor handlers and a click handler.
        /// </summary>
        public void SetIsEnableClick(bool value)
        {
            if (value == false)
            {
                return;
            }
            MouseEnter += (object sender, MouseEventArgs e) => { (sender as StockWarnSecurityTag)!.Cursor = Cursors.Hand; };
            MouseLeave += (object sender, MouseEventArgs e) => { (sender as StockWarnSecurityTag)!.Cursor = Cursors.Arrow; };
            MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (!Security.IsNullOrBad(Security))
                {
                    KeyboardElfResultCastArgs args = new()
                    {
                        new_security = Security
                    };
                    // Switches to the quotation page first, then runs the keyboard-elf result
                    // command with this security as new_security, targeted at the main window.
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                }
            };
        }

        /// <summary>
        /// While the control is shown, re-requests data for the current security; this handler is
        /// subscribed only by StartDataFeed, which already required a valid security.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent arg_event)
        {
            if (IsVisible)
            {
                Dorefresh(Security!);
            }
        }

        private void SecurityTagIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                StartDataFeed();
            }
            else
            {
                StopDataFeed();
            }
        }

        /// <summary>
        /// Full text goes into a tooltip when it may not fit: texts of four characters or fewer are
        /// skipped, and longer ones get it only if their width in the normal font exceeds 57, just
        /// under the 60-wide name label that trims with an ellipsis.
        /// </summary>
        private void MakeToolTip(TextBlock textBlock)
        {
            if (textBlock.Text.Length <= 4)
                return;
            var formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText(textBlock.Text, System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal);
            if (formattedText.Width > 57)
            {
                textBlock.ToolTip = textBlock.Text;
            }
        }

        private readonly DockPanel dockPanel;
        /// <summary>
        /// Rebuilds the whole row. Fields missing from fieldsData fall back to SecurityCode or
        /// SecurityName, then to the static cache, and cached values are written into fieldsData,
        /// so the caller's dictionary is changed.
        /// </summary>
        private void SetDataList(Security security, Dictionary<Field, object> fieldsData, List<StockWarnTagLabelConfig> configs)
        {
            // With no configs, the panel keeps its previous children.
            if (configs.Count <= 0)
                return;
            dockPanel.Children.Clear();
            if (IsShowMarketIcon)
            {
                dockPanel.AddChild(MarketLab, Dock.Left);
            }


            // A security not yet cached gets a new dictionary, which is stored in DataMap only
            // after some label shows a real value.
            if (!DataMap.TryGetValue(security, out var cacheData))
            {
                cacheData = new();
            }

            foreach (var taglabelConfig in configs)
            {
                var textBlock = new TextBlock { Text = "--" };
                textBlock.Margin = taglabelConfig.Margin;
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                textBlock.SetFontSizeKey("FontSize.Normal");
                if (taglabelConfig.Field.Equals(QuoteFields.security_name))
                {
                    textBlock.Width = 60;
                    textBlock.TextWrapping = TextWrapping.NoWrap;
                    textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                }
                // Only the key's presence counts here; a present value that converts to "--"
                // leaves the text at "--" and is not cached.
                if (fieldsData.TryGetValue(taglabelConfig.Field, out _))
                {
                    if (taglabelConfig.Field.Equals(QuoteFields.full_code))
                    {
                        // Full code shows the security's own code, not the pushed value.
                        textBlock.Text = security.Code.ToString();
                    }
                    else if (FieldTextConverter.Convert(security, taglabelConfig.Field, fieldsData, taglabelConfig.ValueFormat) != "--")
                    {
                        // The raw value is cached, not the text, so the fallback re-formats it
                        // with the config's ValueFormat.
                        cacheData[taglabelConfig.Field] = fieldsData[taglabelConfig.Field];
                        textBlock.Text = FieldTextConverter.Convert(security, taglabelConfig.Field, fieldsData, taglabelConfig.ValueFormat);
                    }

                    if (taglabelConfig.Field.Equals(QuoteFields.security_name) && textBlock.Text != "--")
                    {
                        MakeToolTip(textBlock);
                        // The first good name wins; later names for the same security do not
                        // replace it.
                        if (!CodeNameMap.ContainsKey(security))
                        {
                            CodeNameMap[security] = textBlock.Text;
                        }
                    }

                    if (textBlock.Text != "--")
                    {
                        DataMap[security] = cacheData; // 缓存优质数据，下次数据刷新失败的时候就可以显示缓存数据
                    }
                }
                else
                {
                    if (taglabelConfig.Field.Equals(QuoteFields.full_code) && !string.IsNullOrEmpty(SecurityCode))
                    {
                        textBlock.Text = SecurityCode;
                    }

                    if (taglabelConfig.Field.Equals(QuoteFields.security_name) && !string.IsNullOrEmpty(SecurityName))
                    {
                        textBlock.Text = SecurityName;
                        MakeToolTip(textBlock);
                    }


                    if (DataMap.ContainsKey(security) && DataMap[security].ContainsKey(taglabelConfig.Field)) // 缓存数据兜底
                    {
                        // Example: a push without rise_percentage, after an earlier reply that had
                        // it, copies the cached value into fieldsData, so the label shows the last
                        // good percentage instead of "--". A cached name likewise overrides the
                        // SecurityName text set above.
                        fieldsData[taglabelConfig.Field] = DataMap[security][taglabelConfig.Field];
                        textBlock.Text = FieldTextConverter.Convert(security, taglabelConfig.Field, fieldsData, taglabelConfig.ValueFormat);
                    }
                }

                // Colour is taken from fieldsData after any cache copy, so fallback values are
                // coloured like live ones.
                string color = FieldColorKeyCoverter.Convert(security, taglabelConfig.Field, fieldsData, taglabelConfig.ValueColor, FieldColorKeyCoverter.ConvertStatus.Normal);

                textBlock.SetForegroundKey(color); // 尝试获取颜色

                // Brush.C2 is taken as "no colour found"; then only code and name labels switch to
                // the self-stock colour key.
                if (color.Equals("Brush.C2"))// 没有获取到颜色
                {
                    if (taglabelConfig.Field.Equals(QuoteFields.full_code) || taglabelConfig.Field.Equals(QuoteFields.security_name))
                    {
                        textBlock.SetForegroundKey(Helpers.GetSelfStockBrushColorKey(security));
                    }
                }

                dockPanel.AddChild(textBlock, Dock.Left);
            }
        }

        /// <summary>
        /// Uses the backing field, so a security must already be set.
        /// </summary>
        public void UpdateData(Dictionary<Field, object> fieldsData)
        {
            SetDataList(security!, fieldsData, stockWarnTagLabelConfigs);
        }

        /// <summary>
        /// Async void: callers return before the reply arrives and cannot await the result.
        /// </summary>
        private async void Dorefresh(Security sec)
        {
            RealtimeReplyDataWithCache response = new(await NewProtocol.DataCenter.RequestRealTimeV2WithCache((IEnumerable<Security>)(new List<Security> { sec }), (IEnumerable<QuoteField>)requestFields), requestFields);
            // A reply that arrives after the security changed is dropped.
            if (sec != security)
                return;
            // A null or empty reply rebuilds the row with an empty dictionary, so every label uses
            // the property and cache fallbacks.
            if (response.Data == null || (response.Data is not null && !response.Data.Any()))
            {
                Logger.Info($"行情数据可能出现异常,采用兜底方案加载 securityTag");
                SetDataList(sec, new Dictionary<Field, object>(), stockWarnTagLabelConfigs);
                return;
            }
            // A non-empty reply without this security leaves the row unchanged.
            if (response.Data.TryGetValue(sec, out var fieldsData))
            {
                SetDataList(sec, fieldsData, stockWarnTagLabelConfigs);
            }
        }
        private void DoSubScribe(Security sec)
        {
            // No subscription while hidden or when every configured field is name or code.
            if (!IsVisible || subscribeFields.Count <= 0)
                return;

            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();

            var job = NewProtocol.DataCenter.SubscribeRealtimeV2(sec, subscribeFields);
            job.Pushed += (DataPushJob pushJob, DataResponse data_response) =>
            {
                var push_data = new GenericSubscribePushData(data_response as DataResponseV2, subscribeFields).data;
                if (push_data == null)
                    return;
                // The first row's full_code must parse to the subscribed security; rows without
                // it, or for another security, are ignored.
                if (push_data.FirstOrDefault()!.TryGetValue(QuoteFields.full_code, out object? value))
                {
                    var pushSecurity = Security.FromString(value.ValueAsString()!);
                    // Invoke blocks the push thread until the UI thread, at idle priority, has
                    // rebuilt the row.
                    if (pushSecurity == sec)
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => SetDataList(pushSecurity, push_data.FirstOrDefault()!, stockWarnTagLabelConfigs)));
                }
            };
            RealtimePushSecuritiesJobs.Add(job);
        }

        public void StartDataFeed()
        {
            // Both the Security setter and the visibility handler call this; it needs a valid
            // security and a visible control.
            if (Security.IsNullOrBad(Security) || !IsVisible)
            {
                return;
            }
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
            if (IsAutoRequest)
            {
                Dorefresh(Security!);
            }
            if (IsAutoRefresh)
            {
                DoSubScribe(Security!);
            }
        }

        public void StopDataFeed()
        {
            // Unlike StartDataFeed, this has no guards; it removes the list-settings handler and
            // ends the push job.
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();
        }

        /// <summary>鼠标双击事件</summary>
        public new event MouseButtonEventHandler MouseDoubleClick
        {
            // Hides the base MouseDoubleClick behind a bubbling routed event registered on this
            // type.
            add => this.AddHandler(MouseDoubleClickEvent, value);
            remove => this.RemoveHandler(MouseDoubleClickEvent, value);
        }
        /// <summary>鼠标双击事件</summary>
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseDoubleClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(StockWarnSecurityTag));

        private void SecurityTagPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A second or later press of a click sequence raises the routed event with timestamp
            // 0; the preview event is not marked handled.
            if (e.ClickCount >= 2)
            {
                var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                {
                    RoutedEvent = MouseDoubleClickEvent,
                };
                RaiseEvent(mouseButtonEventArgs);
            }
        }

        private void GetMarketName()
        {
            #region 二级市场名称
            // Tooltip text keys follow the parent market; Hong Kong and two other parent markets
            // share the Hong Kong key, and any other market clears the tooltip.
            var marketIndex = security!.Market.ParentMarket;
            if (marketIndex == Markets.ShanghaiIndex)
            {
                MarketLab.set_text_tooltip("BidAskBoard.SHStockExchange");
            }
            else if (marketIndex == Markets.ShenzhenIndex)
            {
                MarketLab.set_text_tooltip("BidAskBoard.SZStockExchange");
            }
            else if (marketIndex.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                MarketLab.set_text_tooltip("BidAskBoard.HKStockExchange");
            }
            else if (marketIndex == Markets.UsaUnyi)
            {
                MarketLab.set_text_tooltip("BidAskBoard.NewYorkStockExchange");
            }
            else if (marketIndex == Markets.UsaUnqi)
            {
                MarketLab.set_text_tooltip("BidAskBoard.NASDDAQStockExchange");
            }
            else
            {
                MarketLab.ToolTip = null;
            }
            #endregion
        }

        private void UpdateMarketLab()
        {
            MarketLab.Visibility = Visibility.Visible;
            // Checks run in order and the first match wins: A-share, fund and bond markets show
            // the China flag, then US, then Hong Kong; other markets collapse the label.
            if (security!.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR))//A股
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.ChinaFlag");
            }
            else if (security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond))
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.ChinaFlag");
            }
            else if (security.Market.IsOneOfUsa())//美股指数
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.UsaFlag");
            }
            else if (security.Market.IsOneOfHongkong())//港股指数
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.HongkongFlag");
            }
            else
            {
                MarketLab.Visibility = Visibility.Collapsed;
            }
        }
    }
}
