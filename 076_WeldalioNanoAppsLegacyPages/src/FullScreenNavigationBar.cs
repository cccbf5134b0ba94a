/*
 * A full-screen navigation bar built from two levels of tags. Top-level PageTags sit in main_tab,
 * and each one is paired with a hidden Border of sub-item tags in dockPanel; the pair is linked
 * only by the same key string stored in both Tag properties. Clicking a PageTag shows its matching
 * Border and hides the others. Clicking a sub-item raises BarNotifyChanged with the item's name
 * and BarInformation. Every category/sub-item pair in NavigationBarContent has an
 * InformationDictionary entry keyed "category_sub-item", holding that page's screen style, board
 * type, request mode and block.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 全屏导航栏
    /// </summary>
    public partial class FullScreenNavigationBar : UserControl
    {
        /// <summary>
        /// 导航栏大目录及其子目录
        /// </summary>
        private readonly Dictionary<string, List<string>> NavigationBarContent = new()
        {
            {"盘面分析", new List<string>{"数据看盘", "特色指数", "陆股通资金", "融资融券" } },
            {"重要指数", new List<string>{"沪深指数", "亚太指数", "欧洲指数", "美洲指数","股指期货" } },
              {"板块热点",new List<string>(){"全部指数","行业指数","概念指数","地域指数"} },
            {"个股排名",new List<string>(){"沪深A股涨幅","上证A股涨幅","深证A股涨幅","创业板涨幅", "涨停个股", "炸板个股","连板个股","创历史新高", "陆股通","融资融券","社保重仓", "QIFF重仓" } },
            {"期货行情", new List<string>{ "股指期货","国债期货","商品期货","上海商品期货", "郑州商品期货","大连商品期货"} },
            {"外汇行情", new List<string>{"基本汇率"} },
        };

        /// <summary>
        /// 导航栏子目录的对应信息
        /// </summary>
        private readonly Dictionary<string, BarInformation> InformationDictionary = new()
        {
            // 盘面分析

            {"盘面分析_数据看盘",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.DataAnalysis,
                dataAnalysis = new DataAnalysis[]
                {
                    DataAnalysis.BKZFPH,// 板块涨幅排行
                    DataAnalysis.DXGU,// 定向个股
                    DataAnalysis.GPFBFX,// 股票分布分析
                    DataAnalysis.ZGSGFB// 涨幅涨速、下跌跌速个股分布
                } }
            },
            {"盘面分析_特色指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.DataAnalysis,
                dataAnalysis = new DataAnalysis[]
                {
                    DataAnalysis.GPZHFB,// 股票综合分布
                    DataAnalysis.ZHPM_SH_STK,// 综合排名——沪市股票
                    DataAnalysis.ZHPM_SZ_STK,// 综合排名——深市股票
                    DataAnalysis.BK_ZJ// 板块资金
                } }
            },
             {"盘面分析_陆股通资金",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.DataAnalysis,
                dataAnalysis = new DataAnalysis[]
                {
                    DataAnalysis.SH_LGT_FS,// 沪股通资金分时
                    DataAnalysis.LGT_ALL,// 陆股通——全部市场
                    DataAnalysis.LGT_SH,// 陆股通——沪市
                    DataAnalysis.LGT_SZ// 陆股通——深市
                } }
            },
            {"盘面分析_融资融券",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.DataAnalysis,
                dataAnalysis = new DataAnalysis[]
                {
                    DataAnalysis.JS_HS300,// 两融成交沪深300
                    DataAnalysis.JS_MARKET,// 两融净买额&融资买入额、占比
                    DataAnalysis.RZRQ_CD,// 融资融券——沉淀
                    DataAnalysis.RZRQ_ZZ,// 融资融券——增长
                } }
            },
            // 重要指数

               {"重要指数_沪深指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_hs,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("重要指数_沪深指数")
            }
               },
               {"重要指数_亚太指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("重要指数_亚太指数")// 亚太指数
            }
               },
               {"重要指数_欧洲指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("重要指数_欧洲指数")// 欧洲指数
            }
               },
               {"重要指数_美洲指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("重要指数_美洲指数")// 美洲指数
            }
               },
               {"重要指数_股指期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_hs,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("重要指数_股指期货")// 股指期货
            }
               },


            // 板块热点
            {"板块热点_全部指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_zs,
                requestmode = RequestMode.V2,
                block_id=Blocks.jalsavan_hs_bk,
            }
            },
              {"板块热点_行业指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_zs,
                requestmode = RequestMode.V2,
                block_id=Blocks.hy_index_bk,
            }
            },
                {"板块热点_概念指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_zs,
                requestmode = RequestMode.V2,
                block_id=Blocks.gn_index_bk,
            }
            },
                   {"板块热点_地域指数",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_zs,
                requestmode = RequestMode.V2,
                block_id=Blocks.dy_index_bk,

            }
                   },

             // 个股排名
            {"个股排名_沪深A股涨幅",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_ggzf,
                block_id = Blocks.sh_sz_a// 沪深A股涨幅
           }
            },
            {"个股排名_上证A股涨幅",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_ggzf,
                block_id = Blocks.sh_a// 上证A股涨幅
           }
            },
             {"个股排名_深证A股涨幅",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_ggzf,
                block_id=Blocks.sz_a// 深证A股涨幅
           }
             },
             {"个股排名_创业板涨幅",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_ggzf,
                block_id=Blocks.cyb// 创业板涨幅
           }
             },
            {"个股排名_涨停个股",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_ggpm,
               block_id =  Blocks.MarketView_ZTGG,
               requestmode=RequestMode.V3
            }
            },
             {"个股排名_炸板个股",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg,
               block_id =  Blocks.MarketView_ZBGG,
               requestmode=RequestMode.V3
            }
             },
             {"个股排名_连板个股",new BarInformation()
            {
                 ScreenStyle=FullScreenStyle.SecurityGrid,
                 board_Type=board_type.board_type_ggpm,
                 block_id=Blocks.MarketView_ZTGG,
                 Query="连续涨停",
                 requestmode=RequestMode.HttpIwencai,
            }
             },
             {"个股排名_创历史新高",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_rqbu,
                block_id = Blocks.full_screen_type_history_highest,
               indexcode=new Security("URFI", new Code("883911")),
               requestmode=RequestMode.Index
           }
             },
            {"个股排名_陆股通",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_lgt,
                block_id =  Blocks.full_screen_type_lgt,
                block_list=new Block[]{Blocks.sh_through,Blocks.sz_hk},
                requestmode=RequestMode.MultiV2
            }
            },
            {"个股排名_融资融券",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_rzrq,
                block_id =  new Block(52820, "融资融券")
            }
            },
            {"个股排名_社保重仓",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zcss,
                block_id = Blocks.full_screen_type_zc,
                indexcode=new Security("URFI", new Code("883922")),
                requestmode=RequestMode.Index
            }
            },
             {"个股排名_QIFF重仓",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zcff,
                block_id = Blocks.full_screen_type_zc,
                indexcode=new Security("URFI", new Code("883924")),
                requestmode=RequestMode.Index
           }
            },
             // 期货行情
              {"期货行情_股指期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.index_futures,
            }
              },
               {"期货行情_国债期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type =  board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.country_futures,
            }
               },
               {"期货行情_商品期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type =  board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.GolbalShangping,
            }
               },
               {"期货行情_上海商品期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.shang_futures,
            }
               },
               {"期货行情_郑州商品期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.zheng_shang_futures,
            }
               },
               {"期货行情_大连商品期货",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_zbgg_qh,
                requestmode = RequestMode.V2,
                block_id=Blocks.da_shang_futures,
            }
               },

             // 外汇行情
             {"外汇行情_基本汇率",new BarInformation()
            {
                ScreenStyle = FullScreenStyle.SecurityGrid,
                board_Type = board_type.board_type_whhl,
                requestmode = RequestMode.Local,
                block_id=Blocks.MarketView_ZBGG,
                ParamsList=BarInformation.FromXmlLoadSecurities("外汇行情_基本汇率")// 基本汇率
            }
             },

        };
        /// <summary>
        /// 页面导航栏
        /// </summary>
        private StackPanel main_tab = new StackPanel()
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal,
        };

        /// <summary>
        /// Holds the secondary Borders. Tag_Click and WeldalioTag_Click find those Borders by
        /// scanning its Children and matching each Border's Tag against the clicked key.
        /// </summary>
        private DockPanel dockPanel = new();

        /// <summary>
        /// Content comes from CreateNavigationBar. HideSecondaryNavigation casts Content to
        /// DockPanel with a null-forgiving operator, so that method throws unless this call yields
        /// a DockPanel.
        /// </summary>
        public FullScreenNavigationBar()
        {
            // 初始化
            Content = CreateNavigationBar();
        }

        /// <summary>
        /// Hides every child of the content DockPanel except the first. It does not change any
        /// PageTag's checked state, so a page tag can stay checked while its panel is hidden.
        /// </summary>
        public void HideSecondaryNavigation()
        {
            // Starting at 1 leaves child 0 untouched. With children [bar, A, B], only A and B are
            // hidden.
            for (int i = 1; i < (Content as DockPanel)!.Children.Count; i++)
            {
                (Content as DockPanel)!.Children[i].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 添加导航栏的列表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="bars"></param>
        /// <param name="checked"></param>
        public void AddTag(string key, List<BarItem> bars, bool @checked = false) // key 为导航栏的列表名
        {
            // The key goes into both Content (the visible caption) and Tag. Tag_Click reads Tag as
            // a string and shows the Border whose Tag equals it, so the two must stay the same
            // key.
            PageTag pagetag = new() // 页面标签
            {
                Content = key,
                Tag = key
            };
            pagetag.SetForegroundKey(BrushKeys.C2);
            // BindingEvents wires Click only for PageTags found in main_tab, so the tag must be
            // added here before that call.
            main_tab.Children.Add(pagetag);

            // ItemHeight fixes each row at 40. MaxWidth makes items wrap into a second row beyond
            // 600. The SizeChanged handler compares ActualHeight with ItemHeight to tell whether
            // wrapping happened.
            WrapPanel panel = new()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                MaxWidth = 600,
                ItemHeight = 40,
            };

            pagetag.SetForegroundKey(BrushKeys.C2);

            // Each bar becomes one clickable tag. An empty list yields an empty panel, but its
            // Border and PageTag are still added.
            foreach (var bar in bars)
            {
                WeldalioTag weldalioTag = new()
                {
                    Content = bar.Name,
                    Margin = new Thickness(10, 0, 10, 0),
                    Height = 21
                };

                weldalioTag.SetBackgroundKey(BrushKeys.Transparent);
                weldalioTag.SetBorderBrushKey(BrushKeys.Transparent);

                // WeldalioTag_Click reads this back with an "as BarInformation" cast, so a null
                // Info reaches BarNotifyChanged handlers as a null info.
                weldalioTag.Tag = bar.Info;
                // This is only the starting state. WeldalioTag_Click later clears it for tags in
                // hidden panels.
                weldalioTag.IsChecked = bar.Checked;
                // Removing before adding keeps exactly one WeldalioTag_Click subscription per tag,
                // so one click raises BarNotifyChanged once.
                weldalioTag.Click -= WeldalioTag_Click;
                weldalioTag.Click += WeldalioTag_Click;
                panel.Children.Add(weldalioTag);

            }

            // The Border starts Hidden and carries the same key as its PageTag. It becomes visible
            // only when Tag_Click matches that key.
            Border secondarynavigation = new()
            {
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Hidden,
                Tag = key,
                Child = panel
            };
            secondarynavigation.SetBorderBrushKey(BrushKeys.L2);
            secondarynavigation.SetBackgroundKey(BrushKeys.F3);

            // Marking the mouse-down as handled keeps ancestor handlers that skip handled events
            // from reacting to clicks inside the secondary panel.
            secondarynavigation.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) => { e.Handled = true; };
            // Recomputes the Border shape whenever the WrapPanel is laid out again, such as after
            // its tags change.
            panel.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                // A radius of half the height rounds both ends fully. A 40-high single row gives
                // radius 20.
                secondarynavigation.CornerRadius = new CornerRadius(panel.ActualHeight / 2);
                // For a 300-wide, 40-high panel the Border becomes 300 - 20 + 40 = 320 wide. The
                // extra height's worth of width leaves room for the rounded ends.
                secondarynavigation.Width = panel.ActualWidth - 20 + panel.ActualHeight;
                // A height above ItemHeight means the items wrapped onto a second row. For
                // example, 80 > 40 pins the width at 600, matching the WrapPanel's MaxWidth.
                if (panel.ActualHeight > panel.ItemHeight)
                {
                    secondarynavigation.Width = 600;
                }

            };
            // Both click handlers expect every secondary Border to be among dockPanel.Children
            // with a WrapPanel child and a non-null Tag.
            dockPanel.AddChild(secondarynavigation, Dock.Bottom);


            // Sets the initial selected state of the page tag after it and its panel are built.
            pagetag.IsChecked = @checked;
            // Walks all PageTags added so far, not just the new one. The remove-then-add pattern
            // keeps earlier tags at a single Tag_Click subscription.
            BindingEvents();
        }
        // 切换导航栏
        private void WeldalioTag_Click(object sender, RoutedEventArgs e)
        {
            var tag = sender as WeldalioTag;
            // header is the clicked tag's caption, i.e. bar.Name in the list overload. info is
            // null when the tag's Tag is not a BarInformation. Handlers run before the unchecking
            // below, so they still see other panels' old checked states.
            BarNotifyChanged?.Invoke(this, new NotifyBaseArgs() { header = tag!.Content.ToString()!, info = tag.Tag as BarInformation });
            // Clears selections in every panel the user cannot see. After a click, checked tags
            // can remain only in the visible panel.
            foreach (var item in dockPanel.Children)
            {
                // IsVisible is false for Hidden Borders, and also for every Border while the whole
                // control is not shown. In that case every panel would be cleared.
                if (item is Border border && !border.IsVisible)
                {
                    // The null-forgiving cast throws if a hidden Border's Child is not a
                    // WrapPanel. Both AddTag overloads always supply one.
                    foreach (var child in (border.Child as WrapPanel)!.Children)
                    {
                        if (child is WeldalioTag weldalioTag)
                        {
                            weldalioTag.IsChecked = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Attaches Tag_Click to every PageTag in main_tab. It is safe to call after each AddTag
        /// because the handler is first removed.
        /// </summary>
        private void BindingEvents()
        {
            foreach (var item in main_tab.Children)
            {
                if (item is PageTag tag)
                {
                    tag.Click -= Tag_Click;
                    tag.Click += Tag_Click;
                }
            }
        }

        private void Tag_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the key string assigned in AddTag. A tag with a non-string Tag makes v
            // null, and nothing changes.
            var tg = sender as PageTag;
            var v = tg!.Tag as string;
            if (v != null)
            {
                // Shows the one Border whose key matches and hides all others. If two Borders
                // share a key, both become visible.
                foreach (var item in dockPanel.Children)
                {
                    if (item is Border border)
                    {
                        // A Border in dockPanel with a null Tag makes this throw, so every Border
                        // placed there needs a Tag.
                        if (border.Tag!.ToString() == v)
                        {
                            border.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            border.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加栏目  WrapPanel==>Border{Border(WeldalioTag,WeldalioTag)}
        /// </summary>
        /// <param name="key"></param>
        /// <param name="uielement"></param>
        public void AddTag(string key, WrapPanel uielement)
        {
            // Same pairing as the list overload, but the caller supplies the sub-item panel. No
            // WeldalioTag_Click handlers are attached here, so items inside raise BarNotifyChanged
            // only if the caller wires them.
            PageTag pagetag = new()
            {
                Content = key,
                Tag = key
            };
            pagetag.SetForegroundKey(BrushKeys.C2);
            // It is added to main_tab before BindingEvents runs, so it receives Tag_Click.
            main_tab.Children.Add(pagetag);

            pagetag.SetForegroundKey(BrushKeys.C2);


            // Hidden, keyed Border as in the list overload. Its child is the caller's panel, so
            // the WrapPanel cast in WeldalioTag_Click holds.
            Border secondarynavigation = new()
            {
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Hidden,
                Tag = key,
                Child = uielement
            };
            secondarynavigation.SetBorderBrushKey(BrushKeys.L2);
            secondarynavigation.SetBackgroundKey(BrushKeys.F3);

            // Same mouse-down swallowing as the list overload, so clicks inside the panel do not
            // reach ancestor handlers.
            secondarynavigation.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) => { e.Handled = true; };
            // Same pill sizing as the list overload, except that MaxWidth and ItemHeight come from
            // the caller's panel instead of being set here.
            uielement.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                secondarynavigation.CornerRadius = new CornerRadius(uielement.ActualHeight / 2);
                secondarynavigation.Width = uielement.ActualWidth - 20 + uielement.ActualHeight;
                // WrapPanel.ItemHeight defaults to NaN, and any comparison with NaN is false. If
                // the caller leaves it unset, the width is never pinned to 600 and the formula
                // above applies even after wrapping.
                if (uielement.ActualHeight > uielement.ItemHeight)
                {
                    secondarynavigation.Width = 600;
                }
            };
            // The caller's panel becomes reachable by Tag_Click through this Border's key.
            dockPanel.AddChild(secondarynavigation, Dock.Bottom);

            // Unlike the list overload, this one never sets the page tag's IsChecked, so its
            // initial state is whatever PageTag defaults to.
            BindingEvents();
        }

        /// <summary>
        /// 定义一个通知事件
        /// </summary>
        public event BarNotifyHandler? BarNotifyChanged;

        /// <summary>
        /// Handlers receive this control as sender. e.info may be null, as described at
        /// WeldalioTag_Click.
        /// </summary>
        public delegate void BarNotifyHandler(object sender, NotifyBaseArgs e);
    }

}
