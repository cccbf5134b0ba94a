/*
 * Builds the small WPF pieces used by the stock-warning screens: a labelled combo box row, a
 * vertical divider, icon labels, a search-result row, a button-like label, and a security tag that
 * shows quote fields. The tag is the core. Assigning its Security stops and restarts its data
 * feed. While the tag is visible, the feed subscribes to list-setting events, can request a
 * one-off snapshot, and subscribes to realtime pushes. Every result path ends in SetDataList,
 * which rebuilds the tag's text blocks. Tags share last known values through CloudWarnController's
 * DataMap and CodeNameMap, so a tag without fresh data can still show them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Table;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.StockWarn
{
    class StockWarnComboBoxPanel : DockPanel
    {
        /// <summary>
        /// The caller owns the combo box and passes it in; items are appended, not replaced, so
        /// reusing one combo box adds duplicates, and defaultSelectedIndex counts across all of its
        /// items.
        /// </summary>
        internal StockWarnComboBoxPanel(List<string> comboxitems, ComboBox combobox, string textname, int defaultSelectedIndex = 0)
        {
            var textBlock = new TextBlock() 
            { 
                Text = textname,
                Height = 25,
                Margin = new Thickness(10, 0, 0, 0)                
            };
            textBlock.SetForegroundKey(BrushKeys.C2);
            // Each string becomes its own ComboBoxItem, so the selected index maps one-to-one onto
            // the order of comboxitems.
            foreach (var comboxitem in comboxitems)
            {
                ComboBoxItem newItem = new ComboBoxItem();
                newItem.set_ui_text(comboxitem);
                combobox.Items.Add(newItem);
            }
            combobox.SelectedIndex = defaultSelectedIndex;
            DockPanel.SetDock(textBlock, Dock.Left);
            DockPanel.SetDock(combobox, Dock.Left);
            Children.Add(textBlock);
            Children.Add(combobox);
            Margin = new Thickness(0);            
        }
    }

    /// <summary>
    /// A 12-pixel-high vertical divider, drawn only as a 1-pixel left border.
    /// </summary>
    class StockWarnSplitLine : Border
    {
        internal StockWarnSplitLine()
        {
            this.Margin = new Thickness(4, 0, 4, 0);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.Height = 12;
            this.BorderThickness = new Thickness(1, 0, 0, 0);
            this.SetBorderBrushKey(BrushKeys.L2);
        }
    }

    class StockWarnIconLabel : Label
    {
        internal StockWarnIconLabel(string iconKey, bool isConst = false)
        {            
            Padding = new Thickness(2);
            Margin = new Thickness(4, 0, 4, 0);
            VerticalContentAlignment = VerticalAlignment.Center;
            // The cast to object gives both branches of the conditional a common type, because the
            // two icon classes differ; isConst picks WeldalioIconConst, otherwise WeldalioIcon.
            Content = isConst ? new WeldalioIconConst(iconKey) : (object)new WeldalioIcon(iconKey);
        }
    }

    /// <summary>
    /// One row in a code search result list, showing code, name and market at fixed widths of 64,
    /// 90 and 45; a left click reports the row to the owning WarnCreateWidget.
    /// </summary>
    class WarnKeyboardElfItem : UserControl
    {
        readonly TextBlock codeText;
        readonly ShowTipTextBlock nameText;
        readonly TextBlock marketText;
        readonly DockPanel formatPanel;

        private CodeListItem codeItem;

        public WarnKeyboardElfItem(WarnCreateWidget parentControl)
        {
            codeText = new TextBlock()
            {
                Width = 64
            };
            nameText = new ShowTipTextBlock()
            {
                Width = 90
            };
            marketText = new TextBlock()
            {
                Width = 45
            };
            // LastChildFill is off so the market text docked right stays at the right edge instead
            // of stretching over the gap after the name.
            formatPanel = new DockPanel
            {
                LastChildFill = false
            };
            Padding = new Thickness(2, 2, 0, 0);
            DockPanel.SetDock(codeText, Dock.Left);
            formatPanel.Children.Add(codeText);
            DockPanel.SetDock(nameText, Dock.Left);
            formatPanel.Children.Add(nameText);
            DockPanel.SetDock(marketText, Dock.Right);
            marketText.SetForegroundKey(BrushKeys.C4);
            formatPanel.Children.Add(marketText);
            this.Content = formatPanel;
            MouseLeftButtonDown += (sender, e) =>
            {
                parentControl.OnResultItemClick(this);
            };
        }

        public CodeListItem CodeItem
        {
            get
            {
                return codeItem;
            }

            // The Security is built from value before any field is assigned, so a null value
            // throws before the row changes; the market label comes from that Security, using
            // value.market_display.
            set
            {
                Security security = new Security(value.market_str, value.code);
                codeItem = value;
                codeText.Text = value.code_display;
                nameText.Text = value.name;
                marketText.Text = security.GetMarketName(value.market_display);
            }
        }
    }

    /// <summary>
    /// Shows one security as a row of text blocks, one per StockWarnTagLabelConfig, and keeps them
    /// current from snapshot requests, realtime pushes and the shared caches.
    /// </summary>
    class StockWarnSecurityTag : Sdk.ModuleModel.WeakEventUserControl
    {
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseDoubleClick", RoutingStrategy.Bubble,
                                                               typeof(MouseButtonEventHandler), typeof(StockWarnSecurityTag));
        readonly List<StockWarnTagLabelConfig> stockWarnTagLabelConfigs;         
        Security security;        
        readonly DockPanel dockPanel;        
        /// <summary>
        /// The one-off snapshot in Dorefresh asks only for these two fields, whatever fields the
        /// label configs list.
        /// </summary>
        readonly List<QuoteField> requestFields = new List<QuoteField> { QuoteFields.rise_percentage, QuoteFields.security_name };
        /// <summary>
        /// Holds at most one push job at a time, because DoSubScribe stops and clears it before
        /// adding a new one.
        /// </summary>
        readonly List<Weldalio.Core.Protocols.DataPushJob> RealtimePushSecuritiesJobs = new List<Weldalio.Core.Protocols.DataPushJob>();        
        readonly List<QuoteField> subscribeFields;

        readonly Label MarketLab = new Label()
        {
            Margin = new Thickness(1, 0, 4, 0),
            Padding = new Thickness(0, 1, 0, 1),
            VerticalContentAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        public bool IsShowMarketIcon
        {
            get;
            set;
        }
        /// <summary>
        /// Setting the security always stops the old feed before starting the new one, so the event
        /// subscription and push job never belong to a previous security.
        /// </summary>
        public Security Security
        {
            get { return security; }
            set
            {
                security = value;
                StopDataFeed();
                StartDataFeed();
            }
        }

        public string SecurityCode { get; set; } = string.Empty;
        public string SecurityName { get; set; } = string.Empty;

        /// <summary>
        /// Handlers are only ever added: passing false leaves any earlier ones in place, and each
        /// call with true adds another set.
        /// </summary>
        public void SetIsEnableClick(bool value)
        {
            if (value)
            {
                this.MouseEnter += (sender, e) =>
                {
                    (sender as StockWarnSecurityTag).Cursor = Cursors.Hand;
                };
                this.MouseLeave += (sender, e) =>
                {
                    (sender as StockWarnSecurityTag).Cursor = Cursors.Arrow;
                };
                this.MouseLeftButtonDown += (sender, e) =>
                {
                    // A click first switches the main widget to the quotation page, then executes
                    // the result-cast command with this security, so the command runs against that
                    // page.
                    if (!Security.IsNullOrBad(this.Security))
                    {
                        var args = new KeyboardElfResultCastArgs
                        {
                            new_security = Security,
                        };
                        ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                    }
                };
            }        
        }
        
        public bool IsAutoRefresh { get; set; }

        /// <summary>
        /// Order matters here: Security is assigned before subscribeFields and dockPanel exist,
        /// which works only because the tag is not yet visible, so StartDataFeed does nothing at
        /// that point. GetMarketName and UpdateMarketLab need security, so they must follow the
        /// assignment.
        /// </summary>
        internal StockWarnSecurityTag(Security security, List<StockWarnTagLabelConfig> stockWarnTagLabelConfigs, bool isEnableClick = false, bool isAutoRefresh = true, bool isShowMarketIcon = false)
        {            
            SetIsEnableClick(isEnableClick);
            IsAutoRefresh = isAutoRefresh;
            IsShowMarketIcon = isShowMarketIcon;
            this.stockWarnTagLabelConfigs = stockWarnTagLabelConfigs;            
            Security = security;
            if(IsShowMarketIcon)
            {
                GetMarketName();
                UpdateMarketLab();
            }
            // Name and full code are left out of the push subscription; they come from the
            // snapshot, the SecurityCode and SecurityName properties, or the caches. If every
            // config is one of those two fields, the list is empty and DoSubScribe subscribes to
            // nothing.
            subscribeFields = stockWarnTagLabelConfigs.Select(sw => sw.Field as QuoteField).Where(field => !field.Equals(QuoteFields.security_name) && !field.Equals(QuoteFields.full_code)).ToList();
            IsVisibleChanged += SecurityTagIsVisibleChanged;
            PreviewMouseLeftButtonDown += SecurityTagPreviewMouseLeftButtonDown;
            var dockPanel = new DockPanel
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = this.HorizontalAlignment,
            };
            this.dockPanel = dockPanel;
            Child = dockPanel;            
        }

        /// <summary>
        /// List-setting changes re-request the snapshot only while the tag is shown; a hidden tag
        /// picks up data again when the visibility handler restarts the feed.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            if (this.IsVisible)
            {
                Dorefresh(this.Security);
            }            
        }

        /// <summary>
        /// Keeps network work tied to display: becoming visible starts the feed, and hiding stops
        /// the push job and the event subscription.
        /// </summary>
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
        /// Texts of four characters or fewer never get a tooltip and are not measured. Longer ones
        /// get the full text as a tooltip only when the rendered width exceeds 57 pixels, just
        /// under the 60-pixel width that SetDataList gives the name block.
        /// </summary>
        private void MakeToolTip(TextBlock textBlock)
        {
            if (textBlock.Text.Length <= 4)
            {
                return;
            }
            if (Weldalio.UI.Theme.Fonts.MakeFormattedText(textBlock.Text, Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width > 57D)
            {
                textBlock.ToolTip = textBlock.Text;
            }
        }

        private void SetDataList(Security security, Dictionary<Field, object> fieldsData, List<StockWarnTagLabelConfig> stockWarnTagLabelConfigs)
        {

            // With no configs the panel is left untouched, so earlier children stay; otherwise it
            // is rebuilt from scratch on every call.
            if(stockWarnTagLabelConfigs.Count > 0)
            {
                dockPanel.Children.Clear();

                if(IsShowMarketIcon)
                {
                    dockPanel.AddChild(MarketLab, Dock.Left);
                }

                // secData is the shared per-security cache entry when one exists, so writes into
                // it update the cache directly; a new dictionary is stored only once some field
                // shows a real value.
                if (!CloudWarnController.Instance.DataMap.TryGetValue(security, out Dictionary<Field, object> secData))
                {
                    secData = new Dictionary<Field, object>();
                }
                foreach (var item in stockWarnTagLabelConfigs)
                {
                    // Each block starts as "--", which the code treats throughout as meaning no
                    // value.
                    var textBlock = new TextBlock
                    {
                        Text = "--",
                        Margin = item.Margin,
                        HorizontalAlignment = HorizontalAlignment.Center
                    };

                    textBlock.SetFontSizeKey(Weldalio.UI.FontKeys.Normal);

                    if(item.Field.Equals(QuoteFields.security_name))
                    {
                        textBlock.Width = 60;
                        textBlock.TextWrapping = TextWrapping.NoWrap;
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    }    

                    if (fieldsData.TryGetValue(item.Field, out object fieldValue))
                    {
                        if (item.Field.Equals(QuoteFields.full_code))
                        {
                            // For full code, any value in fieldsData only shows that the field is
                            // present; the text comes from security.Code, and nothing is cached
                            // for this field.
                            textBlock.Text = security.Code.ToString();
                        }
                        else
                        {
                            // A converted value of "--" is neither shown nor cached. For example,
                            // if rise_percentage is present but converts to "--", the block keeps
                            // "--" and the cache keeps whatever it held before.
                            if (Sdk.ModuleModel.FieldTextConverter.Convert(security, item.Field, fieldsData, item.ValueFormat) != "--")
                            {
                                secData[item.Field] = fieldsData[item.Field];
                                textBlock.Text = Sdk.ModuleModel.FieldTextConverter.Convert(security, item.Field, fieldsData, item.ValueFormat);
                                
                            }
                        }
                        if (item.Field.Equals(QuoteFields.security_name) && textBlock.Text != "--")
                        {
                            this.MakeToolTip(textBlock);
                            // Only the first name seen for a security is stored in CodeNameMap;
                            // later names never overwrite it.
                            if (!CloudWarnController.Instance.CodeNameMap.ContainsKey(security))
                            {
                                CloudWarnController.Instance.CodeNameMap[security] = textBlock.Text;
                            }                            
                        }
                        if(textBlock.Text != "--")
                        {
                            CloudWarnController.Instance.DataMap[security] = secData;
                        }
                    }
                    else
                    {
                        // Without fresh data, the code and name fall back to the SecurityCode and
                        // SecurityName properties when those are set.
                        if (item.Field.Equals(QuoteFields.full_code) && !string.IsNullOrEmpty(this.SecurityCode))
                        {
                            textBlock.Text = this.SecurityCode;
                        }
                        if (item.Field.Equals(QuoteFields.security_name) && !string.IsNullOrEmpty(this.SecurityName))
                        {
                            textBlock.Text = this.SecurityName;
                            this.MakeToolTip(textBlock);
                        }

                        // A cached value overrides the fallbacks above. It is also copied into the
                        // caller's fieldsData, so the color converter below sees it, and the
                        // dictionary passed in is changed.
                        if (CloudWarnController.Instance.DataMap.ContainsKey(security))
                        {
                            if(CloudWarnController.Instance.DataMap[security].ContainsKey(item.Field))
                            {
                                fieldsData[item.Field] = CloudWarnController.Instance.DataMap[security][item.Field];
                                textBlock.Text = Sdk.ModuleModel.FieldTextConverter.Convert(security, item.Field, fieldsData, item.ValueFormat);
                            }                            
                        }
                    }

                    string colorKey = Sdk.ModuleModel.FieldColorKeyCoverter.Convert(security, item.Field, fieldsData, item.ValueColor);
                    textBlock.SetForegroundKey(colorKey);
                    // When the converter gives the neutral C2 key, the code and name blocks take
                    // the self-stock color from Helpers instead.
                    if (colorKey.Equals("Brush.C2"))
                    {
                        if (item.Field.Equals(QuoteFields.full_code) || item.Field.Equals(QuoteFields.security_name))
                        {
                            textBlock.SetForegroundKey(Helpers.GetSelfStockBrushColorKey(security));
                        }
                    }
                    dockPanel.AddChild(textBlock);
                }
            }
        }
        /// <summary>
        /// Defaults to false, so StartDataFeed requests a snapshot only when a caller sets this;
        /// ListConfigChanged refreshes regardless.
        /// </summary>
        internal bool IsAutoRequest { get; set; }
        /// <summary>
        /// async void, so callers cannot await it, and its result can land after the security or
        /// visibility has changed. An empty reply still rebuilds the panel with an empty dictionary
        /// so the property and cache fallbacks show; a reply that lacks sec leaves the panel
        /// unchanged.
        /// </summary>
        private async void Dorefresh(Security sec)
        {
            //create request

            var reply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { sec }, requestFields), requestFields);
            if (reply.Data == null || !reply.Data.Any())
            {
                Weldalio.Core.Protocols.Logger.Info($"行情数据可能出现异常，采用兜底方案加载securityTag", true);
                this.SetDataList(sec, new Dictionary<Field, object>(), stockWarnTagLabelConfigs);
                return;
            }
            if (reply.Data.TryGetValue(sec, out Dictionary<Field, object> fieldsData))
            {
                this.SetDataList(sec, fieldsData, stockWarnTagLabelConfigs); 
            }

        }
        /// <summary>
        /// Lets an outside source push values for the current security through the same rendering
        /// path.
        /// </summary>
        public void UpdateData(Dictionary<Field, object> fieldsData)
        {
            this.SetDataList(this.security, fieldsData, stockWarnTagLabelConfigs);
        }

        /// <summary>
        /// Runs only while visible and when there are fields to subscribe. Any previous job is
        /// stopped and dropped first, so exactly one push stream feeds this tag.
        /// </summary>
        private void DoSubScribe(Security sec)
        {
            if (this.IsVisible)
            {
                if (subscribeFields.Count > 0)
                {
                    RealtimePushSecuritiesJobs.Stop();
                    RealtimePushSecuritiesJobs.Clear();
                    var job = NewProtocol.DataCenter.SubscribeRealtimeV2(sec, subscribeFields);
                    job.Pushed += (pushJob, data_response) =>
                    {
                        var data = new Api.Quotes.GenericSubscribePushData(data_response as Weldalio.Core.Protocols.DataResponseV2, subscribeFields).data;
                        if (data == null)
                            return;
                        // A push is used only when its first row carries a full code that parses
                        // to the security this job was created for, which filters out rows for
                        // other securities.
                        if (data.FirstOrDefault().TryGetValue(QuoteFields.full_code, out object code))
                        {
                            Security pushSecurity = Security.FromString(code.ValueAsString());
                            if (pushSecurity == sec)
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                                {
                                    this.SetDataList(pushSecurity, data.FirstOrDefault(), stockWarnTagLabelConfigs);
                                }));
                        }
                    };
                    RealtimePushSecuritiesJobs.Add(job);
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly; it clears the job list so a later start begins with no stale
        /// jobs.
        /// </summary>
        public void StopDataFeed()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
            RealtimePushSecuritiesJobs.Stop();
            this.RealtimePushSecuritiesJobs.Clear();
        }

        /// <summary>
        /// Needs a valid security and a visible tag. The event subscription here is balanced by the
        /// unsubscribe in StopDataFeed, and the setter and visibility handler always call stop
        /// before start.
        /// </summary>
        public void StartDataFeed()
        {
            if (!Security.IsNullOrBad(this.Security) && this.IsVisible)
            {
                AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
                if (IsAutoRequest)
                {
                    this.Dorefresh(this.Security);
                }
                if (IsAutoRefresh)
                {
                    this.DoSubScribe(this.Security);
                }
            }
        }
        /// <summary>
        /// Exposes the routed double-click event so handlers can be attached with ordinary event
        /// syntax.
        /// </summary>
        public event MouseButtonEventHandler MouseDoubleClick
        {
            add { AddHandler(MouseDoubleClickEvent, value); }
            remove { RemoveHandler(MouseDoubleClickEvent, value); }
        }

        private void SecurityTagPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview handler sees the second click before child elements handle it and raises
            // the custom routed event, which then bubbles up from this tag.
            if(e.ClickCount >= 2)
            {
                MouseButtonEventArgs ev = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left){ RoutedEvent = StockWarnSecurityTag.MouseDoubleClickEvent };
                RaiseEvent(ev);
            }
        }

        /// <summary>
        /// Chooses the exchange tooltip from the parent market; Markets.USKI and Markets.UZKI share
        /// the HongkongIndex entry, and any unlisted market clears the tooltip.
        /// </summary>
        private void GetMarketName()
        {
            Market market = this.security.Market.ParentMarket;
            if (market == Markets.ShanghaiIndex)
            {               
                MarketLab.set_text_tooltip("BidAskBoard.SHStockExchange");
            }
            else if (market == Markets.ShenzhenIndex)
            {
                MarketLab.set_text_tooltip("BidAskBoard.SZStockExchange");
            }
            else if (market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                MarketLab.set_text_tooltip("BidAskBoard.HKStockExchange");
            }
            else if (market == Markets.UsaUnyi)
            {
                MarketLab.set_text_tooltip("BidAskBoard.NewYorkStockExchange");
            }
            else if (market == Markets.UsaUnqi)
            {
                MarketLab.set_text_tooltip("BidAskBoard.NASDDAQStockExchange");
            }
            else
            {
                MarketLab.ToolTip = null;
            }
        }

        /// <summary>
        /// Called only from the constructor, so a later Security assignment leaves the flag and
        /// tooltip as they were. Markets with no flag collapse the label instead of showing an
        /// empty slot.
        /// </summary>
        private void UpdateMarketLab()
        {
            MarketLab.Visibility = Visibility.Visible;
            if (security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR))
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.ChinaFlag");
            }
            else if (security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond))
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.ChinaFlag");
            }
            else if (security.Market.IsOneOfUsa())
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.UsaFlag");
            }
            else if (security.Market.IsOneOfHongkong())
            {
                MarketLab.Content = new WeldalioIconConst("DrawingGroup.HongkongFlag");
            }
            else
            {
                MarketLab.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// A label styled to act as a button: hovering swaps border and text to the T4 and C4 keys, and
    /// leaving restores L2 and C2.
    /// </summary>
    class StockWarnButton : Label
    {
        internal StockWarnButton()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Margin = new Thickness(0, 0, 20, 0);
            BorderThickness = new Thickness(1);
            Padding = new Thickness(8, 2, 8, 2);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.SetForegroundKey(BrushKeys.C2);
            MouseEnter += (sender, e) =>
            {
                this.SetBorderBrushKey(BrushKeys.T4);
                this.SetForegroundKey(BrushKeys.C4);
            };
            MouseLeave += (sender, e) =>
            {
                this.SetBorderBrushKey(BrushKeys.L2);
                this.SetForegroundKey(BrushKeys.C2);
            };
            Cursor = Cursors.Hand;
            this.SetFontSizeKey(FontKeys.Smaller);
        }
    }
}
