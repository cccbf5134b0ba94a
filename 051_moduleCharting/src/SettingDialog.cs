/*
 * Builds and runs a WPF settings panel for a chart indicator pack: the constructor lays out an
 * instruction box, a parameter area and a button row whose sizes and visible buttons depend on the
 * concrete pack type. Callers then fill the area through set_left_param (numeric parameters),
 * set_right_param or SetFormulaRightParam (per-line visibility, width and colour), and
 * set_parent_window, which must run before any button is clicked because every button handler
 * closes parent_window. Edits write straight into the series or line objects, set is_has_modify
 * and call the optional replot delegate, so the chart updates live. check_list_param validates
 * every spin box and pushes the values back into the pack, and it runs on OK, on "apply to all
 * periods" and on each left click in the host window.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using System.Windows.Media.Effects;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    /// <summary>
    /// A single palette and popup are shared by every colour swatch; each swatch's Tag holds the
    /// series or line it edits, and ColorChanged writes the picked index back through that Tag.
    /// </summary>
    public class SettingDialog : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the indicator description; set_introduce turns it into a wrapped, read-only,
        /// scrollable box.
        /// </summary>
        private System.Windows.Controls.TextBox lb_instruction = new System.Windows.Controls.TextBox();
        /// <summary>
        /// Added to the button row only when the pack is not a CandleMaPack; some pack types
        /// collapse it afterwards.
        /// </summary>
        public NomalBtn btn_set_default = new NomalBtn("") { VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Replaced in the constructor by a new NomalBtn labelled for applying the settings to all
        /// periods, so this initializer's instance is never shown.
        /// </summary>
        public System.Windows.Controls.Button btn_default = new NomalBtn("") { VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Created only for CandleMaPack, so it stays null for every other pack type.
        /// </summary>
        public System.Windows.Controls.Button add_group_btn;
        /// <summary>
        /// Optional callback run after every edit so the chart redraws immediately; every caller
        /// checks it for null first.
        /// </summary>
        private Weldalio.Sdk.ReplotPackDelegate _del_replot_pack;
        private SecuritySeriesPack _pack;
        private Weldalio.Sdk.Controls.IndexedPalette ColorPalette;
        /// <summary>
        /// StaysOpen is false, so a click outside the palette closes the popup without a colour
        /// being chosen.
        /// </summary>
        private TopMostPopup ColorPup = new TopMostPopup() { Focusable = true, IsActiovePop = false, Topmost = false, StaysOpen = false };
        public WeldalioWindow parent_window;
        private const int left_stack_width = 196;
        private Border br_left = new Border();
        private Border br_right = new Border();
        /// <summary>
        /// Filled by set_left_param in the same order as its name_to_param list, so index i matches
        /// parameter i; cleared before each rebuild.
        /// </summary>
        public List<NumberTextBoxSpin> list_left_box = new List<NumberTextBoxSpin>();
        /// <summary>
        /// One entry per line that has a width box; set_right_param skips some series, so this list
        /// can be shorter than list_check_box.
        /// </summary>
        public List<NumberTextBoxSpin> list_right_box = new List<NumberTextBoxSpin>();
        public List<CheckBox> list_check_box = new List<CheckBox>();
        public List<System.Windows.Controls.Label> list_right_color = new List<System.Windows.Controls.Label>();
        /// <summary>
        /// Set by any edit in the dialog; the "apply to all periods" handler clears it on the
        /// pack's stored dialog after saving.
        /// </summary>
        public bool is_has_modify = false;
        /// <summary>
        /// Shown only in the CandleMaPack layout, as the top of the left group column; its width
        /// matches the left column border.
        /// </summary>
        public StackPanel left_stack_panel = new StackPanel() { Height = 249, Width = left_stack_width };

        /// <summary>
        /// del_replot_pack may be null, in which case edits are only recorded and the chart is not
        /// redrawn.
        /// </summary>
        public SettingDialog(SecuritySeriesPack pack, ReplotPackDelegate del_replot_pack = null)
        {
            // The palette raises ColorChanged when a colour is picked, so one handler serves every
            // swatch built later.
            this.ColorPalette = new Weldalio.Sdk.Controls.IndexedPalette(new System.Windows.RoutedEventHandler(this.ColorChanged));

            this.ColorPup.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            this.ColorPup.Child = this.ColorPalette;
            this._pack = pack;

            // is_candle is true only for CandleMaPack; that pack gets a wider two-column layout
            // and no instruction box.
            bool is_candle = pack is CandleMaPack;
            if (del_replot_pack != null)
            {
                this._del_replot_pack = del_replot_pack;
            }

            // LastChildFill is false so no child stretches; each child is docked explicitly and
            // keeps the size set below.
            DockPanel main_panel = new DockPanel() { LastChildFill = false, Width = 400, Height = 320 };
            this.Content = main_panel;

            // Placeholder text; set_introduce replaces it with the real description.
            this.lb_instruction.Text = "指标说明";
            if (is_candle == false)
                main_panel.Children.Add(lb_instruction);
            this.lb_instruction.Height = 94;
            this.lb_instruction.Width = 382;
            DockPanel.SetDock(lb_instruction, Dock.Top);
            lb_instruction.Margin = new Thickness(0, 10, 0, 10);

            DockPanel bottom_panel = new DockPanel();
            main_panel.Children.Add(bottom_panel);
            // The button row is added before the parameter panel so it claims the bottom edge
            // before the top-docked panel takes its space.
            DockPanel.SetDock(bottom_panel, Dock.Bottom);

            btn_set_default.Content = "恢复默认";
            btn_set_default.Margin = new Thickness(9, 0, 0, 0);

            if ((pack is CandleMaPack) == false)
                bottom_panel.Children.Add(btn_set_default);

            // Uses the default Left dock from the DockPanel, set again explicitly below.
            this.btn_default = new NomalBtn("") { Content = "应用于全部周期", Margin = new Thickness(2, 0, 2, 0) };
            bottom_panel.Children.Add(btn_default);

            Weldalio.Sdk.Controls.DialogButton close = new Weldalio.Sdk.Controls.DialogButton("Common.DialogCancel") { Margin = new Thickness(0, 0, 9, 0) };

            // close is added before ok and both dock Right, so close takes the rightmost slot and
            // ok sits just to its left.
            bottom_panel.Children.Add(close);
            DockPanel.SetDock(btn_default, Dock.Left);

            Weldalio.Sdk.Controls.OkButton ok = new Weldalio.Sdk.Controls.OkButton() { Margin = new Thickness(0, 0, 10, 0) };
            bottom_panel.Children.Add(ok);

            // Trend packs apply changes in place: the all-periods button is hidden and OK is
            // relabelled as an apply action.
            if (pack is TrendBasePack)
            {
                btn_default.Visibility = Visibility.Collapsed;
                ok.Content = "应用";
            }

            DockPanel.SetDock(ok, Dock.Right);
            DockPanel.SetDock(close, Dock.Right);
            bottom_panel.LastChildFill = false;

            // Parameter area: the left and right bordered grids are docked into it at the end of
            // the constructor.
            var panel = new DockPanel() { LastChildFill = false };
            main_panel.Children.Add(panel);
            panel.LastChildFill = false;
            DockPanel.SetDock(panel, Dock.Top);

            // CandleMaPack layout: a 196-pixel group column on the left (default-parameter header,
            // stack and a new-group button) next to the usual parameter borders, in a
            // 588-pixel-wide panel.
            if (is_candle == true)
            {
                main_panel.Margin = new Thickness(8, 0, 8, 0);
                main_panel.Width = 588;
                main_panel.Height = 320;

                DockPanel left_panel = new DockPanel() { LastChildFill = false, Width = 196, Height = 279 };
                var brd_left_panel = new Border() { Margin = new Thickness(0, 0, 10, 0), Width = 196, Height = 279, Child = left_panel, BorderThickness = new Thickness(1) };
                brd_left_panel.SetBorderBrushKey("Brush.Sunken");
                panel.Children.Add(brd_left_panel);
                DockPanel.SetDock(brd_left_panel, Dock.Left);

                left_panel.Children.Add(left_stack_panel);
                DockPanel.SetDock(left_stack_panel, Dock.Top);

                var group_panel = new DockPanel();
                left_panel.Children.Add(group_panel);
                DockPanel.SetDock(group_panel, Dock.Bottom);

                // The "new" Tag marks this as the add-group button for handlers that read the Tag.
                add_group_btn = new NomalBtn("") { Content = "+新建组", Margin = new Thickness(5, 0, 0, 5), Tag = "new" };

                group_panel.LastChildFill = false;
                group_panel.Children.Add(add_group_btn);
                group_panel.Width = 196;
                group_panel.Height = 30;
                group_panel.SetBackgroundKey("Brush.Window");
                DockPanel.SetDock(add_group_btn, Dock.Left);

                Label label_left_stack = new Label() { Content = "默认参数" };
                left_stack_panel.Children.Add(label_left_stack);
                left_stack_panel.SetBackgroundKey("Brush.Window");

                label_left_stack.SetBackgroundKey("Brush.HighLight");

                panel.Width = 584;
                panel.Height = 282;
            }
            else if (pack is Candle9ZhuanPack)
            {
                // Adds an underlined help link to the button row that opens a web page in the
                // browser when clicked.
                TextBlock tblk = new TextBlock() { Text = "使用详解", TextDecorations = TextDecorations.Underline, Foreground = QuickBrushes.DataCandleFall };
                tblk.MouseLeftButtonDown += (s1, e1) =>
                {
                    ExplorerHelper.OpenHttp("http://community.example/topic.shtml");
                };

                bottom_panel.Children.Add(tblk);
                DockPanel.SetDock(tblk, Dock.Left);

                // Display-only packs: the parameter area is shrunk to zero and OK and
                // restore-default are hidden, so only the description and close remain.
                main_panel.Height = 143;
                panel.Width = 0;
                panel.Height = 0;

                tblk.Margin = new Thickness(10, 0, 0, 8);

                ok.Margin = new Thickness(0, 0, 10, 0);
                ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is CandleOBV_Pack)
            {
                main_panel.Height = 143;
                panel.Width = 0;
                panel.Height = 0;

                ok.Margin = new Thickness(0, 0, 10, 0);
                ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is CandleCapitalWarehousePack)
            {
                lb_instruction.Height = 300;
                main_panel.Height = 350;
                panel.Width = 0;
                panel.Height = 0;

                ok.Margin = new Thickness(0, 0, 10, 0);
                ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                close.Margin = new Thickness(0, 0, 9, 2);

            }
            else if (pack is CandleFundBarginHuntingPack)
            {
                main_panel.Height = 350;
                lb_instruction.Height = 300;
                panel.Width = 0;
                panel.Height = 0;

                ok.Margin = new Thickness(0, 0, 10, 0);
                ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                close.Margin = new Thickness(0, 0, 9, 2);
            }
            else if (pack is CandleLgtMoneyPack || pack is CandleLgtPositionPack || pack.pack_name == "RZRQ")//融资融券未完全复用这个功能 就写死了
            {
                main_panel.Height = 250;
                lb_instruction.Height = 190;
                panel.Width = 0;
                panel.Height = 0;

                ok.Margin = new Thickness(0, 0, 10, 0);
                ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                close.Margin = new Thickness(0, 0, 9, 2);
            }
            else
            {
                // Regular indicator packs: the parameter area height grows with the expected
                // number of lines, EXPMA tallest, then BOLL, then every other pack.
                if (pack is CandleExpmaPack)
                {
                    main_panel.Height = 433;
                    panel.Width = 382;
                    panel.Height = 278;
                }
                else if (pack is CandleBollPack)
                {
                    main_panel.Height = 346;
                    panel.Width = 382;
                    panel.Height = 180;
                }
                else
                {
                    main_panel.Height = 326;
                    panel.Width = 382;
                    panel.Height = 160;
                }

                btn_default.Margin = new Thickness(10, 0, 0, 0);
                ok.Margin = new Thickness(0, 0, 10, 0);
                bottom_panel.Margin = new Thickness(0, 0, 0, 15);
            }

            // br_left (166 px) and br_right (202 px) hold the grids built by set_left_param and
            // the right-side builders; their heights are set later in set_parent_window.
            br_left.Width = 166;
            br_left.SetBorderBrushKey("Brush.Sunken");
            br_left.BorderThickness = new Thickness(1);

            br_left.Margin = new Thickness(0);
            panel.Children.Add(br_left);
            DockPanel.SetDock(br_left, Dock.Left);

            br_right.Width = 202;
            br_right.Margin = new Thickness(0);
            br_right.SetBorderBrushKey("Brush.Sunken");
            br_right.BorderThickness = new Thickness(1);

            panel.Children.Add(br_right);
            DockPanel.SetDock(br_right, Dock.Right);

            // OK commits: validates and pushes all values, stores this dialog on the pack, then
            // closes the host window with a true result; parent_window must already be set.
            ok.Click += (sender, e) =>
            {
                // Cleared first so closing through a button does not trigger the pack's close-time
                // prompt.
                this._pack.is_need_show_tip_when_close = false;
                this.check_list_param();
                _pack._setting_dialog = this;
                this.parent_window.DialogResult = true;
                this.parent_window.Close();
            };

            // Cancel closes with a false result; for a CandleMaPack it also asks the pack to undo
            // a group added during this session.
            close.Click += (sender, e) =>
            {
                this._pack.is_need_show_tip_when_close = false;
                if (this._pack is CandleMaPack)
                {
                    this._pack.cancel_add_group();
                }
                this.parent_window.DialogResult = false;
                this.parent_window.Close();
            };



            // "Apply to all periods": validates and pushes the values like OK, then saves them
            // with the true flag, through the formula path for formula packs and save_param
            // otherwise.
            btn_default.Click += (sender, e) =>
            {
                this._pack.is_need_show_tip_when_close = false;
                check_list_param();

                if (_pack is CandleFormulaPack)
                {
                    _pack.SaveFormulaSet(_pack, true);
                }
                else
                {
                    this._pack.save_param(true);
                }

                // Reads the dialog stored on the pack, not this instance, so _pack._setting_dialog
                // must already refer to a dialog by this point.
                _pack._setting_dialog.is_has_modify = false;
                this.parent_window.DialogResult = true;
                this.parent_window.Close();
            };
        }

        /// <summary>
        /// Runs CheckParam on every left and right spin box, then copies the dialog state into the
        /// pack, so both lists must already have been built by the set_*_param methods.
        /// </summary>
        public void check_list_param()
        {
            foreach (var box in list_left_box)
            {
                box.text_box.CheckParam();
            }

            foreach (var box in list_right_box)
            {
                box.text_box.CheckParam();
            }
            // Formula packs save their set with the false flag here; the true flag is used only by
            // the all-periods button.
            if (_pack is CandleFormulaPack)
            {
                _pack.SaveFormulaSet(_pack, false);
            }
            else
            {
                _pack.update_setting_dialog_set(_pack); //跟新所有
            }
        }

        /// <summary>
        /// Call after construction; the text then wraps and scrolls vertically, and the read-only
        /// flag stops users editing the description.
        /// </summary>
        public void set_introduce(string text)
        {
            this.lb_instruction.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            this.lb_instruction.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.lb_instruction.TextWrapping = TextWrapping.Wrap;
            this.lb_instruction.Text = text;
            this.lb_instruction.SetFontSizeKey("FontSize.Smallest");

            this.lb_instruction.IsReadOnly = true;
            this.lb_instruction.TextAlignment = TextAlignment.Justify;
        }

        /// <summary>
        /// Must be called before any button is clicked, since all three button handlers close this
        /// window.
        /// </summary>
        public void set_parent_window(Weldalio.UI.Controls.WeldalioWindow window)
        {
            parent_window = window;

            // Each left click anywhere in the host window validates and commits the current
            // values; calling this method twice attaches the handler twice.
            parent_window.MouseLeftButtonDown += (sender, e) =>
            {
                check_list_param();
            };

            // EXPMA is tested before the "MA指标" match because a title containing EXPMA followed by
            // that suffix would also contain it; EXPMA gets 288 - 26 = 262 pixels.
            if (parent_window.Title.IndexOf("EXPMA") >= 0)
            {
                br_left.Height = this.br_right.Height = 288 - 26;
            }
            else if (parent_window != null && parent_window.Title.IndexOf("MA指标") >= 0)
            {
                br_left.Height = this.br_right.Height = 279;
            }
            else if ((parent_window != null && parent_window.Title.IndexOf("神奇九转") >= 0)
                || (parent_window != null && parent_window.Title.IndexOf("成交对比") >= 0))
            {
                // These titles keep the border heights unchanged and only hide the all-periods
                // button.
                btn_default.Visibility = Visibility.Collapsed;
            }
            else if (parent_window != null && parent_window.Title.IndexOf("OBV") >= 0)
            {
                // Zero height hides both parameter borders completely for this indicator.
                br_left.Height = this.br_right.Height = 0;
                btn_default.Visibility = Visibility.Collapsed;
            }
            else if (parent_window.Title.IndexOf("BOLL") >= 0)
            {
                br_left.Height = this.br_right.Height = 180;
            }
            else
            {
                br_left.Height = this.br_right.Height = 160;
            }
        }

        /// <summary>
        /// 设置左边的dialog参数
        /// </summary>
        public void set_left_param(ref List<KeyValuePair<string, param_struct>> name_to_param)
        {
            // Two 93-pixel columns, parameter name and value, with a 28-pixel header row followed
            // by one row per parameter.
            Grid grid = new Grid() { Margin = new Thickness(10, 7, 0, 0) };

            for (int i = 0; i < 2; i++)
            {
                var col = new ColumnDefinition();
                grid.ColumnDefinitions.Add(col);
                grid.ColumnDefinitions[i].Width = new GridLength(93, GridUnitType.Pixel);
            }

            // Row count is parameters plus the header; three parameters give 4 rows, 112 pixels in
            // all.
            int total_row = name_to_param.Count + 1;
            for (int i = 0; i < total_row; i++)
            {
                var row = new RowDefinition();
                grid.RowDefinitions.Add(row);
                grid.RowDefinitions[i].Height = new GridLength(28, GridUnitType.Pixel);
            }

            //参数头title
            var tip1_label = new Label() { Content = "参数名称", };
            grid.Children.Add(tip1_label);
            Grid.SetRow(tip1_label, 0);
            Grid.SetColumn(tip1_label, 0);

            var tip2_label = new Label() { Content = "参数值" };
            grid.Children.Add(tip2_label);
            Grid.SetRow(tip2_label, 0);
            Grid.SetColumn(tip2_label, 1);

            br_left.Child = grid;

            //参数名和值
            int index = 1;

            // Cleared before refilling so check_list_param never validates boxes from an earlier
            // build.
            this.list_left_box.Clear();

            foreach (var pair in name_to_param)
            {
                var name_label = new Label() { Content = pair.Key };
                grid.Children.Add(name_label);
                Grid.SetRow(name_label, index);
                Grid.SetColumn(name_label, 0);

                param_struct loc_struct = pair.Value;
                // The spin box is bounded by the parameter's max and min; MaxLength 3 further
                // limits typed values to three characters.
                var text_box = new NumberTextBoxSpin(loc_struct.max_param, loc_struct.min_param) { LabelName = pair.Key };

                text_box.text_box.MaxLength = 3;

                text_box.text_box.TextChanged -= (sender, e) =>
                {

                };

                // is_first is local to each iteration, so every box ignores only its own first
                // TextChanged, expected from the assignment of the current value below; without
                // it, building the dialog would mark it modified and trigger a replot.
                bool is_first = true;
                text_box.text_box.TextChanged += (sender, e) =>
                {
                    if (is_first == true)
                    {
                        is_first = false;
                        return;
                    }

                    is_has_modify = true;
                    if (_del_replot_pack != null)
                    {
                        _del_replot_pack();
                    }
                };

                text_box.HorizontalAlignment = HorizontalAlignment.Left;

                text_box.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                text_box.Width = 50;
                text_box.Height = 20;

                // Setting the text after the handler is attached raises the first TextChanged,
                // which the flag above swallows.
                text_box.text_box.Text = loc_struct.cur_param.ToString();

                grid.Children.Add(text_box);

                // Added in name_to_param order, so list_left_box[i] corresponds to the i-th
                // parameter.
                list_left_box.Add(text_box);

                Grid.SetRow(text_box, index);
                Grid.SetColumn(text_box, 1);
                index++;
            }
        }

        /// <summary>
        /// 设置右边的dialog参数
        /// </summary>
        public void set_right_param(ref List<BaseSeries> list_series)
        {
            // Three columns: line name with a visibility check box, line width, and colour swatch.
            Grid grid = new Grid();
            grid.Margin = new Thickness(10, 7, 0, 0);
            const int col_num = 3;

            //列宽
            for (int i = 0; i < col_num; i++)
            {
                var col = new ColumnDefinition();
                grid.ColumnDefinitions.Add(col);

                // The DKX pack widens the name column from 65 to 73 pixels, making the grid 189
                // pixels instead of 181.
                int a_width = 65;
                int b_width = 53;
                int c_width = 63;
                if (_pack is CandleDkxPack)
                {
                    a_width = 73;
                }
                if (i == 0)
                    grid.ColumnDefinitions[i].Width = new GridLength(a_width, GridUnitType.Pixel);
                else if (i == 1)
                    grid.ColumnDefinitions[i].Width = new GridLength(b_width, GridUnitType.Pixel);
                else
                    grid.ColumnDefinitions[i].Width = new GridLength(c_width, GridUnitType.Pixel);

            }

            //行高
            int total_row = list_series.Count + 1;
            for (int i = 0; i < total_row; i++)
            {
                var row = new RowDefinition();
                grid.RowDefinitions.Add(row);
                grid.RowDefinitions[i].Height = new GridLength(28, GridUnitType.Pixel);
            }

            //参数头title
            list_right_box.Clear();
            list_right_color.Clear();
            list_check_box.Clear();

            var cul1_label = new Label() { Content = "指标线" };
            grid.Children.Add(cul1_label);
            Grid.SetRow(cul1_label, 0);
            Grid.SetColumn(cul1_label, 0);

            var cul2_label = new Label() { Content = " 线宽" };
            grid.Children.Add(cul2_label);
            Grid.SetRow(cul2_label, 0);
            Grid.SetColumn(cul2_label, 1);

            var cul3_label = new Label() { Content = "    颜色" };
            grid.Children.Add(cul3_label);
            Grid.SetRow(cul3_label, 0);
            Grid.SetColumn(cul3_label, 2);

            br_right.Child = grid;

            int index = 1;
            // Each series gets a check box in column 0 that toggles is_show directly; most also
            // get a width box and a colour swatch.
            foreach (BaseSeries pair in list_series)
            {//整个指标进度循环

                var th_panel = new DockPanel() { Width = 74 };
                var check_box = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };
                th_panel.Children.Add(check_box);
                list_check_box.Add(check_box);
                DockPanel.SetDock(check_box, Dock.Left);
                // Set before the Checked and Unchecked handlers are attached, so the initial state
                // does not mark the dialog modified.
                check_box.IsChecked = pair.is_show;

                // Checked and Unchecked both copy IsChecked into is_show, flag the change and ask
                // for a replot.
                check_box.Checked += (sender, e) =>
                {
                    pair.is_show = check_box.IsChecked.Value;

                    is_has_modify = true;
                    if ((_del_replot_pack != null))
                    {
                        _del_replot_pack();
                    }
                };

                check_box.Unchecked += (sender, e) =>
                {
                    pair.is_show = check_box.IsChecked.Value;

                    is_has_modify = true;
                    if ((_del_replot_pack != null))
                    {
                        _del_replot_pack();
                    }
                };
                Label check_label = new Label();
                th_panel.Children.Add(check_label);
                DockPanel.SetDock(check_label, Dock.Left);
                check_label.Content = pair.name;
                check_label.VerticalAlignment = VerticalAlignment.Center;

                grid.Children.Add(th_panel);
                Grid.SetRow(th_panel, index);
                Grid.SetColumn(th_panel, 0);

                // These two series keep their name row and checkbox but get no width box or
                // colour, so list_right_box and list_right_color are shorter than list_check_box.
                if(pair.name == "顶背离" || pair.name == "解读")
                {
                    index++;
                    continue;
                }

                // Only the name column is widened for this series; it still gets a width box and a
                // swatch in the else branch.
                if (pair.name == "MADKX")
                {
                    th_panel.Width = 90;
                }
                //谷底展示锁定 但是仅限于股票和指数成交量
                if (pair.name == "虚拟成交量")
                {
                    // These volume rows are shown only for the listed stock and index markets;
                    // Hidden keeps their space in the grid, unlike Collapsed.
                    if (_pack.security.market.IsOneOf(new Market[] { Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.ShanghaiRisk}))
                    {
                        th_panel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        th_panel.Visibility = Visibility.Hidden;
                    }
                    // The label spans the name and width columns, and no width box or swatch is
                    // created for it.
                    Grid.SetColumnSpan(th_panel, 2);
                    th_panel.Width = 150;
                }
                else if (pair.name == "虚拟成交额")
                {
                    if (_pack.security.market.IsOneOf(new Market[] { Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.ShanghaiRisk }))
                    {
                        th_panel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        th_panel.Visibility = Visibility.Hidden;
                    }
                    Grid.SetColumnSpan(th_panel, 2);
                    th_panel.Width = 150;
                }
                else
                {

                    // Line width is limited to 1 to 9 by the spin box bounds and to one digit by
                    // MaxLength.
                    var text_box = new NumberTextBoxSpin(9, 1);
                    text_box.text_box.MaxLength = 1;
                    text_box.text_box.TextChanged -= (sender, e) =>
                    {

                    };

                    // Same first-change guard as in set_left_param: the width assignment below
                    // does not count as an edit.
                    bool is_first = true;

                    text_box.text_box.TextChanged += (sender, e) =>
                    {
                        if (is_first == true)
                        {
                            is_first = false;
                            return;
                        }

                        is_has_modify = true;
                        if (_del_replot_pack != null)
                        {
                            _del_replot_pack();
                        }
                    };

                    text_box.HorizontalAlignment = HorizontalAlignment.Left;

                    text_box.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                    text_box.Width = 50;
                    text_box.Height = 20;

                    text_box.text_box.Text = pair._line_width.ToString();

                    grid.Children.Add(text_box);
                    Grid.SetRow(text_box, index);
                    Grid.SetColumn(text_box, 1);
                    list_right_box.Add(text_box);

                    var br = new Border() { BorderThickness = new Thickness(1) };
                    br.SetBorderBrushKey("TextBox.Static.Border");

                    var lb_color = new System.Windows.Controls.Label();
                    br.Child = lb_color;
                    br.Width = 48;
                    br.Height = 20;

                    lb_color.Width = 40;
                    lb_color.Height = 14;
                    // The Tag links the swatch to its series; both the click handler and
                    // ColorChanged read it.
                    lb_color.Tag = pair;

                    // ColorIndex is an index string into the palette, turned into a resource key
                    // for the swatch background.
                    lb_color.SetBackgroundKey(IndexedPalette.IndexToBrushKey(pair.ColorIndex));

                    grid.Children.Add(br);
                    Grid.SetRow(br, index);
                    Grid.SetColumn(br, 2);

                    list_right_color.Add(lb_color);

                    // Opens the shared palette beside this swatch, moving the highlight from the
                    // previously selected colour to this series' colour.
                    lb_color.MouseLeftButtonUp += (sender, e) =>
                    {

                        this.ColorPup.PlacementTarget = br;

                        this.ColorPalette.MakeUnFocus(this.ColorPalette.SelectedBrushIndex);

                        // int.Parse throws if ColorIndex is not an integer string.
                        int index_color = int.Parse((lb_color.Tag as BaseSeries).ColorIndex);

                        // TargetLable tells the palette which swatch the next pick belongs to.
                        this.ColorPalette.TargetLable = lb_color;
                        this.ColorPalette.SelectedBrushIndex = index_color;
                        this.ColorPalette.MakeFocus(index_color);
                        this.ColorPup.IsOpen = true;
                    };

                    index++;
                }

            }
        }

        /// <summary>
        /// Formula counterpart of set_right_param, working on LineInfo entries; it always creates a
        /// width box and a swatch for each entry, so the three lists stay one-to-one with
        /// ListLineInfo.
        /// </summary>
        public void SetFormulaRightParam(ref List<LineInfo> ListLineInfo)
        {
            Grid grid = new Grid();
            grid.Margin = new Thickness(10, 7, 0, 0);
            const int col_num = 3;

            //列宽
            for (int i = 0; i < col_num; i++)
            {
                var col = new ColumnDefinition();
                grid.ColumnDefinitions.Add(col);

                int a_width = 65;
                int b_width = 53;
                int c_width = 63;
                if (_pack is CandleDkxPack)
                {
                    a_width = 73;
                }
                if (i == 0)
                    grid.ColumnDefinitions[i].Width = new GridLength(a_width, GridUnitType.Pixel);
                else if (i == 1)
                    grid.ColumnDefinitions[i].Width = new GridLength(b_width, GridUnitType.Pixel);
                else
                    grid.ColumnDefinitions[i].Width = new GridLength(c_width, GridUnitType.Pixel);

            }

            //行高
            int total_row = ListLineInfo.Count + 1;
            for (int i = 0; i < total_row; i++)
            {
                var row = new RowDefinition();
                grid.RowDefinitions.Add(row);
                grid.RowDefinitions[i].Height = new GridLength(28, GridUnitType.Pixel);
            }

            //参数头title
            list_right_box.Clear();
            list_right_color.Clear();
            list_check_box.Clear();

            var cul1_label = new Label() { Content = "指标线" };
            grid.Children.Add(cul1_label);
            Grid.SetRow(cul1_label, 0);
            Grid.SetColumn(cul1_label, 0);

            var cul2_label = new Label() { Content = " 线宽" };
            grid.Children.Add(cul2_label);
            Grid.SetRow(cul2_label, 0);
            Grid.SetColumn(cul2_label, 1);

            var cul3_label = new Label() { Content = "    颜色" };
            grid.Children.Add(cul3_label);
            Grid.SetRow(cul3_label, 0);
            Grid.SetColumn(cul3_label, 2);

            br_right.Child = grid;

            int index = 1;
            
            // Each LineInfo gets a row index even when its controls are not added, so later lines
            // keep their positions.
            foreach (var pair in ListLineInfo)
            {//整个指标进度循环

                var th_panel = new DockPanel() { Width = 74 };
                var check_box = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };
                th_panel.Children.Add(check_box);
                list_check_box.Add(check_box);
                DockPanel.SetDock(check_box, Dock.Left);
                // Initial state is set before the handlers are attached, so it is not counted as a
                // modification.
                check_box.IsChecked = pair.IsShow;
                check_box.Checked += (sender, e) =>
                {
                    pair.IsShow = check_box.IsChecked.Value;

                    is_has_modify = true;
                    if ((_del_replot_pack != null))
                    {
                        _del_replot_pack();
                    }
                };

                check_box.Unchecked += (sender, e) =>
                {
                    pair.IsShow = check_box.IsChecked.Value;

                    is_has_modify = true;
                    if ((_del_replot_pack != null))
                    {
                        _del_replot_pack();
                    }
                };
                Label check_label = new Label();
                th_panel.Children.Add(check_label);
                DockPanel.SetDock(check_label, Dock.Left);
                check_label.Content = pair.LineName;
                check_label.VerticalAlignment = VerticalAlignment.Center;

                if (pair.Type != "MACD_Dbl")    //MACD双显不能显示选项 当然 这个不需要对应的出现颜色选择框 但是需要占位
                {
                    // MACD_Dbl entries get controls and list entries but stay out of the grid,
                    // leaving their row empty.
                    grid.Children.Add(th_panel);
                }
                Grid.SetRow(th_panel, index);
                Grid.SetColumn(th_panel, 0);

                // LabelName carries the line name on the width box for code that reads the box
                // later.
                var text_box = new NumberTextBoxSpin(9, 1) { LabelName = pair.LineName };
                text_box.text_box.MaxLength = 1;
                text_box.text_box.TextChanged -= (sender, e) =>
                {

                };

                // Swallows the TextChanged raised by the width assignment below so the initial
                // value is not counted as an edit.
                bool is_first = true;

                text_box.text_box.TextChanged += (sender, e) =>
                {
                    if (is_first == true)
                    {
                        is_first = false;
                        return;
                    }

                    is_has_modify = true;
                    if (_del_replot_pack != null)
                    {
                        _del_replot_pack();
                    }
                };

                text_box.HorizontalAlignment = HorizontalAlignment.Left;

                text_box.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                text_box.Width = 50;
                text_box.Height = 20;

                text_box.text_box.Text = pair.Width.ToString();

                if (pair.Type != "MACD_Dbl")    //MACD双显不能显示选项 当然 这个不需要对应的出现颜色选择框 但是需要占位
                {
                    grid.Children.Add(text_box);
                }
                Grid.SetRow(text_box, index);
                Grid.SetColumn(text_box, 1);
                
                // Added even when not shown, so list_right_box index i keeps matching
                // ListLineInfo[i].
                list_right_box.Add(text_box);

                var br = new Border() { BorderThickness = new Thickness(1) };
                br.SetBorderBrushKey("TextBox.Static.Border");
                
                

                var lb_color = new System.Windows.Controls.Label();
                br.Child = lb_color;
                br.Width = 48;
                br.Height = 20;

                lb_color.Width = 40;
                lb_color.Height = 14;

                lb_color.Tag = pair;

                // A colour containing "#" is parsed as an HTML colour through System.Drawing and
                // copied channel by channel into a WPF brush; any other value is treated as a
                // palette index.
                if(pair.Color.IndexOf("#") >= 0)
                {
                    System.Drawing.Color tempColor = System.Drawing.ColorTranslator.FromHtml(pair.Color);
                    lb_color.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(tempColor.A, tempColor.R, tempColor.G, tempColor.B));
                }
                else
                {
                    lb_color.SetBackgroundKey(IndexedPalette.IndexToBrushKey(pair.Color));
                }


                if (pair.Type != "MACD_Dbl")    //MACD双显不能显示选项 当然 这个不需要对应的出现颜色选择框 但是需要占位
                {
                    grid.Children.Add(br);
                }
                Grid.SetRow(br, index);
                Grid.SetColumn(br, 2);

                list_right_color.Add(lb_color);

                // Opens the shared palette beside this swatch with the line's colour selected.
                lb_color.MouseLeftButtonUp += (sender, e) =>
                {

                    this.ColorPup.PlacementTarget = br;

                    this.ColorPalette.MakeUnFocus(this.ColorPalette.SelectedBrushIndex);

                    string colorIndex = (lb_color.Tag as LineInfo).Color;

                    if (string.IsNullOrEmpty(colorIndex))
                    {
                        colorIndex = (lb_color.Tag as LineInfo).Color;
                    }

                    // A "#" colour has no palette index, so the palette opens with index 0
                    // selected.
                    int index_color = 0;

                    if (colorIndex.IndexOf("#") < 0)
                    {
                        index_color = int.Parse(colorIndex);
                    }
                    

                    this.ColorPalette.TargetLable = lb_color;
                    this.ColorPalette.SelectedBrushIndex = index_color;
                    this.ColorPalette.MakeFocus(index_color);
                    this.ColorPup.IsOpen = true;
                };

                index++;
                
            }
        }

        /// <summary>
        /// Palette callback: sender is treated as the swatch label that opened the popup, and its
        /// Tag decides whether the result goes to a LineInfo or a BaseSeries.
        /// </summary>
        private void ColorChanged(object sender, RoutedEventArgs e)
        {
            var on_label = sender as System.Windows.Controls.Label;

            // The swatch switches to the palette's resource key, replacing any direct brush set
            // from a "#" colour.
            on_label.SetBackgroundKey(this.ColorPalette.SelectedBrushKey);

            // The chosen index is stored as a string, so a LineInfo that held a "#" colour now
            // holds a palette index.
            if(on_label.Tag is LineInfo)
            {
                (on_label.Tag as LineInfo).Color = this.ColorPalette.SelectedBrushIndex.ToString();
            }
            else
            {
                (on_label.Tag as BaseSeries).ColorIndex = this.ColorPalette.SelectedBrushIndex.ToString();
            }

            // Closes the popup, flags the edit and replots, as for the other controls.
            this.ColorPup.IsOpen = false;

            is_has_modify = true;
            if (_del_replot_pack != null)
            {
                _del_replot_pack();
            }
        }
    }
}
