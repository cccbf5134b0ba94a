/*
 * StrategyResultGrid shows the result of a block strategy. A header line reports how many
 * securities were selected, with a spinner, a limit icon and an update time with a refresh link.
 * Below it sits a security grid widget from the SecurityGrid module. A tip panel and a loading tip
 * share the grid's cell and are switched by GridResult. set_securities pushes a StrategryResult
 * into the grid, the chunk panel, the update time and the count, and it reports an empty result
 * unless set_query has supplied a non-empty parameter first. The refresh link finds the enclosing
 * BlockStrategyFilterBoardWidget and asks every checked IRequestable in its layout to request
 * securities again.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.TorteLio
{
    public class StrategyResultGrid: UserControl , IBlockStrategySecuritiesSettable ,IResultSettable
    {     
        /// <summary>
        /// Stored here and not read elsewhere in this class.
        /// </summary>
        protected ViewableModule parent_module;
        TextBlock tb_lasted_update_datetime = new TextBlock();
        
        /// <summary>
        /// Panel of chunk messages filled by set_securities. Its visibility always moves together
        /// with the separator's.
        /// </summary>
        StrategyChunkInfo something = new StrategyChunkInfo
        {
            Visibility = Visibility.Hidden,
        };

        Separator seperator = new Separator
        {
            Height = 1,
            Margin = new Thickness(10, 3, 35, 3),
            Visibility = Visibility.Hidden,
        };

        /// <summary>
        /// Overlaid on the grid in the same cell and shown only in the Lodding state.
        /// </summary>
        LoadingTip loading_tip = new LoadingTip
        {
            Visibility = Visibility.Hidden
        };

        /// <summary>
        /// Wraps the header and the security grid. It is hidden in every no-result state, so the
        /// tip panel shows alone.
        /// </summary>
        Border GridBorder = new Border
        {
            BorderThickness = new Thickness(0, 0, 1, 0),
        };
        
        /// <summary>
        /// Hosts sub_panel, whose labels read in order as one sentence: title, spinner or count,
        /// closing text, then the update-time note.
        /// </summary>
        Label CountLabel = new Label
        {
            Height = 28,
            Padding = new Thickness(6, 0, 0, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        Label CountSubLabelTitle = new Label
        {
            Content = "选出股票",
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        Label CountSubLabelCount = new Label
        {
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        Label CountSubLabelEnd = new Label
        {
            Content = "只个股符合选股条件",
            VerticalContentAlignment = VerticalAlignment.Center,
        };

        TextBlock tb_something = new TextBlock
        {
            Visibility = Visibility.Hidden,
        };

        /// <summary>
        /// Shown by do_iwencai_inquery_request once the count reaches 300. Its tooltip explains
        /// that limit.
        /// </summary>
        WeldalioIcon about = new WeldalioIcon("DrawingGroup.About");

        /// <summary>
        /// Grid widget created by create_selected_grid. set_securities reaches it through
        /// ILocalSecuritiesSettable.
        /// </summary>
        Widget favourite_grid;

        BusyBox Count_Wait = new BusyBox
        {
            Margin = new Thickness(5, 0, 10, 0),
            Width = 12,
            Height = 12,
            Content = new WeldalioIcon("Wait"),
        };

        TextBlock tb_refresh = new TextBlock
        {
            Text = "更新",
            VerticalAlignment = VerticalAlignment.Center,
        };

        /// <summary>
        /// Last list passed to set_securities. It is null until the first call.
        /// </summary>
        List<Security> securities;
        private ResultType _GridResult;
        /// <summary>
        /// Pending request. set_empty_result cancels it and drops the reference.
        /// </summary>
        Requestor http_requestor;
        /// <summary>
        /// Set through set_query. While it is empty, set_securities always reports zero securities.
        /// </summary>
        string selection_param = string.Empty;

        StrategyTipmodule tip_module = new StrategyTipmodule();

        /// <summary>
        /// The separator, the chunk panel and the result cell dock top in that order. Inside the
        /// cell, tip_module and loading_tip are added after GridBorder, so they draw on top of it
        /// when visible.
        /// </summary>
        public StrategyResultGrid(ViewableModule module)
        {
            parent_module = module;

            DockPanel container = new DockPanel();

            Grid resultPanel = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            seperator.SetBackgroundKey("Brush.Border");
            container.AddChild(seperator, Dock.Top);
            container.AddChild(something, Dock.Top);
            container.AddChild(resultPanel, Dock.Top);
            
            DockPanel resultsContainer = create_selected_grid(Weldalio.DataModel.Business.Blocks.local_securities);
        
            GridBorder.Child = resultsContainer;
            resultPanel.Children.Add(GridBorder);
            resultPanel.Children.Add(tip_module);
            resultPanel.Children.Add(loading_tip);
            loading_tip.Width = 200;
            loading_tip.Height = 100;

            tip_module.Visibility = Visibility.Hidden;

            Content = container;
        }
        /// <summary>
        /// Builds the header once; create_selected_grid calls it while the constructor runs. The
        /// refresh link triggers notify_request on mouse down and switches the whole control's
        /// cursor to a hand while the pointer is over it.
        /// </summary>
        StackPanel create_title()
        {
            StackPanel title_panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
            };

            title_panel.SetBackgroundKey("Brush.ChartTitleBackground");
            title_panel.Children.Add(CountLabel);
            StackPanel sub_panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
            };
       
           
            sub_panel.Children.Add(CountSubLabelTitle);
            sub_panel.Children.Add(Count_Wait);
            sub_panel.Children.Add(CountSubLabelCount);
            sub_panel.Children.Add(CountSubLabelEnd);
            sub_panel.Children.Add(tb_something);
            tb_something.VerticalAlignment = VerticalAlignment.Center;
            tb_something.Inlines.Add("(策略板块更新于");
            tb_something.Inlines.Add(tb_lasted_update_datetime);
            tb_something.Inlines.Add(" ");
            tb_something.Inlines.Add(tb_refresh);
            tb_something.Inlines.Add(" )");
            tb_refresh.SetForegroundKey("Brush.ImageBlue");
            tb_refresh.MouseLeftButtonDown += (sender, e) =>
            {
                notify_request();
            };
            tb_refresh.MouseEnter += (sender, e) =>
            {
                Cursor = Cursors.Hand;
            };

            tb_refresh.MouseLeave += (sender, e) =>
            {
                Cursor = Cursors.Arrow;
            };
            CountLabel.Content = sub_panel;

            // The count spinner and the limit icon start hidden until a state or result shows
            // them.
            Count_Wait.Visibility = Visibility.Hidden;
            about.Visibility = Visibility.Hidden;
            about.Width = 16;
            about.Margin = new Thickness(6, 0, 6, 0);
            about.ToolTip = "选股结果超出了策略板块最大300只的限制，可以继续添加条件继续优化";
            title_panel.Children.Add(about);
            return title_panel;
        }

        /// <summary>
        /// Places the header above a SecurityGrid widget bound to the given block and returns both
        /// in one dock panel.
        /// </summary>
        DockPanel create_selected_grid(Weldalio.Core.Block id)
        {
            DockPanel result_wraper = new DockPanel();

            Border stackBorder = new Border
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                Margin = new Thickness(1, 0, 0, 0),
            };

            stackBorder.SetBorderBrushKey("Brush.ContainerBorder");
            StackPanel title_panel = create_title();
            stackBorder.Child = title_panel;

            result_wraper.Children.Add(stackBorder);
            // The grid comes from the SecurityGrid module, and the interface casts below assume
            // that widget implements them. The second weldalio_func assignment replaces the first.
            favourite_grid = Weldalio.Sdk.ModuleModel.ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (favourite_grid as Weldalio.Sdk.ModuleModel.IBlockSettable).block = id;
            (favourite_grid as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.FAVOURITE_CHECKBOX;
            (favourite_grid as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = weldalio_function.ADD_DEL_FROM_NEW_BLOCK;
            favourite_grid.CastGroup = WidgetGroups.InLayout;
            favourite_grid.Margin = new Thickness(1, 0, 0, 1);
            favourite_grid.Name = "智能选股";
            favourite_grid.BorderThickness = new Thickness(1, 0, 1, 1);

            DockPanel.SetDock(stackBorder, Dock.Top);
            DockPanel.SetDock(favourite_grid, Dock.Top);

            result_wraper.Children.Add(favourite_grid);
            return result_wraper;
        }

        /// <summary>
        /// Nomal shows the grid and the count and hides both overlays. Lodding only adds the
        /// spinner and loading tip, so whatever was shown before stays underneath. Every other
        /// value hides the grid and shows tip_module with a message chosen by the exact value.
        /// NoStrategy also collapses the chunk panel and the separator.
        /// </summary>
        public ResultType GridResult
        {
            set
            {
                _GridResult = value;

                if (_GridResult == ResultType.Nomal)
                {
                    loading_tip.Visibility = Visibility.Hidden;
                    GridBorder.Visibility = Visibility.Visible;
                    tip_module.Visibility = Visibility.Hidden;
                    Count_Wait.Visibility = Visibility.Hidden;
                    CountSubLabelCount.Visibility = Visibility.Visible;

                }
                else if (_GridResult == ResultType.Lodding)
                {
                    Count_Wait.Visibility = Visibility.Visible;
                    CountSubLabelCount.Visibility = Visibility.Hidden;
                    loading_tip.Visibility = Visibility.Visible;
                }
                else
                {
                    Count_Wait.Visibility = Visibility.Hidden;
                    CountSubLabelCount.Visibility = Visibility.Visible;
                    loading_tip.Visibility = Visibility.Hidden;
                    GridBorder.Visibility = Visibility.Hidden;
                    tip_module.Visibility = Visibility.Visible;

                    if (_GridResult == ResultType.NoResult)
                     {
                        tip_module.show_quertion_start_edit_mode_result();
                    }
                    else if (_GridResult == ResultType.NoResultEditMode)
                    {
                        tip_module.show_ask_result();
                    }
                    else if (_GridResult == ResultType.NoStrategy)
                    {
                        tip_module.show_NoStrategy();
                        result_handler(false);
                    }
                }  
            }
            get {
                return _GridResult;
            }
        }

        /// <summary>
        /// Empties the chunk panel and shows it and the separator only when is_show_udpate_time is
        /// true; otherwise both collapse and take no space.
        /// </summary>
        void result_handler(bool has_result, bool is_show_udpate_time = false)
        {
            something.Clear();
            Visibility isvisible = is_show_udpate_time ? Visibility.Visible : Visibility.Collapsed;
            something.Visibility = isvisible;
            seperator.Visibility = isvisible;
        }

        public void set_query(string msg)
        {
            selection_param = msg;
        }

        public void set_default_infos()
        {
        }

        /// <summary>
        /// Reports zero, hides the limit icon, and cancels any pending request so its reply cannot
        /// arrive later.
        /// </summary>
        public void set_empty_result()
        {
            CountSubLabelCount.Content = "0";
            about.Visibility = Visibility.Hidden;

            if (http_requestor != null)
            {
                http_requestor.Cancel();
                http_requestor = null;
            }
        }

        public void handle_iwencai_inquery(Requestor Requestor, ReplyData reply)
        {

        }

        public void handle_iwencai_inquery_failed(Requestor Requestor, FailData fail)
        {

        }

        /// <summary>
        /// At 300 or more the limit icon appears: 300 shows it and 299 hides it. The count label
        /// shows the exact number either way.
        /// </summary>
        public void do_iwencai_inquery_request()
        {
            if (securities.Count >= 300)
            {
                about.Visibility = Visibility.Visible;
            }
            else
            {
                about.Visibility = Visibility.Hidden;
            }

            CountSubLabelCount.Content = securities.Count.ToString();
        }

        /// <summary>
        /// If this control is not inside a BlockStrategyFilterBoardWidget, nothing happens.
        /// Unchecked requestables are skipped.
        /// </summary>
        public void notify_request()
        {
            BlockStrategyFilterBoardWidget result = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<BlockStrategyFilterBoardWidget>(this);

            if (result != null)
            {
                List<IRequestable> list_children = Weldalio.Sdk.Helpers.find_logic_children<IRequestable>(result.ParentLayout).ToList();

                foreach (IRequestable item in list_children)
                {
                    if (item.isChecked)
                    {
                        item.request_securites();
                    }
                }
            }
        }

        /// <summary>
        /// has_result means the update time is not DateTime.MinValue. Feedback is shown only for a
        /// result that has no chunk messages, for example a fresh result with an empty chunk list,
        /// and is hidden when chunks exist or there is no result. The grid and the securities field
        /// take the new list before the empty check, so an empty or null list still replaces the
        /// grid's contents.
        /// </summary>
        public void set_securities(StrategryResult result)
        {
            something.Clear();
            bool has_chunks = result.chunks_info != null && result.chunks_info.Count > 0;
            bool has_result = !result.lasted_update_time.Equals(DateTime.MinValue);

            if (has_chunks || !has_result)
            {
                something.HidenFeedBack();
            }
            else
            {
                something.ShowFeedBack();
            }

            set_chunk_visible(has_result);
            

            (favourite_grid as ILocalSecuritiesSettable).local_securities = result.securities;
            securities = result.securities;

            set_default_infos();
            tb_lasted_update_datetime.Text = result.lasted_update_time.ToString("MM-dd HH:mm");

            if (has_chunks)
            {
                foreach (string item in result.chunks_info)
                {
                    something.AddSomething(item);
                }
            }


            // A null or empty list, or a missing selection parameter, ends in the zero-count state
            // instead of the count update.
            if (securities == null || securities.Count <= 0 || string.IsNullOrEmpty((selection_param)))
            {
                set_empty_result();
                return;
            }

            do_iwencai_inquery_request();
        }

        /// <summary>
        /// Unlike result_handler, this also toggles the update-time note and its refresh link, and
        /// it leaves the chunk panel's contents untouched.
        /// </summary>
        public void set_chunk_visible(bool isvisible)
        {
            Visibility visible = isvisible ? Visibility.Visible : Visibility.Collapsed;
            something.Visibility = visible;
            seperator.Visibility = visible;
            tb_something.Visibility = visible;
        }
    }
}
