/*
 * Builds the side panel where the user arranges tape modules: a header with a restore-defaults
 * button, a first grid of rows taken from the current market's type_custom_info entries whose key
 * appears in ModuleNames, a caption label, and a second grid of rows from the tab page definition.
 * Each row is a tape_item whose Tag is the moduleinfo it shows. Dragging a row inside either grid
 * writes the new order into tape_custom_manager.current, saves it and then raises
 * Section1PosChanged or Section2PosChanged; toggles on a row save and raise the same events, and
 * confirmed custom settings are forwarded as Custom_changed. Both grids are rebuilt every time the
 * control's visibility changes, so security must be set before it is first shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using System.Windows.Interactivity;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    public class TapeDiyControl : UserControl, ISecuritySettable
    {
        /// <summary>
        /// Gives the market used to look up section-one entries; IsBad is checked before either
        /// grid is filled. Set only through the security property.
        /// </summary>
        Security _security;
        WeldalioIcon image_btn_tip = new WeldalioIcon("DrawingGroup.Tip");
        WeldalioIcon image_btn_default = new WeldalioIcon("image.refresh");

        /// <summary>
        /// Holds four auto-height rows: header (0), section1 (1), caption label (2) and section2
        /// (3).
        /// </summary>
        Grid main_grid = new Grid();
        Grid section1 = new Grid();
        Grid section2 = new Grid();
        

        /// <summary>
        /// Keys allowed into section one, mapped to the text shown on their rows. Membership here
        /// decides which info.data entries save_section1_pos and reset_section1_panel touch;
        /// entries with other keys keep their slots untouched.
        /// </summary>
        Dictionary<string, string> ModuleNames = new Dictionary<string, string>()
        {
            {"BidAskBoard", "买卖档口"},
            {"StatusBoard", "盘口数据"}
        };
        public TapeDiyControl()
        {
            Border main_border = new Border();
            main_border.Child = main_grid;
            main_border.BorderThickness = new Thickness(1, 0, 0, 0);
            this.Content = main_border;
            main_border.SetBorderBrushKey("Brush.Border");


            //部分1的标题块
            DockPanel header2 = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 7, 0, 7) };
            StackPanel titles = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            Label title = new Label() { Content = "盘口自定义", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(0), Margin = new Thickness(0, 8, 0, 8) };
            // A focusable Label holding the refresh icon serves as the restore-defaults button;
            // its PreviewMouseLeftButtonDown handler below acts as the click.
            Label btn_default = new Label() { Width = 14, Height = 14, Margin = new Thickness(10, 0, 3, 0), Content = image_btn_default, Focusable = true };
            btn_default.VerticalAlignment = VerticalAlignment.Center;
            btn_default.ToolTip = "恢复默认";
            btn_default.SetBackgroundKey("Brush.Module");


            image_btn_tip.VerticalAlignment = VerticalAlignment.Center;
            image_btn_tip.Margin = new Thickness(5, 0, 0, 0);
            image_btn_tip.Width = 12; image_btn_tip.Height = 12;
            image_btn_tip.ToolTip = "您可以在下方添加并整理您的盘口显示内容，\n通过拖拽可以进行排序";
            
            DockPanel.SetDock(btn_default, Dock.Right);
            DockPanel.SetDock(image_btn_tip, Dock.Right);
            titles.Children.Add(title);
            titles.Children.Add(image_btn_tip);
            titles.Children.Add(btn_default);

            Label tipText = new Label() { Content = "设置将应用于所有沪深A股",
                                          BorderThickness = new Thickness(0, 0, 0, 1),
                                          Padding=new Thickness(10,8,10,10),
                                          HorizontalAlignment=HorizontalAlignment.Stretch,
                                          HorizontalContentAlignment=HorizontalAlignment.Center};
            tipText.SetBorderBrushKey("Brush.Border");
            tipText.SetFontSizeKey("FontSize.Smallest");
            DockPanel.SetDock(titles, Dock.Top);
            DockPanel.SetDock(tipText, Dock.Bottom);

            header2.Children.Add(titles);
            header2.Children.Add(tipText);
            Grid.SetRow(header2, 0);
            main_grid.Children.Add(header2);

            // Captured by the handler below so that a press while the confirmation box is already
            // open returns at once; it is set back to null once the dialog has closed, whatever
            // the answer.
            NotifyBox NotifyBox1 = null;
           
            btn_default.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (NotifyBox1 != null)
                {//已经在显示中...
                    return;
                }
                NotifyBox1 = new NotifyBox();
                NotifyBox1.Mode = NotifyType.Normal;
                NotifyBox1.MessageContent.Text = "是否要恢复默认设置?您添加的自定义卡将被隐藏，不会被删除！";
                NotifyBox1.MessageTitle.Visibility = Visibility.Collapsed;
                NotifyBox1.LeftButton.Content = "是";
                NotifyBox1.RightButton.Content = "否";
                NotifyBox1.ImageLabel.Visibility = Visibility.Collapsed;
                //让设置窗口模态显示
                var result = NotifyBox1.MakeNotifyWindow(NotifyBox1, 280, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示").ShowDialog();
                // Only an explicit yes (true) resets; answering no or closing the box leaves the
                // settings as they are.
                if (result.HasValue && result.Value == true)
                {
                    // Section one: restore the manager's module defaults, save and raise
                    // Section1PosChanged, then rebuild the rows from the restored data.
                    Weldalio.Sdk.Misc.tape_custom_manager.current.set_tape_module_default();
                    notify_section1_pos_changed();
                    reset_section1_panel();
                    // Section two keeps only the definitions whose key contains "page", each
                    // marked hidden; every other entry is left out of the list handed to
                    // set_tab_page_dafult. For example keys [pageA, TradingHistory, pageB] give
                    // [pageA (hidden), pageB (hidden)].
                    List<Weldalio.Sdk.Misc.moduleinfo> data = Weldalio.Sdk.Misc.tape_custom_manager.current.get_tab_page_definition();
                    List<Weldalio.Sdk.Misc.moduleinfo> new_data = new List<Weldalio.Sdk.Misc.moduleinfo>();
                    foreach (var item in data)
                    {
                        if (item.ModuleKey.Contains("page"))
                        {
                            item.isVisible = false;
                            new_data.Add(item);
                        }
                    }
                    Weldalio.Sdk.Misc.tape_custom_manager.current.set_tab_page_dafult(new_data);
                    notify_section2_pos_changed();
                    reset_section2_panel();
                }
                NotifyBox1 = null;
            };


            //部分1
            for (int i = 0; i < 4; ++i)
            {
                // Four auto-height rows indexed 0 to 3; header2 was already assigned row 0 above.
                RowDefinition row = new RowDefinition() { Height = GridLength.Auto };
                main_grid.RowDefinitions.Add(row);
            }
            #region --section1--
            Grid.SetRow(section1, 1);
            main_grid.Children.Add(section1);

            // Drag-reordering within section1. On PosChanged the row order is written back into
            // the manager's data first, and only then saved and announced, since
            // notify_section1_pos_changed persists whatever the manager holds at that moment.
            DragMovePosInGridBehavior drag_move_bhv = new DragMovePosInGridBehavior();
            drag_move_bhv.Attach(section1);
            drag_move_bhv.PosChanged += (sender, e) =>
            {
                save_section1_pos();
                notify_section1_pos_changed();
            };
            #endregion

            Label des = new Label() { Content = "更多(副窗区域设置)" ,Height=80,Padding=new Thickness(6),BorderThickness=new Thickness(0,0,0,1),VerticalContentAlignment=VerticalAlignment.Bottom,HorizontalContentAlignment=HorizontalAlignment.Center};
            des.SetBorderBrushKey("Brush.Border");
            Grid.SetRow(des, 2);
            main_grid.Children.Add(des);

            //部分2
            Grid.SetRow(section2, 3);
            main_grid.Children.Add(section2);
            DragMovePosInGridBehavior drag_move_bhv2 = new DragMovePosInGridBehavior();
            drag_move_bhv2.Attach(section2);
            // Same sequence for section two: save_section2_pos writes the new order, then the
            // manager is saved and Section2PosChanged is raised.
            drag_move_bhv2.PosChanged += (sender, e) =>
            {
                save_section2_pos();
                notify_section2_pos_changed();
            };
            // Starts hidden. IsVisibleChanged fires on both showing and hiding, and each time both
            // grids are rebuilt from the manager's current data, discarding the rows left from
            // before.
            this.Visibility = Visibility.Collapsed;
            this.IsVisibleChanged += (sender, e) =>
            {
                reset_section1_panel();
                reset_section2_panel();
            };
        }

        /// <summary>
        /// Raised after the manager has been saved, whenever rows in the matching grid are
        /// reordered, toggled or restored to defaults.
        /// </summary>
        public event EventHandler Section1PosChanged;
        public event EventHandler Section2PosChanged;
        /// <summary>
        /// Carries module_custom_changed from custom rows, with the row itself as sender.
        /// </summary>
        public event EventHandler Custom_changed;

        #region 处理逻辑
        /// <summary>
        /// Writes each item's moduleinfo into the slot of info.data that holds the listed key for
        /// the item's grid row; unlisted entries keep their places. Rows past the end are ignored.
        /// </summary>
        private void save_section1_pos()
        {
            type_custom_info info = tape_custom_manager.current.inquery(_security.market);
            if (info != null)
            {
                // Slot indexes of listed keys in data order; row N of section1 maps to listed[N].
                // With data keys [TradingHistory, StatusBoard, CapitalFlow, BidAskBoard], listed
                // is [1, 3], so the tape_item in row 0 is written to data[1] and the one in row 1
                // to data[3].
                List<int> listed = new List<int>();
                for (int i = 0; i < info.data.Count; ++i)
                {
                    if (ModuleNames.ContainsKey(info.data[i].ModuleKey)) listed.Add(i);
                }
                foreach (var item in section1.Children)
                {
                    // Each row also holds a grid-line Border; only tape_item children carry a
                    // moduleinfo Tag, so the lines are skipped.
                    if (item is tape_item)
                    {
                        int row = Grid.GetRow((item as tape_item));

                        if (row < listed.Count)
                        {
                            info.data[listed[row]] = (item as tape_item).Tag as moduleinfo;
                        }
                    }
                }
            }
        }
        private void save_section2_pos()
        {
            if (Weldalio.Sdk.Misc.tape_custom_manager.current.get_tab_page_definition() != null)
            {
                // One null slot per tape_item, so the list length equals the number of rows and
                // each item can be placed by its row index; a slot no row lands in stays null.
                List<moduleinfo> tmp_new_data = new List<moduleinfo>();
                foreach (var item in section2.Children)
                {
                    if (item is tape_item)
                    {
                        tmp_new_data.Add(null);
                    }
                }
                foreach (var item in section2.Children)
                {
                    if (item is tape_item)
                    {
                        int row = Grid.GetRow((item as tape_item));
                        if (row < tmp_new_data.Count)
                        {
                            // The Tag is replaced with a new moduleinfo carrying the same six
                            // values (fields is the same reference), and that new object is what
                            // goes into the list, so the updated definition holds different
                            // instances from the ones the rows were built with.
                            var minfo = (item as tape_item).Tag as moduleinfo;
                            (item as tape_item).Tag = new moduleinfo
                            {
                                ModuleKey = minfo.ModuleKey,
                                ModuleName = minfo.ModuleName,
                                fields = minfo.fields,
                                isCustom = minfo.isCustom,
                                isVisible = minfo.isVisible,
                                is_can_drag = minfo.is_can_drag
                            };
                            tmp_new_data[row] = (item as tape_item).Tag as moduleinfo;
                        }
                    }
                }
                // The list is in row order, that is, the order the drag left behind.
                Weldalio.Sdk.Misc.tape_custom_manager.current.update_tab_page_definition(tmp_new_data);
            }
        }
        private void reset_section1_panel()
        {
            // Clears rows and grid lines alike; row definitions are only ever added, so the grid
            // keeps as many as the longest list it has shown.
            section1.Children.Clear();
            if (_security.IsBad==false)
            {//好的...
                type_custom_info info = tape_custom_manager.current.inquery(_security.market);
                int index = 0;
                // index counts only listed keys, so rows stay contiguous from 0 even when unlisted
                // entries sit between listed ones in info.data.
                foreach (var item in info.data)
                {
                    if(ModuleNames.ContainsKey(item.ModuleKey))
                    {
                        tape_item f = new tape_item(ModuleNames[item.ModuleKey], item.isVisible, item.isCustom, GetTapeType(item.ModuleKey));
                        f.Margin = new Thickness(3);
                        if(item.isCustom) f.module_custom_changed += (sender, e) =>
                        {
                            notify_custom_changed(sender, e);
                        };
                        f.module_add_or_del += (sender, e) =>
                        {
                            notify_section1_pos_changed();
                        };
                        // Tag holds the info.data entry itself, so the row's add/remove toggle
                        // writes isVisible straight into the manager's data before
                        // module_add_or_del triggers the save.
                        f.Tag = item;
                        section1.Children.Add(f);
                        if (index >= section1.RowDefinitions.Count)
                        {
                            RowDefinition row = new RowDefinition() { Height = GridLength.Auto };
                            section1.RowDefinitions.Add(row);
                        }
                        // A bottom-border line placed in the same row as the item serves as the
                        // row separator.
                        var grid_line = new Border();
                        grid_line.Margin = new Thickness(8, 0, 8, 0);
                        grid_line.BorderThickness = new Thickness(0, 0, 0,1);
                        grid_line.SetBorderBrushKey("Brush.Border");
                        section1.Children.Add(grid_line);
                        Grid.SetRow(grid_line, index);

                        Grid.SetRow(f, index++);
                    }
                }
            }
        }
        /// <summary>
        /// Builds one row for every tab page definition, in list order, labelled with the
        /// definition's own ModuleName; is_can_drag goes to dragable, which also enables or
        /// disables the row.
        /// </summary>
        public void reset_section2_panel()
        {
            section2.Children.Clear();
            if (_security.IsBad==false)
            {//好的...
                List<moduleinfo> mi = Weldalio.Sdk.Misc.tape_custom_manager.current.get_tab_page_definition();
                int index = 0;
                foreach (var item in mi)
                {
                    tape_item f = new tape_item(item.ModuleName, item.isVisible, item.isCustom, GetTapeType(item.ModuleKey));
                    f.Margin = new Thickness(3);
                    if (item.isCustom) f.module_custom_changed += (sender, e) =>
                    {
                        notify_custom_changed(sender, e);
                    };
                    f.module_add_or_del += (sender, e) =>
                    {
                        notify_section2_pos_changed();
                    };
                    f.Tag = item;
                    f.dragable = item.is_can_drag;
                    section2.Children.Add(f);
                    if (index >= section2.RowDefinitions.Count)
                    {
                        RowDefinition row = new RowDefinition() { Height = GridLength.Auto };
                        section2.RowDefinitions.Add(row);
                    }
                    var grid_line = new Border();
                    grid_line.Margin = new Thickness(8, 0, 8, 0);
                    grid_line.BorderThickness = new Thickness(0, 0, 0, 1);
                    grid_line.SetBorderBrushKey("Brush.Border");
                    section2.Children.Add(grid_line);
                    Grid.SetRow(grid_line, index);

                    Grid.SetRow(f, index++);
                }
            }
        }
        /// <summary>
        /// Maps a module key to the icon kind shown on its row; any key not listed here yields
        /// MyNew.
        /// </summary>
        public TapeType GetTapeType(string key)
        {
            switch (key)
            {
                case "StatusBoard":
                    return TapeType.PanKouData;
                case "BidAskBoard":
                    return TapeType.BuyQueue;
                case "TradingHistory":
                    return TapeType.Mingxi;
                case "chips_label":
                    return TapeType.ChouMa;
                case "SecurityBriefBoard":
                    return TapeType.CaiWu;
                case "CapitalFlow":
                    return TapeType.Zijing;
                default:
                    return TapeType.MyNew;
            }
        }
        /// <summary>
        /// Saves the manager first so that Section1PosChanged handlers see the persisted settings;
        /// the event carries empty EventArgs.
        /// </summary>
        private void notify_section1_pos_changed()
        {
            tape_custom_manager.current.save();
            if (Section1PosChanged != null)
            {
                Section1PosChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Same save-then-raise order as for section one.
        /// </summary>
        private void notify_section2_pos_changed()
        {
            tape_custom_manager.current.save();
            if (Section2PosChanged != null)
            {
                Section2PosChanged(this, new EventArgs());
            }
        }

        #endregion
        //自定义信息有改变
        public void notify_custom_changed(object sender, EventArgs e)
        {
            // Passes the original sender through, so handlers receive the tape_item whose settings
            // dialog was confirmed, not this control.
            if (Custom_changed != null)
            {
                Custom_changed(sender, e);
            }
        }
        #region ISecuritySettable 接口实现

        /// <summary>
        /// Only stores the value; nothing is rebuilt until the next visibility change.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
            }
        }

        #endregion
    }
}
