/*
 * Part of a WPF user control that lists large trades in a DataGrid, lets the user share the shown
 * trades as a code, and can rebuild itself read-only from such a shared code. InitGrid sets up
 * column headers, row colours, sort arrows, blocked mouse selection and scroll tracking. The
 * `_is_to_end_when_push` and `_is_watch_scroll_change` flags are shared between reset_state and
 * the scroll handler. Sharing writes `list_show_data` as XML through CreateHuaCodeSharedContent
 * and AppendTradeData, then uploads it. SetData reads that XML back into `list_all_trade_data` and
 * redraws. CreateSharedButton registers this control for theme events, and ReceiveWeakEvent then
 * reapplies the theme brushes.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using Weldalio.UI.Controls;
using Weldalio.Core;
using HuaCodeHead = Weldalio.Context.Misc.HuaCodeHead;
using Theme = Weldalio.UI.Theme;
using Label = System.Windows.Controls.Label;
using NotifyType = Weldalio.Sdk.NotifyType;
using Level2BigTradeHelpers = Weldalio.CompositeControl.Level2BigTradeHelpers;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Runs on each theme change once CreateSharedButton has registered this control, and
        /// reapplies every brush set in code, because brushes assigned directly do not follow a
        /// theme switch. Returning true reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            border_top.BorderBrush = QuickBrushes.ModuleBorder;
            data_grid.BorderBrush = QuickBrushes.ModuleBorder;
            br_total.BorderBrush = QuickBrushes.ModuleBorder;
            br_expand.BorderBrush = QuickBrushes.ModuleBorder;
            rec_rise.Fill = QuickBrushes.DataRise;
            rec_fall.Fill = QuickBrushes.DataFall;
            // Each legend panel holds rectangles whose Tag names the side. The tag "主买" gets the
            // rise brush, and any other tag gets the fall brush.
            foreach (DockPanel i in list_labei)
            {
                foreach (var j in i.Children)
                {
                    if (j is Rectangle)
                    {
                        if ((j as Rectangle).Tag.ToString() == "主买")
                        {
                            (j as Rectangle).Fill = QuickBrushes.DataRise;
                        }
                        else
                        {
                            (j as Rectangle).Fill = QuickBrushes.DataFall;
                        }
                    }
                }
            }
            // `shared_image` exists only after CreateSharedButton has run, so the icon is
            // recoloured only when the share button has been built.
            if(shared_image!=null)
            {
                SetImageColorChanged(shared_image, "Brush.Text");

            }
            return true;
        }
        /// <summary>
        /// 重置大单模块输入框过滤信息全选，界面内容为空
        /// </summary>
        public void reset_state()
        {
            // Clears the time filter and turns following the newest row back on. It also stops
            // watching scroll changes, so the scroll handler cannot switch following off again
            // until `_is_watch_scroll_change` is set elsewhere.
            _is_filter_time = false;
            this.slider.is_filter = false;
            this.btn_reset_push.IsEnabled = false;
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            // Moves both slider thumbs back to the outer bounds, so the full time range is
            // selected before the slider resets.
            this.slider.left_value = this.slider.left_value_min;
            this.slider.right_value = this.slider.right_value_max;
            this.slider.left_value_min = this.slider.left_value_min;
            this.slider.right_value_max = this.slider.right_value_max;
            this.slider.reset();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            // Turns all three menu filter options back on, so no direction of trade stays hidden
            // after a reset.
            check_menu_instance.get_instance().Option_DaBan = true;
            check_menu_instance.get_instance().Option_Sell = true;
            check_menu_instance.get_instance().Option_Buy = true;
            // Setting ItemsSource to null before assigning the same list again forces the grid to
            // rebind. Assigning the same reference alone would not count as a change.
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = list_data;
            change_menu_title_name();
            // Starts a fresh 21-slot array, so the map drawn next has no entries from the earlier
            // state.
            list_every_trade = new every_trade_struct[21];
            out_put_trade_map();
            

        }
        /// <summary>
        /// 设置当前展开的股票代码
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // The setter acts only while the control is hidden. An assignment made while the
                // control is visible is dropped entirely, and both the field and the label keep
                // the old stock.
                if (this.IsVisible == false)
                {
                    // Clears the shown trades before switching stocks, so the earlier stock's rows
                    // can't be shared under the new name.
                    list_show_data.Clear();
                    this.tb_security.Text = value.ToString();
                    _security = value;
                    slider.security = value;
                    // The chart is optional. When present, it gets the same stock through
                    // ISecuritySettable.
                    if (m_chart != null)
                    {
                        (m_chart as ISecuritySettable).Security = value;
                    }
                    
                }
            }
        }
        /// <summary>
        /// 初始化DataGrid控件，动态设置表头名称
        /// </summary>
        private void InitGrid()
        {
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            //UI虚拟化相关功能
            data_grid.EnableRowVirtualization = true;                    
            data_grid.EnableColumnVirtualization = true;

            // Runs once per public property of the row type. The handler replaces the generated
            // column with a text column whose header comes from the property's Display attribute,
            // and it falls back to the property name when there is none.
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                //修改表头
                string header_value = e.PropertyName;
                PropertyInfo pt = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
                if (pt != null)
                {
                    var attributes = pt.GetCustomAttributes(true);
                    DisplayAttribute memberAttribute = Enumerable.OfType<DisplayAttribute>(attributes).FirstOrDefault();
                    if (memberAttribute != null)
                    {
                        header_value = memberAttribute.Name;
                    }
                }
                DataGridColumnHeader header_tsbk = new DataGridColumnHeader() { Content = header_value };
                // Only the "money" and "ave" columns are right-aligned, in both header and cell,
                // so the figures line up. Every other column is left-aligned.
                if (e.PropertyName == "money" || e.PropertyName == "ave")
                {
                    header_tsbk.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                }
                else
                {
                    header_tsbk.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                }

                if (Bratenor.Current.is_enable_blur)
                {
                    DataGridColumnHeaderExtension.SetBackgroundKey(header_tsbk, "Brush.NotificationCenterWin10");
                }
                header_tsbk.SetValue(DataGridColumnHeader.PaddingProperty, new Thickness(10, 0, 10, 0));
                e.Column.Header = header_tsbk;
                DataGridTextColumn dgcc = new DataGridTextColumn() { Header = header_tsbk };
                Theme.MakeCellStyleCopy();
                Style td_style = new Style(typeof(TextBlock));
                if (e.PropertyName == "money" || e.PropertyName == "ave")
                {
                    td_style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                }
                else
                {
                    td_style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                }
                dgcc.ElementStyle = td_style;
                // This setter is added after the style is assigned to the column. That works
                // because the style is not sealed until the column first uses it.
                td_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0)));

                Binding bind_info = new Binding(e.PropertyName);
                dgcc.Binding = bind_info;
                // `e.Column` is replaced before the "info" check, so BindTemplateColumnWithCount
                // receives the text column built here, not the generated one.
                e.Column = dgcc;

                if (e.PropertyName == "info")
                {
                    BindTemplateColumnWithCount(e);
                }
                
            };

            // Fixes the widths of the first five columns by index, so the row type must produce at
            // least five columns, in that order.
            data_grid.AutoGeneratedColumns += (sender, e) =>
            {
                data_grid.Columns[0].Width = 94;
                data_grid.Columns[1].Width = 90;
                data_grid.Columns[2].Width = 115;
                data_grid.Columns[3].Width = 95;
                data_grid.Columns[4].Width = 180;
            };
            // Captured by the Sorting handler below, so that the arrow added to the previously
            // sorted header can be stripped on the next sort.
            DataGridColumn last_column = null;

            // Swallows mouse presses on cell text, or on a border around a cell presenter, bound
            // to a row object or carrying a BindingGroup. This keeps clicks from selecting rows.
            // Any other press passes through.
            data_grid.PreviewMouseDown += (sender, e) =>
            {
                if (e.OriginalSource is TextBlock)
                {
                    TextBlock origin_source = (e.OriginalSource as TextBlock);
                    if (origin_source.DataContext is BigTradeTableClass || origin_source.BindingGroup != null)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (e.OriginalSource is Border)
                {
                    UIElement child = (e.OriginalSource as Border).Child;
                    if (child is ContentPresenter)
                    {
                        if ((child as ContentPresenter).DataContext is BigTradeTableClass || (child as ContentPresenter).BindingGroup != null)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
                e.Handled = false;
            };
            // Sorting fires before the grid changes the direction, so SortDirection still holds
            // the old value. An Ascending column is about to become descending and gets "↓". A
            // null or Descending column is about to become ascending and gets "↑". The previous
            // column's header loses its arrow first, so only one header shows an arrow.
            data_grid.Sorting += (sender, e) =>
            {
                if (last_column != null && last_column.Header is DataGridColumnHeader)
                {
                    string tmp = (last_column.Header as DataGridColumnHeader).Content.ToString();
                    tmp = tmp.Replace("↑", "");
                    tmp = tmp.Replace("↓", "");
                    (last_column.Header as DataGridColumnHeader).Content = tmp;
                }
                last_column = e.Column;
                if (last_column.Header is DataGridColumnHeader)
                {
                    var tmp = (last_column.Header as DataGridColumnHeader).Content;
                    string add = "↑";
                    if (last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        add = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = tmp.ToString() + add;
                }
                // Clears the selection, because the selected index would point at a different row
                // after the reorder.
                data_grid.SelectedIndex = -1;

            };

            if (DisplayMenu == null)
            {
                DisplayMenu = MakeDisplayMenu(); // 右键菜单
                change_menu_title_name();
            }
            data_grid.Loaded += (s1, e1) =>
            {
                // With blur on, the grid is made transparent so the backdrop shows through.
                // Otherwise the grid and both borders take the module background key.
                if(Bratenor.Current.is_enable_blur)
                {
                    data_grid.Background = Brushes.Transparent;
                }
                else
                {
                    DataGridExtension.SetBackgroundKey(this.data_grid, "Brush.Module");
                    BorderExtension.SetBackgroundKey(br_total, "Brush.Module");
                    BorderExtension.SetBackgroundKey(br_expand, "Brush.Module");
                }
                
                // The DataGrid's scroll viewer is a template part. It is reached through the
                // non-public GetTemplateChild by reflection, and that only works after Loaded,
                // once the template is applied.
                ScrollViewer scroll_viewer = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                if (scroll_viewer != null)
                {
                    
                    //dataGrid滚动条事件
                    scroll_viewer.ScrollChanged += (sender, e) =>
                    {
                        // Offset and viewport are compared against the item count, so both are
                        // treated as row counts. Example: with 100 rows and a 20-row viewport,
                        // scrolling up to offset 70 gives 90 <= 100 and stops following new rows.
                        // Scrolling down to offset 80 gives 100 >= 100 and turns following back
                        // on.
                        if (_is_watch_scroll_change)
                        {
                            if (_is_to_end_when_push)//新的
                            {
                                if (e.VerticalChange < 0 && data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight <= data_grid.Items.Count)
                                {
                                    _is_to_end_when_push = false;
                                }
                            }
                            else//老的）
                            {
                                if (e.VerticalChange > 0)
                                {
                                    if (data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight >= data_grid.Items.Count)
                                    {

                                        _is_to_end_when_push = true;
                                    }
                                }
                            }
                        }
                    };
                }
            };

            // Rows are recycled under virtualization, so the foreground is set on every load, in
            // both branches. A reused row then never keeps the colour of its previous item.
            data_grid.LoadingRow += (sender, e) =>
            {
                DataGridRow row = e.Row;
                BigTradeTableClass value = row.DataContext as BigTradeTableClass;
                if (value == null)
                {
                    return;
                }
                // Rows whose direction text contains the active-sell or passive-sell wording are
                // drawn with the fall brush. Every other direction, including an empty one, gets
                // the rise brush.
                if (value.fang_xiang.IndexOf("主动卖出") >= 0 || value.fang_xiang.IndexOf("被动卖出") >= 0)
                {
                    row.Foreground = QuickBrushes.DataFall;
                }
                else
                {
                    row.Foreground = QuickBrushes.DataRise;

                }

                if (Bratenor.Current.is_enable_blur)
                {
                    row.Background = Brushes.Transparent;
                }
            };
        }
        /// <summary>
        /// Depth-first search of the visual tree. It returns the first descendant of type T in
        /// pre-order, and a child is checked before its own subtree. It returns null when there is
        /// no match.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        //创建花口令模式下的窗口
        #region 创建花口令分享按钮
        /// <summary>
        /// 创建分享按钮
        /// </summary>
        private FrameworkElement CreateSharedButton()
        {
            // Builds the share button as a label and a themed icon in a dock panel. On hover, both
            // switch from the text brush key to the highlight brush key.
            Label label = new Label()
            {
                Content = "分享",
            };
            shared_image = new WeldalioIconConst("DrawingGroup.Sharing");
           
            DockPanel dp_btn = new DockPanel()
            {
                VerticalAlignment= VerticalAlignment.Bottom,
            };

            // Registers for theme changes through a weak event, so ReceiveWeakEvent can recolour
            // the icon without the theme manager keeping this control alive.
            ThemeColorEventMananger.AddListener(Theme.current, this);
            SetImageColorChanged(shared_image, "Brush.Text");
            
            dp_btn.MouseLeave += (s, e) =>
            {
                label.SetForegroundKey("Brush.Text");
                SetImageColorChanged(shared_image, "Brush.Text");
            };
            dp_btn.MouseEnter += (s, e) =>
            {
                label.SetForegroundKey("Brush.ExtraHighLight");
                SetImageColorChanged(shared_image, "Brush.ExtraHighLight");
            };
            shared_image.Height = 14;
            shared_image.Margin = new Thickness(0, 3, 0, 0);
            dp_btn.AddChild(label, Dock.Right);
            dp_btn.AddChild(shared_image, Dock.Right);
            DockPanel.SetDock(dp_btn, Dock.Right);
            
            dp_btn.MouseLeftButtonDown += (sender, e) =>
            {
                // With nothing shown there is nothing to share, so a short tip pops up instead and
                // no upload is made.
                if(list_show_data.Count<=0)
                {
                    ShowWaitingDialog();
                    return;
                }
                // Records the share action twice, once as an input-mode action and once as a mouse
                // click on the share control, before any data is built.
                Bratenor.Current.SendAction("", "", "花口令.超级资金分享", Bratenor.input_mode_type.HuaCode, ""); 
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Control, "分享", "超级资金");

                string share_str = CreateHuaCodeSharedContent();
                string hua_code = HuaCodeManager.instance.CreateGUid();
                // Uploads the XML under a freshly created id. A result of -1 is taken as a network
                // failure, and the error dialog is shown instead of the code window.
                int result = HuaCodeManager.instance.UploadHuaCodeText(hua_code, "BigTradeAnlysis", share_str);
                if (result == -1)
                {
                    ShowNetErrorDialog();
                    return;
                }
                // The title carries the trimmed stock name. It is combined with the uploaded id to
                // produce the text shown for copying.
                string title = string.Format("【{0}】今日盘中超级资金", security_name.Trim());
                string hua_code_str = HuaCodeManager.instance.CreateHuaCodeWithTitile(hua_code, title);
                HuaCodeCopySharedControl content = new HuaCodeCopySharedControl(hua_code_str);
                // The window is modal and fixed-size, centred on the screen and owned by
                // `parent_window`, and Escape closes it.
                WeldalioWindow weldalio_window = new WeldalioWindow(false,false) { Height = 200, Width = 345, Owner = parent_window, WindowStartupLocation = WindowStartupLocation.CenterScreen, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, Content = content, BorderThickness = new Thickness(1) };
                weldalio_window.EnableEscapeQuit();
                // The title is set and the caption buttons are hidden in Loaded, because the
                // caption bar is only available once the window template has loaded.
                weldalio_window.Loaded += (sender1, e1) =>
                {
                    (sender1 as WeldalioWindow).SetTitleContent("花口令");
                    WeldalioWindow hw = sender1 as WeldalioWindow;
                    hw.MaximizeButton.Visibility = Visibility.Collapsed;
                    hw.MinimizeButton.Visibility = Visibility.Collapsed;
                    hw.ResizeMode = ResizeMode.NoResize;
                };
                weldalio_window.Closing += (sender1, e1) =>
                {
                    // Focus is handed back to the owner on close; when the owner is not a
                    // WeldalioWindow this does nothing.
                    WeldalioWindow hw = ((sender1 as WeldalioWindow).Owner) as WeldalioWindow;
                    if(hw!=null)
                        hw.Activate();
                };                
                weldalio_window.ShowDialog();
            };
            return dp_btn;
        }

        /// <summary>
        /// Shows a modal notice with only the right-hand button visible. ShowDialog returns a
        /// nullable bool, and `.Value` reads it directly.
        /// </summary>
        private void ShowNetErrorDialog()
        {
            NotifyBox notify_box = new NotifyBox() { Mode = NotifyType.OkButton };
            notify_box.MessageContent.Text = "访问服务器异常，请检查您的网络状况，或稍后重试！";
            notify_box.MessageContent.Width = 280;
            notify_box.MessageTitle.Content = "花口令分享失败";
            notify_box.MessageTitle.SetForegroundKey("Brush.Text");
            notify_box.MessageTitle.HorizontalContentAlignment = HorizontalAlignment.Center;
            notify_box.LeftButton.Visibility = Visibility.Collapsed;
            notify_box.RightButton.Content = "知道了";
            notify_box.ImageLabel.Visibility = Visibility.Collapsed;
            WeldalioWindow weldalio_window = notify_box.MakeNotifyWindow(notify_box, 322, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");
            if (weldalio_window.ShowDialog().Value == true)
            {
                weldalio_window.Close();
            }
        }

        private void ShowWaitingDialog()
        {
            // The popup, label, text block and timer handlers are built only once. Later calls
            // reuse them and just reopen the popup with the text.
            if (m_popup == null)
            {
                m_popup = new Popup();
                Label popup_label = new Label() { Padding = new Thickness(5, 2, 5, 2) };
                Border m_popup_board = new Border() { CornerRadius = new CornerRadius(3) };
                m_popup_board.Child = popup_label;
                m_popup_board.SetBackgroundKey("Brush.Border");
                m_popup.Child = m_popup_board;
                m_tip_text_block = new TextBlock();
                popup_label.Content = m_tip_text_block;
                popup_label.Width = double.NaN;
                popup_label.MaxWidth = 450;
                popup_label.Height = 40;
                m_tip_text_block.SetForegroundKey("Brush.TextHighlight");
                m_tip_text_block.SetFontSizeKey("FontSize.Biggest");
                popup_label.HorizontalContentAlignment = HorizontalAlignment.Center;
                popup_label.VerticalContentAlignment = VerticalAlignment.Center;
                m_popup.Focusable = true;
                m_popup.Width = double.NaN;
                m_popup.Height = 42;
                m_popup.AllowsTransparency = true;
                m_popup.Placement = PlacementMode.Center;
                m_popup.StaysOpen = true;
                m_popup.IsOpen = false;
                m_popup.PlacementTarget = this;
                // Each time the popup opens, the timer starts. After two seconds the first tick
                // closes the popup and stops the timer, so the tip hides itself.
                m_popup.Opened += (sender, args) =>
                {
                    m_tip_timer.Start();
                };
                m_tip_timer.Interval = new TimeSpan(0, 0, 2);
                m_tip_timer.Tick += (sender, e) =>
                {
                    m_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };
            }
            m_popup.IsOpen = true;
            m_tip_text_block.Text = "请创建内容后再分享";
        }


        /// <summary>
        /// 创建花口令
        /// </summary>
        private string CreateHuaCodeSharedContent()
        {
            // Produces an XML string with a declaration, a root holding the stock's market, code,
            // name, filter text and three prices, and a `data` child with the trades. SetData
            // reads this same layout back.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "utf-8", "");
            doc.AppendChild(declaration);

            // The root element name comes from Function, and SetData expects "WeldalioSuperTrade", so
            // the two must match for a shared code to open.
            XmlElement root = doc.CreateElement(Function);
            doc.AppendChild(root);
            root.SetAttribute("weldalio_market", security.Market.ToString());
            root.SetAttribute("code", security.Code.ToString());
            root.SetAttribute("name", this.security_name);
            root.SetAttribute("filter", tb1.Text);
            // The prices are written with two decimals, for example 10.5 becomes "10.50". SetData
            // parses them back with double.TryParse.
            root.SetAttribute("preclose", this._prev_close_price.ToString("F2"));
            root.SetAttribute("uplimit", this._uplimit_price.ToString("F2"));
            root.SetAttribute("downlimit", this._lowerlimit_price.ToString("F2"));
            XmlElement data_node = doc.CreateElement("data");
            AppendTradeData(doc, data_node);
            root.AppendChild(data_node);
            return doc.InnerXml;
        }

        /// <summary>
        /// 初始化花口令数据
        /// </summary>
        public void SetData(HuaCodeHead head, string Data)
        {
            // Clears earlier trades first, so repeated loads replace the data rather than add to
            // it.
            list_all_trade_data.Clear();
            if (!Bratenor.Current.is_enable_blur)
            {
                this.SetBackgroundKey("Brush.Window");
            }

            // A loaded shared code is read-only here. Resharing and the market button are hidden,
            // and the inputs are disabled further down.
            shared_button.Visibility = Visibility.Collapsed;
            btn_makert.Visibility = Visibility.Collapsed;

            XmlDocument doc = new XmlDocument();
            // Turning off the resolver stops the XML load from fetching external entities or DTDs
            // that the shared text might point to.
            doc.XmlResolver = null;
            doc.LoadXml(Data);
            // Data whose root is not WeldalioSuperTrade is ignored, but only after the list has been
            // cleared and the buttons hidden.
            XmlNode node = doc.SelectSingleNode("WeldalioSuperTrade");
            if (node == null)
                return;
            // "code", "weldalio_market", "name" and "filter" are required. Reading `.Value` on a
            // missing one throws, while the three price attributes below are optional.
            XmlAttribute code_att = node.Attributes["code"];
            this.slider.security = new Security((Market)node.Attributes["weldalio_market"].Value, new Code(code_att.Value));
            XmlAttribute name_att = node.Attributes["name"];
            this.main_textbox.Text = code_att.Value + " " + name_att.Value;
            this.main_textbox.IsEnabled = false;
            this.tb1.Text = node.Attributes["filter"].Value;
            this.tb1.IsEnabled = false;
            this.tb2.IsEnabled = false;
            // The filter text becomes the lower amount limit. If it does not parse, TryParse
            // leaves `limit_start` at 0.
            double.TryParse(this.tb1.Text, out this.limit_start);
            // Both slider bounds and thumbs are pinned to today's 09:30–15:00, so the whole shared
            // session is shown.
            this.slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            this.slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            // A missing price attribute leaves the current value in place. One that is present but
            // does not parse sets the value to 0.
            XmlAttribute attribute = node.Attributes["preclose"];
            if(attribute!=null)
                double.TryParse(attribute.Value, out this._prev_close_price);
            attribute = node.Attributes["uplimit"];
            if (attribute != null)
                double.TryParse(attribute.Value, out this._uplimit_price);
            attribute = node.Attributes["downlimit"];
            if (attribute != null)
                double.TryParse(attribute.Value, out this._lowerlimit_price);
            // The tip label, help button and info icon are added only on the first load, tracked
            // by HuaCodeTipLabel. Later calls don't add them twice.
            if (HuaCodeTipLabel == null)
            {
                panel_bottom_button.Children.Add(about);
                HuaCodeTipLabel = new Label() { Content = "———来自远航版花口令分享", VerticalAlignment = VerticalAlignment.Center };
                panel_bottom_button.Children.Add(HuaCodeTipLabel);
                DockPanel.SetDock(HuaCodeTipLabel, Dock.Right);
                var wordBtn = new Button() { Content = "使用说明", Width = 80, Height = 30, Margin = new Thickness(0, 0, 14, 0) };
                wordBtn.SetBackgroundKey("Brush.HighLight");
                panel_bottom_button.Children.Add(wordBtn);
                DockPanel.SetDock(wordBtn, Dock.Left);
                wordBtn.Click += (sender,e)=> { ShowHelpDialog(); };

                btn_cal.Visibility = Visibility.Collapsed;
                btn_clear.Visibility = Visibility.Collapsed;
                about.Width = 16;
                about.Margin = new Thickness(6, 0, 6, 0);
                about.VerticalAlignment = VerticalAlignment.Center;
                about.ToolTip = "花口令最多为您分享了200条数据，此花口令可能超出了范围，部分数据未显示完整";
                DockPanel.SetDock(about, Dock.Right);
            }
            XmlNode data_node = doc.SelectSingleNode(@"WeldalioSuperTrade/data");
            string count = data_node.Attributes["count"].Value;
            int count_value = 0;
            int.TryParse(count, out count_value);
            // The sharer writes the full shown count but at most 200 items. A count of 200 or more
            // therefore means the list may be cut short, and the info icon with its tooltip is
            // shown. Example: count "350" with 200 items shows the icon, while "150" hides it.
            about.Visibility = count_value >= 200 ? Visibility.Visible : Visibility.Collapsed;
            foreach (XmlNode i in data_node.ChildNodes)
            {
                string trade_value = i.Attributes["trade"].Value;
                string money_value = i.Attributes["moneys"].Value;
                // Each item's "trade" and "moneys" attributes are turned back into a trade record
                // by the parser that matches ToHuaCodeString.
                per_trade_data_struct per_trade = per_trade_data_struct.FromHuaCodeString(trade_value, money_value);
                list_all_trade_data.Add(per_trade);
            }
            // Redraws both the list and the trade map from the rebuilt data. Afterwards the inputs
            // are locked again and the picker is hidden.
            out_put_data(true);
            out_put_trade_map();
            tb1.IsEnabled = false;
            tb2.IsEnabled = false;
            main_textbox.IsEnabled = false;
            picker.Visibility = Visibility.Collapsed;
          
        }
        /// <summary>
        /// Opens the usage guide as a fixed-size modal window, centred on the nearest ancestor
        /// WeldalioWindow.
        /// </summary>
        private void ShowHelpDialog()
        {
            var detail = new Level2BigTradeHelpers();
            WeldalioWindow module_window = new WeldalioWindow(false, false);
            module_window.Content = detail;
            module_window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            module_window.Width = 353;
            module_window.Height = 472;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.ShowInTaskbar = false;
            module_window.Loaded += (sender2, e2) =>
            {
                module_window.SetTitleContent("远航超级资金使用说明");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Hidden;
                module_window.MinimizeButton.Visibility = Visibility.Hidden;
                module_window.ResizeMode = ResizeMode.NoResize;
            };
            module_window.ShowDialog();
        }
        /// <summary>
        /// 花口令格式拼接生成花口令
        /// </summary>
        private void AppendTradeData(XmlDocument xml_doc, XmlElement node)
        {
            // "count" records the full shown count even though the loop stops at 200 items.
            // SetData compares this count to 200 to decide whether to warn about trimmed data.
            node.SetAttribute("count", list_show_data.Count.ToString());
            int i = 0;
            foreach (per_trade_data_struct value in list_show_data)
            {
                XmlElement hua_code_trade_node = xml_doc.CreateElement("item");
                string trade_str = value.ToHuaCodeString();
                hua_code_trade_node.SetAttribute("trade", trade_str);
                List<string> moneys_str_list = new List<string>();
                foreach (data_struct money_value in value.list_money)
                {
                    
                    moneys_str_list.Add(money_value.ToHuaCodeString());
                }
                // The money entries of one trade are joined with "|" into one attribute, so
                // ToHuaCodeString output for a money entry must not contain "|".
                hua_code_trade_node.SetAttribute("moneys", string.Join("|", moneys_str_list));
                node.AppendChild(hua_code_trade_node);

                i++;
                if (i >= 200)
                    return;
            }
        }
        /// <summary>
        /// Recolours an icon whose Source must be a DrawingImage wrapping a DrawingGroup of
        /// GeometryDrawings. Any other shape makes a cast fail.
        /// </summary>
        private void SetImageColorChanged(Image image, string key)
        {
            // The group is cloned because the original may be frozen or shared with other icons.
            // The clone can be changed and is then assigned back.
            DrawingGroup drawing_group = (((image.Source as DrawingImage).Drawing as DrawingGroup).Clone());
            var brush_new = Theme.ResourceAs<Brush>(key);            
            
            // Each child gets the new brush. The Tag ends up holding the previous brush of the
            // last child only.
            foreach (GeometryDrawing c in drawing_group.Children)
            {
                image.Tag = c.Brush;
                c.Brush = brush_new;
            }
            (image.Source as DrawingImage).Drawing = drawing_group;
        }
       
        #endregion



    }
}
