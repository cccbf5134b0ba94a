/*
 * Shows a security's large trades in a grid and can share or open them as a text snapshot. The
 * grid is set up once and keeps itself styled: headers show display names and sort arrows, rows
 * are coloured by trade direction, and scroll position turns auto-follow on or off. A candle reply
 * finds the previous close and price limits for the picked date, then starts the trade detail
 * request. Sharing writes up to 200 shown trades and the price fields as XML and uploads it.
 * SetData reads that XML back into a read-only view. Theme changes repaint the brushes through the
 * weak event callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Media.Animation;
using System.ComponentModel;

using System.ComponentModel.Composition;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;


using System.Xml;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Xaml;

using Weldalio.Sdk.Quotes;

using Weldalio.Sdk.ModuleModel;

using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.UI.Controls;
using Theme = Weldalio.UI.Theme;
using Label = System.Windows.Controls.Label;

namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysis : UserControl, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Reply handler for the candle request. It walks the candles in order and keeps the last
        /// close seen before the selected date. On the selected date that close becomes the
        /// previous close, the price limits are derived from it, and the trade detail request is
        /// sent.
        /// </summary>
        void handle_pre_candle_request(Requestor req, ReplyData data)
        {
            Weldalio.Sdk.Quotes.CandleReplyData real_data = data as Weldalio.Sdk.Quotes.CandleReplyData;
            if (real_data.data.Count > 0)
            {
                double pre_close_price = 0;

                bool is_find_data = false;
                // pre_close_price always holds the close of the candle just before the one being
                // checked. It stays 0 until one close has been read, so a match on the first
                // candle takes the other branch.
                foreach(var d in real_data.data)
                {
                    string str_date_time = d[(Field)Weldalio.Core.QuoteField.date_time].ValueAs<string>();
                    var dict = d;
                    if (dict.ContainsKey((Field)Weldalio.Core.QuoteField.close))
                    {
                        // Candle dates are compared as yyyyMMdd text against the picker date
                        // formatted the same way.
                        string str_sel_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
                        if (str_date_time == str_sel_date)
                        {
                            is_find_data = true;
                            if (pre_close_price > 0)
                            {
                                _prev_close_price = pre_close_price;
                                // Limits are ±10% of the previous close, rounded half up to cents
                                // by adding 0.005 and truncating. For example, 12.34 × 1.10 =
                                // 13.574, plus 0.005 gives 13.579, and truncating ×100 gives
                                // 13.57. For the lower limit, 12.34 × 0.90 = 11.106 becomes 11.11.
                                _uplimit_price = (int)((_prev_close_price * 1.10 + 0.005) * 100) / 100.0;
                                _lowerlimit_price = (int)((_prev_close_price * 0.90 + 0.005) * 100) / 100.0;
                            }
                            else
                            {
                                // Reached when the selected date is the first candle in the reply,
                                // so no earlier close exists. That candle's own close is used
                                // instead.
                                _prev_close_price = dict[(Field)Weldalio.Core.QuoteField.close].ValueAs<double>();
                                _uplimit_price = _prev_close_price;
                            }
                            // The request is built with end_time before start_time, in that
                            // argument order.
                            var trade_detail_req = new Weldalio.Sdk.Quotes.transaction_detail_RequestArgs(_security,
                                end_time, start_time, request_fileds);

                            DataService.Current.Provider.SendRequest(trade_detail_req).RequestReplied(OnHandleReply);
                        }
                        else
                        {
                            pre_close_price = dict[(Field)Weldalio.Core.QuoteField.close].ValueAs<double>();
                        }
                    }
                }
                // No candle matched the selected date. The timeout timer is stopped so it does not
                // fire as well, and the prompt to choose another date is marshalled to the UI
                // thread.
                if (!is_find_data)
                {
                    m_timer_time_out.Stop();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        request_next("该日期暂无交易数据，请重新选择日期");
                    }));
                }
            }
            // The requestor is handed to the shared GC timer instance after every reply, including
            // empty ones and ones with no match.
            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }

        /// <summary>
        /// Theme-change callback. It reapplies every brush that was set in code, because those
        /// brushes do not follow resource changes by themselves. Returning true reports the event
        /// as handled, as the weak event contract expects.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            border_top.BorderBrush = QuickBrushes.ModuleBorder;
            data_grid.BorderBrush = QuickBrushes.ModuleBorder;

            br_total.BorderBrush = QuickBrushes.ModuleBorder;
            br_expand.BorderBrush = QuickBrushes.ModuleBorder;
            rec_rise.Fill = QuickBrushes.DataRise;
            rec_fall.Fill = QuickBrushes.DataFall;
            // Legend rectangles are told apart by their Tag. The buy tag gets the rise brush and
            // any other tag gets the fall brush.
            foreach (var item in list_labei)
            {
                foreach (var it in item.Children)
                {
                    if (it is Rectangle)
                    {
                        if ((it as Rectangle).Tag.ToString() == "主买")
                        {
                            (it as Rectangle).Fill = QuickBrushes.DataRise;
                        }
                        else
                        {
                            (it as Rectangle).Fill = QuickBrushes.DataFall;
                        }
                    }
                }
            }

            // shared_image exists only after CreateSharedButton has run.
            if (shared_image != null)
            {
                SetImageColorChanged(shared_image, "Brush.Text");
            }
            return true;
        }

        /// <summary>
        /// Returns the view to its unfiltered state: the time filter is off, the slider spans its
        /// full range, all three menu options are on, and auto-follow is on. Scroll watching stays
        /// off until it is enabled elsewhere.
        /// </summary>
        public void reset_state()
        {
            _is_filter_time = false;
            slider.is_filter = false;
            btn_reset_push.IsEnabled = false;
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            slider.left_value = slider.left_value_min;
            slider.right_value = slider.right_value_max;
            slider.left_value_min = slider.left_value_min;
            slider.right_value_max = slider.right_value_max;
            slider.reset();

            check_menu_instance.get_instance().Option_DaBan = true;
            check_menu_instance.get_instance().Option_Sell = true;
            check_menu_instance.get_instance().Option_Buy = true;
            // Setting ItemsSource to null before assigning list_data again makes the grid rebuild
            // its rows even though the list instance is the same.
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = list_data;
            change_menu_title_name();
            // Holds 21 buckets, indices 0 to 20. The array is recreated empty before
            // out_put_trade_map redraws the classification from it.
            list_every_trade = new every_trade_struct[21]; //00 -> 20
            out_put_trade_map();
        }

        public Security security
        {
            get { return _security; }
            set
            {
                // The security can only change while the control is hidden. Assignments made while
                // it is visible are silently dropped.
                if (IsVisible == true)
                    return;

                // Shown trades belong to the old security, so they are cleared before the new one
                // is set on the title, the slider and the chart.
                list_show_data.Clear();
                tb_security.Text = value.ToString();
                _security = value;
                slider.security = value;
                if (m_chart != null)
                    (m_chart as ISecuritySettable).Security = value;
            }
        }

        /// <summary>
        /// Wires up all of the grid's event handlers. Call it once, because every call adds the
        /// handlers again.
        /// </summary>
        void InitGrid()
        {
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;

            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                string header = e.PropertyName;
                // The header text comes from the property's DisplayAttribute name when one is
                // present. Otherwise the raw property name is used.
                var propertyInfo = (e.PropertyDescriptor as PropertyDescriptor)
                    .ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);

                if (propertyInfo != null)
                {
                    var displayAttr = propertyInfo.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (displayAttr != null)
                    {
                        header = displayAttr.Name;
                    }
                }

                var grid_header = new DataGridColumnHeader()
                {
                    Content = header,
                };

                grid_header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);

                if (Bratenor.Current.is_enable_blur)
                {
                    grid_header.SetResourceReference(DataGridColumnHeader.BackgroundProperty,
                        "Brush.NotificationCenterWin10");
                }


                // The header is a DataGridColumnHeader object rather than a string. The Sorting
                // handler below depends on this to read and rewrite its Content.
                e.Column.Header = grid_header;

                if (e.PropertyName == "info")
                    BindTemplateColumnWithCount(e);
            };

            // Fixed widths for the first five generated columns. Five or more public properties on
            // the row type are needed, or this indexing throws.
            data_grid.AutoGeneratedColumns += (sender, e) =>
            {
                data_grid.Columns[0].Width = 152;
                data_grid.Columns[1].Width = 82;
                data_grid.Columns[2].Width = 97;
                data_grid.Columns[3].Width = 72;
                data_grid.Columns[4].Width = 185;
            };

            // The column sorted last, shared by the Sorting handler so it can remove that column's
            // arrow on the next sort.
            DataGridColumn last_column = null;

            // A press on a cell's text or content presenter is marked handled so the grid's own
            // mouse handling, such as row selection, does not run on it. Presses anywhere else
            // pass through.
            data_grid.PreviewMouseDown += (sender, e) =>
            {
                if (e.OriginalSource is TextBlock)
                {
                    TextBlock txt = e.OriginalSource as TextBlock;
                    if (txt.DataContext is BigTradeTableClass || txt.BindingGroup != null)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (e.OriginalSource is Border)
                {
                    var child = (e.OriginalSource as Border).Child;
                    if (child is ContentPresenter)
                    {
                        if ((child as ContentPresenter).DataContext is BigTradeTableClass ||
                    (child as ContentPresenter).BindingGroup != null)
                        {
                            e.Handled = true;
                            return;
                        }
                    }
                }
                e.Handled = false;
            };

            data_grid.Sorting += (sender, e) =>
            {
                // The arrow is first stripped from the previous column. When the same column is
                // sorted again, this removes its old arrow before a new one is added.
                if (last_column != null)
                {
                    if (last_column.Header is DataGridColumnHeader)
                    {
                        string last_original_head = (last_column.Header as DataGridColumnHeader).Content.ToString();
                        last_original_head = last_original_head.Replace("↑", "");
                        last_original_head = last_original_head.Replace("↓", "");
                        (last_column.Header as DataGridColumnHeader).Content = last_original_head;
                    }
                }

                last_column = e.Column;
                if(last_column.Header is DataGridColumnHeader)
                {
                    object ct = (last_column.Header as DataGridColumnHeader).Content;
                    string direction = "↑";
                    // The direction read here is the one before the grid flips it. Ascending
                    // becomes descending, shown as ↓, and none or descending becomes ascending,
                    // shown as ↑.
                    if(last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        direction = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = ct.ToString() + direction;
                }
                // Clearing the selection stops a row that moved during the sort from staying
                // highlighted.
                data_grid.SelectedIndex = -1;
            };

            // The display menu is built only once, even when InitGrid runs again.
            if (DisplayMenu == null)
            {
                DisplayMenu = MakeDisplayMenu();
                change_menu_title_name();
            }

            data_grid.Loaded += (s1, e1) =>
            {
                if (Bratenor.Current.is_enable_blur)
                {
                    data_grid.Background = System.Windows.Media.Brushes.Transparent;
                }
                // The grid's scroll viewer is a template part. It is fetched by calling the
                // non-public GetTemplateChild through reflection, which only works once the
                // template has been applied in Loaded.
                var sv = typeof(DataGrid).GetMethod("GetTemplateChild",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(data_grid, new object[] { "DG_ScrollViewer" })
                    as ScrollViewer;
                if (sv != null)
                {
                    // Turns auto-follow on or off from user scrolling. Scrolling up away from the
                    // end turns it off, and scrolling down to the end turns it back on. Offsets
                    // are compared with row counts: with 100 rows, a viewport of 20 and an offset
                    // of 80, 80 + 20 >= 100 counts as at the end.
                    sv.ScrollChanged += (sender, e) =>
                    {
                        if (_is_watch_scroll_change == false)
                            return;
                        if (_is_to_end_when_push == true)
                        {
                            if (e.VerticalChange < 0)
                            {
                                //滚动到了非头部
                                if (data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight <= data_grid.Items.Count)
                                {
                                    _is_to_end_when_push = false;
                                }
                            }
                        }
                        else
                        {
                            if (e.VerticalChange > 0)
                            {
                                if (data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight >= data_grid.Items.Count)
                                {
                                    _is_to_end_when_push = true;
                                }
                            }
                        }
                    };
                }
            };

            // Rows are recycled under virtualization, so LoadingRow runs for every row shown. Both
            // branches assign Foreground so a reused row never keeps its old colour.
            data_grid.LoadingRow += (sender, e) =>
            {
                DataGridRow dr = e.Row;
                BigTradeTableClass bt = dr.DataContext as BigTradeTableClass;
                if (bt == null)
                    return;

                // A row whose direction text contains the active-sell marker gets the fall colour.
                // Any other row gets the rise colour.
                if (bt.fang_xiang.IndexOf("主动卖出") >= 0)
                {
                    dr.Foreground = QuickBrushes.DataFall;
                }
                else
                {
                    dr.Foreground = QuickBrushes.DataRise;
                }

                if (Bratenor.Current.is_enable_blur)
                {
                    dr.Background = System.Windows.Media.Brushes.Transparent;
                }
            };
        }

        /// <summary>
        /// Depth-first search of the visual tree. Each child is checked before its descendants, and
        /// the first match of type T is returned, or null if there is none.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);

            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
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

        //创建分享按钮
        FrameworkElement CreateSharedButton()
        {
            // Builds the share button, a dock panel holding a label and an icon. Hover swaps both
            // to the highlight brush, and the click runs the whole share flow.
            Label download = new Label() { Content = "分享给朋友" };

            //取得图片
            shared_image = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.Sharing");
            DockPanel shared_button = new DockPanel()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom
            };
            SetImageColorChanged(shared_image, "Brush.Text");
            shared_button.MouseLeave += (s, e) =>
            {
                download.SetForegroundKey("Brush.Text");
                SetImageColorChanged(shared_image, "Brush.Text");
            };
            shared_button.MouseEnter += (s, e) =>
            {
                download.SetForegroundKey("Brush.ExtraHighLight");
                SetImageColorChanged(shared_image, "Brush.ExtraHighLight");
            };

            shared_image.Height = 16;
            shared_image.Margin = new Thickness(3);

            shared_button.AddChild(shared_image, Dock.Right);
            shared_button.AddChild(download, Dock.Right);
            shared_button.Margin = new Thickness(6);
            DockPanel.SetDock(shared_button, Dock.Right);

            shared_button.MouseLeftButtonDown += (sender, e) =>
            {
                // With nothing shown there is nothing to share, so a short tip popup appears
                // instead.
                if (list_show_data.Count <= 0)
                {
                    ShowWaitingDialog();
                    return;
                }

                // Two actions are sent before the snapshot is built: one through Bratenor and one
                // through WeldalioBratenor, tagged with the share keywords.
                Bratenor.Current.SendAction("", "", "花口令.超级资金分享", Bratenor.input_mode_type.HuaCode, "");

                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Invalid,
                    BratenorBurying.Burying, new string[] { "分享", "超级资金" });
                var doc_str = CreateHuaCodeSharedContent();

                var guid = HuaCodeManager.instance.CreateGUid();

                // The upload reports failure as -1. In that case the error dialog is shown and no
                // share window opens.
                if (HuaCodeManager.instance.UploadHuaCodeText(guid, "BigTradeAnlysis", doc_str) == -1)
                {
                    ShowNetErrorDialog();
                    return;
                }
                // The share window title is built from the trimmed security name.
                string last_title = string.Format("【{0}】今日盘中超级资金", security_name.Trim());
                Weldalio.Sdk.Controls.HuaCodeCopySharedControl hc = new Weldalio.Sdk.Controls.HuaCodeCopySharedControl(
                    Weldalio.Sdk.HuaCodeManager.instance.CreateHuaCodeWithTitile(
                        guid, last_title));

                Weldalio.UI.Controls.WeldalioWindow win = new Weldalio.UI.Controls.WeldalioWindow(false, false)
                {
                    Height = 200,
                    Width = 345,
                    Owner = parent_window,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Content = hc,
                    BorderThickness = new Thickness(1.0)
                };

                win.EnableEscapeQuit();
                win.Loaded += (sender1, e1) =>
                {
                    (sender1 as Weldalio.UI.Controls.WeldalioWindow).SetTitleContent("花口令");
                    Weldalio.UI.Controls.WeldalioWindow win1 = sender1 as Weldalio.UI.Controls.WeldalioWindow;
                    win1.MaximizeButton.Visibility = Visibility.Collapsed;
                    win1.MinimizeButton.Visibility = Visibility.Collapsed;
                    win1.ResizeMode = ResizeMode.NoResize;
                };
                // When the modal share window closes, its owner is reactivated if that owner is a
                // WeldalioWindow.
                win.Closing += (sender1, e1) =>
                {
                    Weldalio.UI.Controls.WeldalioWindow owner = (sender1 as Weldalio.UI.Controls.WeldalioWindow).Owner as Weldalio.UI.Controls.WeldalioWindow;
                    if (owner != null)
                        owner.Activate();
                };

                win.ShowDialog();
            };
            return shared_button;
        }

        //分享错误后，显示
        void ShowNetErrorDialog()
        {
            // Only the right button is kept visible, so the dialog works as a single-button
            // notice.
            var message = new Weldalio.Sdk.NotifyBox()
            {
                Mode = Weldalio.Sdk.NotifyType.OkButton,
                MessageContent = { Text = "访问服务器异常，请检查您的网络状况，或稍后重试！", Width = 280 },
                MessageTitle = { Content = "花口令分享失败", HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center },
            };
            message.MessageTitle.SetForegroundKey("Brush.Text");
            message.LeftButton.Visibility = Visibility.Collapsed;
            message.RightButton.Content = "知道了";
            message.ImageLabel.Visibility = Visibility.Collapsed;

            var win = message.MakeNotifyWindow(message, 322, 170, WindowStartupLocation.CenterScreen,
                Window.GetWindow(this), "提示");

            if (win.ShowDialog() == true)
            {
                win.Close();
            }
        }

        /// <summary>
        /// Shows a transient tip centred on this control. The popup, its text block and the timer
        /// handlers are created only on the first call and reused after that.
        /// </summary>
        void ShowWaitingDialog()
        {
            if (m_popup == null)
            {
                m_popup = new System.Windows.Controls.Primitives.Popup();
                Label lbl = new Label() { Padding = new Thickness(5, 2, 5, 2) };
                Border bd = new Border();
                bd.CornerRadius = new CornerRadius(3);
                bd.Child = lbl;
                bd.SetResourceReference(Border.BackgroundProperty, "Brush.Border");
                m_popup.Child = bd;
                m_tip_text_block = new TextBlock();
                lbl.Content = m_tip_text_block;
                lbl.Width = double.NaN;
                lbl.MaxWidth = 450;
                lbl.Height = 40;
                m_tip_text_block.SetForegroundKey("Brush.TextHighlight");
                m_tip_text_block.SetFontSizeKey("FontSize.Biggest");
                lbl.HorizontalContentAlignment = HorizontalAlignment.Center;
                lbl.VerticalContentAlignment = VerticalAlignment.Center;

                m_popup.Focusable = true;
                m_popup.Width = double.NaN;
                m_popup.Height = 42;
                m_popup.AllowsTransparency = true;
                m_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                m_popup.StaysOpen = true;
                m_popup.IsOpen = false;
                m_popup.PlacementTarget = this;

                // The timer starts each time the popup opens and closes it after 2 seconds. Tick
                // stops the timer so it fires only once per opening.
                m_popup.Opened += (sender, e) =>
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

            // The text is set after IsOpen, and the popup shows it in its current layout.
            m_tip_text_block.Text = "请创建内容后再分享";
        }

        //生成分享时的花口令内容
        string CreateHuaCodeSharedContent()
        {
            // The snapshot is an XML document. The root holds the security, the filter text and
            // the three prices to two decimals, and a data child holds the trade items.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            XmlDeclaration xml_dec = doc.CreateXmlDeclaration("1.0", "utf-8", "");
            doc.AppendChild(xml_dec);

            // The root element is named by Function. SetData only accepts a root named
            // "WeldalioSuperTrade", so the two names must match for a snapshot to open.
            System.Xml.XmlElement root_node = doc.CreateElement(Function);
            doc.AppendChild(root_node);

            root_node.SetAttribute("weldalio_market", this._security.Market.ToString());
            root_node.SetAttribute("code", this._security.Code.ToString());
            root_node.SetAttribute("name", this.security_name);
            root_node.SetAttribute("filter", tb1.Text);
            // Prices are written as F2 text, so SetData reads back at most two decimals.
            root_node.SetAttribute("preclose", _prev_close_price.ToString("F2"));
            root_node.SetAttribute("uplimit", _uplimit_price.ToString("F2"));
            root_node.SetAttribute("downlimit", _lowerlimit_price.ToString("F2"));
            System.Xml.XmlElement data_element = doc.CreateElement("data");
            AppendTradeData(doc, data_element);

            root_node.AppendChild(data_element);

            return doc.InnerXml;
        }
        //设置花口令数据
        public void SetData(Weldalio.Context.Misc.HuaCodeHead head, string Data)
        {
            // Loads a shared snapshot as a fixed view. The previous data is cleared first, and
            // editing and resharing are turned off.
            list_all_trade_data.Clear();

            if (!Bratenor.Current.is_enable_blur)
            {
                this.SetResourceReference(BackgroundProperty, "Brush.Window");
            }
            // A snapshot that was opened cannot be shared again, so the share button is hidden.
            shared_button.Visibility = Visibility.Collapsed;

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, LoadXml resolves no external DTDs or entities referenced by the
            // text.
            doc.XmlResolver = null;
            doc.LoadXml(Data);

            System.Xml.XmlNode node = doc.SelectSingleNode("WeldalioSuperTrade");
            // If the root is missing, the method returns with the list already cleared and no
            // trades loaded.
            if (node == null)
            {
                return;
            }
            //证券标题替换
            var code_attr = node.Attributes["code"];
            // The weldalio_market attribute must hold a numeric enum value. market.ToString() on the
            // sending side has to produce text that this cast accepts.
            slider.security = new Security((Market)(node.Attributes["weldalio_market"].Value),
                new Code(code_attr.Value));

            var name_attr = node.Attributes["name"];

            main_textbox.Text = code_attr.Value + " " + name_attr.Value;
            main_textbox.IsEnabled = false;

            //过滤条件替换
            tb1.Text = node.Attributes["filter"].Value;

            tb1.IsEnabled = false;
            // The filter threshold is parsed from the snapshot's text. If the text does not parse,
            // TryParse sets limit to 0.
            double.TryParse(tb1.Text, out limit);
            // The slider is fixed to today's trading session, 9:30 to 15:00, whatever the
            // snapshot's date.
            slider.left_value = new DateTime(
                DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value = new DateTime(
                DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

            slider.left_value_min = new DateTime(
                DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(
                DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

            // Each price attribute is optional. A missing one keeps the current field value, while
            // one that is present but unparsable sets the field to 0.
            var xml_attr = node.Attributes["preclose"];
            if (xml_attr != null)
                double.TryParse(xml_attr.Value, out _prev_close_price);
            xml_attr = node.Attributes["uplimit"];
            if (xml_attr != null)
                double.TryParse(xml_attr.Value, out _uplimit_price);
            xml_attr = node.Attributes["downlimit"];
            if (xml_attr != null)
                double.TryParse(xml_attr.Value, out _lowerlimit_price);

            // HuaCodeTipLabel doubles as a flag, so the extra bottom-bar controls are added only
            // on the first snapshot load.
            if (HuaCodeTipLabel == null)
            {
                panel_bottom_button.Children.Add(about);
                //提示标签
                HuaCodeTipLabel = new Label()
                {
                    Content = "———来自远航版花口令分享",
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                panel_bottom_button.Children.Add(HuaCodeTipLabel);
                DockPanel.SetDock(HuaCodeTipLabel, Dock.Right);
                //使用说明
                Button ShouMing = new Button()
                {
                    Content = "使用说明",
                    Width = 80,
                    Height = 30,
                    Margin = new Thickness(0, 0, 14, 0)
                };
                ShouMing.SetResourceReference(BackgroundProperty, "Brush.HighLight");
                panel_bottom_button.Children.Add(ShouMing);
                DockPanel.SetDock(ShouMing, Dock.Left);

                ShouMing.Click += (sender, e) =>
                {
                    ShowHelpDialog();
                };

                // The calculate and clear buttons are hidden because the snapshot data is fixed.
                btn_cal.Visibility = Visibility.Collapsed;
                btn_clear.Visibility = Visibility.Collapsed;

                about.Width = 16;
                about.Margin = new Thickness(6, 0, 6, 0);
                about.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                about.ToolTip = "花口令最多为您分享了200条数据，此花口令可能超出了范围，部分数据未显示完整";
                //About
                DockPanel.SetDock(about, Dock.Right);
            }
            //x.WeldalioSuperTrade.data
            var data_node = doc.SelectSingleNode("WeldalioSuperTrade/data");

            // count is the sender's full shown-list size, while at most 200 items were written. A
            // value of 200 or more therefore shows the truncation hint.
            string str_count = data_node.Attributes["count"].Value;
            int count = 0;
            int.TryParse(str_count, out count);
            about.Visibility = count >= 200 ? Visibility.Visible : Visibility.Collapsed;

            foreach (System.Xml.XmlNode iter in data_node.ChildNodes)
            {
                // Each item needs both trade and moneys attributes. per_trade_data_struct rebuilds
                // one trade from them.
                var trade_str = iter.Attributes["trade"].Value;
                var moneys_str = iter.Attributes["moneys"].Value;

                var s = per_trade_data_struct.FromHuaCodeString(trade_str, moneys_str);

                //数据添加到全部数据列表
                list_all_trade_data.Add(s);
            }

            //静态数据，输出令其调整当前数据
            out_put_data(true);
            //输出分类数据(必须)
            out_put_trade_map();

            //静态花口令，筛选条件和证券不允许修改
            tb1.IsEnabled = false;
            main_textbox.IsEnabled = false;
            picker.Visibility = Visibility.Collapsed;
        }

        void ShowHelpDialog()
        {
            var control = new Weldalio.CompositeControl.Level2BigTradeHelpers();
            var module_window = new Weldalio.UI.Controls.WeldalioWindow(false, false)
            {
                Content = control,
                Owner = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<Weldalio.UI.Controls.WeldalioWindow>(this),
                Width = 353,
                Height = 472,
                WindowStartupLocation = WindowStartupLocation.CenterOwner

            };

            module_window.Focus();
            module_window.ResizeMode = ResizeMode.NoResize;
            module_window.ShowInTaskbar = false;
            module_window.Loaded += (sender2, e2) =>
            {
                module_window.SetTitleContent("远航超级资金使用说明");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                module_window.ResizeMode = ResizeMode.NoResize;
            };
            module_window.ShowDialog();
        }

        /// <summary>
        /// Writes the full shown count as an attribute, then one item per shown trade, stopping
        /// after the first 200. Each item's money entries are joined with a pipe character.
        /// </summary>
        void AppendTradeData(XmlDocument xml_doc, XmlElement node)
        {
            node.SetAttribute("count", list_show_data.Count.ToString());

            int i = 0;
            foreach (var s in list_show_data)
            {
                XmlElement d = xml_doc.CreateElement("item");
                string trade_str = s.ToHuaCodeString();
                d.SetAttribute("trade", trade_str);

                List<string> list_string = new List<string>();
                foreach (var it in s.list_money)
                {
                    list_string.Add(it.ToHuaCodeString());
                }

                d.SetAttribute("moneys", string.Join("|", list_string));
                node.AppendChild(d);

                ++i;

                // Caps the snapshot at 200 items. SetData compares against the same number.
                if (i >= 200)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Recolours a vector icon by cloning its drawing group, so the original drawing is not
        /// changed, then giving every geometry child the brush for key. Every child must be a
        /// GeometryDrawing, or the foreach cast throws.
        /// </summary>
        void SetImageColorChanged(System.Windows.Controls.Image image, string key)
        {
            var drawing = ((image.Source as System.Windows.Media.DrawingImage)
                                   .Drawing as System.Windows.Media.DrawingGroup).Clone();
            var new_brush = Theme.ResourceAs<System.Windows.Media.Brush>(key);

            foreach (System.Windows.Media.GeometryDrawing child in drawing.Children)
            {
                // After the loop, Tag holds only the last child's previous brush.
                image.Tag = child.Brush;
                child.Brush = new_brush;
            }

            (image.Source as System.Windows.Media.DrawingImage).Drawing = drawing;
        }
    }
}
