/*
 * A WPF list row that shows one price-alert entry (a WarnData) and lets the user edit, delete,
 * enable or disable it and pick its alert modes. The constructor builds the row and wires every
 * handler. Modify switches the row into edit mode and fetches the security's latest and
 * previous-close prices. The LostFocus validators on the edit box use those prices to set
 * tip_lab's text and its bool Tag. Finish saves only when Tag is true, and it does so by removing
 * this row and inserting a new NoticeItem at the top. The row shares state with the static members
 * of Warn (the alert and result lists, their list boxes, lookup maps and events), and data.mode is
 * rebuilt whenever the mode flags or the status change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using System.Timers;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using Weldalio.Sdk;
using System.Threading;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Interface;
using Newtonsoft.Json;


namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Each row holds one WarnData in data and changes it in place: status, mode flags and the mode
    /// string.
    /// </summary>
    public class NoticeItem : UserControl
    {       
        #region member
        /// <summary>
        /// The grid stacks tip_lab over the row panel so the tip can overlay the row; it is also
        /// the coordinate space used to position tip_lab in Modifybtn_PreviewMouseLeftButtonDown.
        /// </summary>
        private Grid main_grid = new Grid();
        /// <summary>
        /// Shows the unit after the condition value; its content or visibility is chosen from the
        /// warn type in the constructor and in UpdateNoticeItem.
        /// </summary>
        private Label lab_uint = new Label { Content = "", Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Public so the click handler of every row can read each row's IsChecked across
        /// Warn.WDYJ_listbox.
        /// </summary>
        public CheckBox checkbox = new CheckBox
        {
            Focusable = false,
            Padding = new Thickness(0, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        public TextBlock check_content_block = new TextBlock { Width = 140 };
        private Border checkBoxBorder;
        public DockPanel condition_dock = new DockPanel { Width = 160, Margin = new Thickness(10, 0, 0, 0), Height = 22 };
        /// <summary>
        /// The name "cannot_doubleclick_button" is checked by the double-click handler, so
        /// double-clicking this block opens the mode menu without navigating.
        /// </summary>
        public TextBlock style_block = new TextBlock { Width = 160, Margin = new Thickness(10, 0, 0, 0), TextAlignment = TextAlignment.Left, Name = "cannot_doubleclick_button" };
        /// <summary>
        /// Carries the same name as style_block, so a double-click on the status text only toggles
        /// the status and does not navigate.
        /// </summary>
        public TextBlock statu_block = new TextBlock { Width = 60, Margin = new Thickness(10, 0, 0, 0), TextAlignment = TextAlignment.Left, Name = "cannot_doubleclick_button" };

        /// <summary>
        /// modifybtn and deletebtn are shown in normal mode; Okbtn and cancelbtn are shown in edit
        /// mode, and the handlers swap the two pairs.
        /// </summary>
        public Label modifybtn=new Label{Margin = new Thickness(10, 0, 0, 0)};
        public Label deletebtn = new Label();
        /// <summary>
        /// Starts collapsed; it is made visible when the row enters edit mode.
        /// </summary>
        public Label Okbtn = new Label{Visibility = Visibility.Collapsed,Margin=new Thickness(15,0,0,0)};
        public Label cancelbtn = new Label { Visibility = Visibility.Collapsed };
        public ContextMenu SetStyleMenu = new ContextMenu();
        /// <summary>
        /// Remove deletes this exact reference from Warn.AddWarnDataList, so it must be the same
        /// instance that is held in that list.
        /// </summary>
        public WarnData data;
        /// <summary>
        /// Filled by HandleRealTime from the realtime reply. Until a reply arrives it keeps its
        /// earlier value, which starts at 0; the price validators compare input against it.
        /// </summary>
        public double newlastPrice=0;
        /// <summary>
        /// Previous close from the same reply; the RZF and RDF validators derive the target price
        /// from it.
        /// </summary>
        public double Pre_Close=0;
        private Label lab_comment;
        private Label lab_vaule;
        /// <summary>
        /// Tag always holds a bool: true means the last validated input is acceptable. Okbtn casts
        /// it with (bool), so only bool values may be stored here. It starts true and hidden, and
        /// ZIndex 10 keeps it above the row panel.
        /// </summary>
        public Label tip_lab = new Label { Padding = ThickNessHelper.zero, Content = "", Tag = true, Background = Brushes.White, Visibility = Visibility.Collapsed, VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// The edit box: a price box for ZDJ and GJXD, otherwise a numeric box. It stays collapsed
        /// until edit mode.
        /// </summary>
        private TextBox tex_value;
        #endregion
        /// <summary>
        /// first_check_box is the header "select all" box; a row's checkbox click sets it to
        /// checked only when every row is checked.
        /// </summary>
        public NoticeItem(CheckBox first_check_box, WarnData warndata)
        {
            this.Focusable = true;
            // data has to be assigned before MakeTextBox runs, because that method reads
            // data.warn_type to pick its validators.
            this.data = warndata;
            DockPanel checkbox_item_panel = new DockPanel { LastChildFill = true };
            this.Padding = ThickNessHelper.zero;
            this.Height = 26;
            
            // Without the higher ZIndex, the panel added after tip_lab would draw over it in the
            // same grid cell.
            Panel.SetZIndex(tip_lab, 10);
            tip_lab.HorizontalAlignment = HorizontalAlignment.Left;
            main_grid.Children.Add(tip_lab);
            main_grid.Children.Add(checkbox_item_panel);
            this.Content = main_grid;
            this.PreviewMouseDoubleClick += NoticeItem_PreviewMouseDoubleClick;
            // Taking focus on any mouse down lets a click elsewhere in the row move focus off
            // tex_value, which fires its LostFocus validation.
            this.PreviewMouseDown += (sender, e) => { this.Focus(); };
            DockPanel.SetDock(checkbox, Dock.Left);
            DockPanel.SetDock(condition_dock, Dock.Left);
            DockPanel.SetDock(style_block, Dock.Left);
            DockPanel.SetDock(statu_block, Dock.Left);
            // Code and name are joined with no separator.
            check_content_block.Text = data.seccurity.Code +data.CodeName;
            checkbox.Content = check_content_block;
            check_content_block.MouseDown += (sender, e) => { e.Handled = true; };// 不传递checkbox的单击事件
            lab_comment = new Label { Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
            lab_vaule = new Label { Content = data.value, Padding = ThickNessHelper.zero, VerticalContentAlignment = VerticalAlignment.Center };
            // Price-type alerts get a price box that limits decimals to the security's precision;
            // every other type gets a numeric box whose extra checks are picked inside
            // MakeTextBox.
            if (warndata.warn_type == WarnType.ZDJ || warndata.warn_type == WarnType.GJXD)
            {
                tex_value = MakePriceTextBox("",60,warndata.warn_type);
            }
            else 
            {
                tex_value = MakeTextBox(60);
            }

            lab_comment.SetUIText(Warn.WarnTypeMap[data.warn_type]);
            DockPanel.SetDock(lab_comment, Dock.Left);
            DockPanel.SetDock(lab_vaule, Dock.Left);
            DockPanel.SetDock(tex_value, Dock.Left);
            DockPanel.SetDock(lab_uint, Dock.Left);
            condition_dock.Children.Add(lab_comment);
            condition_dock.Children.Add(lab_vaule);
            condition_dock.Children.Add(tex_value);
            condition_dock.Children.Add(lab_uint);
            // Price types show the yuan unit, ZXGG shows no unit, and every other type shows the
            // percent unit.
            if (data.warn_type == WarnType.ZDJ || data.warn_type == WarnType.GJXD)
            {
                lab_uint.Content = Warn.StrYuan;
            }
            else if(data.warn_type == WarnType.ZXGG)
            {
                lab_uint.Visibility = Visibility.Collapsed;
            }
            else
            {
                lab_uint.Content = Warn.StrPresent;
            }
            // Besides setting the mode text, UpdateWarnModeStyle rebuilds data.mode, so the mode
            // string is regenerated as soon as a row is built.
            UpdateWarnModeStyle();
            InitWarnModeStyleContextMenu();
            // Opens the mode menu directly under style_block at the same width; its items toggle
            // the flags in data.WarnModedic.
            style_block.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    SetStyleMenu.Width = style_block.ActualWidth;
                    SetStyleMenu.PlacementTarget = style_block;
                    SetStyleMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    SetStyleMenu.IsOpen = true;
                };
            style_block.MouseEnter += (sender, e) =>
                {
                    style_block.Cursor = Cursors.Hand;
                };

            style_block.MouseLeave += (sender, e) =>
                {
                    style_block.Cursor = Cursors.Arrow;
                };
            SetStyleMenu.Closed += (sender, e) =>
                {
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.contentfocus);
                };
            // The status text comes from the status map. Open is drawn with the DataRise brush,
            // and any other status with C2.
            statu_block.SetTextKey(Warn.WarnStatusMap[data.warn_status]);
            if (data.warn_status == WarnStatus.Open)
            {
                statu_block.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                statu_block.SetForegroundKey(BrushKeys.C2);
            }
            statu_block.MouseEnter += (sender, e) =>
                {
                    statu_block.Cursor = Cursors.Hand;
                };
            statu_block.MouseLeave += (sender, e) =>
                {
                    statu_block.Cursor = Cursors.Arrow;
                };
            // Clicking the status toggles it through ChangeStatus, which also rebuilds data.mode
            // and calls Warn.StartDataFeed. The handler then raises ResultTriggered with DisAble
            // when it has subscribers.
            statu_block.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    ChangeStatus();
                    if (Warn.ResultTriggered!=null) {
                        Warn.ResultTriggered(this, new AlertEventArgs(data.seccurity,ImageType.DisAble));
                    }
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.contentfocus);
                };
            checkbox_item_panel.Children.Add(checkbox);
            checkbox_item_panel.Children.Add(condition_dock);
            checkbox_item_panel.Children.Add(style_block);
            checkbox_item_panel.Children.Add(statu_block);
            // Children dock left in the order Okbtn, modifybtn, slash, cancelbtn, deletebtn. The
            // slash is never hidden, so it shows "modify / delete" in normal mode and "finish /
            // cancel" in edit mode.
            Label slash_lab = new Label { Content = "/" };
            DockPanel.SetDock(Okbtn, Dock.Left);
            DockPanel.SetDock(modifybtn, Dock.Left);
            DockPanel.SetDock(slash_lab, Dock.Left);
            DockPanel.SetDock(cancelbtn, Dock.Left);
            DockPanel.SetDock(deletebtn, Dock.Left);
            Okbtn.SetForegroundKey(BrushKeys.DataFieldValue);
            Okbtn.SetUIText("NoticeItem.Finish");
            modifybtn.SetForegroundKey(BrushKeys.DataFieldValue);
            modifybtn.SetUIText("NoticeItem.Modify");
            cancelbtn.SetForegroundKey(BrushKeys.DataFieldValue);
            cancelbtn.SetUIText("NoticeItem.Cancel");
            deletebtn.SetForegroundKey(BrushKeys.DataFieldValue);
            deletebtn.SetUIText("NoticeItem.Delete");
            checkbox_item_panel.Children.Add(Okbtn);
            checkbox_item_panel.Children.Add(modifybtn);
            checkbox_item_panel.Children.Add(slash_lab);
            checkbox_item_panel.Children.Add(cancelbtn);
            checkbox_item_panel.Children.Add(deletebtn);
            condition_dock.VerticalAlignment = VerticalAlignment.Center;
            style_block.VerticalAlignment = VerticalAlignment.Center;
            statu_block.VerticalAlignment = VerticalAlignment.Center;
            // GetTemplateChild is protected, so reflection is used to fetch the template part
            // named "checkBoxBorder" once the control is loaded. If the part is missing or is not
            // a Border, checkBoxBorder stays null, and the double-click handler checks for that.
            // Exceptions are logged, not rethrown.
            this.Loaded += (sender, e) =>
              {
                  try
                  {
                      BindingFlags flag = BindingFlags.Instance | BindingFlags.NonPublic;
                      MethodInfo methodInfo = typeof(CheckBox).GetMethod("GetTemplateChild", flag);
                      checkBoxBorder = methodInfo.Invoke(checkbox, new object[1] { "checkBoxBorder" }) as Border;
                  }
                  catch (Exception ex)
                  {
                      Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, "StockWarnCondition.NoticeItem-Loaded", "StockWarn:" + ex.ToString());
                  }

              };
            // Every item in Warn.WDYJ_listbox is cast to NoticeItem and counted. For example, with
            // 3 rows and 2 checked, the delete button is enabled and the header box is cleared;
            // with 3 of 3 checked, the header box is checked.
            checkbox.Click += (sender, e) =>
            {
                int checkcount = 0;
                foreach (NoticeItem item in Warn.WDYJ_listbox.Items)
                {
                    if (item.checkbox.IsChecked.Value)
                    {
                        checkcount++;
                    }
                }
                if (checkcount > 0)
                {
                    if(Warn.DeleteBtnStausHanler!=null)
                        Warn.DeleteBtnStausHanler(this,true);
                }
                else if(Warn.DeleteBtnStausHanler!=null)
                {
                    Warn.DeleteBtnStausHanler(this,false);
                }

                if (checkcount == Warn.WDYJ_listbox.Items.Count)
                {
                    first_check_box.IsChecked = true;
                }
                else
                {
                    first_check_box.IsChecked = false;
                }

            };
            deletebtn.MouseEnter += (sender, e) =>
                {
                    deletebtn.Cursor = Cursors.Hand;
                };
            deletebtn.MouseLeave += (sender, e) =>
                {
                    deletebtn.Cursor = Cursors.Arrow;
                };
            // Deleting goes through Remove, which also clears the matching results, and then fires
            // the content-focus event.
            deletebtn.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    Remove();
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.contentfocus);
                };
            modifybtn.MouseEnter += (sender, e) =>
                {
                    modifybtn.Cursor = Cursors.Hand;
                };
            modifybtn.MouseLeave += (sender, e) =>
                {
                    modifybtn.Cursor = Cursors.Arrow;
                };
            modifybtn.PreviewMouseLeftButtonDown += Modifybtn_PreviewMouseLeftButtonDown;
            Okbtn.MouseEnter += (sender, e) =>
                {
                    Okbtn.Cursor = Cursors.Hand;
                };
            Okbtn.MouseLeave += (sender, e) =>
                {
                    Okbtn.Cursor = Cursors.Arrow;
                };
            // While the last validation failed, Finish does not save. The tip is hidden and a
            // one-shot 200 ms timer shows it again, so it visibly flickers. Elapsed runs off the
            // UI thread, so the change is marshalled through Dispatcher.Invoke.
            Okbtn.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    if ((bool) tip_lab.Tag == false)
                    {
                        tip_lab.Visibility = Visibility.Hidden;
                        System.Timers.Timer aTimer=new System.Timers.Timer(200);
                        aTimer.AutoReset = false;
                        aTimer.Elapsed += (source, e1) =>
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        tip_lab.Visibility = Visibility.Visible;
                                    }));
                            };
                        aTimer.Start();
                        
                       
                        return;
                    }
                    // Returns the row to normal mode before the row is replaced.
                    if (Okbtn.IsVisible)
                    {
                        modifybtn.Visibility = Visibility.Visible;
                        deletebtn.Visibility = Visibility.Visible;
                        lab_vaule.Visibility = Visibility.Visible;
                        Okbtn.Visibility = Visibility.Collapsed;
                        cancelbtn.Visibility = Visibility.Collapsed;
                        tex_value.Visibility = Visibility.Collapsed;
                    }
                    // Saving replaces the entry instead of updating it. Remove drops this row, its
                    // data and its matching results, and then a new WarnData is built from
                    // tex_value.Text with the same security, name, type and WarnModedic. Remove
                    // does nothing while Warn.AddWarnDataList is empty.
                    Remove();
                    WarnData CodeWarnData = new WarnData(data.seccurity,data.CodeName,data.warn_type, tex_value.Text, data.WarnModedic);
                    Warn.AddWarnDataList.Insert(0, CodeWarnData);
                    // The new row sits at index 0 of both the data list and the list box, so the
                    // two stay in the same order. It is tied to StockWarn.WDYJ_checkbox, not to
                    // this row's first_check_box.
                    Warn.WDYJ_listbox.Items.Insert(0, new NoticeItem(StockWarn.WDYJ_checkbox, CodeWarnData));
                    // Re-adds the security that Remove just removed from the security list.
                    Warn.AddSeccurityListItem(data.seccurity);
                    if (Warn.ResultTriggered!=null)
                    {
                        Warn.ResultTriggered(this, new AlertEventArgs(data.seccurity,ImageType.DisAble));
                    }
                    tip_lab.Visibility = Visibility.Collapsed;
                    e.Handled = true;
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.contentfocus);
                };

            cancelbtn.MouseEnter += (sender, e) =>
            {
                cancelbtn.Cursor = Cursors.Hand;
            };
            cancelbtn.MouseLeave += (sender, e) =>
            {
                cancelbtn.Cursor = Cursors.Arrow;
            };
            // Cancel leaves data untouched. The text in tex_value is dropped, and the next Modify
            // reloads it from lab_vaule.
            cancelbtn.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (cancelbtn.IsVisible)
                {
                    modifybtn.Visibility = Visibility.Visible;
                    deletebtn.Visibility = Visibility.Visible;
                    lab_vaule.Visibility = Visibility.Visible;
                    Okbtn.Visibility = Visibility.Collapsed;
                    cancelbtn.Visibility = Visibility.Collapsed;
                    tex_value.Visibility = Visibility.Collapsed;
                }
                tip_lab.SetBackgroundKey(BrushKeys.DataUnchanged);
                tip_lab.Visibility = Visibility.Collapsed;
                // Resetting Tag to true keeps an earlier failed validation from blocking the next
                // Finish.
                tip_lab.Tag = true;
            };
        }
        /// <summary>
        /// Refreshes the displayed fields from a new WarnData without rebuilding the row. tex_value
        /// and its LostFocus validators stay as they were chosen for the warn type at construction.
        /// </summary>
        public void UpdateNoticeItem(WarnData warndata)
        {
            this.Focusable = true;
            this.data = warndata;
            check_content_block.Text = data.seccurity.Code + data.CodeName;

            lab_comment.SetUIText(Warn.WarnTypeMap[data.warn_type]);
            lab_vaule.Content = data.value;
            // Visibility is restored first, so a change from ZXGG to another type shows the unit
            // again.
            lab_uint.Visibility = Visibility.Visible;
            if (data.warn_type == WarnType.ZDJ || data.warn_type == WarnType.GJXD)
            {
                lab_uint.Content = Warn.StrYuan;
            }
            else if (data.warn_type == WarnType.ZXGG)
            {
                lab_uint.Visibility = Visibility.Collapsed;
            }
            else
            {
                lab_uint.Content = Warn.StrPresent;
            }
            UpdateWarnModeStyle();
            statu_block.SetTextKey(Warn.WarnStatusMap[data.warn_status]);
            if (data.warn_status == WarnStatus.Open)
            {
                statu_block.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                statu_block.SetForegroundKey(BrushKeys.C2);
            }
        }
        /// <summary>
        /// Switches to edit mode first, then fetches the latest and previous-close prices that the
        /// LostFocus checks compare against. Until the reply arrives those prices keep their
        /// previous values, which start at 0. If the security is invalid, no reply data comes back,
        /// or the request throws, editing continues without fresh prices. e.Handled is set before
        /// the request starts.
        /// </summary>
        private async void Modifybtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Enters edit mode and seeds the edit box with the currently displayed value.
            if (modifybtn.IsVisible)
            {
                modifybtn.Visibility = Visibility.Collapsed;
                deletebtn.Visibility = Visibility.Collapsed;
                lab_vaule.Visibility = Visibility.Collapsed;
                Okbtn.Visibility = Visibility.Visible;
                cancelbtn.Visibility = Visibility.Visible;
                tex_value.Visibility = Visibility.Visible;
                tex_value.Text = lab_vaule.Content.ToString();
            }
            // Converts style_block's origin into main_grid coordinates, so the tip starts at the
            // left edge of the mode column.
            Point style_block_zuobiao = style_block.TranslatePoint(new Point(0, 0), main_grid);
            tip_lab.Margin = new Thickness(style_block_zuobiao.X, 0, 0, 0);
            Warn.IsMode = false;
            e.Handled = true;
            try
            {
                if (data.seccurity.IsNullOrBad())
                {
                    return;
                }
                // Requests the Warn.list_fields values for this one security. response.Reset is
                // called only after the reply has been wrapped in RealtimeReplyData.
                var response = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(data.seccurity, Warn.list_fields);
                RealtimeReplyData reply_data = new RealtimeReplyData(response, Warn.list_fields);
                response.Reset();
                // An empty reply leaves newlastPrice and Pre_Close unchanged.
                if (reply_data.data.Count == 0) return;
                HandleRealTime(reply_data);
            }
            catch { }

        }
        /// <summary>
        /// Runs after the await. If the row left edit mode while the request was pending (for
        /// example through Cancel), this block switches it back into edit mode and reseeds the text
        /// box.
        /// </summary>
        private void HandleRealTime(RealtimeReplyData reply_data)
        {
            var data_dict = reply_data.data[data.seccurity];
            if (modifybtn.IsVisible)
            {
                modifybtn.Visibility = Visibility.Collapsed;
                deletebtn.Visibility = Visibility.Collapsed;
                lab_vaule.Visibility = Visibility.Collapsed;
                Okbtn.Visibility = Visibility.Visible;
                cancelbtn.Visibility = Visibility.Visible;
                tex_value.Visibility = Visibility.Visible;
                tex_value.Text = lab_vaule.Content.ToString();
            }
            // These are the reference prices for the price validators, the RZF and RDF target
            // prices, and the prices shown in the tip text.
            newlastPrice = data_dict[QuoteFields.latest].ValueAsDouble();
            Pre_Close = data_dict[QuoteFields.prev_close].ValueAsDouble();
        }
        /// <summary>
        /// 双击打开跳转界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoticeItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks that land on an action label or on the checkbox's box do not navigate.
            if (Okbtn.IsMouseOver || modifybtn.IsMouseOver || deletebtn.IsMouseOver|| cancelbtn.IsMouseOver||(checkBoxBorder!=null&&checkBoxBorder.IsMouseOver))
            {
                return;
            }
            // sender is this row, because the handler is only attached to this instance.
            NoticeItem item = sender as NoticeItem;
            Point pos = e.GetPosition(item);
            IInputElement ele = item.InputHitTest(pos);
            // The hit test skips Rectangle elements and the blocks named
            // "cannot_doubleclick_button" (the mode and status blocks); a double-click anywhere
            // else opens the quotation page for the security.
            if (ele != null && ((ele is Rectangle) || ((ele as FrameworkElement) != null && ((ele as FrameworkElement).Name.Equals("cannot_doubleclick_button")))))
            {
                return;
            }
            Warn.go_to_quotation_page(data.seccurity,this.GetOwnerWindow());
        }
        #region Nofice item 相关操作
        /// <summary>
        /// All of the removal steps are skipped when Warn.AddWarnDataList is empty, even if this
        /// row is still in the list box.
        /// </summary>
        public void Remove()
        {
            if(Warn.AddWarnDataList.Count>0)
            {
                Warn.AddWarnDataList.Remove(data);
                Warn.WDYJ_listbox.Items.Remove(this);
                Warn.RemveAddSeccurityListItem(data.seccurity);
                // Removes the results produced by this alert, then raises ResultTriggered with
                // DisAble when it has subscribers.
                RemoveYJJG();
                if (Warn.ResultTriggered!=null)
                {
                    Warn.ResultTriggered(this, new AlertEventArgs(data.seccurity,ImageType.DisAble));
                }
            }
        }
        /// <summary>
        /// Matches results on code and market strings, the result type mapped from the warn type,
        /// and the comment. Matches are collected first and removed afterwards, because removing
        /// from Items while enumerating it would break the foreach. ResultTriggered with Able is
        /// raised only when at least one result was removed.
        /// </summary>
        public void RemoveYJJG()
        {
            List<ResultItem>listResluItem=new List<ResultItem>();
            foreach (ResultItem item in Warn.YJJG_listbox.Items)
            {
                ResultData resultdata = item.ItemData;
                if (resultdata.StockCode.Equals(data.seccurity.Code.ToString()) && resultdata.Stockmarket.Equals(data.seccurity.Market.ToString()) && resultdata.ResultType == Warn.WarnResultMap[data.warn_type]&&resultdata.comment.Equals(data.comment))
                {
                    listResluItem.Add(item);
                }
            }
            if (listResluItem.Count>0)
            {
                foreach (ResultItem item in listResluItem)
                {
                    item.Remove(false);
                }
                Warn.ResultTriggered(this,new AlertEventArgs(data.seccurity,ImageType.Able));
            }
            
        }
        /// <summary>
        /// Toggles between Open and Close; any other status keeps its value, and only its text is
        /// refreshed. The mode string is rebuilt and the data feed is restarted after every click.
        /// </summary>
        private void ChangeStatus()
        {
            if (data.warn_status == WarnStatus.Open)
            {
                data.warn_status = WarnStatus.Close;
                statu_block.SetForegroundKey(BrushKeys.C2);
            }
            else if (data.warn_status == WarnStatus.Close)
            {
                data.warn_status = WarnStatus.Open;
                statu_block.SetForegroundKey(BrushKeys.DataRise);
            }
            statu_block.SetTextKey(Warn.WarnStatusMap[data.warn_status]);
            UpdateWarnStatue();
            Warn.StartDataFeed();
        
        }
        /// <summary>
        /// Re-applies the status text and colour from data.warn_status without toggling it or
        /// restarting the feed, and rebuilds data.mode.
        /// </summary>
        public void UpdateNoticeStatus()
        {
            if (data.warn_status == WarnStatus.Open)
            {
                statu_block.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (data.warn_status == WarnStatus.Close)
            {
                statu_block.SetForegroundKey(BrushKeys.C2);
            }
            statu_block.SetTextKey(Warn.WarnStatusMap[data.warn_status]);
            UpdateWarnStatue();
        }
        /// <summary>
        /// Builds the four mode items. Each click flips one flag in data.WarnModedic and refreshes
        /// the text and data.mode; the Phone item is created collapsed.
        /// </summary>
        private void InitWarnModeStyleContextMenu()
        {
            MenuItem msg_tip = new MenuItem();
            msg_tip.SetHeaderText("StockWarn.WarnMode.PopWindow");
            msg_tip.Click += (sender, e) =>
                {
                    data.WarnModedic[WarnMode.MessageTip] = !data.WarnModedic[WarnMode.MessageTip];
                    UpdateWarnModeStyle();
                    e.Handled = true;
                };
            MenuItem alert = new MenuItem();
            alert.SetHeaderText("StockWarn.WarnMode.Alert");
            alert.Click += (sender, e) =>
                {
                    data.WarnModedic[WarnMode.Voice] = !data.WarnModedic[WarnMode.Voice];
                    UpdateWarnModeStyle();
                    e.Handled = true;
                };
            MenuItem monitor = new MenuItem();
            monitor.SetHeaderText("StockWarn.WarnMode.ContinuousMonit");
            monitor.Click += (sender, e) =>
                {
                    data.WarnModedic[WarnMode.Always] = !data.WarnModedic[WarnMode.Always];
                    UpdateWarnModeStyle();
                    e.Handled = true;
                };
            MenuItem early_warning = new MenuItem { Visibility = Visibility.Collapsed };
            early_warning.SetHeaderText("StockWarn.WarnMode.EarlyWaring");
            early_warning.Click += (sender, e) =>
            {
                data.WarnModedic[WarnMode.Phone] = !data.WarnModedic[WarnMode.Phone];
                UpdateWarnModeStyle();
                e.Handled = true;
            };
            SetStyleMenu.Items.Add(msg_tip);
            SetStyleMenu.Items.Add(alert);
            SetStyleMenu.Items.Add(monitor);
            SetStyleMenu.Items.Add(early_warning);
            // Each time the menu opens, check marks are synced from WarnModedic by comparing each
            // header with the resolved resource strings. If two keys resolved to the same text,
            // the first branch would win. All four mode keys must exist in the dictionary.
            SetStyleMenu.IsVisibleChanged += (sender, e) =>
              {
                  if ((bool)e.NewValue)
                  {
                      foreach (object item in SetStyleMenu.Items)
                      {
                          MenuItem menu_item = item as MenuItem;
                          if (menu_item.Header.ToString() == "StockWarn.WarnMode.PopWindow".TryFindAppStringResource())
                          {
                              menu_item.IsChecked = data.WarnModedic[WarnMode.MessageTip];
                          }
                          else if (menu_item.Header.ToString() == "StockWarn.WarnMode.Alert".TryFindAppStringResource())
                          {
                              menu_item.IsChecked = data.WarnModedic[WarnMode.Voice];
                          }
                          else if (menu_item.Header.ToString() == "StockWarn.WarnMode.ContinuousMonit".TryFindAppStringResource())
                          {
                              menu_item.IsChecked = data.WarnModedic[WarnMode.Always];
                          }
                          else if (menu_item.Header.ToString() == "StockWarn.WarnMode.EarlyWaring".TryFindAppStringResource())
                          {
                              menu_item.IsChecked = data.WarnModedic[WarnMode.Phone];
                          }
                      }
                  }
              };
        }
        /// <summary>
        /// Joins the labels of the enabled modes with "+" in dictionary order. For example,
        /// MessageTip and Voice enabled give "+A+B", and Substring(1) leaves "A+B". With nothing
        /// enabled (or only empty labels) the text is a dash.
        /// </summary>
        private void UpdateWarnModeStyle()
        {
            string str = string.Empty;
            foreach (var item in data.WarnModedic)
            {
                if (item.Value)
                {
                    str = str +"+"+ Warn.GetWarnModeText(item.Key);
                }
            }
            if (str.Length > 1)
            {
                style_block.Text = str.Substring(1,str.Length-1);
            }
            else
            {
                style_block.Text = "——";
            }
            UpdateWarnStatue();
        }
        /// <summary>
        /// data.mode is six comma-separated fields in this order: Always, MessageTip, Voice, status
        /// ("1" for Open, otherwise "0"), AlertVoice, Phone. Each flag is mapped through
        /// Warn.WarnModeJsonMap.
        /// </summary>
        private void UpdateWarnStatue()
        {
            string status = string.Empty;
            if (data.warn_status == WarnStatus.Open)
            {
                status = "1";
            }
            else
            {
                status = "0";
            }
            data.mode = Warn.WarnModeJsonMap[data.WarnModedic[WarnMode.Always]] + "," + Warn.WarnModeJsonMap[data.WarnModedic[WarnMode.MessageTip]] + "," +
                         Warn.WarnModeJsonMap[data.WarnModedic[WarnMode.Voice]] + "," + status + "," + data.AlertVoice+ "," + Warn.WarnModeJsonMap[data.WarnModedic[WarnMode.Phone]];
        }
        #endregion

        #region 自设条件触发
        /// <summary>
        /// The numeric edit box has IME input disabled and a 7-character limit, and the space key
        /// is swallowed by Texbox_PreviewKeyDownAction.
        /// </summary>
        public TextBoxHotKeyControl MakeTextBox(double width)
        {
            var txt_value = new TextBoxHotKeyControl { Width= width, BorderThickness = new Thickness(1), TextAlignment = TextAlignment.Center, Visibility = Visibility.Collapsed, Padding = ThickNessHelper.zero, Margin = new Thickness(2, 0, 2, 0), MaxLength = 7 };
            InputMethod.SetIsInputMethodEnabled(txt_value, false);
            txt_value.PreviewKeyDownAction +=Texbox_PreviewKeyDownAction;
            // Allows one "." only; "12." followed by "." is rejected. Any other text must pass
            // isNumberic.
            txt_value.PreviewTextInput += (sender, e) =>
            {
                TextBox txt = sender as TextBox;

                if (e.Text == ".")
                {
                    if (txt.Text.IndexOf('.') >= 0)
                    {
                        e.Handled = true;
                    }
                }
                else if (!(Weldalio.Sdk.Misc.formulas.isNumberic(e.Text)))
                {
                    e.Handled = true;
                }

            };
            // This check runs first for every type and marks empty input invalid. For types
            // without a specific handler below, non-empty input only makes the tip visible and
            // leaves its content and Tag as they were.
            txt_value.LostFocus += (sender, e) =>
            {
                TextBox txt = sender as TextBox;
                tip_lab.Visibility = Visibility.Visible;
                if (txt.Text == "")
                {
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;
                }

            };
            // WPF calls these handlers in the order they were added, so this one runs after the
            // empty check and overrides it. With Pre_Close 10 and input 5, the tip shows the
            // target 10*(1+0.05) = 10.50. Zero is rejected, and unparsable text is cleared and
            // marked invalid.
            if (data.warn_type == WarnType.RZF)
            {
                txt_value.LostFocus += (sender, e) =>
                {
                    TextBox txt = sender as TextBox;
                    double Rise_value = 0;
                    if (double.TryParse(txt.Text, out Rise_value))
                    {
                        if (Rise_value == 0)
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {
                            double new_value = Pre_Close * (1 + Rise_value / 100);
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.RZF) + new_value.ToString("F2");
                            tip_lab.SetForegroundKey(BrushKeys.DataFieldValue);
                            tip_lab.Tag = true;
                        }
                    }
                    else
                    {
                        txt.Text = "";
                        tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                        tip_lab.SetForegroundKey(BrushKeys.DataRise);
                        tip_lab.Tag = false;
                    }
                };
            }
            // This is the mirror case for a fall: with Pre_Close 10 and input 5, the target is
            // 10*(1-0.05) = 9.50.
            if (data.warn_type == WarnType.RDF)
            {
                txt_value.LostFocus += (sender, e) =>
                {
                    TextBox txt = sender as TextBox;
                    double Rise_value = 0;
                    if (double.TryParse(txt.Text, out Rise_value))
                    {
                        if (Rise_value == 0)
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {
                            double new_value = Pre_Close * (1 - Rise_value / 100);
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.RDF) + new_value.ToString("F2");
                            tip_lab.SetForegroundKey(BrushKeys.DataFieldValue);
                            tip_lab.Tag = true;
                        }
                    }
                    else
                    {
                        txt.Text = "";
                        tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                        tip_lab.SetForegroundKey(BrushKeys.DataRise);
                        tip_lab.Tag = false;
                    }
                };
            }
            // For these types any non-zero number is accepted and the tip is hidden; no price is
            // derived.
            if (data.warn_type == WarnType.KSZF || data.warn_type == WarnType.KSDF)
            {
                txt_value.LostFocus += (sender, e) =>
                {
                    TextBox txt = sender as TextBox;
                    double Rise_value = 0;
                    if (double.TryParse(txt.Text, out Rise_value))
                    {
                        if (Rise_value == 0)
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                            tip_lab.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            tip_lab.Content = "";
                            tip_lab.SetForegroundKey(BrushKeys.DataFieldValue);
                            tip_lab.Tag = true;
                            tip_lab.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        txt.Text = "";
                        tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                        tip_lab.SetForegroundKey(BrushKeys.DataRise);
                        tip_lab.Tag = false;
                    }
                };
            }


            return txt_value;
        }


        /// <summary>
        /// Negative values are allowed, up to 10 characters, with decimals limited by the
        /// security's precision. The shared empty check runs before the rise or fall check.
        /// </summary>
        private FlightDoubleOnlyTextBoxSpin MakePriceTextBox(string text, double width, WarnType warnType)
        {
            var txt_value = new FlightDoubleOnlyTextBoxSpin
            {
                Visibility = Visibility.Collapsed,
                Text = text,
                Width = width,
                Height = 25,
                SupportNegative = true,
                MaxLength = 10,
                IsShowUpDown = false
            };
            txt_value.MaxDecimalNumber = (int)Weldalio.Core.collection_profile.GetCodeDecimal(data.seccurity);
            txt_value.LostFocus += (sender, e) =>
            {
                TextBox txt = sender as TextBox;
                tip_lab.Visibility = Visibility.Visible;
                if (txt.Text == "")
                {
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;
                }
            };
            if (warnType == WarnType.ZDJ)
                txt_value.LostFocus += OnRisePriceTextBoxLostFocus;
            if (warnType == WarnType.GJXD)
                txt_value.LostFocus += OnFallPriceTextBoxLostFocus;
            return txt_value;
        }


        /// <summary>
        /// A target below the latest price is invalid. Otherwise the tip shows the distance as a
        /// percentage: latest 10 and target 11 give (11-10)/10 = 0.1, shown as "10.00" plus the
        /// percent unit. The tip ends visible in every case.
        /// </summary>
        private void OnRisePriceTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (double.TryParse((sender as TextBox).Text, out value))
            {
                if (value < newlastPrice)
                {
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJSZErrorfalse) + newlastPrice.ToString();
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;
                }
                else
                {
                    double add_num = ((value - newlastPrice) / newlastPrice);
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJSZ) + (add_num * 100).ToString("F2") + Warn.StrPresent;
                    tip_lab.SetForegroundKey(BrushKeys.DataFieldValue);
                    tip_lab.Tag = true;
                }

            }
            else
            {
                tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                tip_lab.SetForegroundKey(BrushKeys.DataRise);
                tip_lab.Tag = false;
            }
            tip_lab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A target above the latest price is invalid. Otherwise, latest 10 and target 9 give
        /// (10-9)/10, shown as "10.00" plus the percent unit.
        /// </summary>
        private void OnFallPriceTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (double.TryParse((sender as TextBox).Text, out value))
            {
                if (value > newlastPrice)
                {
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJXDErrorfalse) + newlastPrice.ToString();
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;

                }
                else
                {
                    double sub_num = ((newlastPrice - value) / newlastPrice);
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJXD) + (sub_num * 100).ToString("F2") + Warn.StrPresent;
                    tip_lab.SetForegroundKey(BrushKeys.DataFieldValue);
                    tip_lab.Tag = true;
                }
            }
            else
            {
                tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                tip_lab.SetForegroundKey(BrushKeys.DataRise);
                tip_lab.Tag = false;
            }
            tip_lab.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Only the space key is blocked; other hotkeys pass through.
        /// </summary>
        private void Texbox_PreviewKeyDownAction(Weldalio.Interface.HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
          
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
        }
        #endregion

    }
}
