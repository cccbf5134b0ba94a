/*
 * Shows quotes for one block (a sector) and points its sub-security grid at a block chosen from
 * the current security. When the security is set, codes found in dp_fx_dic trigger an asynchronous
 * request whose reply builds the Block. All other codes fall back to Blocks.industry_type.
 * Keyboard-elf commands route the new security into the page, the stock-warning singleton, the
 * bottom tab strip and the chart layout. The bottom strip's news tab reports user clicks to two
 * tracking channels, and ne jumps to the market page and replays the keyboard command there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;

namespace Product.Voyager
{
    public class BlockSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Navigation argument used by ne; its new_security is overwritten just before each page
        /// jump.
        /// </summary>
        private KeyboardElfResultCastArgs args;
        /// <summary>
        /// Value looked up in dp_fx_dic for the current security. It is sent as the request key and
        /// later becomes the name of the Block built from the reply.
        /// </summary>
        private string dp_fx_security_name;
        /// <summary>
        /// At most one related-block request is kept alive. It is cancelled before a new one is
        /// sent and cleared once its reply has been applied.
        /// </summary>
        private Requestor dpfx_requestor;
        /// <summary>
        /// 绑定股票代码与板块代码，只有这些股票可以查询到所属申万板块代码。
        /// </summary>
        Dictionary<string, string> dp_fx_dic = new Dictionary<string, string>()
        {
            {
                "600879#SZ",
                "#801050"
            },
            {
                "002638#SZ",
                "#801120"
            },
            {
                "000009#SZ",
                "#801120"
            },
            {
                "600114#SZ",
                "#801030"
            },
            {
                "600091#SZ",
                "#801030"
            },
            {
                "000506#SZ",
                "#801150"
            },
            {
                "600270#SZ",
                "#801030"
            },
            {
                "600346#SZ",
                "#801030"
            },
            {
                "002010#SZ",
                "#801160"
            },
            {
                "600328#SZ",
                "#801020"
            },
            {
                "002048#SZ",
                "#801020"
            },
            {
                "600501#SZ",
                "#801030"
            },
            {
                "600018#SS",
                "#801170"
            }
        };
        /// <summary>
        /// Must implement IBlockSettable, since every use casts it with as and dereferences the
        /// result directly.
        /// </summary>
        private Widget sub_security_grid_widget;
        private WidgetContainer sub_security_grid_container;
        /// <summary>
        /// Last accepted keyboard argument; its from_type decides whether the chart is reset to the
        /// trend page.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args;
        /// <summary>
        /// Created in create_status_board; ne reads the security code from it, so the board has to
        /// exist before ne runs.
        /// </summary>
        private Widget brief_board;

        /// <summary>
        /// Runs on the UI thread when the related-block request completes. The reply's _data member
        /// is resolved at runtime through dynamic, read as a string and parsed, so "123" yields
        /// Block(123, dp_fx_security_name) on the grid.
        /// </summary>
        private void request_block_id(Requestor requestor, ReplyData data)
        {
            try
            {
                dynamic reply = data;
                int blockid = Convert.ToInt32((string)reply._data);
                Block block = new Block(blockid, dp_fx_security_name);
                (sub_security_grid_widget as IBlockSettable).block = block;
                // Dropping the finished requestor means the next lookup does not cancel a request
                // that has already completed.
                if (dpfx_requestor != null) { dpfx_requestor.Cancel(); dpfx_requestor = null; }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Picks the grid's block for a security, either by a server lookup for table entries or by
        /// the industry default.
        /// </summary>
        private void set_special_grid_block_id(Security se)
        {
            // A bad security leaves the grid on whatever block it already shows.
            if (se.IsBad) { return; }
            if (dp_fx_dic.ContainsKey(se.code.ToString()))
            {
                // Cancelling first stops a slower reply for the previous security from overwriting
                // the block chosen for this one.
                if (dpfx_requestor != null)
                {
                    dpfx_requestor.Cancel();
                    dpfx_requestor = null;
                }
                dp_fx_security_name = dp_fx_dic[se.code.ToString()];
                BlockServerRequestReleatedBlockIdArgs args = new BlockServerRequestReleatedBlockIdArgs(dp_fx_security_name);
                dpfx_requestor = DataService.Current.Provider.SendRequest(args);
                dpfx_requestor.DoneUI(request_block_id);
            }
            else
            {
                // The industry default is assigned only when the grid shows a different block, so
                // an unchanged block is not set again.
                if ((sub_security_grid_widget as IBlockSettable).block != Blocks.industry_type)
                {
                    (sub_security_grid_widget as IBlockSettable).block = Blocks.industry_type;
                }
            }
        }

        /// <summary>
        /// The setter stores the security, updates the grid's block and the bell, then colours the
        /// background according to the bell's resulting image state.
        /// </summary>
        public override Security security
        {
            get
            {
                return base._security;
            }
            set
            {
                _security = value;
                set_special_grid_block_id(value);
                Bell.security = value;
                // An OFF bell paints the alert colour; any other state restores the normal module
                // background.
                if (Bell.BellImageType == ImageType.OFF)
                {
                    this.solidBrush.Color = QuickSolidColorBrushes.Alert.Color;
                }
                else
                {
                    this.solidBrush.Color = QuickSolidColorBrushes.ModuleBackground.Color;
                }
            }
        }

        /// <summary>
        /// Builds the bottom tab strip with a single news tab holding a NewsBox widget.
        /// </summary>
        WidgetContainer MakeBottomContainer()
        {
            var appendix_tab = new WidgetContainer(false);

            var info_box = ModuleHost.GetViewableModule(InternalKeys.NewsBox).CreateWidget();
            info_box.CastGroup = WidgetGroups.InLayout;
            var tab_item1 = new TabItemAnimation("Product.Info", null, appendix_tab) { Content = info_box, Name = "资讯" };
            appendix_tab.Items.Add(tab_item1);

            tab_item1.PreviewMouseDown += (sender, e) =>
            {
                // The tab height is recomputed on mouse press, before the selection change that
                // the click produces.
                set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += (sender, e) =>
            {
                // SelectionChanged is a routed event, so e.Source is TabControl and
                // tab.IsMouseOver restrict reporting to mouse-driven selections on this strip.
                // Selections bubbling up from nested selectors are not reported.
                if ((appendix_tab.SelectedItem is TabItem tab) && (tab.Header != null) && tab.IsMouseOver && (tab.Header is Border border) && (e.Source is TabControl))
                {
                    if (Helpers.find_visual_children<TextBlock>(border).FirstOrDefault() is TextBlock tb)
                    {
                        // The same click is reported through both the Bratenor and the WeldalioBratenor
                        // channels, with the tab caption as the payload.
                        Bratenor.Current.SendAction("", "", "资讯标签.content", Weldalio.Sdk.Bratenor.input_mode_type.单击, tb.Text);
                        WeldalioBratenor.Current.SendActionInPage(
                               BratenorInputDevice.mouse, BratenorUserInput.single_click, default(BratenorBurying),
                               new string[] { tb.Text });
                    }
                }
            };

            tab_item1.IsVisibleChanged += (sender, e) =>
            {
                // Becoming visible re-shows the news widget; becoming hidden resets tab_index to
                // 0.
                if ((bool)e.NewValue)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }

        /// <summary>
        /// Creates the brief quote board, keeps it in brief_board, and wraps it as the single
        /// widget of a new container.
        /// </summary>
        WidgetContainer create_status_board()
        {
            brief_board = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;
            var board_container = new WidgetContainer(true);
            board_container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口");
            return board_container;
        }

        /// <summary>
        /// Entry point for a keyboard-elf result that targets this page.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A bad security returns before pre_args is replaced, so the previous arguments stay
            // in effect.
            if (security.IsBad) { return; }
            pre_args = e.Parameter as KeyboardElfResultCastArgs;
            this.security = security;
            StockWarn.GetInstance.security = security;
            // With no selected tab, the first visible tab is chosen; if none is visible, index 0
            // is forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                // if selection failed, select the first visible item
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }

            // When the tab content is hidden and the container height is exactly 26, the selection
            // made above is cleared again, so no tab ends up selected.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
            // Only window, search, gallery_cross and grid sources reset the chart, and only while
            // this page is not visible.
            if ((pre_args.from_type == where_from_type.window) || (pre_args.from_type == where_from_type.search) || (pre_args.from_type == where_from_type.gallery_cross) || (pre_args.from_type == where_from_type.grid))
            {
                if (this.IsVisible == false)
                {
                    (ChartGridModule as IQuotationChartSet).change_page(ChartLayoutPages.TREND);
                }
            }
            ShowBottomContainer = true;
        }

        void ne(object sender, RoutedEventArgs e)
        {
            //切换到市场页面，并且定位到发生切换的证券
            //切换到市场页面
            args.new_security = new Security(new Market("SPECIAL"), (brief_board as ISecuritySettable).security.code);
            BratenorData.add_cur_to_module_op(Bratenor.goto_page, BratenorInputDevice.mouse, BratenorUserInput.single_click);
            // The page jump happens first so the market page exists when the same args are
            // replayed through the keyboard-elf command to select the security there.
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.ChineseMarketPage, args);
            //定位到发生切换的证券
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
    }
}
