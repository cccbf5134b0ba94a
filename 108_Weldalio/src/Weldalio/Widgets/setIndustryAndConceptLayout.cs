/*
 * Shows a row of boxes for the blocks with the highest rise percentage, with each box listing its
 * own constituents under a rise/flat/fall bar. A timer, or a resize that fits more boxes, starts a
 * fetch. The fetch runs one at a time under a semaphore and builds the block list and a
 * name-to-security map. It then hands the list to the UI thread for rendering. Each resize works
 * out how many boxes fit across and how many constituent rows fit down. Double-clicking a row
 * opens the quotation page for that block or stock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Core.Protocols;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Field = Weldalio.Core.Field;

namespace Weldalio.Widgets
{
    public class setIndustryAndConceptLayout : Widget
    {
        /// <summary>
        /// Holds one block's figures: its own security and rise percentage, the counts of rising,
        /// falling and flat constituents, and the constituents in descending rise order.
        /// </summary>
        private class industryOrConceptInfo
        {
            public int rise_count { get; set; }
            public int fall_count { get; set; }
            public int ping_count { get; set; }
            public string name { get; set; }
            public double rise_perc { get; set; }
            public List<Security> securities = new List<Security>();
            public Security security;
            /// <summary>
            /// Maps a constituent's display name to its rise percentage; rows are drawn from it in
            /// enumeration order.
            /// </summary>
            public Dictionary<string, double> dictionary { get; set; }
        }
        /// <summary>
        /// Smallest box width; the number of boxes across is the available width divided by this.
        /// </summary>
        private const int minwidth = 180;
        /// <summary>
        /// Height of one constituent row, also used as the bar's altitude.
        /// </summary>
        private const int minheight = 16;
        /// <summary>
        /// Gap between adjacent boxes and the padding around the whole panel.
        /// </summary>
        private const int margin = 12;
        private double ActSingleRectWidth;
        private double ActSingleRectHeight;
        Block block = Blocks.bad;
        Timer sub_timer;
        DockPanel mainmain = new DockPanel { Margin = new Thickness(margin) };
        /// <summary>
        /// Box count from the previous resize, used to decide whether a resize needs a fresh fetch.
        /// </summary>
        private int pre_whole_count = 0;
        private int block_id = -1;

        /// <summary>
        /// Set once data has come back, so the empty-result picture is shown only after a real
        /// fetch and not before the first one.
        /// </summary>
        bool hasRequested = false;
        /// <summary>
        /// Lets only one fetch run at a time, since timer ticks and resizes can both start one.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim fetch_lock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Last fetched list, re-rendered on resizes that don't need new data.
        /// </summary>
        List<industryOrConceptInfo> res_list = new List<industryOrConceptInfo>();
        public int Cur_Should_Show_Small_Count { get; set; }
        public int Cur_Should_Show_Whole_Count { get; set; }
        Image no_result_image;
        Label tips;
        public setIndustryAndConceptLayout(ViewableModule parent_module, Grid grid, Weldalio.Core.Block block)
            : base(parent_module)
        {
            this.block = block;
            // Picks one of two ids for the sorted-collection request, depending on whether the
            // given block's id is -17.
            block_id =  block.id == -17 ? 52831 : 52830;
            this.Child = mainmain;
            // Every size change recomputes the box layout and either re-renders or refetches.
            mainmain.SizeChanged += (sender, e) => { reload_layout(e, grid); };
        }

        async Task handleResponse()
        {
            // Waits for any running fetch to finish, so two responses never overwrite each other
            // out of order.
            await fetch_lock.WaitAsync();
            try
            {
                if (sub_timer != null)
                {
                    // Pauses the timer while fetching, so ticks don't queue up behind a slow
                    // request; the finally block restarts it even when the request throws.
                    sub_timer.Stop();
                }
                var resp = await do_request(block_id);
                res_list = resp;
                 handleResponseHelper(resp);
            }
            catch (Exception e)
            {
                Logger.Error("【setIndustryAndConceptLayout.handleResponse】" + e.Message + ":" + e.InnerException?.Message, true);
            }
            finally
            {
                if (sub_timer != null)
                {
                    sub_timer.Start();
                }
                fetch_lock.Release();
            }
        }
        /// <summary>
        /// The timer's Elapsed event runs on a pool thread, so the list is rendered through the
        /// application dispatcher, where WPF elements may be touched.
        /// </summary>
        void handleResponseHelper(List<industryOrConceptInfo> resp_list)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        hasRequested = true;
                        handleUIdata(resp_list);
                    })
                    );
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
        }
        /// <summary>
        /// Worked example: a width of 720 gives 720/180 = 4 boxes, each (720+12)/4-12 = 171 wide; a
        /// height of 200 gives (200-40)/22 = 7 constituent rows.
        /// </summary>
        async void reload_layout(SizeChangedEventArgs e, Grid grid)
        {
            double tempwidth = e.NewSize.Width;
            double tempheight = e.NewSize.Height;
            if (tempwidth == 360 || tempwidth == 540)
            {
                // In this case the width is taken from the narrower of the grid's first two
                // columns, less 25.
                if (grid.ColumnDefinitions[1].ActualWidth - 25 != 361 || grid.ColumnDefinitions[0].ActualWidth - 25 != 361 || grid.ColumnDefinitions[0].ActualWidth - 25 != 541 || grid.ColumnDefinitions[1].ActualWidth - 25 != 541)
                {
                    tempwidth = grid.ColumnDefinitions[1].ActualWidth < grid.ColumnDefinitions[0].ActualWidth ? grid.ColumnDefinitions[1].ActualWidth - 25 : grid.ColumnDefinitions[0].ActualWidth - 25;
                }
            }
            // Clamps to at least one box, so a panel narrower than 180 still shows one box.
            Cur_Should_Show_Whole_Count = (int)(tempwidth / minwidth) < 1 ? 1 : (int)(tempwidth / minwidth);
            ActSingleRectWidth = (int)(((tempwidth + margin) / Cur_Should_Show_Whole_Count) - margin);
            Cur_Should_Show_Small_Count = (int)((tempheight - 40) / (minheight + 6));
            ActSingleRectHeight = tempheight;

            // The request asks for exactly as many blocks as boxes, so more boxes need a refetch;
            // fewer or equal boxes re-render the cached list.
            if (Cur_Should_Show_Whole_Count > pre_whole_count)
            {
                await handleResponse();
            }
            else
            {
                handleUIdata(res_list);
            }
            pre_whole_count = Cur_Should_Show_Whole_Count;
        }
        /// <summary>
        /// Maps a constituent's display name to its security for double-click lookup; do_request
        /// replaces it wholesale on each fetch.
        /// </summary>
        public Dictionary<string, Security> rankSahre=new Dictionary<string, Security>();
        void handleUIdata(List<industryOrConceptInfo> response_list)
        {
            mainmain.Children.Clear();
            if (hasRequested && response_list.Count < 1)
            {
                // Builds the picture and the label once and reuses them on later empty results.
                if (no_result_image == null || tips == null)
                {
                    BitmapImage bi = new BitmapImage(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "no_result.png")));
                    no_result_image = new Image() { Stretch = Stretch.None };
                    no_result_image.Source = bi;

                    tips = new Label { HorizontalContentAlignment = HorizontalAlignment.Center };
                    tips.set_ui_text("Common.NoResultQuery");
                }

                mainmain.VerticalAlignment = VerticalAlignment.Center;
                mainmain.HorizontalAlignment = HorizontalAlignment.Center;
                mainmain.AddChild(no_result_image, Dock.Top);
                mainmain.AddChild(tips, Dock.Top);
            }
            else
            {
                mainmain.VerticalAlignment = VerticalAlignment.Stretch;
                mainmain.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Draws at most one box per slot, and stops early when fewer blocks came back.
                for (int i = 0; i < Cur_Should_Show_Whole_Count; i++)
                {
                    if (i >= response_list.Count)
                    { break; }

                    var rect = create_single_rect(response_list[i]);
                    // The first box keeps only a right half-gap, the last only a left half-gap,
                    // and the middle ones both, so neighbours are exactly 12 apart and the boxes
                    // fill the width used in reload_layout.
                    if (i == 0)
                    {
                        if (Cur_Should_Show_Whole_Count == 1)
                        {
                            rect.Margin = new Thickness(0);
                        }
                        else
                        {
                            rect.Margin = new Thickness(0, 0, margin / 2, 0);
                        }
                    }
                    else if (i == Cur_Should_Show_Whole_Count - 1)
                    {
                        rect.Margin = new Thickness(margin / 2, 0, 0, 0);
                    }
                    else
                    {
                        rect.Margin = new Thickness(margin / 2, 0, margin / 2, 0);
                    }
                    mainmain.AddChild(rect, Dock.Left);

                }
                hasRequested = true;
            }


        }
        Border create_single_rect(industryOrConceptInfo item)
        {
            Border border = new Border();
            border.Width = this.ActSingleRectWidth;
            border.Height = ActSingleRectHeight;
            border.SetBorderBrushKey(BrushKeys.L2);
            border.BorderThickness = new Thickness(1);

            border.Child = SetSingleRectContent(item);

            return border;
        }

        /// <summary>
        /// 构建单个行业或概念概览
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        UIElement SetSingleRectContent(industryOrConceptInfo item)
        {
            StackPanel panel = new StackPanel();
            var head_item = CreateItem(item.name, item.rise_perc, item, item.security, true);
            // Bar segments are fed in rise, flat, fall order; its length is the box width less 8.
            var bar = new IrregularityQuadrilateral(new List<int> { item.rise_count, item.ping_count, item.fall_count }) { Altitude = minheight, Length = this.ActSingleRectWidth - 8 };
            panel.Children.Add(head_item);
            panel.Children.Add(bar);
            // Shows only as many constituent rows as fit in the height computed in reload_layout.
            var lists = item.dictionary.Take(Cur_Should_Show_Small_Count).ToList();
            int i = -1;
            foreach (var kv in lists)
            {
                i = i + 1;
                // The i-th dictionary entry is paired by position with item.securities[i] for its
                // text colour.
                panel.Children.Add(CreateItem(kv.Key, kv.Value, item, item.securities[i]));
            }

            return panel;
        }
        UIElement CreateItem(string name, double perc, industryOrConceptInfo item, Security sec, bool is_large = false)
        {
            // Name and percentage share the row in a 5:4 width ratio.
            Grid grid = new Grid { Margin = new Thickness(1) };
            grid.AddColumn(new GridLength(5, GridUnitType.Star));
            grid.AddColumn(new GridLength(4, GridUnitType.Star));
            grid.SetBackgroundKey(BrushKeys.F1);

            ShowTipTextBlock tbx = new ShowTipTextBlock { Text = name, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            // The name's colour key comes from the security passed in; for the header this is the
            // block's own security.
            tbx.SetForegroundKey(Sdk.Helpers.GetSelfStockBrushColorKey(sec));
            Label label = new Label();
            this.SetLabelText(label, perc);

            if (!is_large)
            {
                tbx.SetFontSizeKey(FontKeys.Smaller);
                label.SetFontSizeKey(FontKeys.Smaller);
            }
            else
            {
                tbx.SetFontSizeKey(FontKeys.Normal);
                label.SetFontSizeKey(FontKeys.Normal);
            }

            tbx.Padding = new Thickness(0, 2, 0, 2);
            label.Padding = new Thickness(0, 2, 0, 2);
            tbx.Margin = new Thickness(4, 0, 4, 0);
            label.Margin = new Thickness(4, 0, 4, 0);

            grid.AddChild(tbx, 0, 0);
            grid.AddChild(label, 1, 0);

            // Hover highlight: T1 background on enter, back to F1 on leave.
            grid.MouseEnter += (sender, e) => grid.SetBackgroundKey(BrushKeys.T1);
            grid.MouseLeave += (sender, e) => grid.SetBackgroundKey(BrushKeys.F1);
            // is_large is passed on as is_head, so only header rows open the whole block.
            grid.MouseLeftButtonDown += (sender, e) => Panel_MouseLeftButtonDown(sender, e, item, is_large);

            return grid;
        }
        void Panel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e, industryOrConceptInfo item, bool is_head)
        {
            int clickCount = e.ClickCount;

            // Single clicks do nothing; only a double click opens the quotation page.
            switch (clickCount)
            {
                case 1:
                    break;

                case 2:
                    if (is_head)
                    {
                        // Opens the block with its own security selected and its constituents as
                        // the list to browse.
                        var castArgs = new KeyboardElfResultCastArgs()
                        {
                            securities = item.securities,
                            block = block,
                            new_security=item.security,
                            from_type=where_from_type.blockrank
                        };
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(castArgs, Application.Current.MainWindow);
                    }
                    else
                    {
                        Security security = Security.BadSecurity;
                        // A constituent row holds only its display name, so the name text is
                        // looked up in rankSahre; a name not in the map does nothing.
                        if(rankSahre.TryGetValue(((sender as Grid).Children[0] as ShowTipTextBlock).Text.ToString(),out security))
                        {
                            var castArgs = new KeyboardElfResultCastArgs()
                            {
                                securities =item.securities,
                                block = block,
                                new_security = security,
                                from_type = where_from_type.blockrank
                            };
                            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(castArgs, Application.Current.MainWindow);

                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Examples: 1.234 gives "+1.23%" in the rise colour, -0.5 gives "-0.50%" in the fall
        /// colour, 0 gives "0.00%", and NaN gives "--". NaN fails both comparisons, so it lands in
        /// the last branch.
        /// </summary>
        void SetLabelText(Label label, double perc)
        {
            if (perc > 0)
            {
                label.SetForegroundKey(BrushKeys.DataRise);
                label.Content = "+" + perc.ToString("0.00") + "%";
            }
            else if (perc < 0)
            {
                label.SetForegroundKey(BrushKeys.DataFall);
                label.Content = perc.ToString("0.00") + "%";
            }
            else
            {
                label.Content = double.IsNaN(perc) ? "--" : (perc.ToString("0.00") + "%");
                label.SetForegroundKey(BrushKeys.C2);
            }
            label.HorizontalAlignment = HorizontalAlignment.Right;
            label.VerticalAlignment = VerticalAlignment.Center;
        }
        /// <summary>
        /// Always reports false, and the setter ignores what it is given.
        /// </summary>
        public override bool isLogicSealMember { get { return false; } set { } }
        /// <summary>
        /// Gets the top blocks by descending rise percentage, then their names, then for each block
        /// its constituents with rise percentage and name. It returns the blocks that passed every
        /// check, in the order they were fetched. Any exception returns the blocks gathered so far.
        /// </summary>
        async Task<List<industryOrConceptInfo>> do_request(int block_id)
        {
            List<industryOrConceptInfo> industry = new List<industryOrConceptInfo>();
            var rank_map = new Dictionary<string, Security>();
            try
            {
                // Asks for entries 0 to Cur_Should_Show_Whole_Count, so the number of blocks
                // matches the number of boxes.
                var resp = await NewProtocol.DataCenter.RequestSortedCollectionV2(block_id,new SortArgs(0,Cur_Should_Show_Whole_Count,SortOrder.desc,QuoteFields.rise_percentage));
                var res = new Weldalio.Core.RealtimeReplyData(resp).data;
                if (res.Count <= 0)
                { return industry; }
                var codes = res.Keys.ToList();
                var cache_resp = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(codes, new List<QuoteField> { QuoteFields.security_name });
                var P_count = new Weldalio.Core.RealtimeReplyDataWithCache(cache_resp).Data;
                foreach (var kv in res)
                {
                    var item = new industryOrConceptInfo();

                    Dictionary<Field, object> rank_dic = new Dictionary<Field, object>();
                    Dictionary<Field, object> temp_dic = new Dictionary<Field, object>();
                    // Blocks missing from the name reply are skipped.
                    if (P_count.TryGetValue(kv.Key, out temp_dic))
                    {
                        object rise_per = null;
                        if (res.TryGetValue(kv.Key, out rank_dic))
                        {
                            // A block with no rise percentage in the ranking reply is skipped.
                            if (!rank_dic.TryGetValue(QuoteFields.rise_percentage, out rise_per))
                            { continue; }
                            item.rise_perc = Convert.ToDouble(rise_per);
                        }

                        item.security = kv.Key;
                        object securityname = null;
                        // A block without a name is never added, so it never gets a box.
                        if (temp_dic.TryGetValue(QuoteFields.security_name, out securityname))
                        {
                            item.name = Convert.ToString(securityname);

                            // The constituent request passes 0, 0 and rise percentage.
                            var sub_resp = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(kv.Key, 0, 0, QuoteFields.rise_percentage);
                            var data = new Weldalio.Core.RealtimeReplyData(sub_resp).data;
                            var cache_resp2 = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(data.Keys, new List<QuoteField> { QuoteFields.rise_percentage, QuoteFields.security_name,QuoteFields.full_code });
                            var full_code2 = new List<QuoteField> { QuoteFields.rise_percentage };

                            var P_count2 = new Weldalio.Core.RealtimeReplyDataWithCache(cache_resp2,full_code2).Data;
                            Dictionary<Security, Dictionary<Field, object>> xs;
                            try
                            {
                                // Sorts constituents by descending rise percentage. The indexer
                                // throws if any constituent lacks that field, and the catch then
                                // drops the whole block.
                                xs= P_count2.OrderByDescending(r => r.Value[QuoteFields.rise_percentage]).ToDictionary(r => r.Key, r => r.Value);
                                item.securities = xs.Keys.ToList();
                            }
                            catch(Exception)
                            {
                                Logger.Info("沪深全景行业成分股为空或者不包含rise_percentage字段",true);

                                continue;

                            }
                          
                            Dictionary<string, double> dic = new Dictionary<string, double>();
                            // A block with no constituents is still shown, with an empty list and
                            // zero counts.
                            if (xs.Count < 1)
                            {
                                item.dictionary = dic;
                                industry.Add(item);
                            }
                            else
                            {
                                foreach (var key in xs.Keys)
                                {
                                    // Names are keys, so two constituents with the same name keep
                                    // only the later security.
                                    rank_map[Convert.ToString(xs[key][QuoteFields.security_name])]=key;
                                    object dic_val = Double.NaN;
                                    if (xs[key].TryGetValue(QuoteFields.rise_percentage, out dic_val))
                                    {
                                        dic[Convert.ToString(xs[key][QuoteFields.security_name])] = Convert.ToDouble(dic_val);

                                    }
                                }

                                if (dic.Count >= 1)
                                {
                                    item.dictionary = dic;
                                    int rise_count = 0;
                                    int fall_count = 0;
                                    int ping_count = 0;
                                    foreach (var kvexam in dic)
                                    {
                                        // Zero counts as flat; NaN also fails both comparisons and
                                        // counts as flat.
                                        if (kvexam.Value > 0)
                                        {
                                            rise_count = rise_count + 1;
                                        }
                                        else if (kvexam.Value < 0)
                                        {
                                            fall_count = fall_count + 1;
                                        }
                                        else
                                        {
                                            ping_count = ping_count + 1;
                                        }
                                    }

                                    item.rise_count = rise_count;
                                    item.fall_count = fall_count;
                                    item.ping_count = ping_count;
                                    industry.Add(item);
                                }
                            }

                        }

                    }
                    else
                    {
                        continue;
                    }
                }
                return industry;
            }
            catch (Exception)
            {
                return industry;
            }
            finally
            {
                // Replaced in finally, so the lookup map matches the latest attempt even when the
                // fetch failed part-way.
                rankSahre = rank_map;
            }
        }
        public override void StartDataFeed()
        {
            if (sub_timer != null)
            {
                // Drops any earlier timer first, so repeated starts never leave two timers firing.
                sub_timer.Stop();
                sub_timer = null;
            }

            // Refetches every 8 seconds.
            sub_timer = new Timer(8000);
            sub_timer.Elapsed += async(sender, e) => await handleResponse();
            sub_timer.Start();

            // Fetches once right away without waiting for the first tick; this call isn't awaited,
            // and the semaphore keeps it from overlapping a tick.
            handleResponse();
        }

        public override void StopDataFeed()
        {
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
            // Cleared so a later restart doesn't show the empty-result picture before its first
            // reply.
            hasRequested = false;
        }
        /// <summary>
        /// 市场切换更新
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
            // Restarts the feed only when IsShanghaiShenZhen accepts the new market; any other
            // market leaves the feed as it is.
            if (Sdk.Biz.MainMarket.MainMarketDomain.IsShanghaiShenZhen(market))
            {
                this.RestartDataFeed();
            }
        }
    }
}
