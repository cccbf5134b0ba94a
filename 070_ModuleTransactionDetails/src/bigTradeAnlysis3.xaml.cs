/*
 * Shows large trades for one security in a data grid, with a time-range slider, summary text boxes
 * and a share button, and can reload a shared snapshot in a read-only view. Sharing serializes at
 * most 200 entries of list_show_data to XML, uploads the text through HuaCodeManager and shows the
 * resulting code in a modal window. SetData parses that same XML back into list_all_trade_data and
 * then calls out_put_data and out_put_trade_map. Theme changes arrive through ReceiveWeakEvent,
 * which repaints borders, legend rectangles and the share icon. The scroll flags
 * _is_watch_scroll_change and _is_to_end_when_push are set by reset_state and the grid's
 * ScrollChanged handler.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Reflection.Emit;
using System.ComponentModel.DataAnnotations;
using System.Security.Principal;
using Module.TransactionDetails;
using Weldalio.UI.Controls;
using Weldalio.Core;
using HuaCodeHead = Weldalio.Context.Misc.HuaCodeHead;


using Theme = Weldalio.UI.Theme;
using Label = System.Windows.Controls.Label;
using NotifyType = Weldalio.Sdk.NotifyType;
using Level2BigTradeHelpers = Weldalio.CompositeControl.Level2BigTradeHelpers;
namespace Module.TransactionDetails 
{
    [ColorBrushSetting(
       new string[] { "ModuleBorder", "ModuleBorder", "ModuleBorder", "ModuleBorder", "DataRise", "DataFall" },
       new string[] { "Brush.ModuleBorder","Brush.ModuleBorder","Brush.ModuleBorder","Brush.ModuleBorder","Brush.Rise","Brush.Fall"}
        )]
    public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
    {
        // Called for theme-change events, because CreateSharedButton registers this control with
        // ThemeColorEventMananger. It reapplies the current QuickBrushes to borders and legend
        // shapes and always returns true.
        bool IWeakEventListener.ReceiveWeakEvent(System.Type managerType, Object source, EventArgs e)
        {
            border_top.BorderBrush = QuickBrushes.ModuleBorder;
            data_grid.BorderBrush = QuickBrushes.ModuleBorder;
            br_total.BorderBrush = QuickBrushes.ModuleBorder;
            br_expand.BorderBrush = QuickBrushes.ModuleBorder;
            rec_rise.Fill = QuickBrushes.DataRise;
            rec_fall.Fill = QuickBrushes.DataFall;
            // Every Rectangle inside these legend panels needs a non-null Tag, because
            // Tag.ToString() is called on it. A Tag equal to the fixed label gets the rise brush,
            // and any other Tag gets the fall brush.
            foreach (DockPanel dock in list_labei)
            {
                foreach (Object o in dock.Children)
                {
                    if (o is Rectangle)
                    {
                        if ((o as Rectangle).Tag.ToString() == "主买")
                        {
                            (o as Rectangle).Fill = QuickBrushes.DataRise;
                        }
                        else
                        {
                            (o as Rectangle).Fill = QuickBrushes.DataFall;
                        }
                    }
                }
            }
            // shared_image stays null until CreateSharedButton has run, so the icon is recoloured
            // only once it exists.
            if (shared_image != null)
            {
                SetImageColorChanged(shared_image, "Brush.Text");
            }

            return true;
        }

        // Returns the time filter, slider, scroll-follow flags, summary boxes and menu options to
        // their starting state, then rebinds the grid.
        public void reset_state()
        {
            _is_filter_time = false;
            slider.is_filter = false;
            btn_reset_push.IsEnabled = false;
            // Turns auto-follow back on and stops the ScrollChanged handler from reacting, so
            // resetting the view is not read as the user scrolling.
            _is_to_end_when_push = true;
            _is_watch_scroll_change = false;
            // Moves both slider handles out to the limits of the allowed range before
            // slider.reset() runs.
            slider.left_value = slider.left_value_min;
            slider.right_value = slider.right_value_max;
            slider.left_value_min = slider.left_value_min;
            slider.right_value_max = slider.right_value_max;
            slider.reset();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";

            // All three menu options are switched back on, and the menu title is refreshed once
            // the grid has been rebound.
            check_menu_instance.get_instance().Option_DaBan = true;
            check_menu_instance.get_instance().Option_Sell = true;
            check_menu_instance.get_instance().Option_Buy = true;

            // Clearing ItemsSource before setting it back makes the grid rebuild its rows from
            // list_data. Assigning the same instance directly would not count as a property
            // change.
            data_grid.ItemsSource = null;
            data_grid.ItemsSource = list_data;
            change_menu_title_name();

            // A new 21-element array replaces the old one before out_put_trade_map is called.
            list_every_trade = new every_trade_struct[21];
            out_put_trade_map();
        }
        // The setter only takes effect while the control is not visible; assignments made while it
        // is shown are ignored. When it does apply, it clears list_show_data and passes the
        // security on to the label, the slider and the chart, if there is one.
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if(!IsVisible)
                {
                    list_show_data.Clear();
                    tb_security.Text = value.ToString();
                    _security = value;
                    slider.security = value;
                    if (m_chart != null)
                    {
                        (m_chart as ISecuritySettable).Security = value;
                    }
                }
            }
        }
        // Binds the grid to list_data and adds its handlers. The local last_column is captured by
        // the Sorting handler and keeps its value from one sort to the next.
        private void InitGrid()
        {
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;

            // Each generated column is replaced with a DataGridTextColumn bound to the same
            // property. The header text comes from the property's DisplayAttribute.Name when it
            // has one, and from the property name otherwise.
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                string name = e.PropertyName;
                PropertyInfo p = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
                if (p != null)
                {
                    DisplayAttribute km = p.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (km != null)
                    {
                        name = km.Name;
                    }
                }

                DataGridColumnHeader header = new DataGridColumnHeader() { Content = name };
                // The money and ave columns are right-aligned in both the header and the cells;
                // every other column is left-aligned.
                if (e.PropertyName == "money" || e.PropertyName == "ave")
                    header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                else
                    header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                if (Bratenor.Current.is_enable_blur)
                {
                    header.SetBackgroundKey("Brush.NotificationCenterWin10");
                }
                header.SetValue(DataGridColumnHeader.PaddingProperty, new Thickness(10, 0, 10, 0));
                e.Column.Header = header;

                DataGridTextColumn column = new DataGridTextColumn() { Header = header };

                Theme.MakeCellStyleCopy();

                Style style = new Style(typeof(TextBlock));
                if (e.PropertyName == "money" || e.PropertyName == "ave")
                {
                    style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                }
                else
                {
                    style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                }
                column.ElementStyle = style;
                // Adding a setter after ElementStyle is assigned still works, because a Style is
                // only sealed when it is first applied to a cell.
                style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0)));
                Binding binding = new Binding(e.PropertyName);
                column.Binding = binding;
                e.Column = column;

                // The info column goes on to BindTemplateColumnWithCount, which receives the event
                // after e.Column has already been replaced above.
                if (e.PropertyName == "info")
                    BindTemplateColumnWithCount(e);
            };

            // Widths are set by index on the first five columns, so the bound row type must
            // produce at least five columns or this throws.
            data_grid.AutoGeneratedColumns += (sender, e) =>
            {
                data_grid.Columns[0].Width = 94.0;
                data_grid.Columns[1].Width = 90.0;
                data_grid.Columns[2].Width = 115.0;
                data_grid.Columns[3].Width = 95.0;
                data_grid.Columns[4].Width = 180.0;
            };

            DataGridColumn last_column = null;

            // Clicks on cell text or presenters that belong to a BigTradeTableClass row, or that
            // carry a BindingGroup, are marked handled in the preview phase, so the grid's own
            // mouse handling never sees them. Clicks on anything else pass through.
            data_grid.PreviewMouseDown += (sender, e) =>
            {
                if (e.OriginalSource is TextBlock)
                {
                    TextBlock block = e.OriginalSource as TextBlock;
                    if (block.DataContext is BigTradeTableClass || block.BindingGroup != null)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else if (e.OriginalSource is Border)
                {
                    UIElement element = (e.OriginalSource as Border).Child;
                    if (element is ContentPresenter)
                    {
                        if ((element as ContentPresenter).DataContext is BigTradeTableClass || (element as ContentPresenter).BindingGroup != null)
                        {
                            e.Handled = true;
                        }
                        else
                        {
                            e.Handled = false;
                        }
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    e.Handled = false;
                }
            };

            // Moves the arrow marker to the header of the column being sorted. The previous header
            // loses its arrow, so at most one header shows one.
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
                    object o = (last_column.Header as DataGridColumnHeader).Content;
                    string addstr = "↑";
                    // Sorting is raised before the grid changes SortDirection, so this reads the
                    // old direction. On a first click the direction is null, so "↑" is added; on a
                    // second click it is Ascending, so "↓" is added as the sort flips.
                    if (last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        addstr = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = o.ToString() + addstr;
                }

                // Clears the selection, because the selected row may move to a different position
                // after the sort.
                data_grid.SelectedIndex = -1;
            };

            // The display menu is built once and kept for later InitGrid calls.
            if (DisplayMenu == null)
            {
                DisplayMenu = MakeDisplayMenu();
                change_menu_title_name();
            }

            data_grid.Loaded += (s1, e1) =>
              {
                  if (Bratenor.Current.is_enable_blur)
                  {
                      data_grid.Background = Brushes.Transparent;
                  }
                  else
                  {
                      data_grid.SetBackgroundKey("Brush.Module");
                      br_total.SetBackgroundKey("Brush.Module");
                      br_expand.SetBackgroundKey("Brush.Module");
                  }

                  // The DataGrid's template ScrollViewer is looked up through the non-public
                  // GetTemplateChild by its part name. If the template has no such part, the
                  // scroll-follow logic is simply not connected.
                  ScrollViewer sv = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                  if (sv != null)
                  {
                      // Decides whether new rows should keep the view pinned to the bottom. The
                      // comparisons treat offsets as row counts, matching item-based scrolling.
                      sv.ScrollChanged += (sender, e) =>
                      {
                          if (!_is_watch_scroll_change)
                          {
                              return;
                          }

                          if (_is_to_end_when_push)
                          {
                              // Scrolling up while following turns following off. For example,
                              // with 100 rows, a viewport of 20 and an offset of 70, 70 + 20 = 90
                              // ≤ 100, so following stops.
                              if (e.VerticalChange < 0 && data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight <= data_grid.Items.Count)
                              {
                                  _is_to_end_when_push = false;
                              }
                          }
                          else
                          {
                              // Scrolling down until the viewport reaches the last row turns
                              // following back on. For example, an offset of 80 with a viewport of
                              // 20 gives 100 ≥ 100.
                              if (e.VerticalChange > 0 && data_grid.Items.Count > e.ViewportHeight && e.VerticalOffset + e.ViewportHeight >= data_grid.Items.Count)
                              {
                                  _is_to_end_when_push = true;
                              }
                          }
                      };
                  }
              };

            // Colours each row as it is loaded. Rows are recycled under virtualization, so the
            // colour has to be set again every time a row is loaded rather than only once.
            data_grid.LoadingRow += (sender, e) =>
            {
                DataGridRow row = e.Row;
                BigTradeTableClass data = row.DataContext as BigTradeTableClass;
                if (data == null)
                {
                    return;
                }

                // A fang_xiang that contains either of the two fixed substrings gets the fall
                // brush; every other direction gets the rise brush.
                if (data.fang_xiang.IndexOf("主动卖出") >= 0 || data.fang_xiang.IndexOf("被动卖出") >= 0)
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
        // Depth-first search that returns the first descendant of type T. Child i and its whole
        // subtree are searched before child i + 1. Returns null when there is no match.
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
        // Builds the share button: a dock panel holding a label and an icon, with hover
        // recolouring. It also registers this control for theme events, once for each call to this
        // method.
        private FrameworkElement CreateSharedButton()
        {
            Label download = new Label();
            download.Content = "分享";
            shared_image = new WeldalioIconConst("DrawingGroup.Sharing");
            DockPanel panel = new DockPanel();
            panel.VerticalAlignment = VerticalAlignment.Bottom;
            Weldalio.Sdk.ThemeColorEventMananger.AddListener(Theme.current, this);

            SetImageColorChanged(shared_image, "Brush.Text");

            panel.MouseLeave += (s, e) =>
            {
                download.SetResourceReference(Label.ForegroundProperty, "Brush.Text");
                SetImageColorChanged(shared_image, "Brush.Text");
            };

            panel.MouseEnter += (s, e) =>
            {
                download.SetResourceReference(Label.ForegroundProperty, "Brush.ExtraHighLight");
                SetImageColorChanged(shared_image, "Brush.ExtraHighLight");
            };

            shared_image.Height = 14;
            shared_image.Margin = new Thickness(0, 3, 0, 0);
            // In a DockPanel the first right-docked child takes the right edge, so the label sits
            // on the far right with the icon to its left.
            panel.AddChild(download, Dock.Right);
            panel.AddChild(shared_image, Dock.Right);
            DockPanel.SetDock(panel, Dock.Right);

            panel.MouseLeftButtonDown += (sender, e) =>
              {
                  // With no shown data, a temporary tip appears instead of an upload.
                  if (list_show_data.Count <= 0)
                  {
                      ShowWaitingDialog();
                      return;
                  }

                  Bratenor.Current.SendAction("", "", "花口令.超级资金分享", Bratenor.input_mode_type.click, "");
                  WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MousePad, BratenorUserInput.MouseLeft, BratenorBurying.Statistics, "分享", "超级资金");
                  string content = CreateHuaCodeSharedContent();
                  string guid = HuaCodeManager.instance.CreateGUid();
                  // The upload uses a fresh GUID. A return value of -1 is treated as a network
                  // failure and ends the click with an error dialog.
                  int ret = HuaCodeManager.instance.UploadHuaCodeText(guid, "BigTradeAnlysis", content);
                  if (ret == -1)
                  {
                      ShowNetErrorDialog();
                      return;
                  }
                  // The title puts the trimmed security_name inside the bracket characters of the
                  // format string.
                  string huacode_title = String.Format("【{0}】今日盘中超级资金", security_name.Trim());
                  HuaCodeCopySharedControl shared_control = new HuaCodeCopySharedControl(HuaCodeManager.instance.CreateHuaCodeWithTitile(guid, huacode_title));

                  WeldalioWindow shared_window = new WeldalioWindow(false, false)
                  {
                      Height = 200,
                      Width = 345,
                      Owner = parent_window,
                      WindowStartupLocation = WindowStartupLocation.CenterScreen,
                      ResizeMode = ResizeMode.NoResize,
                      ShowInTaskbar = false,
                      Content = shared_control,
                      BorderThickness = new Thickness(1)
                  };
                  shared_window.EnableEscapeQuit();
                  shared_window.Loaded += (sender1, e1) =>
                   {
                       (sender1 as WeldalioWindow).SetTitleContent("花口令");
                       WeldalioWindow sin_win = sender1 as WeldalioWindow;
                       sin_win.MaximizeButton.Visibility = Visibility.Collapsed;
                       sin_win.MinimizeButton.Visibility = Visibility.Collapsed;
                       sin_win.ResizeMode = ResizeMode.NoResize;
                   };
                  // Activates the owner window again while the share window closes, so focus goes
                  // back to the main window.
                  shared_window.Closing += (sender1, e1) =>
                  {
                      WeldalioWindow win = shared_window.Owner as WeldalioWindow;
                      if (win != null)
                      {
                          win.Activate();
                      }
                  };
                  shared_window.ShowDialog();
              };

            return panel;
        }

        // Shows a modal notice that has a single confirm button, with the left button and the
        // image hidden, owned by the window that contains this control.
        private void ShowNetErrorDialog()
        {
            NotifyBox box = new NotifyBox
            {
                Mode = NotifyType.OkBox,
                MessageContent = { Text = "访问服务器异常，请检查您的网络状况，或稍后重试！", Width = 280},
                MessageTitle = { Content = "花口令分享失败", HorizontalContentAlignment = HorizontalAlignment.Center }
            };
            box.MessageTitle.SetResourceReference(Label.ForegroundProperty, "Brush.Text");
            box.LeftButton.Visibility = Visibility.Collapsed;
            box.RightButton.Content = "知道了";
            box.ImageLabel.Visibility = Visibility.Collapsed;
            WeldalioWindow window = box.MakeNotifyWindow(box, 322, 170, WindowStartupLocation.CenterScreen, Window.GetWindow(this), "提示");

            if ((bool)window.ShowDialog())
            {
                window.Close();
            }
        }

        // The popup and its timer handler are built only on the first call. Later calls just
        // reopen the popup and reset its text, so the Tick handler is never attached twice.
        private void ShowWaitingDialog()
        {
            if (m_popup == null)
            {
                m_popup = new Popup();
                Label block = new Label();
                block.Padding = new Thickness(5, 2, 5, 2);
                Border bd = new Border();
                bd.CornerRadius = new CornerRadius(3);
                bd.Child = block;
                bd.SetBackgroundKey("Brush.Border");
                m_popup.Child = bd;
                m_tip_text_block = new TextBlock();
                block.Content = m_tip_text_block;
                block.Width = Double.NaN;
                block.MaxWidth = 450;
                block.Height = 40;
                m_tip_text_block.SetResourceReference(TextBlock.ForegroundProperty, "Brush.TextHighlight");
                m_tip_text_block.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Biggest");

                block.HorizontalContentAlignment = HorizontalAlignment.Center;
                block.VerticalContentAlignment = VerticalAlignment.Center;
                m_popup.Focusable = true;
                m_popup.Width = Double.NaN;
                m_popup.Height = 42;
                m_popup.AllowsTransparency = true;
                m_popup.Placement = PlacementMode.Center;
                m_popup.StaysOpen = true;
                m_popup.IsOpen = false;
                m_popup.PlacementTarget = this;

                // Each time the popup opens, the timer starts; on its first 2-second tick it
                // closes the popup and stops. Each tip therefore shows for about two seconds.
                m_popup.Opened += (sender, e) => { 
                    m_tip_timer.Start();
                };

                m_tip_timer.Interval = new TimeSpan(0, 0, 2);
                m_tip_timer.Tick += (sender, e) => {
                    m_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };
            }
            m_popup.IsOpen = true;
            m_tip_text_block.Text = "请创建内容后再分享";
        }
        // The root element is named after Function, and SetData only accepts a root named
        // WeldalioSuperTrade, so shared text loads back only when Function holds that name.
        private string CreateHuaCodeSharedContent()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement root = doc.CreateElement(Function);
            doc.AppendChild(root);
            root.SetAttribute("weldalio_market", security.Market.ToString());
            root.SetAttribute("code", security.Code.ToString());
            root.SetAttribute("name", security_name);
            root.SetAttribute("filter", tb1.Text);
            // Prices are written with two decimals; for example, 12.345 becomes "12.35".
            root.SetAttribute("preclose", _prev_close_price.ToString("F2"));
            root.SetAttribute("uplimit", _uplimit_price.ToString("F2"));
            root.SetAttribute("downlimit", _lowerlimit_price.ToString("F2"));

            XmlElement data = doc.CreateElement("data");
            AppendTradeData(doc, data);
            root.AppendChild(data);

            return doc.InnerXml;
        }

        // Loads shared XML into a read-only view: sharing and market buttons are hidden, and the
        // filter and code inputs are disabled. If the root is missing, the method returns after
        // clearing the data and hiding those buttons.
        public void SetData(HuaCodeHead head, string Data)
        {
            list_all_trade_data.Clear();
            if (!Bratenor.Current.is_enable_blur)
            {
                this.SetBackgroundKey("Brush.Window");
            }
            shared_button.Visibility = Visibility.Collapsed;
            btn_makert.Visibility = Visibility.Collapsed;

            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities named
            // by the shared text.
            doc.XmlResolver = null;
            doc.LoadXml(Data);
            XmlNode root = doc.SelectSingleNode("WeldalioSuperTrade");
            if (root == null)
            {
                return;
            }

            // The code, weldalio_market, name and filter attributes are read without null checks,
            // so a root that lacks any of them throws.
            XmlAttribute attr_code = root.Attributes["code"];
            slider.security = new Security((Market)root.Attributes["weldalio_market"].Value, attr_code.Value);
            XmlAttribute attr_name = root.Attributes["name"];
            main_textbox.Text = attr_code.Value + " " + attr_name.Value;
            main_textbox.IsEnabled = false;
            tb1.Text = root.Attributes["filter"].Value;
            tb1.IsEnabled = false;
            tb2.IsEnabled = false;
            // If the filter does not parse, TryParse leaves limit_start at 0, so no minimum is
            // applied.
            double.TryParse(tb1.Text, out limit_start);
            // The slider range and its bounds are fixed to today's 9:30 to 15:00 window, whatever
            // day the data came from.
            slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);

            // A missing price attribute leaves the current field value as it is, while a value
            // that is present but unparsable sets the field to 0.
            XmlAttribute attr = root.Attributes["preclose"];
            if (attr != null)
            {
                double.TryParse(attr.Value, out _prev_close_price);
            }

            attr = root.Attributes["uplimit"];
            if (attr != null)
            {
                double.TryParse(attr.Value, out _uplimit_price);
            }

            attr = root.Attributes["downlimit"];
            if (attr != null)
            {
                double.TryParse(attr.Value, out _lowerlimit_price);
            }

            // Because of the HuaCodeTipLabel null check, the bottom-bar label, help button and
            // about icon are added only on the first SetData call. Repeated loads do not duplicate
            // them.
            if (HuaCodeTipLabel == null)
            {
                this.panel_bottom_button.Children.Add(about);
                HuaCodeTipLabel = new Label()
                {
                    Content = "———来自远航版花口令分享",
                    VerticalAlignment = VerticalAlignment.Center
                };
                this.panel_bottom_button.Children.Add(HuaCodeTipLabel);
                DockPanel.SetDock(HuaCodeTipLabel, Dock.Right);

                Button button = new Button() { Content = "使用说明", Width = 80, Height = 30, Margin = new Thickness(0, 0, 14, 0) };
                button.SetBackgroundKey("Brush.HighLight");
                this.panel_bottom_button.Children.Add(button);
                DockPanel.SetDock(button, Dock.Left);

                button.Click += (sender, e) =>
                {
                    ShowHelpDialog();
                };

                btn_cal.Visibility = Visibility.Collapsed;
                btn_clear.Visibility = Visibility.Collapsed;
    

                about.Width = 16;
                about.Margin = new Thickness(6, 0, 6, 0);
                about.VerticalAlignment = VerticalAlignment.Center;
                about.ToolTip = "花口令最多为您分享了200条数据，此花口令可能超出了范围，部分数据未显示完整";
                DockPanel.SetDock(about, Dock.Right);
            }

            XmlNode xml_data = doc.SelectSingleNode("WeldalioSuperTrade/data");
            // count holds the size of the sender's full list, while at most 200 items are stored.
            // For example, 350 shown rows give count="350" and 200 items, so the about icon
            // appears. A count of exactly 200 also shows it.
            string count = xml_data.Attributes["count"].Value;
            int count_num = 0;
            Int32.TryParse(count, out count_num);
            about.Visibility = count_num >= 200 ? Visibility.Visible : Visibility.Collapsed;
            // Each item is rebuilt from its trade string and its money string; both attributes are
            // required.
            foreach (XmlNode node in xml_data.ChildNodes)
            {
                string single_trade = node.Attributes["trade"].Value;
                string datas = node.Attributes["moneys"].Value;
                per_trade_data_struct per_trade = per_trade_data_struct.FromHuaCodeString(single_trade, datas);
                list_all_trade_data.Add(per_trade);
            }

            // Output runs only after every item has been added to list_all_trade_data.
            out_put_data(true);
            out_put_trade_map();

            tb1.IsEnabled = false;
            tb2.IsEnabled = false;
            main_textbox.IsEnabled = false;
            picker.Visibility = Visibility.Collapsed;
        }
        // Opens the usage help as a fixed-size modal window, centred on the nearest ancestor
        // WeldalioWindow.
        private void ShowHelpDialog()
        {
            Level2BigTradeHelpers huacode_helper = new Level2BigTradeHelpers();

            WeldalioWindow module_window = new WeldalioWindow(false, false)
            {
                Content = huacode_helper,
                Owner = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(this),
                Width = 353,
                Height = 472,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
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

        // Writes the full count of list_show_data, then one item element for each entry, stopping
        // once 200 items are written. Each item's money parts are joined with "|", so two parts a
        // and b give "a|b", and an empty list gives an empty string.
        private void AppendTradeData(XmlDocument xml_doc, XmlElement node)
        {
            node.SetAttribute("count", this.list_show_data.Count.ToString());

            int count = 0;

            foreach (per_trade_data_struct data in list_show_data)
            {
                XmlElement tag = xml_doc.CreateElement("item");
                string trade = data.ToHuaCodeString();

                tag.SetAttribute("trade", trade);
                List<string> list_money = new List<string>();
                foreach (data_struct ds in data.list_money)
                {
                    list_money.Add(ds.ToHuaCodeString());
                }

                tag.SetAttribute("moneys", string.Join("|", list_money));
                node.AppendChild(tag);

                count++;
                if (count >= 200)
                {
                    break;
                }
            }
        }


        // Recolours every GeometryDrawing in a clone of the icon's drawing group and then swaps
        // the clone in, so the original group is never changed. image.Tag ends up holding the old
        // brush of the last child.
        private void SetImageColorChanged(System.Windows.Controls.Image image, string key)
        {
            DrawingGroup group = ((image.Source as DrawingImage).Drawing as DrawingGroup).Clone();
            Brush brush = Theme.ResourceAs<Brush>(key);

            foreach (GeometryDrawing geo in group.Children)
            {
                image.Tag = geo.Brush;
                geo.Brush = brush;
            }

            (image.Source as DrawingImage).Drawing = group;
        }
    }
}
