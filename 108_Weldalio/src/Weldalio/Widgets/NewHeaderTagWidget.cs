/*
 * Builds a thin horizontal strip of small icon tags and an industry quote for the current
 * security. Assigning Security decides whether the strip is shown and, once loaded, queues
 * DoRequestAsync on the dispatcher. DoRequestAsync resolves the industry block security into
 * ActualSecurity, then UpdateUIAsync sets each tag label and the currency and delay marks.
 * Assigning ActualSecurity fetches the industry name and rise percentage once, then keeps the
 * percentage live through a push job held in push_jobs. Each tag icon is attached the first time
 * its label becomes visible; hovering it lazily builds a blurred popup, shown through the nearest
 * shared GlobalToolTip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Threading.Tasks;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Concurrent;
using System.Data;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Table.BaseModel;
using Weldalio.Core.Common;
using Weldalio.Sdk.Debug;
using System.Windows.Threading;
using Weldalio.DataModel.Business;
using GalvoLin.Abstractions;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization;
using Weldalio.Sdk.Apm;
using Weldalio.EventAggragetor;
using Weldalio.Sdk.Config;
using Weldalio.Table;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using IChartConfiguarable = Weldalio.Sdk.ITemplateConfiguarable;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    public partial class NewHeaderTagWidget : Widget, Weldalio.Context.ISecuritySettable, UI.IWeekEventFont
    {
        /// <summary>
        /// Brief widgets behind the board popups. Each stays null until CreateKorCPopUp fills it
        /// through its ref parameter on the first hover of its label. The hover handlers then push
        /// fields and the security into it on each later hover.
        /// </summary>
        private Widget CYBLabWidget;
        private Widget KCBLabWidget;
        private Widget SHLabWidget;
        private Widget SHBondLabWidget;
        private Widget SZBondLabWidget;
        private Widget BJLabWidget;
        private Widget SZLabWidget;
        private Widget KCB_CZC_OldLabWidget;
        private Widget KCB_CZC_NewLabWidget;
        /// <summary>
        /// lgt and rzrq hold the data-analysis chart grids shown in the LGT and RZRQ popups, paired
        /// with their blurred wrappers. Both are created on first hover, and their charts are
        /// pointed at the current security again on every later hover.
        /// </summary>
        private Widget lgt;
        private BlurryUserControl lgtBlurry;
        private Widget rzrq;
        private WeldalioWindow web_window;
        private const string url = "http://activity.example/acmake/cache/1062.html";
        /// <summary>
        /// Both securities start as BadSecurity. _security is the security the strip describes;
        /// _ActualSecurity is the industry block security resolved from it, and it is reset
        /// whenever _security changes.
        /// </summary>
        private Security _security = Weldalio.Core.Security.BadSecurity;
        private Security _ActualSecurity = Weldalio.Core.Security.BadSecurity;
        /// <summary>
        /// Live push subscriptions for the industry rise percentage. DoSubscriptionAsync and
        /// StopDataFeed stop and clear this list before anything new is added, so the subscription
        /// path keeps at most one job in it.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        /// <summary>
        /// MoneyLab gets no Visibility setting here, so it is visible until UpdateMoneyLabAsync
        /// collapses it. Its icon and tooltip are chosen there from the market and offshore data.
        /// </summary>
        private Label MoneyLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        /// <summary>
        /// The tag labels start collapsed and empty. The matching Handle...Loaded handler attaches
        /// their icon and any hover handlers the first time UpdateUIAsync makes them visible.
        /// </summary>
        private Label RZRQLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label KCBLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label CYBLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label LGTLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label GDRLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label CDRLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        /// <summary>
        /// Unlike the other tags, DelayLabel starts visible. UpdateMoneyLabAsync later shows or
        /// collapses it depending on whether the security's market is in the user's delay list.
        /// </summary>
        private Label DelayLabel { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Visible,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label SHLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label SZLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label BJLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label KCB_CZC_OldLAB { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label KCB_CZC_NewLAB { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        /// <summary>
        /// T0FundLab is the only tag whose icon is set up front. No hover handler is wired for it,
        /// so it offers just its tooltip.
        /// </summary>
        private Label T0FundLab { get; } = new Label()
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Content = new WeldalioIconConst("DrawingGroup.RectT0Fund") { ToolTip = "T+0基金" },
        };
        /// <summary>
        /// Industry holds two runs, the block name and its rise percentage. It is also the hover
        /// target for the trend popup and the click target for navigation.
        /// </summary>
        private TextBlock Industry { get; } = new TextBlock()
        {
            TextAlignment = TextAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 4, 0),
            Padding = new Thickness(0, 1, 0, 1),
        };
        private Run runIndustryName { get; } = new Run();
        private Run runIndustryRisePercentage { get; } = new Run();
        /// <summary>
        /// Built on the first hover over Industry and then kept. Its Tag holds the chart widget, so
        /// DoRequestAsync can repoint an existing popup at a new ActualSecurity without rebuilding
        /// it.
        /// </summary>
        private Border TrendControl
        {
            get;
            set;
        }
        /// <summary>
        /// Holds the delay notice text set by GetMarketName. The same block is the content of the
        /// delay popup, and its text is passed to the delay window on click.
        /// </summary>
        private TextBlock DelayMarket { get; } = new TextBlock()
        {
            MaxWidth = 100,
            TextAlignment = TextAlignment.Left,
            Padding = new Thickness(4),
        };

        /// <summary>
        /// Builds the strip once. The order of the AddChild calls fixes the left-to-right order of
        /// the tags, with Industry added last. Each label's IsVisibleChanged handler is wired here
        /// so its icon is created lazily. The widget also subscribes to the shared offshore data
        /// change event, with no matching unsubscribe in this class.
        /// </summary>
        public NewHeaderTagWidget(ViewableModule parent_module)
        : base(parent_module)
        {
            this.VerticalAlignment = VerticalAlignment.Top;
            UI.Controls.TextBlockExtension.SetFontSizeKey(Industry, UI.FontKeys.Smaller);

            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            UI.Controls.StackPanelExtension.AddChild(panel, MoneyLab);
            UI.Controls.StackPanelExtension.AddChild(panel, SHLab);
            UI.Controls.StackPanelExtension.AddChild(panel, SZLab);
            UI.Controls.StackPanelExtension.AddChild(panel, BJLab);
            UI.Controls.StackPanelExtension.AddChild(panel, CYBLab);
            UI.Controls.StackPanelExtension.AddChild(panel, KCBLab);
            UI.Controls.StackPanelExtension.AddChild(panel, KCB_CZC_OldLAB);
            UI.Controls.StackPanelExtension.AddChild(panel, KCB_CZC_NewLAB);
            UI.Controls.StackPanelExtension.AddChild(panel, RZRQLab);
            UI.Controls.StackPanelExtension.AddChild(panel, LGTLab);
            UI.Controls.StackPanelExtension.AddChild(panel, GDRLab);
            UI.Controls.StackPanelExtension.AddChild(panel, CDRLab);
            UI.Controls.StackPanelExtension.AddChild(panel, DelayLabel);
            UI.Controls.StackPanelExtension.AddChild(panel, T0FundLab);

            UI.Controls.TextBlockExtension.SetFontSizeKey(Industry, UI.FontKeys.Smaller);
            // Height is derived from the Smaller font key. FontSizeChangedEvent repeats this
            // calculation so the strip follows font size changes.
            this.Height = Helpers.SetHeight(UI.FontKeys.Smaller, 3);
            UI.Controls.RunExtension.SetForegroundKey(runIndustryName, UI.BrushKeys.C2);
            Industry.Inlines.Add(runIndustryName);
            Industry.Inlines.Add(runIndustryRisePercentage);
            Industry.MouseEnter += Industry_MouseEnter;
            Industry.MouseLeave += Industry_MouseLeave;
            Industry.PreviewMouseLeftButtonDown += Industry_PreviewMouseLeftButtonDown;
            UI.Controls.StackPanelExtension.AddChild(panel, Industry);

            // These handlers run on the first visibility change of each label to true and then
            // detach themselves.
            LGTLab.IsVisibleChanged += HandleLGTLoaded;
            RZRQLab.IsVisibleChanged += HandleRZRQLabLoaded;
            DelayLabel.IsVisibleChanged += HandleDelayLabelLoaded;

            KCBLab.IsVisibleChanged += HandleKCBLabLoaded;
            GDRLab.IsVisibleChanged += HandleGDRLabLoaded;
            CDRLab.IsVisibleChanged += HandleCDRLabLoaded;
            CYBLab.IsVisibleChanged += HandleCYBLabLoaded;

            SHLab.IsVisibleChanged += HandleSHLabLoaded;
            SZLab.IsVisibleChanged += HandleSZLabLoaded;
            BJLab.IsVisibleChanged += HandleBJLabLoaded;

            KCB_CZC_OldLAB.IsVisibleChanged += HandleKCB_CZC_OldLabLoaded;
            KCB_CZC_NewLAB.IsVisibleChanged += HandleKCB_CZC_NewLabLoaded;

            UI.Controls.BorderExtension.SetBorderBrushKey(this, Weldalio.UI.BrushKeys.L2);
            // OffshoreTradeData is a shared instance. Its change event re-runs
            // UpdateMoneyLabAsync, but only while this widget is visible.
            OffshoreTradeData.instance.ReceiveDataChanged += Instance_receive_data_changed;
            MouseEnter += HeaderTagWidget_MouseEnter;

            this.BorderThickness = new Thickness(0, 0, 0, 1);
            Child = panel;
        }
        /// <summary>
        /// SubscribeWhenVisible and UnSubscribeWhenDisvisible are a pair, so ListSettingEvent is
        /// handled only while the widget is shown.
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
        /// Recolours the rise percentage after a list setting change without sending a new request.
        /// It strips a trailing percent sign from the text already shown, parses the rest, and
        /// feeds it back to the colour converter as rise_percentage data. For example, "2.35%"
        /// becomes 2.35 and the colour key is recomputed for that value. If parsing fails, the
        /// colour is left as it was.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            if (IsVisible)
            {
                double risePercentage = 0;
                if (runIndustryRisePercentage.Text.ToString().TrimEnd('%').TryValueAsDouble(out risePercentage))
                {
                    Dictionary<Field, object> dic = new Dictionary<Field, object>() { { QuoteFields.rise_percentage, risePercentage } };
                    UI.Controls.RunExtension.SetForegroundKey(runIndustryRisePercentage, FieldColorKeyCoverter.Convert(ActualSecurity, QuoteFields.rise_percentage, dic, Weldalio.Table.BaseModel.FieldValueColor.WithData, FieldColorKeyCoverter.ConvertStatus.Data));
                }
            }
        }

        /// <summary>
        /// Switches the main widget to the quotation page first and only then sends ActualSecurity
        /// through the keyboard result command. This order makes the security land on the page that
        /// was just opened.
        /// </summary>
        private void Industry_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs()
            {
                new_security = this.ActualSecurity,
            };

            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, System.Windows.Application.Current.MainWindow);
        }

        /// <summary>
        /// Removes the underline added on mouse enter and closes the shared tooltip through
        /// OnIconMouseLeave.
        /// </summary>
        private void Industry_MouseLeave(object sender, MouseEventArgs e)
        {
            runIndustryName.TextDecorations = null;
            runIndustryRisePercentage.TextDecorations = null;
            OnIconMouseLeave(sender, e);
        }
        /// <summary>
        /// Underlines both runs and shows the trend chart to the left of the strip. The popup is
        /// built once, for the ActualSecurity current at that moment; later changes reach it
        /// through DoRequestAsync updating the chart held in its Tag.
        /// </summary>
        private void Industry_MouseEnter(object sender, MouseEventArgs e)
        {
            runIndustryName.TextDecorations = TextDecorations.Underline;
            runIndustryRisePercentage.TextDecorations = TextDecorations.Underline;
            if (this.TrendControl == null)
            {
                this.TrendControl = MakeTrendPopup(ActualSecurity);
            }
            ShowPopup(this, TrendControl, PlacementMode.Left);
        }

        /// <summary>
        /// Wraps a chart widget from Helpers.MakeChartNumber01 in a fixed 400 by 270 bordered box.
        /// The chart is also stored in the border's Tag as ISecuritySettable, which is how callers
        /// change the security of an existing popup.
        /// </summary>
        private Border MakeTrendPopup(Security sec)
        {
            Widget chartWidget = Helpers.MakeChartNumber01(ChartGroupBarTypes.WithTitle);
            (chartWidget as Context.ISecuritySettable).Security = sec;
            chartWidget.CastGroup = WidgetGroups.InLayout;
            DockPanel dp = new DockPanel();
            dp.Children.Add(chartWidget);

            Border c = new Border
            {
                Tag = chartWidget as Context.ISecuritySettable,
                Width = 400,
                Height = 270,
                BorderThickness = new Thickness(1),
                Child = dp,
            };

            UI.Controls.BorderExtension.SetBorderBrushKey(c, Weldalio.UI.BrushKeys.L4);

            return c;
        }
        /// <summary>
        /// On the first visibility change to true, creates the CYB icon, wires hover enter and
        /// leave, and detaches itself. Later show and hide cycles therefore do not attach the
        /// handlers a second time. Changes to false are ignored and keep the handler in place.
        /// </summary>
        private void HandleCYBLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                CYBLab.Content = new WeldalioIconConst("DrawingGroup.Chuang");
                CYBLab.MouseEnter += CYBLab_MouseEnter;
                CYBLab.MouseLeave += OnIconMouseLeave;
                CYBLab.IsVisibleChanged -= HandleCYBLabLoaded;
            }
        }
        /// <summary>
        /// Builds the CYB popup and brief widget on the first hover. On every hover it then awaits
        /// FilterRegFields with the Shenzhen field list, resets the widget's fields, assigns
        /// Security only when it differs, shows the popup below the icon and sends a hover action.
        /// Because of the await, the popup opens only after the registration check has completed.
        /// </summary>
        private async void CYBLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CYBPopUp == null)
            {
                CYBPopUp = CreateKorCPopUp("BidAskBoard.CYBStock", ref this.CYBLabWidget);
            }

            var filter_fields = await FilterRegFields(SZAllFieldsList);
            (CYBLabWidget as IFieldLayoutsSettable).fields_and_layouts = filter_fields;

            if ((CYBLabWidget as Context.ISecuritySettable).Security != Security)
            {
                (CYBLabWidget as Context.ISecuritySettable).Security = Security;
            }
            ShowPopup(CYBLab, CYBPopUp, PlacementMode.Bottom);
            WeldalioBratenor.Current.SendActionNew(25263, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.创业板" });
        }

        /// <summary>
        /// Follows the same sequence as the CYB hover, but uses the KCB popup, its own brief widget
        /// and the Shanghai field list.
        /// </summary>
        private async void KCBLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (KCBPopUp == null)
            {
                KCBPopUp = CreateKorCPopUp("BidAskBoard.KCBStock", ref this.KCBLabWidget);
            }

            var filter_fields = await FilterRegFields(SHAllFieldsList);
            (KCBLabWidget as IFieldLayoutsSettable).fields_and_layouts = filter_fields;

            if ((KCBLabWidget as Context.ISecuritySettable).Security != Security)
            {
                (KCBLabWidget as Context.ISecuritySettable).Security = Security;
            }
            ShowPopup(KCBLab, KCBPopUp, PlacementMode.Bottom);
            WeldalioBratenor.Current.SendActionNew(25264, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.科创板" });
        }

        /// <summary>
        /// Same first-visible setup as the other tags, here for the Shanghai icon and its hover
        /// handlers.
        /// </summary>
        private void HandleSHLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                SHLab.Content = new WeldalioIconConst("DrawingGroup.Hu");
                SHLab.MouseEnter += SHLab_MouseEnter;
                SHLab.MouseLeave += OnIconMouseLeave;
                SHLab.IsVisibleChanged -= HandleSHLabLoaded;
            }
        }
        /// <summary>
        /// Picks one of three popups by market. Shanghai A, risk and StockOff securities get the
        /// brief widget with registration-filtered fields. Shanghai bonds get a separate bond brief
        /// widget, where only the security is updated. Any other market gets a popup with title
        /// text only. The hover action is sent in every branch.
        /// </summary>
        private async void SHLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.StockOff))
            {
                if (SHAPopUp == null)
                {
                    SHAPopUp = CreateKorCPopUp("BidAskBoard.SHStock", ref this.SHLabWidget);
                }

                var filter_fields = await FilterRegFields(SHAllFieldsList);
                (SHLabWidget as IFieldLayoutsSettable).fields_and_layouts = filter_fields;

                if ((SHLabWidget as Context.ISecuritySettable).Security != Security)
                {
                    (SHLabWidget as Context.ISecuritySettable).Security = Security;
                }
                ShowPopup(SHLab, SHAPopUp, PlacementMode.Bottom);
            }
            else if (Security.Market.IsOneOf(Markets.ShanghaiBond))
            {
                if (SHBPopUp == null)
                {
                    SHBPopUp = CreateKorCPopUp("BidAskBoard.SHBOND", ref this.SHBondLabWidget);
                }

                if ((SHBondLabWidget as Context.ISecuritySettable).Security != Security)
                {
                    (SHBondLabWidget as Context.ISecuritySettable).Security = Security;
                }
                ShowPopup(SHLab, SHBPopUp, PlacementMode.Bottom);
            }
            else
            {
                // The exchange-only fallback has its own popup, built once and reused afterwards.
                if (SHEPopUp == null)
                {
                    // CreatePopUp requires a ref panel. This local receives it, but nothing more
                    // is docked, so the popup shows only its title text.
                    DockPanel panel = null;
                    SHEPopUp = CreatePopUp("BidAskBoard.SHStockExchange", ref panel);
                }
                ShowPopup(SHLab, SHEPopUp, PlacementMode.Bottom);
            }
            WeldalioBratenor.Current.SendActionNew(25261, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.沪市" });
        }
        /// <summary>
        /// Same first-visible setup as the other tags, here for the BJLab icon.
        /// </summary>
        private void HandleBJLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                BJLab.Content = new WeldalioIconConst("DrawingGroup.Jing");
                BJLab.MouseEnter += BJLab_MouseEnter;
                BJLab.MouseLeave += OnIconMouseLeave;
                BJLab.IsVisibleChanged -= HandleBJLabLoaded;
            }
        }
        /// <summary>
        /// Only USTM securities get a popup. Their fields are laid out as listed, without the
        /// registration filtering that the Shanghai and Shenzhen hovers apply. For other markets
        /// nothing is shown, but the hover action is still sent.
        /// </summary>
        private void BJLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Security.Market.IsOneOf(Markets.USTM))
            {
                if (BJPopUp == null)
                {
                    BJPopUp = CreateKorCPopUp("BidAskBoard.BJStock", ref this.BJLabWidget);
                }
                // ToList copies the static field list, so the layout built from it holds its own
                // list rather than the shared static instance.
                var temp = BJAllFieldsList.ToList();
                var filter_fields = MakeFieldsAndLayouts(temp);
                (BJLabWidget as IFieldLayoutsSettable).fields_and_layouts = filter_fields;

                if ((BJLabWidget as Context.ISecuritySettable).Security != Security)
                {
                    (BJLabWidget as Context.ISecuritySettable).Security = Security;
                }
                ShowPopup(BJLab, BJPopUp, PlacementMode.Bottom);
            }
            WeldalioBratenor.Current.SendActionNew(25262, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.京市" });
        }
        private void HandleSZLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                SZLab.Content = new WeldalioIconConst("DrawingGroup.Shen");
                SZLab.MouseEnter += SZLab_MouseEnter;
                SZLab.MouseLeave += OnIconMouseLeave;
                SZLab.IsVisibleChanged -= HandleSZLabLoaded;
            }
        }
        /// <summary>
        /// Mirrors SHLab_MouseEnter for Shenzhen. A-share and QuitArrange securities get the
        /// filtered brief widget, Shenzhen bonds get the bond brief widget, and other markets get a
        /// popup with title text only. The hover action is sent in every branch.
        /// </summary>
        private async void SZLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.QuitArrange))
            {
                if (SZAPopUp == null)
                {
                    SZAPopUp = CreateKorCPopUp("BidAskBoard.SZStock", ref this.SZLabWidget);
                }

                var filter_fields = await FilterRegFields(SZAllFieldsList);
                (SZLabWidget as IFieldLayoutsSettable).fields_and_layouts = filter_fields;

                if ((SZLabWidget as Context.ISecuritySettable).Security != Security)
                {
                    (SZLabWidget as Context.ISecuritySettable).Security = Security;
                }
                ShowPopup(SZLab, SZAPopUp, PlacementMode.Bottom);
            }
            else if (Security.Market.IsOneOf(Markets.ShenzhenBond))
            {
                // Shenzhen bonds have their own popup and brief widget, separate from A-shares.
                if (SZBondPopUp == null)
                {
                    SZBondPopUp = CreateKorCPopUp("BidAskBoard.SZBOND", ref this.SZBondLabWidget);
                }

                if ((SZBondLabWidget as Context.ISecuritySettable).Security != Security)
                {
                    (SZBondLabWidget as Context.ISecuritySettable).Security = Security;
                }
                ShowPopup(SZLab, SZBondPopUp, PlacementMode.Bottom);
            }
            else
            {
                // The title-only fallback popup is built once and kept in SZBPopUp for later
                // hovers.
                if (SZBPopUp == null)
                {
                    DockPanel panel = null;
                    SZBPopUp = CreatePopUp("BidAskBoard.SZStockExchange", ref panel);
                }
                ShowPopup(SZLab, SZBPopUp, PlacementMode.Bottom);
            }
            WeldalioBratenor.Current.SendActionNew(25262, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.深市" });
        }
        /// <summary>
        /// Same first-visible setup as the other tags, for the KCB_CZC_Old icon.
        /// </summary>
        private void HandleKCB_CZC_OldLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                KCB_CZC_OldLAB.Content = new WeldalioIconConst("DrawingGroup.KCB_CZC_Old");
                KCB_CZC_OldLAB.MouseEnter += KCB_CZC_OldLab_MouseEnter;
                KCB_CZC_OldLAB.MouseLeave += OnIconMouseLeave;
                KCB_CZC_OldLAB.IsVisibleChanged -= HandleKCB_CZC_OldLabLoaded;
            }
        }
        /// <summary>
        /// Builds the popup on first hover and reuses it afterwards. This handler sets neither
        /// fields nor security, so the brief widget keeps the security assigned when
        /// CreateKorCPopUp created it.
        /// </summary>
        private void KCB_CZC_OldLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (KCB_CZC_OldPopUp == null)
            {
                KCB_CZC_OldPopUp = CreateKorCPopUp("BidAskBoard.KCB_CZC_OldStock", ref this.KCB_CZC_OldLabWidget);
            }

            ShowPopup(KCB_CZC_OldLAB, KCB_CZC_OldPopUp, PlacementMode.Bottom);
            WeldalioBratenor.Current.SendActionNew(28950, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.成1" });
        }
        private void HandleKCB_CZC_NewLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                KCB_CZC_NewLAB.Content = new WeldalioIconConst("DrawingGroup.KCB_CZC_New");
                KCB_CZC_NewLAB.MouseEnter += KCB_CZC_NewLab_MouseEnter;
                KCB_CZC_NewLAB.MouseLeave += OnIconMouseLeave;
                KCB_CZC_NewLAB.IsVisibleChanged -= HandleKCB_CZC_NewLabLoaded;
            }
        }
        /// <summary>
        /// Same as the old variant, using the KCB_CZC_New popup and its own hover action.
        /// </summary>
        private void KCB_CZC_NewLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (KCB_CZC_NewPopUp == null)
            {
                KCB_CZC_NewPopUp = CreateKorCPopUp("BidAskBoard.KCB_CZC_NewStock", ref this.KCB_CZC_NewLabWidget);
            }

            ShowPopup(KCB_CZC_NewLAB, KCB_CZC_NewPopUp, PlacementMode.Bottom);
            WeldalioBratenor.Current.SendActionNew(28951, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口.成" });
        }
        /// <summary>
        /// Chooses the fields for a brief widget from the security's registration flag.
        /// CannotRegister keeps only DefineIsReg, and CanRegister uses the whole list passed in.
        /// Any other calculator result, including null, asks the data center for DefineIsReg and
        /// uses the whole list only if that reply says CanRegister. For example, the Shanghai list
        /// gives three rows when registration is allowed and one row otherwise.
        /// </summary>
        private async Task<SecurityFieldAndLayouts> FilterRegFields(List<Field> allfields)
        {
            var allFieldsMakeReg = OnlyIsRegList;
            switch (CalculatorCenter.Calc(QuoteFields.DefineIsReg, Security) as DefineText?)
            {
                case DefineText.CannotRegister:
                    break;
                case DefineText.CanRegister:
                    allFieldsMakeReg = allfields;
                    break;
                default:
                    var temp = OnlyIsRegList.Select(it => it as QuoteField).ToList();
                    // The reply is parsed into data before response.Reset runs. The lookup below
                    // reads only the parsed data.
                    var response = await NewProtocol.DataCenter.RequestRealtimeV2(_security, temp);
                    var data = new RealtimeReplyData(response, temp);
                    response.Reset();
                    // All three lookups must succeed and the value must be a DefineText; otherwise
                    // the list stays at OnlyIsRegList.
                    if (data.data.TryGetValue(Security, out var temp_fields_filed) && temp_fields_filed.TryGetValue(QuoteFields.DefineIsReg, out var temp_define) && temp_define is DefineText define_text)
                    {
                        if (define_text == DefineText.CanRegister)
                        {
                            allFieldsMakeReg = allfields;
                        }
                    }
                    break;
            }

            SecurityFieldAndLayouts filter_fields = MakeFieldsAndLayouts(allFieldsMakeReg.ToList());
            return filter_fields;
        }
        /// <summary>
        /// Builds a titled popup through CreatePopUp, then creates a SecurityBrief widget for the
        /// current Security. The widget is handed back through the ref parameter so the caller can
        /// keep it, docked under the title, and the popup width is fixed at 150.
        /// </summary>
        private BlurryUserControl CreateKorCPopUp(string uitext, ref Widget widget)
        {
            DockPanel panel = null;
            var blurry = CreatePopUp(uitext, ref panel);
            widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            (widget as Context.ISecuritySettable).Security = this.Security;
            widget.Padding = new Thickness(4, 0, 4, 0);
            widget.SetBackgroundKey(UI.BrushKeys.Transparent);
            widget.CastGroup = WidgetGroups.InLayout;
            blurry.Content = panel;
            blurry.Width = 150;
            panel.AddChild(widget, Dock.Top);
            // This blur container is only the initial one. ShowPopup replaces it with the tooltip
            // host's first child each time the popup is shown.
            blurry.BlurContainer = (Application.Current.MainWindow.Content as UIElement);
            return blurry;
        }

        /// <summary>
        /// Creates the semi-transparent blurred shell with a title taken from the resource key
        /// uitext. The DockPanel is returned through ref so callers can dock more content under the
        /// title. LastChildFill is off, so docked children keep their own size at the top.
        /// </summary>
        private BlurryUserControl CreatePopUp(string uitext, ref DockPanel panel)
        {
            BlurryUserControl blurry = new BlurryUserControl();
            blurry.SetBackgroundKey(UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(UI.BrushKeys.F3, UI.OpacityKeys.Opacity7));
            blurry.BorderThickness = new Thickness(1);
            blurry.SetBorderBrushKey(UI.BrushKeys.L1);

            TextBlock text = new TextBlock()
            {
                Margin = new Thickness(4, 0, 4, 0),
            };
            text.set_ui_text(uitext);
            text.SetFontSizeKey(UI.FontKeys.Smaller);

            panel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                LastChildFill = false,
            };
            panel.AddChild(text, Dock.Top);
            blurry.Content = panel;
            blurry.BlurContainer = (Application.Current.MainWindow.Content as UIElement);
            return blurry;
        }

        /// <summary>
        /// Lays the fields out as one column with one row per field. Every row gets an identical
        /// label config in the Smaller font. For example, the three-field Shanghai list yields
        /// row_count 3 and three label configs, and an empty list yields zero rows.
        /// </summary>
        private static SecurityFieldAndLayouts MakeFieldsAndLayouts(List<Field> list)
        {
            var fields_and_layouts = new SecurityFieldAndLayouts()
            {
                Fields = list,
                LabelLayout =
                {
                        column_count = 1,
                        row_count = (uint)list.Count,
                }
            };

            var labelconfig = new List<LabelConfig>();
            list.ForEach(it => labelconfig.Add(new LabelConfig(double.NaN, true, FieldValueColor.WithoutSpecialColor, FieldValueFormat.DecimalWithQianfenWei, FieldValueColor.HighlightText, false)
            {
                FontSizeKey = UI.FontKeys.Smaller,
                fontsize = UI.Theme.Fonts.Smaller
            }));
            fields_and_layouts.LabelLayout.label_configs = labelconfig;
            return fields_and_layouts;
        }
        /// <summary>
        /// CDR and GDR labels only receive an icon. No hover handlers are attached to them.
        /// </summary>
        private void HandleCDRLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                CDRLab.Content = new WeldalioIconConst("DrawingGroup.CDR");
                CDRLab.IsVisibleChanged -= HandleCDRLabLoaded;
            }
        }

        private void HandleGDRLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                GDRLab.Content = new WeldalioIconConst("DrawingGroup.GDR");
                GDRLab.IsVisibleChanged -= HandleGDRLabLoaded;
            }
        }

        /// <summary>
        /// Same first-visible setup as the other tags, for the KCB icon and its hover handlers.
        /// </summary>
        private void HandleKCBLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                KCBLab.Content = new WeldalioIconConst("DrawingGroup.KCB");
                KCBLab.MouseEnter += KCBLab_MouseEnter;
                KCBLab.MouseLeave += OnIconMouseLeave;
                KCBLab.IsVisibleChanged -= HandleKCBLabLoaded;
            }
        }
        /// <summary>
        /// Same first-visible setup as the other tags, for the RZRQ icon.
        /// </summary>
        private void HandleRZRQLabLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                RZRQLab.Content = new WeldalioIconConst("DrawingGroup.RZRQ");
                RZRQLab.MouseEnter += RZRQLab_MouseEnter;
                RZRQLab.MouseLeave += OnIconMouseLeave;
                RZRQLab.IsVisibleChanged -= HandleRZRQLabLoaded;
            }
        }
        /// <summary>
        /// Same first-visible setup as the other tags, for the LGT icon.
        /// </summary>
        private void HandleLGTLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                LGTLab.Content = new WeldalioIconConst("DrawingGroup.LuGuTong");
                LGTLab.MouseEnter += LGTLab_MouseEnter;
                LGTLab.MouseLeave += OnIconMouseLeave;
                LGTLab.IsVisibleChanged -= HandleLGTLoaded;
            }
        }

        /// <summary>
        /// Wires the delay label on its first visible change. Hovering shows the delay text popup.
        /// A left click opens the delay window only when the OnOff_real_time_delay_list special
        /// config is on, with true passed as its default. The click handler is an inline lambda, so
        /// it cannot be detached on its own.
        /// </summary>
        private void HandleDelayLabelLoaded(object obj, DependencyPropertyChangedEventArgs e)
        {
            if((bool)e.NewValue)
            {
                DelayLabel.MouseEnter += DelayLabel_MouseEnter;
                DelayLabel.PreviewMouseLeftButtonDown += ((sender, e2) =>
                {
                    switch (Helpers.GetSpecialConfig(Functions.OnOff_real_time_delay_list, true))
                    {
                        case true:
                            ShowDelayWindow();
                            break;

                        default:
                            break;
                    }
                });
                DelayLabel.MouseLeave += OnIconMouseLeave;
                DelayLabel.IsVisibleChanged -= HandleDelayLabelLoaded;
            }
        }

        /// <summary>
        /// The delay popup is built once. It displays the DelayMarket block, whose text
        /// GetMarketName keeps current.
        /// </summary>
        private void DelayLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (DelayPopup == null)
            {
                DelayPopup = BlurryDelayToolTip();
            }

            ShowPopup(DelayLabel, DelayPopup);
        }

        /// <summary>
        /// On first hover, creates the data-analysis grid with its two chart types. Each hover
        /// shows the popup and then points every chart at the current Security.
        /// </summary>
        private void RZRQLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (rzrq == null)
            {
                rzrq = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                rzrqBlurry = MakeBlurryPopup(rzrq, DataAnalysis.Rongzi, DataAnalysis.Rongquan);
            }

            ShowPopup(RZRQLab, rzrqBlurry, PlacementMode.Bottom);
            rzrqSecuritySet(this.Security);
            WeldalioBratenor.Current.SendActionInPage(25112, BratenorInputDevice.MOUSE, BratenorUserInput.MouseOperation, BratenorBurying.Burying, "陆股通", "盘口");
        }

        /// <summary>
        /// Shows content in the GlobalToolTip of the nearest parent implementing
        /// IGloabalTipInterface. All popups share that one tooltip, so opening one replaces the
        /// previous content. For blurred content, the tooltip's parent is cast to Grid and its
        /// first child becomes the blur source. Without such a parent, nothing is shown.
        /// </summary>
        private void ShowPopup(FrameworkElement target, FrameworkElement popupContent, PlacementMode mode = PlacementMode.Bottom)
        {
            GlobalToolTip tooltip = Helpers.get_nearest_parent_with_type<IGloabalTipInterface>(this)?.GlobalTip;
            if (tooltip != null)
            {
                tooltip.Content = popupContent;
                tooltip.PlacementTarget = target;
                var blurcontrol = popupContent as BlurryUserControl;
                if (blurcontrol != null)
                {
                    UIElement panel = (tooltip.Parent as Grid).Children[0];
                    blurcontrol.BlurContainer = panel;
                }
                tooltip.Placement = mode;
                tooltip.HorizontalOffset = 0;
                tooltip.VerticalOffset = 0;
                tooltip.IsOpen = true;
            }
        }

        /// <summary>
        /// The popup properties below each start null. Each is filled on the first hover of its
        /// label and then reused.
        /// </summary>
        private BlurryUserControl rzrqBlurry
        {
            get;
            set;
        }
        private BlurryUserControl DelayPopup
        {
            get;
            set;
        }
        private BlurryUserControl KCBPopUp
        {
            get;
            set;
        }
        private BlurryUserControl CYBPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SHAPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SHEPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SHBPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SZAPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SZBondPopUp
        {
            get;
            set;
        }
        private BlurryUserControl SZBPopUp
        {
            get;
            set;
        }
        private BlurryUserControl BJPopUp
        {
            get;
            set;
        }
        private BlurryUserControl KCB_CZC_OldPopUp
        {
            get;
            set;
        }
        private BlurryUserControl KCB_CZC_NewPopUp
        {
            get;
            set;
        }
        /// <summary>
        /// Closes the shared tooltip. Every hoverable icon and Industry use this on mouse leave; it
        /// does nothing when no tooltip host is found.
        /// </summary>
        private void OnIconMouseLeave(object sender, MouseEventArgs e)
        {
            GlobalToolTip tooltip = Helpers.get_nearest_parent_with_type<IGloabalTipInterface>(this)?.GlobalTip;
            if (tooltip == null)
            {
                return;
            }
            tooltip.IsOpen = false;
        }

        /// <summary>
        /// Unlike the RZRQ hover, this one sets the charts' security before the popup is shown.
        /// </summary>
        private void LGTLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (lgt == null)
            {
                lgt = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                lgtBlurry = MakeBlurryPopup(lgt, DataAnalysis.Lgt);
            }
            LgtSecuritySet(Security);
            ShowPopup(LGTLab, lgtBlurry, PlacementMode.Bottom);
            WeldalioBratenor.Current.SendActionInPage(25112, BratenorInputDevice.MOUSE, BratenorUserInput.MouseOperation, BratenorBurying.Burying, "陆股通", "盘口");
        }

        /// <summary>
        /// Points every chart in the LGT grid at the given security. Nothing happens before the
        /// grid has been created.
        /// </summary>
        private void LgtSecuritySet(Security security)
        {
            if (lgt != null)
            {

                foreach (var chart in (lgt as IDataAnalysisConfigurable).Charts)
                {
                    (chart as Context.ISecuritySettable).Security = security;
                }
            }
        }
        /// <summary>
        /// Same as LgtSecuritySet, for the RZRQ grid.
        /// </summary>
        private void rzrqSecuritySet(Security security)
        {
            if (rzrq != null)
            {

                foreach (var chart in (rzrq as IDataAnalysisConfigurable).Charts)
                {
                    (chart as Context.ISecuritySettable).Security = security;
                }
            }
        }
        /// <summary>
        /// Gives the grid the requested chart types and a titled template for each chart. With
        /// exactly two types it also sets a cell margin of 4 and calls Resize(1, 2). The blurred
        /// wrapper is 300 wide and 180 high per type, so one type gives 180 and two give 360.
        /// </summary>
        private BlurryUserControl MakeBlurryPopup(Widget chartgrid, params DataAnalysis[] dataAnalysis)
        {
            (chartgrid as IDataAnalysisConfigurable).DataAnalysisTypes = dataAnalysis;
            foreach (var chart in (chartgrid as IDataAnalysisConfigurable).Charts)
            {
                (chart as IChartConfiguarable).TemplateStyle = TemplateStyle.WithTitle;
            }
            if (dataAnalysis.Length == 2)
            {
                (chartgrid as IDataAnalysisConfigurable).CellMargin = new GridLength(4);
                (chartgrid as IDataAnalysisConfigurable).Resize(1, 2);
            }

            chartgrid.SetBackgroundKey(UI.BrushKeys.Transparent);
            BlurryUserControl blurry = new BlurryUserControl();
            blurry.SetBackgroundKey(UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(UI.BrushKeys.F3, UI.OpacityKeys.Opacity7));
            blurry.BorderThickness = new Thickness(0);
            blurry.Magnification = 0.25;
            blurry.BlurRadius = 5;
            blurry.Content = chartgrid;
            blurry.Width = 300;
            blurry.Height = 180 * dataAnalysis.Length;
            blurry.BlurContainer = (Application.Current.MainWindow.Content as UIElement);
            return blurry;
        }
        /// <summary>
        /// Wraps DelayMarket in a blurred control whose size follows the text block. Each
        /// SizeChanged copies the block's actual width and height, so the popup grows with the text
        /// up to the block's MaxWidth of 100.
        /// </summary>
        private BlurryUserControl BlurryDelayToolTip()
        {
            DelayMarket.SetBackgroundKey(UI.BrushKeys.Transparent);
            DelayMarket.TextWrapping = TextWrapping.Wrap;
            DelayMarket.SetFontSizeKey(UI.FontKeys.Smaller);
            BlurryUserControl Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(UI.Theme.SolidColorBrushes.MakeOpacityBrushKey(UI.BrushKeys.F3, UI.OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            Blurry.Content = DelayMarket;
            DelayMarket.SizeChanged += new SizeChangedEventHandler((sender, e) =>
            {
                Blurry.Height = (sender as TextBlock).ActualHeight;
                Blurry.Width = (sender as TextBlock).ActualWidth;
            });
            Blurry.BlurContainer = (Application.Current.MainWindow.Content as UIElement);
            return Blurry;
        }

        /// <summary>
        /// Passes the current delay text to the static HeaderTagWidget.ShowDelayWindow.
        /// </summary>
        private void ShowDelayWindow() => HeaderTagWidget.ShowDelayWindow(DelayMarket.Text);

        /// <summary>
        /// Sends a hover action for the strip as a whole, separate from the per-tag hover actions.
        /// </summary>
        private void HeaderTagWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            WeldalioBratenor.Current.SendActionAnywhere(25086, PageNames.QuotationPage, BratenorInputDevice.MOUSE, BratenorUserInput.MouseOperation, BratenorBurying.Burying, "远航版标签");
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }

        /// <summary>
        /// The setter does nothing when the value is unchanged. It resets _ActualSecurity directly,
        /// bypassing the ActualSecurity setter, so no stop or request runs at that point. Markets
        /// outside the list, and not new-three or Beijing, collapse the widget and return without
        /// any request. Listed markets show the widget and, once loaded, queue DoRequestAsync;
        /// before loading, StartDataFeed is the later entry point.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                if (_security != value)
                {
                    _security = value;
                    _ActualSecurity = Weldalio.Core.Security.BadSecurity;
                    if (value.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB,
                                            Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff,
                                             Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD, Markets.HongkongStock, Markets.HongkongStockG,
                                            Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse, Markets.UsaUnyc,
                                            Markets.USKM, Markets.USKG, Markets.UZKM, Markets.UZKT, Markets.USKT) || Security.Market.IsOneOfNewThreeOrBeiJing())
                    {
                        // Security already returns the new value here, since _security was
                        // assigned above.
                        Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Visibility = Visibility.Collapsed;
                        return;
                    }

                    if (this.IsLoaded)
                    {
                        DoRequestAsync();
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the delay notice text resource from the parent market. Four parent markets share
        /// one text key and three others share the second key. Any other parent leaves the previous
        /// text in place.
        /// </summary>
        private void GetMarketName()
        {
            var parent_market = Security.Market.ParentMarket;
            if (parent_market == Markets.ShanghaiIndex)
            {
                DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            else if (parent_market == Markets.ShenzhenIndex)
            {
                DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            else if (parent_market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayHKMarketText"));
            }
            else if (parent_market == Markets.UsaUnyi)
            {
                DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            else if (parent_market == Markets.UsaUnqi)
            {
                DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
        }

        /// <summary>
        /// A valid value is stored, then the industry snapshot is fetched and the push subscription
        /// renewed. A null or bad value stops the data feed and keeps the previous value.
        /// </summary>
        private Security ActualSecurity
        {
            get { return _ActualSecurity; }
            set
            {
                if (!Weldalio.Core.Security.IsNullOrBad(value))
                {
                    _ActualSecurity = value;
                    DoIndstryRequest();
                    DoSubscriptionAsync();
                }
                else
                {
                    StopDataFeed();
                }
            }
        }
        /// <summary>
        /// The work is queued on the dispatcher at Background priority, behind pending UI work. For
        /// stock-like markets and USTM, it asks for the security's block names and turns the first
        /// usable segment into ActualSecurity; a bad reply collapses Industry. An empty reply, or
        /// one for another code, returns from the lambda before UpdateUIAsync runs. For other
        /// markets, UpdateUIAsync runs directly.
        /// </summary>
        private async void DoRequestAsync()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async () =>
            {
                if (Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB,
                                            Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff, Markets.USTM))
                {
                    // Visibility is captured before the await. The branches below compare against
                    // the state when the request started.
                    var IsVisbility = Industry.Visibility == Visibility.Visible;
                    DataResponseV2 response = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(_security, "");
                    if (response.IsBad)
                    {
                        if (IsVisbility)
                        {
                            Industry.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        var code = response.AsString();
                        try
                        {
                            // Drops empty replies and stale ones. If the request carried a code
                            // parameter that no longer matches the current Security's code, the
                            // reply is ignored.
                            if (string.IsNullOrEmpty(code) || response.Request == null || (response.Request.Parameters.ContainsKey("code") && Security.Code.ToString() != response.Request.Parameters["code"]))
                            {
                                return;
                            }
                            // The reply is a list of segments separated by ';', each a
                            // comma-separated record. A segment qualifies when it has at least
                            // five fields, field 1 and field 2 are non-blank and field 4 equals
                            // "1"; field 2, trimmed, becomes the Security. For example
                            // "x,name,code,y,1" gives new Security("code"). Empty segments and the
                            // literal "0,,,0" are skipped.
                            string[] HYSegments = code.Split(';');
                            for (int i = 0; i < HYSegments.Length; i++)
                            {
                                string curSegment = HYSegments[i];

                                if (curSegment != "0,,,0" && !string.IsNullOrEmpty(curSegment))
                                {
                                    string[] Tags = curSegment.Split(',');
                                    if (Tags.Length > 4)
                                    {
                                        if (!string.IsNullOrEmpty(Tags[1]) && Tags[4] == "1" && !string.IsNullOrWhiteSpace(Tags[1]) && !string.IsNullOrWhiteSpace(Tags[2]))
                                        {
                                            Security sec = new Security(Tags[2].Trim());
                                            if (!Weldalio.Core.Security.IsNullOrBad(sec))
                                            {
                                                this.ActualSecurity = sec;
                                                if (!IsVisbility)
                                                {
                                                    Industry.Visibility = Visibility.Visible;
                                                }

                                                if (TrendControl != null)
                                                {
                                                    (((Border)TrendControl).Tag as Context.ISecuritySettable).Security = this.ActualSecurity;
                                                }
                                                // The first segment that yields a valid security
                                                // ends the loop, which also skips the collapse below
                                                // for that segment.
                                                break;
                                            }
                                        }
                                    }
                                }
                                // This runs for each segment that does not end the loop, and
                                // collapses Industry when it was visible at request time.
                                if (IsVisbility)
                                {
                                    Industry.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            var errorMsg = "NewHeaderTagWidget:DoRequestAsync" + e.Message + " + " + code;
                            Logger.Error(errorMsg, true);
                            Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "NewHeaderTagWidget", Business = "DoRequestAsync", Message = errorMsg }, e);
                        }
                    }
                }
                this.UpdateUIAsync();
            }));
        }
        /// <summary>
        /// Requests the name and rise percentage for ActualSecurity. GetTargetSecurity maps NYSE,
        /// AMES and Nasdaq securities to their BATS markets before the request. The reply is looked
        /// up under ActualSecurity. A missing security or a missing name shows "--：" and "--", and
        /// Industry is made visible in every case.
        /// </summary>
        async private void DoIndstryRequest()
        {
            var fields = new List<QuoteField>() { QuoteFields.security_name, QuoteFields.rise_percentage };
            var resp = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { this.GetTargetSecurity(ActualSecurity) }, fields);
            var data = new RealtimeReplyDataWithCache(resp, new List<Security>() { this.GetTargetSecurity(ActualSecurity) }, fields);
            if (data.Data.TryGetValue(ActualSecurity, out var temp_fields))
            {
                if (temp_fields.TryGetValue(QuoteFields.security_name, out var security_name))
                {
                    // The name is followed by a full-width colon, so the name and the percentage
                    // read as one label.
                    runIndustryName.Text = FieldTextConverter.Convert(FieldDataType.Text, security_name, null) + "：";
                    runIndustryRisePercentage.Text = FieldTextConverter.Convert(ActualSecurity, QuoteFields.rise_percentage, temp_fields, FieldValueFormat.PercentageIntCaseA);
                    UI.Controls.RunExtension.SetForegroundKey(runIndustryRisePercentage, FieldColorKeyCoverter.Convert(ActualSecurity, QuoteFields.rise_percentage, temp_fields, Weldalio.Table.BaseModel.FieldValueColor.WithData, FieldColorKeyCoverter.ConvertStatus.Data));
                }
                else
                {
                    runIndustryName.Text = "--：";
                    runIndustryRisePercentage.Text = "--";
                }
            }
            else
            {
                runIndustryName.Text = "--：";
                runIndustryRisePercentage.Text = "--";
            }
            Industry.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Recomputes each tag from the current Security's block memberships, sets the delay text
        /// and exchange labels, then awaits HasDataAsync before UpdateMoneyLabAsync runs. Making a
        /// tag visible for the first time triggers its Handle...Loaded setup.
        /// </summary>
        private async void UpdateUIAsync()
        {
            bool isLGT = Security.IsLgt();
            bool isRZRQ = Security.IsRzrq();
            bool isKCB = SecurityToBlock.instance.IsKCBSecurity(Security);
            bool isGDR = SecurityToBlock.instance.IsGdrSecurity(Security);
            bool isCDR = SecurityToBlock.instance.IsCdrSecurity(Security);
            bool isCYB = SecurityToBlock.instance.IsCYBSecurity(Security);
            bool isT0ETF = SecurityToBlock.instance.IsT0EtfSecurity(Security);
            bool isKCB_CZC_Old = SecurityToBlock.instance.IsKCB_CZC_Old(Security);
            bool isKCB_CZC_New = SecurityToBlock.instance.IsKCB_CZC_New(Security);

            LGTLab.Visibility = isLGT ? Visibility.Visible : Visibility.Collapsed;
            RZRQLab.Visibility = isRZRQ ? Visibility.Visible : Visibility.Collapsed;
            KCBLab.Visibility = isKCB ? Visibility.Visible : Visibility.Collapsed;
            GDRLab.Visibility = isGDR ? Visibility.Visible : Visibility.Collapsed;
            CDRLab.Visibility = isCDR ? Visibility.Visible : Visibility.Collapsed;
            CYBLab.Visibility = isCYB ? Visibility.Visible : Visibility.Collapsed;
            T0FundLab.Visibility = isT0ETF ? Visibility.Visible : Visibility.Collapsed;

            KCB_CZC_OldLAB.Visibility = isKCB_CZC_Old ? Visibility.Visible : Visibility.Collapsed;
            KCB_CZC_NewLAB.Visibility = isKCB_CZC_New ? Visibility.Visible : Visibility.Collapsed;

            GetMarketName();
            ShowSHSZLab();

            await OffshoreTradeData.instance.HasDataAsync(Security);
            UpdateMoneyLabAsync();
        }
        /// <summary>
        /// Shows at most one exchange label. Shanghai covers A, risk, StockOff, B, fund and bond
        /// markets; Shenzhen covers A, QuitArrange, B, fund and bond; the Beijing label covers
        /// USTM. Any other market collapses all three.
        /// </summary>
        private void ShowSHSZLab()
        {
            var SHLabVisible = Visibility.Collapsed;
            var SZLabVisible = Visibility.Collapsed;
            var BJLabVisible = Visibility.Collapsed;

            if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.StockOff))
            {
                SHLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.QuitArrange))
            {
                SZLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShanghaiStockB, Markets.ShanghaiFund))
            {
                SHLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShenzhenStockB, Markets.ShenzhenFund))
            {
                SZLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShenzhenBond))
            {
                SZLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShanghaiBond))
            {
                SHLabVisible = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.USTM))
            {
                BJLabVisible = Visibility.Visible;
            }

            SHLab.Visibility = SHLabVisible;
            SZLab.Visibility = SZLabVisible;
            BJLab.Visibility = BJLabVisible;
        }

        /// <summary>
        /// Runs in three steps: the currency icon from the market group, then the delay flag, then
        /// a currency override from offshore data. A market that matches none of the branches
        /// leaves MoneyLab's previous icon and visibility unchanged.
        /// </summary>
        private async void UpdateMoneyLabAsync()
        {
            // The fund and bond branch may collapse MoneyLab; the other currency branches make it
            // visible again.
            if (Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.StockOff,
                                        Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.USTM))
            {
                MoneyLab.Content = new WeldalioIconConst("DrawingGroup.CNY");
                MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                MoneyLab.Visibility = Visibility.Visible;
            }
            else if (Security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                if (SecurityToBlock.instance.IsKZZSecurity(Security) || SecurityToBlock.instance.IsETFSecurity(Security))
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.CNY");
                    MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                    MoneyLab.Visibility = Visibility.Visible;
                }
                else
                {
                    MoneyLab.Visibility = Visibility.Collapsed;
                }
            }
            else if (Security.Market.IsOneOfUsa())
            {
                MoneyLab.Content = new WeldalioIconConst("DrawingGroup.USD");
                MoneyLab.set_text_tooltip("BidAskBoard.USDMoney");
                MoneyLab.Visibility = Visibility.Visible;
            }
            else if (Security.Market.IsOneOfHongkong())
            {
                MoneyLab.Content = new WeldalioIconConst("DrawingGroup.HKD");
                MoneyLab.set_text_tooltip("BidAskBoard.HKDMoney");
                MoneyLab.Visibility = Visibility.Visible;
            }

            // Two parent ids are mapped to 168 before the check, so they share its entry in the
            // delay list. The id is compared as a decimal string against the list read from the
            // user's auth passport.
            uint marketId = Security.Market.ParentOldId;
            if (marketId == 184 || marketId == 200)
            {
                marketId = 168;
            }
            if (AuthTokenExtension.GetDelayMarketList(DataCenter.Current.UserToken.AuthPassport).Contains(marketId.ToString()))
            {
                DelayLabel.Visibility = Visibility.Visible;
                DelayLabel.Content = new WeldalioIconConst("DrawingGroup.YanShiFlag");
            }
            else
            {
                DelayLabel.Visibility = Visibility.Collapsed;
            }

            // When offshore data exists for the security, its currency code replaces the icon and
            // tooltip chosen above. A code not listed here leaves them as they were, and a null
            // result changes nothing.
            var OffShore = await OffshoreTradeData.instance.GetDataAsync(Security);
            if (null != OffShore)
            {
                if (OffShore.CurCode == "CNY")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.CNY");
                    MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                }
                else if (OffShore.CurCode == "USD")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.USD");
                    MoneyLab.set_text_tooltip("BidAskBoard.USDMoney");
                }
                else if (OffShore.CurCode == "HKD")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.HKD");
                    MoneyLab.set_text_tooltip("BidAskBoard.HKDMoney");
                }
                else if (OffShore.CurCode == "EUR")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.EUR");
                    MoneyLab.set_text_tooltip("BidAskBoard.EURMoney");
                }
                else if (OffShore.CurCode == "GBP")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.GBP");
                    MoneyLab.set_text_tooltip("BidAskBoard.GBPMoney");
                }
                else if (OffShore.CurCode == "GPX")
                {
                    MoneyLab.Content = new WeldalioIconConst("DrawingGroup.GBX");
                    MoneyLab.set_text_tooltip("BidAskBoard.GPXMoney");
                }
            }
        }
        /// <summary>
        /// Re-applies the currency and delay marks on offshore data changes, but only while the
        /// widget is visible.
        /// </summary>
        void Instance_receive_data_changed(object e, EventArgs args)
        {
            if (IsVisible)
            {
                UpdateMoneyLabAsync();
            }
        }

        /// <summary>
        /// Replaces any existing push job. While the widget is hidden nothing is subscribed, and
        /// the list stays empty until the next valid ActualSecurity assignment.
        /// </summary>
        private void DoSubscriptionAsync()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            if (IsVisible)
            {
                var _push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(ActualSecurity, RisePercentageFields);
                _push_job.Pushed += PushJob_Pushed;
                push_jobs.Add(_push_job);
            }
        }
        /// <summary>
        /// A single-field list, shared by the subscription and by the parsing of each push, so both
        /// use the same field set.
        /// </summary>
        private List<QuoteField> RisePercentageFields
        {
            get;
        } = new List<QuoteField>() { QuoteFields.rise_percentage };
        /// <summary>
        /// Handles pushes for the industry rise percentage, but only those whose change set
        /// includes ActualSecurity. Dispatcher.Invoke runs each update on the widget's UI thread.
        /// When the push carries data, the percentage text and its colour are refreshed.
        /// </summary>
        private void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            DataResponseV2 resp = data_response as DataResponseV2;

            if (resp.AsPushChanged().ContainsKey(ActualSecurity))
            {
                var data = new RealtimeReplyData(resp, ActualSecurity, RisePercentageFields);
                if (data.data.TryGetValue(ActualSecurity, out var result))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Industry.Visibility = Visibility.Visible;
                        runIndustryRisePercentage.Text = FieldTextConverter.Convert(ActualSecurity, QuoteFields.rise_percentage, result, FieldValueFormat.PercentageIntCaseA);
                        UI.Controls.RunExtension.SetForegroundKey(runIndustryRisePercentage, FieldColorKeyCoverter.Convert(ActualSecurity, QuoteFields.rise_percentage, result, Weldalio.Table.BaseModel.FieldValueColor.WithData, FieldColorKeyCoverter.ConvertStatus.Data));
                    }));
                }
                else
                {
                    // When a push carries no data for ActualSecurity, Shanghai and Shenzhen
                    // A-share industries show "--", while any other market hides Industry.
                    if (ActualSecurity.Market.IsOneOfShanghaiShenzhenStockA())
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Industry.Visibility = Visibility.Visible;
                            runIndustryRisePercentage.Text = "--";
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Industry.Visibility = Visibility.Collapsed;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Maps NYSE and AMES securities to UsaBatsNyse and Nasdaq S and Q securities to
        /// UsaBatsNsdq, keeping the code. Any other security is returned unchanged.
        /// </summary>
        Security GetTargetSecurity(Security sec)
        {
            if (sec.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
            {
                return new Security(Markets.UsaBatsNyse, sec.Code);
            }
            else if (sec.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
            {
                return new Security(Markets.UsaBatsNsdq, sec.Code);
            }
            else
                return sec;
        }

        /// <summary>
        /// Restarts the feeds only for a two-character market argument found at index 1 of the
        /// current security's market string, that is, as its second and third characters. A bad
        /// security or any other length is ignored. Both the base data feed and the offshore feed
        /// are restarted.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(this._security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                base.RestartDataFeed();
                OffshoreTradeData.instance.RestartDataFeedAsync();
            }
        }
        /// <summary>
        /// Re-runs the whole refresh through DoRequestAsync, and returns at once while no valid
        /// security is set.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Weldalio.Core.Security.IsNullOrBad(Security)) return;
            DoRequestAsync();
        }
        /// <summary>
        /// Stops only the industry push jobs. The popups, labels and their content stay as they
        /// are.
        /// </summary>
        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
        }
        /// <summary>
        /// Recomputes the strip height from the Smaller font key after a font size change.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            this.Height = Helpers.SetHeight(UI.FontKeys.Smaller, 3);
        }
        /// <summary>
        /// Field lists shared by all instances. OnlyIsRegList is used when registration is not
        /// confirmed. The Shanghai and Shenzhen lists both start with DefineIsReg, and the Shenzhen
        /// list adds one field built inline. BJAllFieldsList is laid out without registration
        /// filtering.
        /// </summary>
        private static List<Field> OnlyIsRegList { get; } = new List<Field>() { QuoteFields.DefineIsReg };
        private static List<Field> SHAllFieldsList { get; } = new List<Field>() { QuoteFields.DefineIsReg, QuoteFields.NotYepEarning, QuoteFields.DefineVoteRightDiff };
        private static List<Field> SZAllFieldsList { get; } = new List<Field>() { QuoteFields.DefineIsReg, QuoteFields.NotYepEarning, new QuoteField(900023, "协议控制", FieldDataType.Define, TradeClass.Level2), QuoteFields.DefineVoteRightDiff };
        private static List<Field> BJAllFieldsList { get; } = new List<Field>() { QuoteFields.ZSSSL, QuoteFields.VoteRightDifference };
    }
}
