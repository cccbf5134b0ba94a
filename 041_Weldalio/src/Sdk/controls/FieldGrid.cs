/*
 * Builds a WPF grid of field labels for one security and keeps their text, colour, font size and
 * tooltips current as quote data arrives. A reset method first creates a blank Grid, wraps it in a
 * DockPanel and sets it as Content. reset_labels then fills the grid row by row with one DockPanel
 * per field: a header panel at Children[0] and a value TextBlock at Children[1], whose Tag holds
 * that field's LabelConfig. Each panel is recorded in FieldPanelMap. update_data depends on that
 * map being built first: it derives per-share values, then formats and colours each incoming field
 * that has a mapped panel. On pushed updates it can flash the parent widget with shared rise or
 * fall storyboards.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A UserControl whose content is swapped out by each reset. Security must be assigned before
    /// update_data runs, because the formatting and colour branches dereference it.
    /// </summary>
    public class FieldGrid : UserControl, Weldalio.Context.ISecuritySettable, Weldalio.UI.INewThemeColorChangedInterface
    {
		/// <summary>
		/// Replaced by each reset method. reset_labels reads its column and row definition counts
		/// to decide where each field panel goes.
		/// </summary>
		public Grid ActualGrid { get; set; }
        /// <summary>
        /// When true, a pushed change to the latest price may flash the parent widget through
        /// show_price_background_change.
        /// </summary>
        public bool IsPriceChangeFlash = false;
        public bool IsNeedPush = false;
        /// <summary>
        /// When set to money, the all-buy and all-sell count fields show count times average price
        /// instead of the formatted count.
        /// </summary>
        public bid_count_show_type BidCountShowType { get; set; }
        /// <summary>
        /// Reloads both shared storyboards from the current theme, so the next flash uses the new
        /// theme's resources. They are static, so this affects every FieldGrid instance.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            RiseStoryBoard = Theme.Storyboards["RiseStoryBoard"];
            FallStoryBoard = Theme.Storyboards["FallStoryBoard"];
        }
        /// <summary>
        /// Passed to every formatter and colour converter. It also drives the option/OTC-fund code
        /// lookup and the main-contract badge check in update_data.
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// reset_labels clears this panel's children when it is set.
        /// </summary>
        public DockPanel panel_state = null;
        public DockPanel panel_total = null;

        /// <summary>
        /// A single shared border that holds the badge text. reset_labels moves it into the
        /// security_name panel, and update_data toggles its visibility per security.
        /// </summary>
        Border mainContBorder = new Border();
        TextBlock text = new TextBlock()
        {
            Text = "主力合约"
        };
        /// <summary>
        /// Maps each field to the panel whose Children[1] update_data writes into. It is cleared
        /// and rebuilt by reset_labels, so it is empty until a reset method runs. Separator, zero
        /// and bold-list fields are not added here.
        /// </summary>
        public Dictionary<Field, DockPanel> FieldPanelMap { get; } = new Dictionary<Field, DockPanel>();
        /// <summary>
        /// Holds the last full data dictionary in which an all-buy or all-sell count field was
        /// formatted.
        /// </summary>
        public Dictionary<Field, Object> _lastData = null;
        /// <summary>
        /// When a value renders as this text, the label is forced to the C2 foreground and no price
        /// flash is started.
        /// </summary>
        private readonly string StopBrandValue = "临时停牌";

        /// <summary>
        /// Builds a grid with Auto-width columns, or a single star column when column_count is 1,
        /// and then lays out the fields with the default Normal board type.
        /// </summary>
        public void ResetLabelsAndGrid(uint column_count, uint row_count, IEnumerable<Field> fields,
            List<LabelConfig> label_configs)
        {
            // A new grid is built rather than reused, so any row or column change takes effect and
            // old children go with the old grid.
            this.ActualGrid = make_blank_grid(column_count, row_count);
            panel_total = new DockPanel();
            panel_total.Children.Add(this.ActualGrid);
            this.Content = panel_total;

            reset_labels(fields, label_configs);
        }

        /// <summary>
        /// Re-translates header texts of panels whose LabelConfig has IsShowFieldName set. The
        /// header's current text is fed back into GetCurrentLanguageText, so the lookup is keyed on
        /// whatever text the header shows now. The value TextBlock at Children[1] must carry the
        /// LabelConfig in its Tag.
        /// </summary>
        public void handle_language_envent_changed()
        {
            foreach(KeyValuePair<Field, DockPanel> v in FieldPanelMap)
            {
                DockPanel item = v.Value;
                var status_label = item.Children[1] as TextBlock;
                LabelConfig configobj = status_label.Tag as LabelConfig;
                if (configobj != null && configobj.IsShowFieldName == true)
                    foreach (TextBlock t in LogicTreeHelpers.FindLogicChildren<TextBlock>(item.Children[0]))
                    {
                        t.Text = Theme.Languages.GetCurrentLanguageText(t.Text);
                    }
            }
        }

        /// <summary>
        /// Same as ResetLabelsAndGrid, except every column is an equal star width and the board
        /// type is forwarded. With NormalAtRight, two-column labels are right-aligned.
        /// </summary>
        public void reset_labels_and_gridNormal(uint column_count, uint row_count, IEnumerable<Field> fields,
           List<LabelConfig> label_configs, BriefBoardType _brief_board_mode_type)
        {
            this.ActualGrid = make_blank_gridNormal(column_count, row_count);
            panel_total = new DockPanel
            {
                Children = { ActualGrid }
            };
            this.Content = panel_total;

            reset_labels(fields, label_configs, _brief_board_mode_type);
        }
        /// <summary>
        /// Lays the fields out in row-major order: one cell per field, wrapping to the next row
        /// after the last column. For example, with 3 columns, fields 0 to 3 land in (0,0), (1,0),
        /// (2,0) and (0,1). A two-column span still advances the cursor by only one column.
        /// label_configs are matched to fields by position through idx, and idx advances once per
        /// field.
        /// </summary>
        public void reset_labels(IEnumerable<Field> fields, List<LabelConfig> label_configs, BriefBoardType _brief_board_mode_type = BriefBoardType.Normal)
        {
            // A zero thickness used only as the baseline when deciding whether a config's
            // margin_th should be applied to the header.
            Thickness label_left_padding_holder = ThickNessHelper.zero;
            // Removing from the end keeps the remaining indices valid while the collection
            // shrinks.
            for (int i = this.ActualGrid.Children.Count - 1; i >= 0; --i)
            {
                this.ActualGrid.Children.RemoveAt(i);
            }
            if (panel_state != null)
            {
                panel_state.Children.Clear();
            }
            FieldPanelMap.Clear();
            // The counts come from the grid's definitions, so the reset method must have built
            // ActualGrid before this runs.
            var col_count = this.ActualGrid.ColumnDefinitions.Count;
            var row_count = this.ActualGrid.RowDefinitions.Count;

            var col_idx = 0;
            var row_idx = 0;
            int idx = 0;

            foreach (var Field in fields)
            {
                var item = new DockPanel()
                {
                    LastChildFill = false
                };
                var col_span = 1;

                TextBlock status_label = new TextBlock()
                {
                    Padding = new Thickness(1),
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                var is_show_field_header = false;
                Thickness header_padding = new Thickness(1),
                    value_padding = ThickNessHelper.zero;

                // A config is applied only when one exists at this position and the position fits
                // in the grid's cell count. Fields past either limit get default padding, no value
                // formatting config and no header text.
                if (label_configs != null && idx < label_configs.Count && idx < row_count * col_count)
                {
                    // A custom panel from the config is placed and mapped as-is, skipping header
                    // and value construction. update_data will still read its Children[1] as the
                    // value TextBlock.
                    if (label_configs[idx].is_custom &&
                        label_configs[idx].customPanel != null)
                    {
                        var sp = label_configs[idx].customPanel;

                        FieldPanelMap[Field] = sp;
                        this.ActualGrid.AddElement(sp, col_idx, row_idx);
                        if (col_idx < col_count - 1)
                        {
                            col_idx++;
                        }
                        else
                        {
                            col_idx = 0;
                            row_idx++;
                        }
                        idx++;
                        continue;
                    }

                    status_label.TextAlignment = label_configs[idx].TextAlignment;
                    status_label.TextTrimming = label_configs[idx].TextTrimming;
                    // A NaN width means no width setting. A zero width is ignored unless
                    // ForceSetWidth is set. What the width controls depends on the field: the
                    // whole item for security_name, a maximum for HYZL, a maximum with ellipsis
                    // for IwencaiField, and a minimum for every other field.
                    if (!double.IsNaN(label_configs[idx].Width))
                    {
                        if (label_configs[idx].Width != 0 || label_configs[idx].ForceSetWidth)
                        {
                            if (Field.Equals(QuoteFields.security_name))
                            {
                                item.Width = label_configs[idx].Width;
                            }
                            else if (Field.Equals(QuoteFields.HYZL))
                            {
                                status_label.MaxWidth = label_configs[idx].Width;
                            }
                            else if (Field is IwencaiField)
                            {
                                status_label.TextTrimming = TextTrimming.CharacterEllipsis;
                                status_label.MaxWidth = label_configs[idx].Width;
                            }
                            else
                            {
                                status_label.MinWidth = label_configs[idx].Width;
                            }
                        }
                    }
                    status_label.SetFontSizeKey(label_configs[idx].FontSizeKey);
                    // update_data and update_item read this Tag back for value format, colour and
                    // tip settings, and skip any value TextBlock whose Tag is not a LabelConfig.
                    status_label.Tag = label_configs[idx];
                    // Spanning two columns disables trimming so the longer value shows in full.
                    if (label_configs[idx].IsSpan2Columns)
                    {
                        col_span = 2;
                        status_label.TextTrimming = TextTrimming.None;
                        if (_brief_board_mode_type == BriefBoardType.NormalAtRight)
                        {
                            status_label.HorizontalAlignment = HorizontalAlignment.Stretch;
                            status_label.TextAlignment = TextAlignment.Right;
                            item.LastChildFill = false;
                        }
                    }

                    if (label_configs[idx].bold_font)
                    {
                        status_label.FontWeight = FontWeights.Bold;
                    }
                    // Only fixed colours are applied here. Value-dependent colours are set on each
                    // update by update_data.
                    if (FieldColorKeyCoverter.is_single_color(label_configs[idx].ValueColor))
                    {
                        status_label.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(label_configs[idx].ValueColor));
                    }

                    header_padding = label_configs[idx].field_left_padding.Equals(ThickNessHelper.zero) ?
                            ThickNessHelper.zero : label_configs[idx].field_left_padding;

                    if (!label_configs[idx].fieldvalue_right_padding.Equals(ThickNessHelper.zero))
                    {
                        value_padding = label_configs[idx].fieldvalue_right_padding;
                    }

                    is_show_field_header = label_configs[idx].IsShowFieldName;
                }

                DockPanel header_panel = new DockPanel();
                var fieldName = FieldEx.GetFieldDisplayName(Field);

                var header_label = new TextBlock()
                {
                    Text = is_show_field_header ? Theme.Languages.GetCurrentLanguageText(fieldName) : "",
                    Padding = header_padding,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                // This check omits the cell-count limit used above, so header font size, margin
                // and tooltip still apply to positions past the grid's cells.
                if (label_configs != null && idx < label_configs.Count)
                {
                    header_label.SetFontSizeKey(label_configs[idx].FontSizeKey);
                    // Because && binds tighter than ||, the margin is applied to every header when
                    // the grid has more than two columns. Otherwise it applies only in column 1,
                    // and only when margin_th is non-zero.
                    if (!label_configs[idx].margin_th.Equals(label_left_padding_holder) && col_idx == 1 || col_count > 2)
                    {
                        header_label.Margin = label_configs[idx].margin_th;
                    }

                    //是否显示tip
                    if (label_configs[idx].is_show_tip && label_configs[idx].tooltip != null && label_configs[idx].is_tip_fixed)
                        header_label.ToolTip = label_configs[idx].tooltip;
                }

                status_label.Padding = value_padding;
                // Header colour always comes from the first config, not from this field's own
                // config.
                if (label_configs != null && label_configs.Count > 0)
                    header_label.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(label_configs[0].field_name_color));
                header_panel.AddChild(header_label, Dock.Left);
                item.AddChild(header_panel, Dock.Left);
                idx++;

                // Extension fields replace the header with Item1 and append Item2 in a smaller
                // font, but only when the header is shown.
                if (Helpers.ExtentionField.Keys.Contains(Field) & is_show_field_header)
                {
                    var extension_header_label = new TextBlock()
                    {
                        Text = Helpers.ExtentionField[Field].Item2,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    header_label.Text = Helpers.ExtentionField[Field].Item1;
                    extension_header_label.SetFontSizeKey("FontSize.Smaller");
                    header_panel.AddChild(extension_header_label, Dock.Left);
                }

                // security_name docks left beside its header, while other values dock right,
                // opposite their header.
                DockPanel.SetDock(status_label, Field.Equals(QuoteFields.security_name) ? Dock.Left : Dock.Right);
                // A separator replaces both header and value with a thin line and is not added to
                // FieldPanelMap, so data updates never reach it.
                if (Field.Equals(QuoteFields.separator))
                {
                    item.LastChildFill = true;
                    item.Children.Clear();

                    var sep = new Separator();

                    sep.SetBackgroundKey(Weldalio.UI.BrushKeys.L1);

                    sep.Margin = new Thickness(0, 2, 0, 2);

                    item.Children.Add(sep);
                }
                else if (QuoteFields.BoldFieldList.Any(q => q.FieldID == Field.FieldID))
                {
                    item.Children.Add(status_label);
                    header_label.FontWeight = FontWeights.Bold;
                    header_label.SetForegroundKey(Weldalio.UI.BrushKeys.C1);
                }
                else
                {
                    item.Children.Add(status_label);
                    // The zero field keeps its layout slot but is not mapped, so it never receives
                    // data.
                    if (!Field.Equals(QuoteFields.zero))
                    {
                        FieldPanelMap[Field] = item;
                    }
                    // A WPF element can have only one logical parent. The shared badge border is
                    // therefore detached from the panel it sat in after a previous reset before it
                    // is added here.
                    if (Field.Equals(QuoteFields.security_name))
                    {
                        text.SetForegroundKey(Weldalio.UI.BrushKeys.DataFieldValue);
                        mainContBorder.SetBorderBrushKey(Weldalio.UI.BrushKeys.DataFieldValue);
                        mainContBorder.Child = text;
                        (mainContBorder.Parent as Panel)?.Children.Remove(mainContBorder);
                        item.AddChild(mainContBorder, Dock.Left);
                    }
                }

                this.ActualGrid.AddElement(item, col_idx, row_idx, col_span, 1);
                // Advances the cursor. When it wraps to column 0, the row index moves down one.
                col_idx = col_idx < col_count - 1 ? col_idx + 1 : 0;

                if (col_idx == 0)
                {
                    row_idx++;
                }
            }
        }

        /// <summary>
        /// A single column takes all available width as a star column. With several columns each
        /// one sizes to its content. Every row is Auto height.
        /// </summary>
        private static Grid make_blank_grid(uint column_count, uint row_count)
        {
            var grid = new Grid();
            Helpers.LoopAction((int)column_count, () =>
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                { Width = column_count == 1 ? new GridLength(100, GridUnitType.Star) : GridLength.Auto });
            });

            Helpers.LoopAction((int)row_count, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });
            return grid;
        }

        /// <summary>
        /// Every column is an equal star share. With 4 columns each gets a quarter of the width.
        /// </summary>
        private static Grid make_blank_gridNormal(uint column_count, uint row_count)
        {
            var grid = new Grid();
            Helpers.LoopAction((int)column_count, () =>
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                { Width = new GridLength(100, GridUnitType.Star) });
            });

            Helpers.LoopAction((int)row_count, () =>
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            });
            return grid;
        }

        /// <summary>
        /// Cached after the first successful lookup of the nearest Widget ancestor. While no
        /// ancestor is found the field stays null and the search repeats on each access.
        /// </summary>
        Widget _ParentWidget;
        public Widget ParentWidget
        {
            get
            {
                if (_ParentWidget == null)
                {
                    _ParentWidget = this.get_nearest_parent_with_type<Widget>() as Widget;
                }
                return _ParentWidget;
            }
        }

        /// <summary>
        /// The time of the last accepted flash. It starts at construction, so no flash can start
        /// within the first second of the control's life.
        /// </summary>
        DateTime BackGroupChangeTime = DateTime.Now;

        /// <summary>
        /// Flashes the parent widget when the latest price text changes. It stops early if the new
        /// text is StopBrandValue, the old text does not parse to a positive number, the row's
        /// ListBoxItem is selected, or a flash was accepted within the last second. For example,
        /// old "10.50" and new "10.52" start the rise storyboard, while old "--" parses to 0 and is
        /// ignored.
        /// </summary>
        void show_price_background_change(string oldvalue, string newvalue)
        {
            if (newvalue.Equals(StopBrandValue))
            {
                return;
            }
            if (oldvalue != newvalue)
            {
                double oldvalue_num = 0;
                double.TryParse(oldvalue, out oldvalue_num);
                if (oldvalue_num <= 0)
                    return;

                var item = this.get_nearest_parent_with_type<ListBoxItem>() as ListBoxItem;
                if (item != null && item.IsSelected == true)
                {
                    return;
                }

                if ((DateTime.Now - BackGroupChangeTime).TotalSeconds <= 1)
                {
                    return;
                }
                // The throttle time is stamped before the new text is parsed. An unparsable or
                // equal new value still blocks flashes for the next second.
                BackGroupChangeTime = DateTime.Now;

                double newvalue_num = 0;
                if (double.TryParse(newvalue, out newvalue_num))
                {
                    // Rounding both sides to six decimals keeps floating-point noise from counting
                    // as a rise or fall.
                    if (Math.Round(newvalue_num,6) > Math.Round(oldvalue_num,6))
                    {
                        if (RiseStoryBoard == null)
                        {
                            RiseStoryBoard = Theme.Storyboards["RiseStoryBoard"];
                        }
                        ParentWidget.BeginStoryboard(RiseStoryBoard);
                    }
                    else if (Math.Round(newvalue_num, 6) < Math.Round(oldvalue_num, 6))
                    {
                        if (FallStoryBoard == null)
                        {
                            FallStoryBoard = Theme.Storyboards["FallStoryBoard"];
                        }
                        ParentWidget.BeginStoryboard(FallStoryBoard);
                    }
                }
            }
        }

        /// <summary>
        /// These are static and shared by every FieldGrid. They are loaded lazily on first flash
        /// and replaced by HandleThemeColorChanged.
        /// </summary>
        private static Storyboard RiseStoryBoard { get; set; }
        private static Storyboard FallStoryBoard { get; set; }


        /// <summary>
        /// Computes three per-share values as amount divided by share count, each only when its
        /// panel is mapped and both inputs are present. For example, JYJE 5,000,000 over ZGB
        /// 2,000,000 gives "2.5". A non-numeric input or a divisor of zero or less yields "--".
        /// Only the MGXJL result is written back into the dictionary.
        /// </summary>
        public void CalculateDataItem(Dictionary<Field, Object> field_value_dict)
        {
            if (FieldPanelMap.TryGetValue(QuoteFields.MGXJL, out DockPanel mgxjl_panel) && mgxjl_panel != null)
            {
                if (field_value_dict.TryGetValue(QuoteFields.JYJE, out Object je) &&
              field_value_dict.TryGetValue(QuoteFields.ZGB, out Object zgb))
                {
                    var mgxj_str = "--";
                    if (je.TryValueAsDouble(out double jyje) && zgb.TryValueAsDouble(out double gbzs) &&
                     gbzs > 0)
                    {
                        var mgxj = jyje / gbzs;
                        mgxj_str = mgxj.ToString();
                    }
                    // Because update_data calls this before its loop, the stored MGXJL value is
                    // later visited by that loop and formatted again from the dictionary with the
                    // label's format.
                    field_value_dict[QuoteFields.MGXJL] = new FieldValue(mgxj_str);
                    this.update_item(QuoteFields.MGXJL, mgxj_str, ref mgxjl_panel);
                }
            }
            // Unlike MGXJL, this ratio and the next one divide by total_capital_stock rather than
            // ZGB.
            if (FieldPanelMap.TryGetValue(QuoteFields.MGGJJ, out DockPanel mggjj_panel) && mggjj_panel != null)
            {
                if (field_value_dict.TryGetValue(QuoteFields.GJJ, out Object gjj) &&
                field_value_dict.TryGetValue(QuoteFields.total_capital_stock, out Object zgb))
                {
                    var mggjj_str = "--";
                    if (gjj.TryValueAsDouble(out double _gjj) && zgb.TryValueAsDouble(out double gbzs) &&
                         gbzs > 0)
                    {
                        var mggjj = _gjj / gbzs;
                        mggjj_str = mggjj.ToString();
                    }
                    this.update_item(QuoteFields.MGGJJ, mggjj_str, ref mggjj_panel);
                }
            }

            if (FieldPanelMap.TryGetValue(QuoteFields.MGWFPLR, out DockPanel mgwfplr_panel) && mgwfplr_panel != null)
            {
                if (field_value_dict.TryGetValue(QuoteFields.WFPLR, out Object wfplr) &&
               field_value_dict.TryGetValue(QuoteFields.total_capital_stock, out Object zgb))
                {
                    var str = "--";
                    if (wfplr.TryValueAsDouble(out double _wfplr) && zgb.TryValueAsDouble(out double gbzs) &&
                     gbzs > 0)
                    {
                        var v = _wfplr / gbzs;
                        str = v.ToString();
                    }
                    this.update_item(QuoteFields.MGWFPLR, str, ref mgwfplr_panel);
                }
            }
        }

        /// <summary>
        /// Formats a single value into the panel's Children[1] using its LabelConfig format and an
        /// empty context dictionary. It does nothing when that TextBlock carries no LabelConfig.
        /// </summary>
        public void update_item(Field field_id, string value, ref DockPanel label_panel)
        {
            var text_block = label_panel.Children[1] as TextBlock;
            var label_config = text_block.Tag as LabelConfig;

            if (label_config != null)
            {
                text_block.Text = FieldTextConverter.Convert(this.Security, field_id, value, label_config.ValueFormat, new Dictionary<Field, object>());
            }
        }

        /// <summary>
        /// For each incoming field with a mapped panel and a configured value TextBlock, it formats
        /// the text, adjusts font size, writes the text and sets the colour. A null dictionary is
        /// ignored. Any exception ends processing of the remaining fields and is only logged, so
        /// fields later in the dictionary keep their old text.
        /// </summary>
        public void update_data(Dictionary<Field, Object> data, bool is_push)
        {
            if (data == null)
            {
                return;
            }

            try
            {
                // Derived values are added before enumeration starts. Adding a key while the
                // foreach is running would throw.
                CalculateDataItem(data); foreach (var item in data)
                {
                    var Field = item.Key;

                    if (FieldPanelMap.TryGetValue(Field, out DockPanel p) && p != null)
                    {
                        var new_value_str = item.Value.ValueAsString();

                        var text_block = p.Children[1] as TextBlock;

                        if (text_block != null)
                        {
                            var label_config = text_block.Tag as LabelConfig;
                            if (label_config != null)
                            {
                                string text = string.Empty;

                                // On pushes, three cases leave the label untouched: an empty
                                // security name, and double or string values that IsPushNoUpdate
                                // flags.
                                if (is_push && Field.Equals(QuoteFields.security_name) && String.IsNullOrEmpty(new_value_str))
                                { }
                                else if (is_push && item.Value is double && (item.Value as double?).ValueAsDouble().IsPushNoUpdate())
                                { }
                                else if (is_push && item.Value is string && item.Value.ValueAsString().IsPushNoUpdate())
                                { }
                                else
                                {
                                    // Iwencai fields are formatted by data type alone. The field
                                    // itself is passed only when its ui_text contains the listed
                                    // marker text.
                                    if (Field is IwencaiField)
                                    {
                                        if ((Field as Weldalio.Core.IwencaiField).ui_text.Contains("融资融券"))
                                        {
                                             text = FieldTextConverter.Convert(Field.DataType, item.Value, Field);
                                        }
                                        else
                                        {
                                        text = FieldTextConverter.Convert(Field.DataType, item.Value);
                                        }
                                    }
                                    else if (item.Key.Equals(QuoteFields.TPBZ))
                                    {
                                        // The status field's text is built from the whole data
                                        // dictionary rather than from its own value.
                                        text = FieldTextConverter.GetZRZTText(Security, data);
                                    }
                                    else
                                    {
                                        text = FieldTextConverter.Convert(Security, Field, data, label_config.ValueFormat);
                                    }

                                    if (Field.Equals(QuoteFields.all_buy_count) || Field.Equals(QuoteFields.all_sell_count))
                                    {
                                        _lastData = data;
                                    }

                                    // Captured before any write, so the price flash compares the
                                    // previous display text with the new one.
                                    var lastValue = text_block.Text;

                                    var fs = label_config.fontsize;

                                    // Shrinks the font one point at a time from the config's size
                                    // until the text measures within the label width minus 4. If
                                    // the size reaches 0 it falls back to 11. When the TextBlock
                                    // has no explicit Width, that width is NaN, the comparison is
                                    // false and the configured size is kept.
                                    if (label_config.is_show_tip &&
                                        !Field.Equals(QuoteFields.HYZL)
                                        && !FieldEx.GetFieldDisplayName(Field).Equals("交易状态"))
                                    {
                                        var fmet = Theme.Fonts.MakeFormattedText(text, Brushes.White, fs);
                                        while (fmet.Width > text_block.Width - 4)
                                        {
                                            if (Field.Equals(QuoteFields.HYZL) || Field.DisplayName.Contains("主营")
                                                   || Field.DisplayName.Contains("同花顺行业"))
                                                break;
                                            fs -= 1;
                                            if (fs <= 0)
                                            {
                                                fs = 11.0;//给与默认大小
                                                break;
                                            }
                                            fmet = Theme.Fonts.MakeFormattedText(text, Brushes.White, fs);
                                        }
                                        //设置字体大小
                                        text_block.FontSize = fs == 0 ? 0.01 : fs;
                                    }

                                    if (Field.Equals(QuoteFields.HYZL))
                                    {
                                        text_block.MaxWidth = 170;
                                    }
                                    
                                    // The converted text is expected as "amount|type", as in
                                    // "12345|5": the amount is shown as currency, and type 5 or 6
                                    // selects an icon for the panel's first child taken as a
                                    // Label. Any other type hides the icon. A missing part or
                                    // non-numeric amount throws inside the try and shows "--".
                                    if (Field.Equals(QuoteFields.JLR_NEW)) 
                                    {
                                        var jlrLabel = p.Children[0] as Label;
                                        try
                                        {
                                            var valueType = text.Split('|');
                                            var keyName = "";
                                            switch (valueType[1])
                                            {
                                                case "5":
                                                    keyName = "DrawingGroup.JLRYu";
                                                    break;
                                                case "6":
                                                    keyName = "DrawingGroup.JLRKuai";
                                                    break;
                                            }

                                            text_block.Text = FieldTextConverter.Convert(FieldDataType.Currency, Convert.ToDouble(text.Split('|')[0]));

                                            if (!String.IsNullOrEmpty(keyName))
                                            {
                                                jlrLabel.Content = new WeldalioIcon(keyName, BrushKeys.C2, BrushKeys.C2)
                                                {
                                                    VerticalAlignment = VerticalAlignment.Center,
                                                    Margin = new Thickness(4, 0, 0, 0)
                                                };
                                                jlrLabel.Visibility = Visibility.Visible;
                                            }
                                            else
                                                jlrLabel.Visibility = Visibility.Collapsed;
                                        }
                                        catch
                                        {
                                            text_block.Text = "--";
                                            jlrLabel.Visibility = Visibility.Collapsed;
                                        }

                                    }
                                    else if (Field.Equals(QuoteFields.full_code))
                                    {
                                        // Option and OTC-fund codes are fetched asynchronously and
                                        // written when the lookup completes. The check is repeated
                                        // inside the callback because Security may have been
                                        // reassigned before it runs.
                                        if (Security.Market.IsOption() || Security.IsOtcFund())
                                        {
                                            base.Dispatcher.BeginInvoke(new Action(
                                               async () =>
                                               {
                                                    if (Security.Market.IsOption() || Security.IsOtcFund())
                                                    {
                                                        text_block.Text = await StockNameCache.instance.AsyncGetOptionCodeByKey(Security);
                                                    }
                                                }));
                                        }
                                        else
                                            text_block.Text = Security.Code.ToString();
                                    }
                                    else if (Field.Equals(QuoteFields.security_name))
                                    {
                                        // The main-contract badge shows only when the Main_Flag
                                        // setting is on, the market is futures or spot, and the
                                        // security is the main contract.
                                        var isMainContract = (Helpers.GetSpecialConfig(Functions.Main_Flag) == true) && Security.Market.IsFutureOrSpot() && MainContractClass.Getinstance().IsMainContract(Security);
                                        this.mainContBorder.Visibility = isMainContract ? Visibility.Visible : Visibility.Collapsed;

                                        text_block.Text = text;
                                    }
                                    else if (Field.Equals(QuoteFields.all_buy_count) && bid_count_show_type.money == this.BidCountShowType)
                                    {
                                        // Money mode multiplies count by average price; for
                                        // example, 200 times 10.5 shows 2100 as currency. Both
                                        // values are cast directly to double, so any other boxed
                                        // type throws and ends the update. The formatted count
                                        // text is used only to detect "--" on pushes.
                                        if (data.TryGetValue(QuoteFields.avg_buy_price, out Object price))
                                        {
                                            var total_money = (double)item.Value * (double)price;
                                            var show_money = FieldTextConverter.Convert(FieldDataType.Currency, total_money);
                                            if (!is_push || text != "--")
                                                text_block.Text = show_money;
                                        }
                                    }
                                    else if (Field.Equals(QuoteFields.all_sell_count) && bid_count_show_type.money == this.BidCountShowType)
                                    {
                                        if (data.TryGetValue(QuoteFields.avg_sell_price, out Object price))
                                        {
                                            var total_money = (double)item.Value * (double)price;
                                            var show_money = FieldTextConverter.Convert(FieldDataType.Currency, total_money);
                                            if (!is_push || text != "--")
                                                text_block.Text = show_money;
                                        }
                                    }
                                    else if (!is_push || text != "--")
                                        text_block.Text = text;

                                    // The colour is left unchanged for index_futures_average under
                                    // OffsetF when pre_settlement is missing from the data, since
                                    // the offset colour has nothing to compare against. A
                                    // StopBrandValue text is always drawn in C2.
                                    if (label_config != null)
                                    {
                                        if (text_block.Text == this.StopBrandValue)
                                        {
                                            text_block.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
                                        }
                                        else if (!(label_config.ValueColor ==
                                        Weldalio.Sdk.ModuleModel.FieldValueColor.OffsetF &&
                                        Field.FieldID == QuoteFields.index_futures_average.FieldID
                                        && !data.ContainsKey(QuoteFields.pre_settlement)))
                                        {
                                            if (Field.Equals(QuoteFields.JLR_NEW))
                                            {
                                                try
                                                {
                                                    // A positive net amount draws as rise and zero or
                                                    // negative as fall. An unparsable text falls back to
                                                    // C2.
                                                    if (Convert.ToDouble(text.Split('|')[0]) > 0)
                                                    {
                                                        text_block.SetForegroundKey(Weldalio.UI.BrushKeys.DataRise);
                                                    }
                                                    else
                                                    {
                                                        text_block.SetForegroundKey(Weldalio.UI.BrushKeys.DataFall);
                                                    }
                                                }
                                                catch
                                                {
                                                    text_block.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
                                                }
                                            }
                                            else
                                                text_block.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, Field, data, label_config.ValueColor,
                                                   FieldColorKeyCoverter.ConvertStatus.Normal));
                                        }
                                    }

                                    // Non-fixed tooltips are rebuilt on every update as the
                                    // display name followed by the new text.
                                    if (!label_config.is_tip_fixed && label_config.is_show_tip)
                                        text_block.ToolTip = FieldEx.GetFieldDisplayName(Field) + " " + text;

                                    // Only pushed latest-price updates flash, and only when
                                    // IsPriceChangeFlash is set.
                                    if (is_push && IsPriceChangeFlash)
                                    {
                                        if (Field.Equals(QuoteFields.latest))
                                            this.show_price_background_change(lastValue, text);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs only the message. The stack trace and the field being processed are not
                // recorded.
                Logger.Info($"表格数据异常:{e.Message}");
            }
        }
    }
}
