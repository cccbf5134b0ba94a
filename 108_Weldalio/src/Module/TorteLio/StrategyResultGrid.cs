/*
 * A user control that shows the result of a strategy stock selection. A header holds the selected
 * count, a busy indicator, an update-time note, a refresh button and a limit icon. Below it sits a
 * security grid widget created by the module host, overlaid by a tip panel and a loading tip.
 * set_query sends the query text over HTTP, turns the returned field list into extra grid columns
 * and reloads the grid's column scheme. set_securities fills the grid and the count. GridResult
 * switches panels among loading, result and several no-result tips, and the refresh button asks
 * checked requestors under the enclosing board widget to request again.
 */
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.DataProviding;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Module.TorteLio
{
    public class StrategyResultGrid : System.Windows.Controls.UserControl, IBlockStrategySecuritiesSettable, IResultSettable, IBlockStrategyChunkInfo
    {
        protected ViewableModule parent_module;
        /// <summary>
        /// Security grid widget; everything beyond Widget members is reached through interface
        /// casts.
        /// </summary>
        Widget favourite_grid;
        /// <summary>
        /// Last list passed to set_securities; do_iwencai_inquery_request reads its Count, so
        /// set_securities must run before it.
        /// </summary>
        List<Security> securities;
        ResultType _GridResult;
        TextBlock tb_lasted_update_datetime = new TextBlock();
        /// <summary>
        /// Chunk info panel docked between the separator and the grid area, cleared and refilled by
        /// set_chunks_info.
        /// </summary>
        StrategyChunkInfo something = new StrategyChunkInfo();
        Separator seperator = new Separator()
        {
            Height = 1,
            Margin = new Thickness(8, 3, 8, 3),
            Visibility = Visibility.Collapsed
        };
        LoadingTip loading_tip = new LoadingTip() { Visibility = System.Windows.Visibility.Collapsed };
        Border GridBorder = new Border()
        {
            BorderThickness = new Thickness(0, 0, 1, 0),
        };
        Label CountLabel = new Label()
        {
            Height = 28,
            Padding = new Thickness(6, 0, 0, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        TextLabel CountSubLabelTitle = new TextLabel()
        {
            Text = "选出",
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        TextLabel CountSubLabelCount = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        TextLabel CountSubLabelEnd = new TextLabel()
        {
            Text = "只符合条件的个股",
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        TextBlock tb_something = new TextBlock()
        {
            Visibility = Visibility.Collapsed
        };
        WeldalioIcon about = new WeldalioIcon("DrawingGroup.About");
        BusyBox Count_Wait = new BusyBox()
        {
            Margin = new Thickness(5, 0, 10, 0),
            Width = 12,
            Height = 12,
            Content = new WeldalioIcon("Wait")
        };

        EllipseBtn tb_refresh = new EllipseBtn()
        {
            Content = "更新",
            Width = 50,
            Margin = new Thickness(8, 0, 0, 0)
        };

        /// <summary>
        /// Last query sent. set_query skips a repeat of it, a failed response resets it to empty,
        /// and set_securities treats empty as "no query" and shows a zero count.
        /// </summary>
        String selection_param = string.Empty;
        StrategyTipmodule tip_module = new StrategyTipmodule()
        {
            Margin = new Thickness(0, 28, 0, 0)
        };
        /// <summary>
        /// Fields parsed from the latest response, cleared at the start of each parse.
        /// </summary>
        List<IwencaiField> field_results = new List<IwencaiField>();


        /// <summary>
        /// GridBorder, tip_module and loading_tip share one Grid cell. Later children draw over
        /// earlier ones, so the tips cover the security grid when made visible.
        /// </summary>
        public StrategyResultGrid(ViewableModule module)
        {
            parent_module = module;

            DockPanel root = new DockPanel();
            Grid grid = new Grid() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            seperator.SetBackgroundKey(BrushKeys.Border);

            root.AddChild(seperator, Dock.Top);
            root.AddChild(something, Dock.Top);
            root.AddChild(grid, Dock.Top);

            DockPanel one_grid = create_selected_grid(Weldalio.Core.Blocks.local_securities);         
            GridBorder.Child = one_grid;
            grid.Children.Add(GridBorder);
            grid.Children.Add(tip_module);
            grid.Children.Add(loading_tip);
            loading_tip.Width = 200;
            loading_tip.Height = 100;
            tip_module.Visibility = Visibility.Collapsed;

            Content = root;
        }
        /// <summary>
        /// The count text is assembled from pieces: a fixed prefix, the busy indicator or the
        /// count, a fixed suffix, the update-time note and the refresh button. The limit icon sits
        /// after the whole count label.
        /// </summary>
        StackPanel create_title()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.SetBackgroundKey("Brush.ChartTitleBackground");
            panel.Children.Add(CountLabel);
            StackPanel suffix_panel = new StackPanel() { Orientation = Orientation.Horizontal };

            CountSubLabelTitle.FontSize = 12;
            Count_Wait.FontSize = 12;
            CountSubLabelCount.FontSize = 12;
            CountSubLabelEnd.FontSize = 12;

            suffix_panel.Children.Add(CountSubLabelTitle);
            suffix_panel.Children.Add(Count_Wait);
            suffix_panel.Children.Add(CountSubLabelCount);
            suffix_panel.Children.Add(CountSubLabelEnd);
            suffix_panel.Children.Add(tb_something);

            tb_something.SetFontSizeKey(FontKeys.Smallest);
            tb_something.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            tb_something.Inlines.Add(new Run() { Text = "(数据更新于" });
            tb_something.Inlines.Add(tb_lasted_update_datetime);
            tb_something.Inlines.Add(" )");
            suffix_panel.Children.Add(tb_refresh);

            // Refresh reruns requests through notify_request. The hover handlers switch the cursor
            // of this whole control to a hand and back.
            tb_refresh.Click += notify_request;
            tb_refresh.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                Cursor = System.Windows.Input.Cursors.Hand;
            };
            tb_refresh.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
            };

            CountLabel.Content = suffix_panel;
            Count_Wait.Visibility = System.Windows.Visibility.Collapsed;
            about.Visibility = System.Windows.Visibility.Collapsed;
            about.Width = 16;
            about.Margin = new Thickness(6, 0, 6, 0);
            // The icon is shown by do_iwencai_inquery_request once the count reaches 300.
            about.ToolTip = "选股结果超出了策略板块最大300只的限制，可以继续添加条件继续优化";
            panel.Children.Add(about);

            return panel;
        }
        /// <summary>
        /// Builds the header border and the security grid widget. The grid is bound to block id and
        /// docked under the header.
        /// </summary>
        DockPanel create_selected_grid(Block id)
        {
            DockPanel root = new DockPanel();
            Border borderSelectedSecurities = new Border() { BorderThickness = new Thickness(1, 1, 1, 1), Margin = new Thickness(1, 0, 0, 0) };
            borderSelectedSecurities.SetBorderBrushKey(BrushKeys.ContainerBorder);
            StackPanel spTitle = create_title();
            borderSelectedSecurities.Child = spTitle;
            root.Children.Add(borderSelectedSecurities);
            favourite_grid = ModuleHost.GetViewableModule(InternalKeys.SecurityGrid).CreateWidget();
            (favourite_grid as IFunctionSettable).weldalio_func = weldalio_function.SetIsCustomSortable;
            (favourite_grid as IBlockSettable).block = id;
            (favourite_grid as IFunctionSettable).weldalio_func = weldalio_function.SetCanDragToColumnHeaders;
            (favourite_grid as IFunctionSettable).weldalio_func = weldalio_function.SetBrowsable;
            favourite_grid.CastGroup = WidgetGroups.InLayout;
            favourite_grid.Margin = new Thickness(1, 0, 0, 1);
            favourite_grid.Name = "智能选股";
            favourite_grid.BorderThickness = new Thickness(1, 0, 1, 1);
            DockPanel.SetDock(borderSelectedSecurities, Dock.Top);
            DockPanel.SetDock(favourite_grid, Dock.Top);
            root.Children.Add(favourite_grid);
            return root;
        }

        /// <summary>
        /// HasResult shows the grid and hides both tips and the chunk feedback. Lodding shows the
        /// busy indicators and the loading tip and puts the chunk panel into loading, leaving the
        /// grid and tip panel as they were. Any other value shows the tip panel, with its message
        /// chosen by NoResult, NoResultEditMode or NoStrategy.
        /// </summary>
        public ResultType GridResult
        {
            get { return _GridResult; }
            set
            {
                _GridResult = value;
                if (_GridResult == ResultType.HasResult)
                {
                    loading_tip.Visibility = System.Windows.Visibility.Collapsed;
                    GridBorder.Visibility = System.Windows.Visibility.Visible;
                    tip_module.Visibility = System.Windows.Visibility.Collapsed;
                    Count_Wait.Visibility = System.Windows.Visibility.Collapsed;
                    CountSubLabelCount.Visibility = System.Windows.Visibility.Visible;
                    if (something != null)
                    {
                        something.HidenFeedBack();
                    }
                }
                else if (_GridResult == ResultType.Lodding)
                {
                    Count_Wait.Visibility = System.Windows.Visibility.Visible;
                    CountSubLabelCount.Visibility = System.Windows.Visibility.Collapsed;
                    loading_tip.Visibility = System.Windows.Visibility.Visible;
                    something.ShowFeedBack();
                    something.ShowLoading(true);
                }
                else
                {
                    something.ShowFeedBack();
                    Count_Wait.Visibility = System.Windows.Visibility.Collapsed;
                    CountSubLabelCount.Visibility = System.Windows.Visibility.Visible;
                    loading_tip.Visibility = System.Windows.Visibility.Collapsed;
                    tip_module.Visibility = System.Windows.Visibility.Visible;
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
                        // NoStrategy also empties the chunk panel.
                        result_handler(false, false);
                    }
                }
            }
        }
        /// <summary>
        /// Uses neither argument; it only clears the chunk panel.
        /// </summary>
        private void result_handler(bool has_result, bool is_show_udpate_time = false)
        {
            something.Clear();
        }

        /// <summary>
        /// The request is not awaited, so this returns before the response arrives and the columns
        /// change later. When called on the UI thread, the continuation runs back on that thread.
        /// </summary>
        public void set_query(string msg)
        {
            if (selection_param == msg)
                return;
            selection_param = msg;
            HandleHttpRequest(msg);
        }

        private async Task HandleHttpRequest(string msg)
        {

            // A null query is sent as an empty string.
            string data = await Globals.HttpGetStringAsync(String.Format(@"http://zx.10jqka.com.cn/i/index/index/app/11/?q={0}", Uri.EscapeDataString(msg ?? string.Empty)));
            // A failed request gives null and clears the stored query, so the same query can be
            // requested again.
            if (data == null && selection_param == msg)
                selection_param = string.Empty;
            HandleWencaiQuryResult(data);
        }

        /// <summary>
        /// Rebuilds the column list for the strategy filter block from its system definitions.
        /// Columns added by earlier responses (related_obj set) are dropped first. New columns go
        /// right after the latest-price column. For example, with defs [code, name, latest,
        /// change], insert_index is 2, so new columns land at 3, 4, … in response order. Without
        /// latest among four defs, insert_index ends at 3 and new columns go to the end.
        /// </summary>
        private void HandleWencaiQuryResult(string data)
        {
            List<RelatedQuotationDefinition> complement_defs = list_head_scheme_manager.instance.get_system_items_defs(WeldalioSelectionBlocks.stretagy_filter);
            if (complement_defs == null || complement_defs.Count <= 0)
                return;

            complement_defs = complement_defs.Where(def => def.related_obj == null).ToList();
            field_results.Clear();
            int insert_index = 0;
            foreach (var def in complement_defs)
            {
                if (def.id == (long)QuoteFields.latest.FieldID)
                {
                    break;
                }
                insert_index++;
            }
            // Without a latest-price column, new columns are appended at the end.
            if (insert_index == complement_defs.Count)
                insert_index--;
            //第一步解析str
            try
            {
                // Expected shape: "result" is an object whose properties each hold an array of
                // field objects; the property name becomes the category passed to from_ui_text.
                // Any exception, including one from parsing null data, ends parsing, and the
                // reload below still runs with the columns inserted so far.
                JToken j = JObject.Parse(data)["result"];
                int ii = 0;
                foreach (var son in j.Children())
                {
                    if (son is JProperty)
                    {
                        var jp1 = son as JProperty;
                        string father = jp1.Name;
                        foreach (var son_child in jp1.First.Children())
                        {
                            JToken index_name = son_child["index_name"];
                            JToken show_name = son_child["show_name"];
                            JToken timestamp = son_child["timestamp"];
                            JToken index = son_child["index"];
                            JToken unit = son_child["unit"];
                            JToken tracesource_flag = son_child["tracesource_flag"];
                            IwencaiField iwencai_field = IwencaiField.from_ui_text(show_name.ToString(), father);
                            iwencai_field.show_name = show_name.ToString();
                            iwencai_field.index_name = index_name.ToString();
                            iwencai_field.timestamp = timestamp.ToString();
                            iwencai_field.IwcId = IwencaiIdManager.CreateId();
                            int intIndex;
                            // A non-numeric index leaves intIndex at 0.
                            int.TryParse(index.ToString(), out intIndex);
                            iwencai_field.index = intIndex;
                            iwencai_field.unit = unit.ToString();

                            iwencai_field.tracesource_flag = (tracesource_flag.ToString() == "true") ? true : false;
                            field_results.Add(iwencai_field);

                            RelatedQuotationDefinition def_o;
                            // The header is show_name alone, or "show_name[timestamp]" when a
                            // timestamp is present, for example "X[t]"; itext keeps index_name.
                            if (string.IsNullOrEmpty(iwencai_field.timestamp))
                                def_o = new RelatedQuotationDefinition(iwencai_field.show_name, 0, FieldValueColor.Number, FieldValueFormat.Actual, 100) { itext = index_name.ToString() };
                            else
                                def_o = new RelatedQuotationDefinition(string.Format("{0}[{1}]", iwencai_field.show_name, iwencai_field.timestamp),
                            0, FieldValueColor.Number, FieldValueFormat.Actual, 100) { itext = index_name.ToString() };
                            def_o.related_obj = iwencai_field;
                            // Every field goes into field_results, but only the first ten across
                            // all categories become columns. The pre-increment keeps each one
                            // right after the previous insert.
                            if (ii < 10)
                                complement_defs.Insert(++insert_index, def_o);
                            ++ii;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            (favourite_grid as IBoardTypeSettable).ReloadedType(WeldalioSelectionBlocks.stretagy_filter, complement_defs.ToArray(), "strategy");
        }


        public void set_default_infos()
        {
        }
        /// <summary>
        /// Shows a count of 0 and hides the limit icon.
        /// </summary>
        public void set_empty_result()
        {
            CountSubLabelCount.Text = "0";
            about.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Sends no request. It shows the stored security count and reveals the limit icon at 300
        /// or more: 300 shows it, 299 hides it.
        /// </summary>
        public void do_iwencai_inquery_request()
        {

            if (securities.Count >= 300)
            {
                about.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                about.Visibility = System.Windows.Visibility.Collapsed;
            }

            CountSubLabelCount.Text = securities.Count.ToString();
        }

        public void notify_request(object obj, EventArgs e)
        {
            notify_request();
        }

        /// <summary>
        /// Finds the topmost StrategyFilterBoardWidget ancestor. If it has a layout, every checked
        /// IRequestable among that layout's logical children requests securities again. Without
        /// such an ancestor or layout, nothing happens.
        /// </summary>
        public void notify_request()
        {
            var root = Helpers.get_topmost_parent_with_type<StrategyFilterBoardWidget>(this);
            if (root?.ParentLayout != null)
            {
                var requestor_list = Helpers.find_logic_children<IRequestable>(root?.ParentLayout);
                foreach (var requestor in requestor_list)
                {
                    if (!requestor.isChecked)
                        continue;
                    requestor.request_securites();
                }
            }
        }

        #region IBlockStrategyChunkInfo 成员

        /// <summary>
        /// A null or empty list shows the feedback area in a non-loading state, and otherwise each
        /// chunk is added in order. The update-time note is shown only when lasted_update_time is
        /// not DateTime.MinValue.
        /// </summary>
        public void set_chunks_info(List<string> chunks_info, DateTime lasted_update_time)
        {
            something.Clear();

            bool has_result = chunks_info != null && chunks_info.Count > 0;
            bool has_lasted_update_time = !lasted_update_time.Equals(DateTime.MinValue);

            if (has_result)
            {
                something.HidenFeedBack();
            }
            else
                something.ShowFeedBack();

            set_chunk_visible(has_lasted_update_time);
            if (has_result)
            {
                foreach (var it in chunks_info)
                    something.AddSomething(it);
            }
            else
                something.ShowLoading(false);
        }

        #endregion

        #region IBlockStrategySecuritiesSettable 成员

        /// <summary>
        /// The grid receives the list before the count is updated. The update time is written as
        /// MM-dd HH:mm. A null or empty list, or no stored query, gives a zero count; otherwise the
        /// real count is shown.
        /// </summary>
        public void set_securities(StrategryResult result)
        {
            (favourite_grid as ILocalSecuritiesSettable).local_securities = result.securities;
            securities = result.securities;
            set_default_infos();
            tb_lasted_update_datetime.Text = result.lasted_update_time.ToString("MM-dd HH:mm");

            if (securities == null || securities.Count <= 0 || string.IsNullOrEmpty(selection_param))
            {
                set_empty_result();                
            }
            else
            {
                do_iwencai_inquery_request();
            }
        }

        #endregion

        /// <summary>
        /// Shows or hides the whole update-time note, including its surrounding text.
        /// </summary>
        public void set_chunk_visible(bool isvisible)
        {
            Visibility visibleState = isvisible ? Visibility.Visible : Visibility.Collapsed;
            tb_something.Visibility = visibleState;
        }
    }
}
