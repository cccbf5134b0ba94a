/*
 * Shows up to three instruments linked to the widget's security as rows with name, latest price
 * and percentage change, and keeps those rows current from realtime pushes. StartDataFeed clears
 * the panel and starts DoRequestAsync. That method calls GainSecurityList, which turns two HTTP
 * JSON lists keyed by _security.Code into securities, then requests one realtime snapshot for
 * them, builds a row per result and calls DoSubscription. Rows and pushes share text_list, which
 * maps each security to the TextBlock that shows its value, and push handlers rewrite only those
 * blocks on the UI thread. StopDataFeed stops and drops the push jobs but leaves the rows in
 * place.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Interfaces;
using System.Windows.Controls.Primitives;
using Weldalio.Context;
using System.Text.Json;
using System.Net.NetworkInformation;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using Weldalio.Context.Misc;
using static Weldalio.Table.PushJobsExtension;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using Helpers = Weldalio.Sdk.Helpers;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Module registered under WidgetKeys.LinkGlobal; each CreateWidget call builds a new
    /// LinkGlobalWidget owned by this module.
    /// </summary>
    public class LinkGlobalModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.LinkGlobal;

        public override Widget CreateWidget()
        {
            return new LinkGlobalWidget(this);
        }

    }

    /// <summary>
    /// Owns the row panel, the per-security text blocks and the push jobs, and takes its security
    /// through ISecuritySettable.
    /// </summary>
    public class LinkGlobalWidget : Widget, ISecuritySettable
    {
        public LinkGlobalWidget(ViewableModule parent_module) : base(parent_module)
        {
            // The panel is attached once here. Later loads only replace its children, so the
            // widget's Child never changes.
            this.Child =  mainpanel;
        }
     
        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Starts as Security.BadSecurity. GainSecurityList puts its Code into both HTTP queries,
        /// so the rows only make sense after a real security is set.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public Security Security {
            get { return _security; }
            set {
                _security = value;
                // Before the widget is loaded the value is only stored, and the next StartDataFeed
                // picks it up. Once loaded, each new value restarts the feed at once.
                if (IsLoaded)
                {
                    RestartDataFeed();
                }

            } 
        }

        /// <summary>
        /// The same list goes to the snapshot request, the subscription and both reply wrappers.
        /// The lookups by security_name, latest and rise_percentage below rely on all three staying
        /// in it.
        /// </summary>
        private readonly List<QuoteField> Fields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.rise_percentage 
        };

        /// <summary>
        /// 存储所有推送的任务
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        private StackPanel mainpanel = new StackPanel() { Orientation = Orientation.Vertical };

        /// <summary>
        /// Filled in DoRequestAsync and read by the push handlers. Pushes ignore any security that
        /// is not a key here.
        /// </summary>
        private Dictionary<Security, TextBlock> text_list = new Dictionary<Security, TextBlock>();
        /// <summary>
        /// Left empty because the rows depend only on Security, not on the market.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Clearing here removes the old rows right away. DoRequestAsync runs without being
        /// awaited, so the new rows appear once its requests finish.
        /// </summary>
        public override void StartDataFeed()
        {
            mainpanel.Children.Clear();
            text_list.Clear();
            DoRequestAsync();
        }

        /// <summary>
        /// Only ends updates; the existing rows keep their last text until the next StartDataFeed.
        /// </summary>
        public override void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
        }

        /// <summary>
        /// Builds one bordered row per snapshot entry, then subscribes the same securities. If
        /// GainSecurityList finds nothing, the panel stays cleared and no subscription is made.
        /// </summary>
        private async Task DoRequestAsync()
        {
            List<Security> securities = (await GainSecurityList()).ToList();
            if (securities != null && securities.Count > 0)
            {
                var reply = new RealtimeReplyDataWithCache(await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, Fields), Fields);
                // Cleared again after the awaits, so rows added while this call waited do not mix
                // with this reply's rows, and text_list.Add never meets a key that is already
                // present.
                mainpanel.Children.Clear();
                text_list.Clear();
                int index = 0;
                foreach (var item in reply.Data)
                {
                    StackPanel mainpanelItem =
                        new StackPanel { Orientation = Orientation.Horizontal };
                   


                    var StrBlock = new TextBlock() { FontSize = 12, Padding = new Thickness(3, 0, 0, 0) };
                    var TextValue = new TextBlock() { FontSize = 12, Padding = ThickNessHelper.zero, Text = "--" };

                    text_list.Add(item.Key, TextValue);
                    StrBlock.Text = Languages.GetCurrentLanguageText($"{item.Value[Weldalio.Core.QuoteFields.security_name].ValueAsString()}：");
                    StrBlock.SetForegroundKey(BrushKeys.C2);
                    
                    // Sign and colour come from rise_percentage. For example, 1.234 gives "+1.23"
                    // in the rise brush, -0.5 gives "-0.50" in the fall brush, and 0 gives "0.00"
                    // in the unchanged brush.
                    string riseStr = "";
                    if (item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble() > 0)
                    {
                        riseStr = "+" + item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                        TextValue.SetForegroundKey(BrushKeys.DataRise);

                    }
                    else if (item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble() < 0)
                    {
                        riseStr =  item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                        TextValue.SetForegroundKey(BrushKeys.DataFall);
                    }
                    else
                    {
                        riseStr =  item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble().ToString("F2");
                        TextValue.SetForegroundKey(BrushKeys.DataUnchanged);
                    }

                    // If either value is NaN, the row shows "--(--)". Otherwise latest 3456.7 with
                    // rise 1.234 gives "3456.700(+1.23%)". A NaN rise fails both comparisons
                    // above, so it lands in the unchanged brush.
                    if (double.IsNaN(item.Value[Weldalio.Core.QuoteFields.latest].ValueAsDouble())
                        || double.IsNaN(item.Value[Weldalio.Core.QuoteFields.rise_percentage].ValueAsDouble()))
                        TextValue.Text = "--(--)";
                    else
                        TextValue.Text =  item.Value[Weldalio.Core.QuoteFields.latest].ValueAsDouble().ToString("F3") + "(" + riseStr + "%)";

                  


                    // Each row gets its own popup anchored to it. Hovering underlines both text
                    // blocks and opens the popup, and leaving undoes both.
                    Popup popup = MakeTrendPopup(item.Key);
                    popup.PlacementTarget = mainpanelItem;
                    mainpanelItem.MouseEnter += (object sender, MouseEventArgs e) =>
                    {
                        StrBlock.TextDecorations = TextDecorations.Underline;
                        TextValue.TextDecorations = TextDecorations.Underline;
                        popup.IsOpen = true;
                        WeldalioBratenor.Current.SendActionAnywhere(25143, PageNames.GlobalMarketPage, BratenorInputDevice.Mouse, default(BratenorUserInput), default(BratenorBurying), new[] { "指数", "盘口", "悬浮缩略图" });
                    };
                    mainpanelItem.MouseLeave += (object sender, MouseEventArgs e) =>
                    {
                        StrBlock.TextDecorations = null;
                        TextValue.TextDecorations = null;
                        popup.IsOpen = false;

                    };
                    // A click switches to the quotation page first and then runs
                    // keyboard_elf_result_cast against the main window with this row's security.
                    // Afterwards it reports the click through SendActionAnywhere, as the hover
                    // does.
                    mainpanelItem.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        var arg = new KeyboardElfResultCastArgs
                        {
                            new_security = item.Key,
                        };
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, System.Windows.Application.Current.MainWindow);

                        WeldalioBratenor.Current.SendActionAnywhere(25144, PageNames.GlobalMarketPage, BratenorInputDevice.Mouse, default(BratenorUserInput), default(BratenorBurying), new[] { "指数", "盘口", "点击缩略图" });

                    };
                    mainpanelItem.Children.Add(StrBlock);
                    mainpanelItem.Children.Add(TextValue);
                    // Only a top edge is drawn, so neighbouring rows are split by a single line.
                    var mainpanel_border = new Border()
                    {
                        BorderThickness = new Thickness(0, 1, 0, 0),
                        Padding = new Thickness(0, 1, 0, 1),
                        Child = mainpanelItem
                    };
                    mainpanel_border.SetBorderBrushKey(BrushKeys.L2);
                    mainpanel.Children.Add(mainpanel_border);
                
                    index = index + 1;



                }

                // Subscribes the whole list from GainSecurityList, not only the keys in
                // reply.Data. The ContainsKey check skips pushes for securities that have no row.
                DoSubscription(securities);

            }


        }


        /// <summary>
        /// Stops and clears earlier jobs first, so a reload does not leave two handlers writing the
        /// same rows. When the widget is not visible it subscribes nothing, and push_jobs stays
        /// empty.
        /// </summary>
        private void DoSubscription(List<Security> securities)
        {
            push_jobs?.Stop();
            push_jobs?.Clear();
            if (IsVisible)
            {
                var push_jobs_v2 = Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(securities, Fields);
                foreach (var p in push_jobs_v2)
                {
                    p.Pushed += (push_jobs, rsp_v2) =>
                    {
                        // Each push is turned into a map of changed securities, and only
                        // subscribed securities found in that map get their row rewritten.
                        var security_to_data = (rsp_v2 as DataResponseV2).AsPushChanged();
                        foreach (var security in securities)
                        {
                            
                            if (security_to_data.ContainsKey(security))
                            {
                                var replydata = new GenericSubscribePushData(rsp_v2 as DataResponseV2, Fields);
                                // The TextBlocks belong to the UI thread, so the update goes
                                // through Dispatcher.Invoke, which blocks this handler until the
                                // UI work finishes.
                                Dispatcher.Invoke(new Action(() =>
                                    {
                                        var data = replydata.find_data_by_security(security);
                                        if (data != null&&text_list.ContainsKey(security))
                                        {
                                            string str = "";
                                            // A push missing either rise_percentage or latest
                                            // leaves the row's text and colour as they were.
                                            // Otherwise the same sign, brush and NaN rules as the
                                            // first load apply.
                                            if (data.TryGetValue(QuoteFields.rise_percentage, out var price_change_rate) &&
                                                data.TryGetValue(QuoteFields.latest, out var c))
                                            {
                                                 if (price_change_rate.ValueAsDouble() > 0)
                                                {
                                                    str = "+" + price_change_rate.ValueAsDouble().ToString("F2");
                                                    text_list[security].SetForegroundKey(BrushKeys.DataRise);

                                                }
                                                else if (price_change_rate.ValueAsDouble() < 0)
                                                {
                                                    str = price_change_rate.ValueAsDouble().ToString("F2");
                                                    text_list[security].SetForegroundKey(BrushKeys.DataFall);

                                                }
                                                else
                                                {
                                                    str = price_change_rate.ValueAsDouble().ToString("F2");
                                                    text_list[security].SetForegroundKey(BrushKeys.DataUnchanged);
                                                }
                                                if (double.IsNaN(price_change_rate.ValueAsDouble())
                                                    || double.IsNaN(c.ValueAsDouble()))
                                                    text_list[security].Text = "--(--)";
                                                else
                                                    text_list[security].Text = c.ValueAsDouble().ToString("F3") + "(" + str + "%)";
                                            }

                                            
                                        }
                                    }));

                            }

                        }
                    };

                }

                // Kept so that StopDataFeed and the next DoSubscription can stop these jobs.
                push_jobs.AddRange(push_jobs_v2);
            }
        }
        /// <summary>
        /// Builds a 400 by 270 popup placed to the left of its target. It holds a chart widget from
        /// Helpers.MakeChartNumber01 that is set to the given security, inside a one-pixel L4
        /// border.
        /// </summary>
        private Popup MakeTrendPopup(Security sec)
        {

            var popup = new TopMostPopup()
            {
                Placement = PlacementMode.Left,
                Width = 400,
                Height = 270,
                Focusable = true,
                IsActiovePop = false,
                Topmost = false,

            };
            Widget macd = null;
           
             macd = Helpers.MakeChartNumber01(ChartGroupBarTypes.ChartGroupBar01);

            (macd as ISecuritySettable).Security = sec;
            macd.CastGroup =  WidgetGroups.InLayout;
            var panel = new DockPanel();
            panel.Children.Add(macd);
            // StaysOpen keeps the popup from closing on outside clicks, which leaves the row's
            // MouseLeave handler as what closes it.
            popup.StaysOpen = true;

            Border mainpanel_border = new Border();
            mainpanel_border.SetBorderBrushKey(BrushKeys.L4);
            mainpanel_border.BorderThickness = new Thickness(1);
            mainpanel_border.Child = panel;
            popup.Child = mainpanel_border;

            return popup;
        }

        /// <summary>
        /// Queries two HTTP endpoints with _security.Code: first a futures list read from each
        /// entry's futureCode, then an ETF list read from fundCode. A reply is used only when its
        /// code property reads "0". A missing property or a non-array data falls into the empty
        /// catch, and that source is skipped.
        /// </summary>
        private async Task<IEnumerable<Security>> GainSecurityList()
        {
            List<IEnumerable<string>> sec_list = new List<IEnumerable<string>>();
            var globalFutureReplyJson = await Globals.HttpGetStringAsync(
                    $"http://zx.quotes.example/globalindex/global/future?indexcode={_security.Code}", false);
            if (!string.IsNullOrEmpty(globalFutureReplyJson))
            {
                using JsonDocument globalFutureReplyDoc = JsonDocument.Parse(globalFutureReplyJson);

                {
                    var root = globalFutureReplyDoc.RootElement;
                    try
                    {
                        var codeSeries = root.GetProperty("code");
                        if (codeSeries.ToString() == "0")
                        {
                            List<string> securities = new List<string>();
                            var dataSeries = root.GetProperty("data");
                            for (var index = 0; index < dataSeries.GetArrayLength(); index++)
                            {
                                securities.Add(dataSeries[index].GetProperty("futureCode").ToString());
                            }

                            sec_list.Add(securities);
                        }
                    }
                    catch
                    { }
                }
            }

            var globalEtfReplyJson = await Globals.HttpGetStringAsync(
                $"http://zx.quotes.example/globalindex/global/etfs?indexcode={_security.Code}", false);
            if (!string.IsNullOrEmpty(globalEtfReplyJson))
            {
                using JsonDocument globalEtfReplyDoc = JsonDocument.Parse(globalEtfReplyJson);

                var root =globalEtfReplyDoc.RootElement;
                try
                {
                    var codeSeries = root.GetProperty("code");
                    if (codeSeries.ToString() == "0")
                    {
                        List<string> securities = new List<string>();
                        var dataSeries = root.GetProperty("data");
                        for (var index = 0; index < dataSeries.GetArrayLength(); index++)
                        {
                            securities.Add(dataSeries[index].GetProperty("fundCode").ToString());
                        }

                        sec_list.Add(securities);
                    }
                }
                catch
                { }

            }
            List<Security> securities1 = new List<Security>();

            // Each code is resolved through RequestQuerySecuritiesV2, and the first match is kept;
            // codes with no match are skipped and not counted. For example, two futures codes that
            // both resolve plus five ETF codes give the two futures and the first resolving ETF.
            if (sec_list.Any(it => it.ToList().Count > 0))
            {
                foreach (var it in sec_list)
                {
                    if (securities1.Count >= 3)
                        break;
                    foreach (var itm in it)
                    {
                        var rspv2 = new CodeListReplyData(await Sdk.NewProtocol.DataCenter.RequestQuerySecuritiesV2(itm));
                        if (rspv2.data.FirstOrDefault() != null)
                        {
                            var info = rspv2.data.FirstOrDefault();
                            securities1.Add(new Security(info.market_str, info.code));
                        }
                        // This break leaves only the inner loop. The matching test at the top of
                        // the outer loop then stops the remaining sources, so the three-security
                        // limit holds.
                        if (securities1.Count == 3)
                            break;

                    }

                }

            }
            // Empty when both replies are empty or rejected, or when no code resolves.
            return securities1;
        }
    }
}
