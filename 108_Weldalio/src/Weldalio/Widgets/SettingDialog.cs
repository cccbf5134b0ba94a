/*
 * Builds the settings panel for one chart indicator pack. The top is a description box. Under it
 * sit a left grid of numeric parameters and a right grid of per-line visibility, width and colour.
 * A button row runs along the bottom. The constructor picks the layout, sizes and visible buttons
 * from the runtime type of the pack. Callers then fill the areas through set_introduce,
 * set_left_param, set_right_param or SetFormulaRightParam, and must call set_parent_window before
 * any button is clicked, because every button handler closes parent_window. Each edit sets
 * is_has_modify and calls the optional replot delegate, so the chart redraws while the dialog is
 * open.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core; 
using Weldalio.Sdk; 
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class SettingDialog : UserControl
    {
        /// <summary>
        /// Description box. It is added to the layout only when the pack is not a CandleMaPack, but
        /// it is sized in every case; set_introduce turns it into read-only wrapped text.
        /// </summary>
        TextBox lb_instruction = new TextBox();
        /// <summary>
        /// Created only in the CandleMaPack branch of the constructor, so it stays null for every
        /// other pack type.
        /// </summary>
        public Button add_group_btn;
        public NomalBtn btn_set_default = new NomalBtn { VerticalAlignment = VerticalAlignment.Bottom };
        /// <summary>
        /// The constructor replaces this instance with a new NomalBtn, so the bottom alignment in
        /// this initializer does not apply to the button that is shown.
        /// </summary>
        public Button btn_default = new NomalBtn { VerticalAlignment = VerticalAlignment.Bottom };
        /// <summary>
        /// Optional redraw callback. Every edit handler calls it with ?.Invoke, so when it is null,
        /// edits change the pack objects but nothing redraws until later.
        /// </summary>
        ReplotPackDelegate _del_replot_pack = null;
        SecuritySeriesPack _pack;
        /// <summary>
        /// One popup for all colour swatches. It is re-anchored to whichever swatch border was
        /// clicked, and StaysOpen false lets a click elsewhere dismiss it.
        /// </summary>
        readonly TopMostPopup ColorPup = new TopMostPopup { Focusable = true, IsActiovePop = false, Topmost = false, StaysOpen = false };
        /// <summary>
        /// Single palette shared by every swatch. Its TargetLable tells ColorChanged which label
        /// and which series or line to update.
        /// </summary>
        readonly IndexedPalette ColorPalette;
        /// <summary>
        /// Bordered hosts inside index_panel. Each call to set_left_param or set_right_param
        /// replaces their Child, and set_parent_window sets their heights from the window title.
        /// </summary>
        Border br_left = new Border();
        Border br_right = new Border();
        public WeldalioWindow parent_window;
        /// <summary>
        /// One spin box per left-hand parameter, in the order of name_to_param. set_left_param
        /// clears and refills it, and check_list_param validates every entry.
        /// </summary>
        public List<NumberTextBoxSpin> list_left_box = new List<NumberTextBoxSpin>();
        /// <summary>
        /// Width spin boxes for the right-hand rows. Rows that skip the width column get no entry,
        /// so an index here need not match an index in the series list.
        /// </summary>
        public List<NumberTextBoxSpin> list_right_box = new List<NumberTextBoxSpin>();
        /// <summary>
        /// One checkbox per series or line, including rows that show no width or colour controls.
        /// </summary>
        public List<CheckBox> list_check_box = new List<CheckBox>();
        /// <summary>
        /// Only the turnover radio button is put in this list, and only for a YestodayVolumePack.
        /// </summary>
        public List<RadioButton> list_check_radiobutton = new List<RadioButton>();
        /// <summary>
        /// Swatch labels. Each Tag holds the BaseSeries or LineInfo whose colour the swatch edits.
        /// </summary>
        public List<Label> list_right_color = new List<Label>();
        /// <summary>
        /// Placed in the layout only for a CandleMaPack, where it holds the group list under a
        /// header label.
        /// </summary>
        public StackPanel left_stack_panel = new StackPanel { Height = 240, Width = left_stack_width };
        RadioButton volumnradioButton = new RadioButton { Margin = new Thickness(0, 0, 0, 2) };
        RadioButton turnvoerradioButton = new RadioButton { Margin = new Thickness(0, 0, 0, 2) };
        const int left_stack_width = 196;
        /// <summary>
        /// Set to true by every edit handler below. The apply-to-all handler clears it on the
        /// dialog stored in the pack.
        /// </summary>
        public bool is_has_modify = false;

        public SettingDialog(SecuritySeriesPack pack, ReplotPackDelegate del_replot_pack = null)
        {
            // ColorChanged is passed to the palette as its callback, so a colour pick flows back
            // into this dialog.
            ColorPalette = new IndexedPalette(ColorChanged);
            ColorPup.Placement = PlacementMode.Right;
            ColorPup.Child = ColorPalette;

            _pack = pack;
            // True exactly when the pack is a CandleMaPack. It decides whether the description box
            // is shown and whether the left group column is built.
            bool is_macd = pack is CandleMaPack;

            if (del_replot_pack != null)
            {
                _del_replot_pack = del_replot_pack;
            }

            // With LastChildFill false, no child is stretched to fill leftover space, so the
            // explicit widths and heights set below hold. Later branches override the 320 height.
            var layout = new DockPanel { LastChildFill = false, MinWidth = 400, Height = 320 };
            Content = layout;

            lb_instruction.Text = Languages.GetCurrentLanguageText("指标说明");
            // For a CandleMaPack the description box is never added, so text set on it later is
            // not displayed.
            if (!is_macd)
            {
                layout.Children.Add(lb_instruction);
            }

            lb_instruction.Height = 100;
            lb_instruction.Width = 382;
            DockPanel.SetDock(lb_instruction, Dock.Top);
            lb_instruction.Margin = new Thickness(0, 10, 0, 10);

            // btn_panel is docked before index_panel. DockPanel hands out space in child order, so
            // the button strip claims the bottom edge before the parameter area is placed.
            var btn_panel = new DockPanel();
            layout.Children.Add(btn_panel);
            DockPanel.SetDock(btn_panel, Dock.Bottom);

            btn_set_default.set_ui_text("SettingDialog.Restore");
            btn_set_default.Margin = new Thickness(9, 0, 0, 0);
            // Same test as is_macd: the restore button appears for every pack type except
            // CandleMaPack, unless a branch below collapses it.
            if (!(pack is CandleMaPack))
            {
                btn_panel.Children.Add(btn_set_default);
            }

            btn_default = new NomalBtn { Margin = new Thickness(2, 0, 5, 0) };
            btn_default.set_ui_text("SettingDialog.ApplyAllPeriod"); ;
            btn_panel.Children.Add(btn_default);

            var btn_cancel = new DialogButton("Common.DialogCancel") { Margin = new Thickness(0, 0, 9, 0) };

            btn_panel.Children.Add(btn_cancel);
            // Cancel and OK both dock Right in add order, so cancel takes the rightmost slot and
            // OK sits just to its left; the apply-to-all button docks Left.
            DockPanel.SetDock(btn_default, Dock.Left);

            var btn_ok = new OkButton { Margin = new Thickness(0, 0, 10, 0) };
            btn_panel.Children.Add(btn_ok);
            // For a TrendBasePack, the apply-to-all button is hidden and OK is relabelled as the
            // apply action.
            if (pack is TrendBasePack)//分时副图背离没有默认背景选择
            {
                btn_default.Visibility = Visibility.Collapsed;
                btn_ok.set_ui_text("SettingDialog.Apply");
            }
            DockPanel.SetDock(btn_ok, Dock.Right);
            DockPanel.SetDock(btn_cancel, Dock.Right);
            btn_panel.LastChildFill = false;

            // Holds br_left and br_right. Branches that set its width and height to 0 hide the
            // whole parameter area while the borders are still added below.
            var index_panel = new DockPanel();
            layout.Children.Add(index_panel);
            index_panel.LastChildFill = false;
            DockPanel.SetDock(index_panel, Dock.Top);

            // CandleMaPack layout: a wider dialog with an extra bordered column on the left
            // holding the group list and the add-group button. The 282 height (240 + 42) leaves
            // room for that 279-high column.
            if (is_macd)
            {
                layout.Margin = new Thickness(8, 0, 8, 0);
                layout.MinWidth = 588;
                layout.Height = 320;

                var leftpp = new DockPanel { LastChildFill = false, Width = left_stack_width, Height = 279 };
                var leftbr = new Border() { Margin = new Thickness(0, 0, 10, 0), Width = left_stack_width, Height = 279, Child = leftpp, BorderThickness = new Thickness(1) };
                leftbr.SetBorderBrushKey(BrushKeys.L2);
                index_panel.Children.Add(leftbr);
                DockPanel.SetDock(leftbr, Dock.Left);
                leftpp.Children.Add(left_stack_panel);
                DockPanel.SetDock(left_stack_panel, Dock.Top);

                var add_panel = new DockPanel();
                leftpp.Children.Add(add_panel);
                DockPanel.SetDock(add_panel, Dock.Bottom);

                add_group_btn = new Button() { Margin = new Thickness(5, 0, 0, 5), Tag = "new", VerticalAlignment = VerticalAlignment.Bottom };
                add_group_btn.SetFontSizeKey(FontKeys.Smaller);
                add_group_btn.set_ui_text("SettingDialog.AddNewGroup");
                add_panel.LastChildFill = false;
                add_panel.Children.Add(add_group_btn);
                add_panel.Width = left_stack_width;
                add_panel.SetBackgroundKey(BrushKeys.F2);
                DockPanel.SetDock(add_group_btn, Dock.Left);

                // Header for the default parameter group. As the first child of left_stack_panel,
                // it comes before any groups added later.
                var label = new Label();
                label.SetContentKey("SettingDialog.DefaultParameter");
                left_stack_panel.Children.Add(label);
                left_stack_panel.SetBackgroundKey(BrushKeys.F2);
                label.SetBackgroundKey(BrushKeys.T3);
                index_panel.Width = 584;
                index_panel.Height = 240 + 42;
            }
            else if (pack is Candle9ZhuanPack)
            {
                var instruction = new TextBlock { TextDecorations = TextDecorations.Underline }.SetForegroundKey(BrushKeys.C4).SetTextKey("SettingDialog.UsageDetail");
                instruction.MouseLeftButtonDown += (sender, e) => { ExplorerHelper.OpenHttp("http://community.example/pid_81117356.shtml"); };
                btn_panel.Children.Add(instruction);
                DockPanel.SetDock(instruction, Dock.Left);
                layout.Height = 143;
                index_panel.Width = 0;
                index_panel.Height = 0;
                instruction.Margin = new Thickness(10, 0, 0, 8);
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is CandleWuXianPuPack)
            {
                var instruction = new TextBlock { TextDecorations = TextDecorations.Underline }.SetForegroundKey(BrushKeys.C4).SetTextKey("SettingDialog.UsageDetail");
                instruction.MouseLeftButtonDown += (sender, e) => { ExplorerHelper.OpenHttp("http://community.example/pid_116109934.shtml"); };
                btn_panel.Children.Add(instruction);
                DockPanel.SetDock(instruction, Dock.Left);
                layout.Height = 143;
                index_panel.Width = 0;
                index_panel.Height = 0;
                instruction.Margin = new Thickness(10, 0, 0, 8);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is FutureQZXVolumePack)
            {
                layout.Height = 143;
                index_panel.Width = 0;
                index_panel.Height = 0;
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is CandleOBV_Pack)
            {
                layout.Height = 143;
                index_panel.Width = 0;
                index_panel.Height = 0;
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
            }
            else if (pack is CandleCapitalWarehousePack)
            {
                lb_instruction.Height = 300;
                layout.Height = 350;
                index_panel.Width = 0;
                index_panel.Height = 0;
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                btn_cancel.Margin = new Thickness(0, 0, 9, 2);
            }
            else if (pack is CandleFundBarginHuntingPack)
            {
                layout.Height = 350;
                lb_instruction.Height = 300;
                index_panel.Width = 0;
                index_panel.Height = 0;
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                btn_cancel.Margin = new Thickness(0, 0, 9, 2);
            }
            else if (pack is CandleLgtMoneyPack || pack is CandleLgtPositionPack || pack is VolumeRatioPack || pack.pack_name == "融资融券" || pack.pack_name == "SCQX" || pack.pack_name == "主力净额")
            {
                layout.Height = 250;
                lb_instruction.Height = 190;
                if(pack.pack_name == "SCQX")
                {
                    lb_instruction.Height = 125;
                }
                index_panel.Width = 0;
                index_panel.Height = 0;
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_ok.Visibility = Visibility.Collapsed;
                btn_set_default.Visibility = Visibility.Collapsed;
                btn_default.Visibility = Visibility.Collapsed;
                btn_cancel.Margin = new Thickness(0, 0, 9, 2);
            }
            else
            {
                if (pack is CandleExpmaPack)
                {
                    layout.Height = 433;
                    index_panel.Width = 382;
                    index_panel.Height = 278;
                }
                else if (pack is CandleBollPack)
                {
                    layout.Height = 346;
                    index_panel.Width = 382;
                    index_panel.Height = 180;
                }
                else
                {
                    layout.Height = 326;
                    index_panel.Width = 382;
                    index_panel.Height = 160;
                }

                btn_default.Margin = new Thickness(10, 0, 5, 0);
                btn_ok.Margin = new Thickness(0, 0, 10, 0);
                btn_panel.Margin = new Thickness(0, 0, 0, 15);
            }

            // Both borders are added for every pack type. Where index_panel was given zero size,
            // they take no visible space.
            br_left.MinWidth = 166;
            br_left.SetBorderBrushKey(BrushKeys.L2);
            br_left.BorderThickness = new Thickness(1);
            br_left.Margin = new Thickness(0, 0, 3, 0);
            index_panel.Children.Add(br_left);
            DockPanel.SetDock(br_left, Dock.Left);


            br_right.MinWidth = 202;
            br_right.Margin = ThickNessHelper.zero;
            br_right.SetBorderBrushKey(BrushKeys.L2);
            br_right.BorderThickness = new Thickness(1);
            index_panel.Children.Add(br_right);
            DockPanel.SetDock(br_right, Dock.Right);

            // OK: turns off the pack's close tip, validates the boxes and pushes the values into
            // the pack, stores this dialog on the pack, then closes the window with DialogResult
            // true.
            btn_ok.Click += (sender, e) =>
            {
                _pack.is_need_show_tip_when_close = false;
                this.check_list_param();
                _pack._setting_dialog = this;

                parent_window.DialogResult = true;
                parent_window.Close();
            };

            // Cancel: reloads the pack's saved parameters, which discards live edits already
            // replotted through the delegate, then rebuilds the series so the chart shows the
            // reloaded state; it closes with false.
            btn_cancel.Click += (sender, e) =>
            {
                _pack.is_need_show_tip_when_close = false;
                // For a CandleMaPack, groups added in this session are dropped before the
                // parameters are reloaded.
                if (_pack is CandleMaPack)
                {
                    _pack.cancel_add_group();
                }
                _pack.load_param();
                if (pack is TrendBasePack)
                {
                    (pack as TrendBasePack).UpdateSeriseFromMainSeries(pack.Security);
                }
                else if (pack is CandleBasePack)
                {
                    // A Candle9ZhuanPack closes straight after load_param, without rebuilding or
                    // replotting its series.
                    if (pack is Candle9ZhuanPack)
                    {
                        parent_window.DialogResult = false;
                        parent_window.Close();
                        return;
                    }
                    (pack as CandleBasePack).UpdateSeriseFromMainSeries(pack.Security);
                    (pack as CandleBasePack).plot_series_data(pack.Security);
                    // A CandleMaPack gets a further UpdateSeriseFromMainSeries call after
                    // plot_series_data.
                    if (pack is CandleMaPack)
                    {
                        (pack as CandleMaPack).UpdateSeriseFromMainSeries(pack.Security);
                    }
                }

                parent_window.DialogResult = false;
                parent_window.Close();
            };

            // Apply to all periods: validates and pushes the values like OK, then persists them
            // with save_param(true), except for formula packs. It then clears the modified flag on
            // the dialog the pack holds, which only the OK handler in this class assigns.
            btn_default.Click += (sender, e) =>
            {
                _pack.is_need_show_tip_when_close = false;
                this.check_list_param();
                if (!(_pack is CandleFormulaPack))
                {
                    _pack.save_param(true);
                }

                _pack._setting_dialog.is_has_modify = false;
                parent_window.DialogResult = true;
                parent_window.Close();
            };
        }

        /// <summary>
        /// Calls CheckParam on every left spin box and then every right one, then lets a
        /// non-formula pack read the dialog's values back through update_setting_dialog_set. It
        /// runs on OK, on apply-to-all and on every left mouse button press in the parent window,
        /// so values are checked as the user clicks around.
        /// </summary>
        public void check_list_param()
        {
            foreach (NumberTextBoxSpin numberTextBoxSpin in list_left_box)
            {
                numberTextBoxSpin.text_box.CheckParam();
            }
            foreach (NumberTextBoxSpin numberTextBoxSpin in list_right_box)
            {
                numberTextBoxSpin.text_box.CheckParam();
            }

            if (!(_pack is CandleFormulaPack))
            {
                _pack.update_setting_dialog_set(_pack);
            }
        }

        /// <summary>
        /// Makes the description box read-only, word-wrapped, justified text that scrolls only
        /// vertically. The text is looked up as a language key through Languages.
        /// </summary>
        public void set_introduce(string text)
        {
            lb_instruction.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            lb_instruction.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            lb_instruction.TextWrapping = TextWrapping.Wrap;
            lb_instruction.Text = Languages.GetCurrentLanguageText(text);
            lb_instruction.SetFontSizeKey("FontSize.Smaller");
            lb_instruction.IsReadOnly = true;
            lb_instruction.TextAlignment = TextAlignment.Justify;
        }

        /// <summary>
        /// Stores the window the button handlers close, hooks validation to its left mouse button
        /// presses, and sets the heights of the two borders from its Title. The first substring
        /// that matches wins: a title containing "EXPMA指标" also contains "MA指标", so the EXPMA test
        /// has to come first for it to get 262 instead of 279.
        /// </summary>
        public void set_parent_window(WeldalioWindow window)
        {
            parent_window = window;
            parent_window.MouseLeftButtonDown += ((sender, e) =>
            {
                this.check_list_param();
            });

            if (parent_window.Title.IndexOf("EXPMA") >= 0)
            {
                br_left.Height = 262;
                br_right.Height = 262;
            }
            else if (parent_window != null && parent_window.Title.IndexOf("MA指标") >= 0)
            {
                br_left.Height = 262 + 17;
                br_right.Height = 262 + 17;
            }
            else if ((parent_window != null && parent_window.Title.IndexOf("神奇九转") >= 0) || (parent_window != null && parent_window.Title.IndexOf("成交对比") >= 0))
            {
                btn_default.Visibility = Visibility.Collapsed;
            }
            else if (parent_window != null && parent_window.Title.IndexOf("OBV") >= 0)
            {
                // OBV titles get zero-height borders and no apply-to-all button, which matches the
                // constructor's zero-sized parameter area for CandleOBV_Pack.
                br_left.Height = 0;
                br_right.Height = 0;
                btn_default.Visibility = Visibility.Collapsed;
            }
            else if (parent_window.Title.IndexOf("BOLL") >= 0)
            {
                br_left.Height = 180;
                br_right.Height = 180;
            }
            else
            {
                br_left.Height = 160;
                br_right.Height = 160;
            }

        }

        /// <summary>
        /// Builds the left grid. Row 0 holds the headers; each parameter then gets a name label in
        /// column 0 and a spin box in column 1. Rows are 28 pixels, or 25 for a CandleCRPack. For
        /// example, a YestodayVolumePack with 3 parameters gets row_index 3 and 6 rows, and its
        /// parameters land in rows 3, 4 and 5.
        /// </summary>
        public void set_left_param(ref List<KeyValuePair<string, param_struct>> name_to_param)
        {
            int row = 28;
            if (_pack is CandleCRPack)
            {
                row = 25;
            }

            var grid = new Grid { Margin = new Thickness(10, 7, 0, 0) };
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    var c = new ColumnDefinition(); grid.ColumnDefinitions.Add(c);
                    // With Auto sizing, the 93 passed to GridLength does not set the width;
                    // MinWidth 93 is what keeps the name column from getting narrower.
                    grid.ColumnDefinitions[i].Width = new GridLength(93, GridUnitType.Auto);
                    grid.ColumnDefinitions[i].MinWidth = 93;
                }

                if (i == 1)
                {
                    var c = new ColumnDefinition(); grid.ColumnDefinitions.Add(c);
                    grid.ColumnDefinitions[i].Width = new GridLength(50, GridUnitType.Auto);
                    grid.ColumnDefinitions[i].MinWidth = 50;
                }
            }

            int row_index = 1;
            // Rows 1 and 2 are reserved for the turnover/volume radio pair, so the parameters
            // start at row 3 instead of row 1.
            if (_pack is YestodayVolumePack)
            {
                row_index += 2;
            }

            for (int i = 0; i < name_to_param.Count + row_index; i++)
            {
                var r = new RowDefinition(); grid.RowDefinitions.Add(r);
                grid.RowDefinitions[i].Height = new GridLength(row, GridUnitType.Pixel);
            }

            Label name_header = new Label();
            name_header.SetContentKey("SettingDialog.ParameterName");

            grid.Children.Add(name_header);
            Grid.SetRow(name_header, 0);
            Grid.SetColumn(name_header, 0);

            Label value_header = new Label();
            value_header.SetContentKey("SettingDialog.ParameterValue");

            grid.Children.Add(value_header);
            Grid.SetRow(value_header, 0);
            Grid.SetColumn(value_header, 1);

            // The radio pair maps _pack.packModel: true selects turnover and false selects volume.
            // Without a GroupName, the two buttons share the grid as parent and so exclude each
            // other.
            if (_pack is YestodayVolumePack)
            {
                this.list_check_radiobutton.Clear();

                turnvoerradioButton.SetContentKey("SettingDialog.Turnvoer");
                turnvoerradioButton.VerticalContentAlignment = VerticalAlignment.Center;
                // The initial check state is set before the Checked handlers are attached, so
                // building the dialog neither marks it modified nor triggers a replot.
                if (this._pack.packModel)
                {
                    turnvoerradioButton.IsChecked = true;
                    volumnradioButton.IsChecked = false;
                }
                else
                {
                    turnvoerradioButton.IsChecked = false;
                    volumnradioButton.IsChecked = true;
                }
                grid.Children.Add(turnvoerradioButton);
                Grid.SetRow(turnvoerradioButton, 1);
                Grid.SetColumn(turnvoerradioButton, 0);
                this.list_check_radiobutton.Add(turnvoerradioButton);
                turnvoerradioButton.Checked += (sender, e) =>
                {
                    this._pack.packModel = true;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                volumnradioButton.SetContentKey("SettingDialog.Volumn");
                volumnradioButton.VerticalContentAlignment = VerticalAlignment.Center;
                grid.Children.Add(volumnradioButton);
                Grid.SetRow(volumnradioButton, 2);
                Grid.SetColumn(volumnradioButton, 0);
                volumnradioButton.Checked += (sender, e) =>
                {
                    this._pack.packModel = false;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
            }

            // Replaces whatever grid an earlier call put in the left border.
            br_left.Child = grid;

            int param_row = row_index;
            list_left_box.Clear();
            foreach (var Element in name_to_param)
            {
                var lb = new Label { Content = Languages.GetCurrentLanguageText(Element.Key) };

                grid.Children.Add(lb);
                Grid.SetRow(lb, param_row);
                Grid.SetColumn(lb, 0);

                var param = Element.Value;
                // The spin box takes max_param and then min_param. LabelName keeps the
                // untranslated key, while the visible label shows the translated text.
                var numberTextBoxSpin = new NumberTextBoxSpin(param.max_param, param.min_param) { LabelName = Element.Key };

                // Limits typed input to three characters, for example 999 at most for a
                // non-negative integer.
                numberTextBoxSpin.text_box.MaxLength = 3;

                //需要忽略第一次设置指标的时候
                bool is_first = true;
                // The handler is attached before the Text assignment below. That assignment fires
                // TextChanged once, and is_first swallows that first event so filling in the
                // current value is not counted as an edit.
                numberTextBoxSpin.text_box.TextChanged += (sender, e) =>
                {
                    if (is_first)//如果是第一次触发，直接忽略
                    {
                        is_first = false;
                        return;
                    }
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                numberTextBoxSpin.HorizontalAlignment = HorizontalAlignment.Left;
                numberTextBoxSpin.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                numberTextBoxSpin.text_box.VerticalContentAlignment = VerticalAlignment.Center;
                numberTextBoxSpin.Width = 50;
                numberTextBoxSpin.Height = 20;
                numberTextBoxSpin.text_box.Text = param.cur_param.ToString();

                grid.Children.Add(numberTextBoxSpin);
                list_left_box.Add(numberTextBoxSpin);

                Grid.SetRow(numberTextBoxSpin, param_row);
                Grid.SetColumn(numberTextBoxSpin, 1);

                ++param_row;
            }
        }

        /// <summary>
        /// Builds the right grid with three pixel-wide columns (line, width, colour) and one
        /// 28-pixel row per series plus a header row. The line column is 73 wide for some pack
        /// types, 80 for others and 65 otherwise, and a CandleCRPack uses 25-pixel rows. Most
        /// series get a checkbox and name, a width spin box and a colour swatch; a few named series
        /// stop after the name column.
        /// </summary>
        public void set_right_param(List<BaseSeries> list_series)
        {
            var grid = new Grid { Margin = new Thickness(10, 7, 0, 0) };
            int row = 28;
            for (int i = 0; i < 3; i++)
            {
                var c = new ColumnDefinition(); grid.ColumnDefinitions.Add(c);

                int line_column_width = 65;
                int width_column_width = 53;
                int color_column_width = 63;
                if (_pack is CandleDkxPack || _pack is CandleCRPack || _pack is CandlePSYPack || _pack is CandleQHLSRPack || _pack is CandleROCPack || _pack is CandleSRDMPack)
                {
                    line_column_width = 73;
                }
                else
                    if (_pack is CandleADTMPack || _pack is CandleMTMPack)
                {
                    line_column_width = 80;
                }

                if (_pack is CandleCRPack)
                {
                    row = 25;
                }

                if (i == 0)
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(line_column_width, GridUnitType.Pixel);
                }
                else if (i == 1)
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(width_column_width, GridUnitType.Pixel);
                }
                else
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(color_column_width, GridUnitType.Pixel);
                }
            }

            for (int i = 0; i < list_series.Count +1; i++)
            {
                var r = new RowDefinition(); grid.RowDefinitions.Add(r);
                grid.RowDefinitions[i].Height = new GridLength(row, GridUnitType.Pixel);
            }

            // All three lists are cleared before rebuilding, so they describe only the current
            // grid.
            list_right_box.Clear();
            list_right_color.Clear();
            list_check_box.Clear();

            Label line_header = new Label();
            line_header.set_ui_text("SettingDialog.IndexLine");

            grid.Children.Add(line_header);
            Grid.SetRow(line_header, 0);
            Grid.SetColumn(line_header, 0);

            Label width_header = new Label();
            width_header.set_ui_text("SettingDialog.LineWidth");

            grid.Children.Add(width_header);
            Grid.SetRow(width_header, 0);
            Grid.SetColumn(width_header, 1);

            Label color_header = new Label();
            color_header.set_ui_text("SettingDialog.Color");
            grid.Children.Add(color_header);
            Grid.SetRow(color_header, 0);
            Grid.SetColumn(color_header, 2);

            br_right.Child = grid;

            int series_row = 1;
            foreach (var series in list_series)
            {
                var panel = new DockPanel() { Width = 74 };
                var check = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                panel.Children.Add(check);
                list_check_box.Add(check);
                DockPanel.SetDock(check, Dock.Left);
                // The checkbox takes is_show before its handlers are attached. Both the Checked
                // and Unchecked handlers copy the box state back into series.is_show.
                check.IsChecked = series.is_show;
                check.Checked += (sender, e) =>
                {
                    series.is_show = check.IsChecked.Value;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                check.Unchecked += (sender, e) =>
                {
                    series.is_show = check.IsChecked.Value;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };

                Label lb = new Label();
                panel.Children.Add(lb);
                DockPanel.SetDock(lb, Dock.Left);

                lb.Content = Languages.GetCurrentLanguageText(series.name);
                lb.VerticalAlignment = VerticalAlignment.Center;

                grid.Children.Add(panel);
                Grid.SetRow(panel, series_row);
                Grid.SetColumn(panel, 0);

                // These rows get a checkbox and name only. They add nothing to list_right_box or
                // list_right_color, and the width and colour cells stay empty.
                if (series.name == "顶背离" || series.name == "解读")
                {
                    ++series_row;
                    continue;
                }
                else if (series.name == "MADKX")
                {
                    panel.Width = 90;
                }

                // The virtual-volume row spans the width column as well and is shown only for the
                // listed markets. Hidden, unlike Collapsed, keeps its row space, so the rows below
                // do not move up.
                if (series.name == "虚拟成交量")
                {
                    if (_pack.Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.ShanghaiRisk, Markets.JalsavanTreeIndustry, Markets.ShanghaiCDR))
                        panel.Visibility = Visibility.Visible;
                    else
                        panel.Visibility = Visibility.Hidden;
                    Grid.SetColumnSpan(panel, 2);
                    panel.Width = 150;
                    ++series_row;
                    continue;
                }
                else if (series.name == "虚拟成交额")//只有个股才显示虚拟成交额 虚拟成交额来自成交金额
                {
                    // This market list matches the one for virtual volume except that it leaves
                    // out JalsavanTreeIndustry.
                    if (_pack.Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.ShanghaiRisk, Markets.ShanghaiCDR))
                        panel.Visibility = Visibility.Visible;
                    else
                        panel.Visibility = Visibility.Hidden;
                    Grid.SetColumnSpan(panel, 2);
                    panel.Width = 150;
                    ++series_row;
                    continue;
                }

                var upper_bound = new NumberTextBoxSpin(9, 1);//线宽现在最小是1

                // Only one digit can be typed, which together with the spin range gives widths
                // from 1 to 9.
                upper_bound.text_box.MaxLength = 1;

                //需要忽略第一次设置指标的时候
                bool is_first = true;
                // The same first-event suppression as in set_left_param: the Text assignment below
                // fires the first TextChanged and is ignored.
                upper_bound.text_box.TextChanged += (sender, e) =>
                {
                    if (is_first)//如果是第一次触发，直接忽略
                    {
                        is_first = false;
                        return;
                    }
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                upper_bound.HorizontalAlignment = HorizontalAlignment.Left;
                upper_bound.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                upper_bound.Width = 50;
                upper_bound.Height = 20;
                upper_bound.text_box.Text = series._line_width.ToString();

                grid.Children.Add(upper_bound);
                Grid.SetRow(upper_bound, series_row);
                Grid.SetColumn(upper_bound, 1);

                list_right_box.Add(upper_bound);

                // 配色
                var br = new Border() { BorderThickness = new Thickness(1) };
                br.SetBorderBrushKey(BrushKeys.L2);
                var color = new System.Windows.Controls.Label();
                br.Child = color;
                br.Width = 48;
                br.Height = 20;
                color.Width = 40;
                color.Height = 14;
                color.Tag = series;
                color.SetBackgroundKey(IndexedPalette.IndexToBrushKey(series.ColorIndex));

                grid.Children.Add(br);
                Grid.SetRow(br, series_row);
                Grid.SetColumn(br, 2);

                list_right_color.Add(color);
                // Opens the palette next to this swatch with the series' current index focused,
                // after removing focus from the previously selected index. ColorIndex must be an
                // integer string, because int.Parse throws otherwise.
                color.MouseLeftButtonUp += (sender, e) =>
                {
                    ColorPup.PlacementTarget = br;
                    this.ColorPalette.MakeUnFocus(this.ColorPalette.SelectedBrushIndex);
                    var id = int.Parse((color.Tag as BaseSeries).ColorIndex);
                    this.ColorPalette.TargetLable = color;
                    this.ColorPalette.SelectedBrushIndex = id;
                    this.ColorPalette.MakeFocus(id);
                    ColorPup.IsOpen = true;
                };
                ++series_row;
            }
        }

        /// <summary>
        /// Formula version of the right grid, driven by LineInfo items. Rows are always 28 pixels,
        /// and only a CandleDkxPack widens the line column. A line of Type "MACD_Dbl" still gets a
        /// checkbox, a spin box and a swatch registered in the lists, so check_list_param still
        /// sees its spin box, but none of them is added to the grid.
        /// </summary>
        public void SetFormulaRightParam(ref List<LineInfo> ListLineInfo)
        {
            var grid = new Grid { Margin = new Thickness(10, 7, 0, 0) };
            for (int i = 0; i < 3; i++)
            {
                var c = new ColumnDefinition(); grid.ColumnDefinitions.Add(c);

                int line_column_width = 65;
                int width_column_width = 53;
                int color_column_width = 63;
                if (_pack is CandleDkxPack)
                {
                    line_column_width = 73;
                }
                if (i == 0)
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(line_column_width, GridUnitType.Pixel);
                }
                else if (i == 1)
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(width_column_width, GridUnitType.Pixel);
                }
                else
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(color_column_width, GridUnitType.Pixel);
                }
            }

            for (int i = 0; i < ListLineInfo.Count + 1; i++)
            {
                var r = new RowDefinition(); grid.RowDefinitions.Add(r);
                grid.RowDefinitions[i].Height = new GridLength(28, GridUnitType.Pixel);
            }

            list_right_box.Clear();
            list_right_color.Clear();
            list_check_box.Clear();

            Label line_header = new Label();
            line_header.set_ui_text("SettingDialog.IndexLine");

            grid.Children.Add(line_header);
            Grid.SetRow(line_header, 0);
            Grid.SetColumn(line_header, 0);

            Label width_header = new Label();
            width_header.set_ui_text("SettingDialog.LineWidth");

            grid.Children.Add(width_header);
            Grid.SetRow(width_header, 0);
            Grid.SetColumn(width_header, 1);

            Label color_header = new Label();
            color_header.set_ui_text("SettingDialog.Color");
            grid.Children.Add(color_header);
            Grid.SetRow(color_header, 0);
            Grid.SetColumn(color_header, 2);

            br_right.Child = grid;

            int series_row = 1;
            foreach (var item in ListLineInfo)
            {
                var check = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                var lb_linename = new Label();

                DockPanel _panel = new DockPanel() { Width = 74 };
                _panel.Children.Add(check);
                list_check_box.Add(check);
                DockPanel.SetDock(check, Dock.Left);
                // As in set_right_param, IsShow is applied before the handlers are attached, and
                // both the check and uncheck events write the box state back to the line.
                check.IsChecked = item.IsShow;
                check.Checked += (sender, e) =>
                {
                    item.IsShow = check.IsChecked.Value;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                check.Unchecked += (sender, e) =>
                {
                    item.IsShow = check.IsChecked.Value;
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };

                _panel.Children.Add(lb_linename);
                DockPanel.SetDock(lb_linename, Dock.Left);

                lb_linename.Content = item.LineName;
                lb_linename.VerticalAlignment = VerticalAlignment.Center;

                if (item.Type != "MACD_Dbl")
                    grid.Children.Add(_panel);
                Grid.SetRow(_panel, series_row);
                Grid.SetColumn(_panel, 0);

                // Unlike set_right_param, the width box carries the line name in LabelName.
                var upper_bound = new NumberTextBoxSpin(9, 1) { LabelName = item.LineName };

                upper_bound.text_box.MaxLength = 1;

                //需要忽略第一次设置指标的时候
                bool is_first = true;
                // Ignores the first TextChanged, which comes from the Text assignment below.
                upper_bound.text_box.TextChanged += (sender, e) =>
                {
                    if (is_first)//如果是第一次触发，直接忽略
                    {
                        is_first = false;
                        return;
                    }
                    is_has_modify = true;
                    _del_replot_pack?.Invoke();
                };
                upper_bound.HorizontalAlignment = HorizontalAlignment.Left;
                upper_bound.text_box.HorizontalContentAlignment = HorizontalAlignment.Center;
                upper_bound.Width = 50;
                upper_bound.Height = 20;
                upper_bound.text_box.Text = item.Width.ToString();
                if (item.Type != "MACD_Dbl")
                    grid.Children.Add(upper_bound);
                Grid.SetRow(upper_bound, series_row);
                Grid.SetColumn(upper_bound, 1);

                list_right_box.Add(upper_bound);

                // 配色
                var br = new Border() { BorderThickness = new Thickness(1) };
                br.SetBorderBrushKey(BrushKeys.L2);
                var color = new System.Windows.Controls.Label();
                br.Child = color;
                br.Width = 48;
                br.Height = 20;
                color.Width = 40;
                color.Height = 14;
                color.Tag = item;
                // A colour containing "#" is treated as an HTML colour code and turned into a
                // frozen brush; for example "#FF0000" becomes A=255, R=255, G=0, B=0. Any other
                // value is treated as a palette index.
                if(item.Color.IndexOf("#")>=0)
                {
                    var wfcolor = System.Drawing.ColorTranslator.FromHtml(item.Color);
                    color.Background = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(wfcolor.A, wfcolor.R, wfcolor.G, wfcolor.B));
                }
                else
                {
                    color.SetBackgroundKey(IndexedPalette.IndexToBrushKey(item.Color));
                }

                if (item.Type != "MACD_Dbl")
                    grid.Children.Add(br);
                Grid.SetRow(br, series_row);
                Grid.SetColumn(br, 2);

                list_right_color.Add(color);
                // For a "#" colour, the palette opens with index 0 focused, because _id is parsed
                // only when the code holds no "#".
                color.MouseLeftButtonUp += (sender, e) =>
                {
                    ColorPup.PlacementTarget = br;
                    this.ColorPalette.MakeUnFocus(this.ColorPalette.SelectedBrushIndex);
                    var _colorcode = (color.Tag as LineInfo).Color;
                    if (string.IsNullOrEmpty(_colorcode))
                    {
                        _colorcode = (color.Tag as LineInfo).Color;
                    }
                    int _id = 0;
                    if (_colorcode.IndexOf("#") < 0)
                        _id = int.Parse(_colorcode);
                    this.ColorPalette.TargetLable = color;
                    this.ColorPalette.SelectedBrushIndex = _id;
                    this.ColorPalette.MakeFocus(_id);
                    ColorPup.IsOpen = true;
                };
                ++series_row;
            }
        }

        /// <summary>
        /// Palette callback. The sender is the swatch label set as TargetLable. It recolours that
        /// label from the selected brush key and writes the selected index as a string into the
        /// Tag's LineInfo.Color or BaseSeries.ColorIndex, so a "#" colour becomes an index after
        /// one pick. It then closes the popup, marks the dialog modified and replots.
        /// </summary>
        private void ColorChanged(object sender, RoutedEventArgs e)
        {
            var target = sender as Label;
            target.SetBackgroundKey(this.ColorPalette.SelectedBrushKey);
            if (target.Tag is LineInfo)
                (target.Tag as LineInfo).Color = this.ColorPalette.SelectedBrushIndex.ToString();
            else
                (target.Tag as BaseSeries).ColorIndex = this.ColorPalette.SelectedBrushIndex.ToString();
            ColorPup.IsOpen = false;

            is_has_modify = true;
            _del_replot_pack?.Invoke();
        }
    }
}
