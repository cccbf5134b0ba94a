using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class ContributionDataGridWidget : UserControl, IGroupable
    {
        private readonly DataGrid dg;
        private readonly DataTable data_table;
        private readonly DockPanel dockpanel;
        private readonly DockPanel title_panel;
        private readonly Label title;
        /// <summary>
        /// Header text block of the currently sorted column, so the next header click can strip its
        /// arrow before the arrow moves to the new column.
        /// </summary>
        public TextBlock column_sort_head_text;
        /// <summary>
        /// Row offset sent with RequsetDate. The paging buttons move it in steps of 8, and the
        /// header and next-page handlers reset a negative value to 0.
        /// </summary>
        public int sort_begin = 0;
        /// <summary>
        /// Holds "D" or "A". A header shows "↓" for "D" and "↑" for anything else.
        /// </summary>
        public string _sortOrder;
        public Field _sortField;
        /// <summary>
        /// When true, header clicks raise RequsetDate with the offset and the paging title bar is
        /// shown. When false, header clicks raise AllRequsetDate and the bar is hidden.
        /// </summary>
        public bool _isSortfalg;

        private string _titel;
        private Dictionary<string, EntiretyStyle> _entiretyStyle;
        public event RequsetDateEventHandler RequsetDate;

        public event RequsetALLDateEventHandler AllRequsetDate;

        public event DoDoubleClick DoubleClick;

        public string TitleContent
        {
            get
            {
                return _titel;
            }
            set
            {
                _titel = value;
                title.Content = value;
            }
        }

        public Dictionary<string, EntiretyStyle> EntiretyStyle
        {
            get
            {
                return _entiretyStyle;
            }
            set
            {
                _entiretyStyle = value;
                // Columns are only ever added here, so the key order of this dictionary fixes the
                // positional column indexes that FieldIndex must match when rows are filled.
                foreach (string it in value.Keys)
                {
                    data_table.Columns.Add(new DataColumn(it, typeof(CellData)));
                }
                // Assigning the view makes the grid auto-generate a column per DataColumn, and
                // each one passes through column_style_customization.
                dg.ItemsSource = data_table.DefaultView;
            }
        }
        public Dictionary<Field, CellDataStyle> CellDataStyle { get; set; }
        public Field DefaultSort { get; set; }
        public string DefaultSortWay { get; set; }
        public List<Field> NoSort { get; set; }

        private Dictionary<object, Dictionary<Field, object>> _widgetDatas;
        public Dictionary<object, Dictionary<Field, object>> WidgetDatas
        {
            get
            {
                return _widgetDatas;
            }
            set
            {
                _widgetDatas = value;
                // The fill method writes to rows by a counter starting at 0, so the old rows must
                // be gone for each counter value to land on the row it just added.
                data_table.Rows.Clear();
                do_security_and_fill_grid();
            }
        }

        public Dictionary<Field, int> FieldIndex { get; set; }
        public int Height { get; set; }

        public ContributionDataGridWidget(bool IsSortPart)
        {
            dg = new DataGrid();
            data_table = new DataTable();
            dockpanel = new DockPanel();
            title_panel = new DockPanel();
            title = new Label();
            _cast_group = WidgetGroups.Standalone;
            _isSortfalg = IsSortPart;
            CastGroup = WidgetGroups.InLayout;
            Height = Height;
            Content = dockpanel;
            dockpanel.Children.Add(title_panel);
            title_panel.Children.Add(title);
            title_panel.LastChildFill = false;
            DockPanel.SetDock(title, Dock.Left);
            title.SetBackgroundKey(BrushKeys.F2);
            // The title bar was added first, so it docks at the very bottom. The grid, as the last
            // child, fills the space above it.
            dockpanel.Children.Add(dg);
            DockPanel.SetDock(dg, Dock.Bottom);
            DockPanel.SetDock(title_panel, Dock.Bottom);
            dg.IsReadOnly = true;
            dg.CanUserResizeColumns = false;
            dg.CanUserReorderColumns = false;
            dg.BorderThickness = new Thickness(0, 0, 0, 0);
            dg.RowHeight = 22;
            dg.AutoGeneratingColumn += (sender, e) =>
            {
                column_style_customization(sender, e);
            };
            dg.HorizontalAlignment = HorizontalAlignment.Stretch;
            dg.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            dg.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            dg.MouseDoubleClick += (sender, e) =>
            {
                go_to_quotation_page(sender, e);
            };
            // 页码转换按钮
            TransparentButton left_page_btn = new TransparentButton
            {
                Content = Theme.Languages.GetCurrentLanguageText("下一页") + " >",
                BorderThickness = ThickNessHelper.zero,
                Margin = new Thickness(10, 0, 0, 0)
            };
            // Next page: a negative offset is first reset to 0 and then raised by 8, so after the
            // previous-page button has pushed it to -8 this sends 8. It uses the current sort
            // field and order.
            left_page_btn.Click += (sender, e) =>
            {
                sort_begin = sort_begin < 0 ? 0 : sort_begin;
                sort_begin +=8;
                RequsetDate?.Invoke(_sortField.FieldID, _sortOrder,sort_begin);
            };
            title_panel.Children.Add(left_page_btn);
            DockPanel.SetDock(left_page_btn, Dock.Right);
            TransparentButton right_page_btn = new TransparentButton
            {
                Content = " < " + Theme.Languages.GetCurrentLanguageText("上一页"),
                BorderThickness = ThickNessHelper.zero
            };
            right_page_btn.Click += (sender, e) =>
            {
                // The offset is not clamped here, so clicking at offset 0 sends -8.
                sort_begin -= 8;
                RequsetDate?.Invoke(_sortField.FieldID, _sortOrder, sort_begin);
            };
            title_panel.Children.Add(right_page_btn);
            if (!IsSortPart)
            {
                // Hidden rather than Collapsed, so the title bar keeps its layout height in both
                // modes.
                title_panel.Visibility = Visibility.Hidden;
            }
            DockPanel.SetDock(right_page_btn, Dock.Right);
        }

        private void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            EntiretyStyle Data;
            // Column names come from the EntiretyStyle keys, so this lookup finds the style entry
            // of the generated column. Its width, alignment and margin shape the column below.
            _entiretyStyle.TryGetValue(e.PropertyName.ToString(),out Data);
            DataGridTextColumn column = new DataGridTextColumn();
            column.CanUserSort = false;
            column.Width = Data.Width;
            Style textblockstyle = new Style(typeof(TextBlock));
            textblockstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            textblockstyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            textblockstyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
            textblockstyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, Data.HorizontalAlignment));
            textblockstyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, Data.Thickness));
            TextBlock head_txt = new TextBlock
            {
                Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(e.PropertyName),
            };
            head_txt.SetFontSizeKey(FontKeys.Smaller);
            head_txt.HorizontalAlignment = HorizontalAlignment.Center;
            System.Windows.Controls.Primitives.DataGridColumnHeader head_button = new System.Windows.Controls.Primitives.DataGridColumnHeader
            {
                Content = head_txt,
            };
            head_button.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);//设置column_header居中
            column.Header = head_button;
            head_button.PreviewMouseDoubleClick += (sender1, e1) =>
            {
                e1.Handled = true;
            };
            // Cell text binds to the CellData in this column. A second binding on the same column
            // passes it through cell_textCellData_converter to set the cell foreground.
            Binding binding = new Binding(e.PropertyName);
            column.Binding = binding;
            Style cellstyle = Theme.MakeCellStyleCopy();
            Binding cellstylebinding = new Binding(e.PropertyName)
            {
                Converter = new cell_textCellData_converter()
            };
            cellstyle.Setters.Add(new Setter(Control.ForegroundProperty, cellstylebinding));
            column.CellStyle = cellstyle;
            column.ElementStyle = textblockstyle;
            // The column for DefaultSort starts as the sorted column with an arrow. The click
            // handler reads column_sort_head_text and _sortField, so DefaultSort should match one
            // generated column.
            if (Data.Field.FieldID == DefaultSort.FieldID)
            {
                _sortField = Data.Field;
                _sortOrder = DefaultSortWay;
                head_txt.Text += (_sortOrder == "D" ? "↓" : "↑");
                column_sort_head_text = head_txt;
            }
            head_button.Click += (sender2, e2) =>
            {
                // Fields listed in NoSort ignore header clicks and leave the sort state unchanged.
                if (NoSort.Contains(Data.Field))
                {
                    return;
                }
                string old_head_text = column_sort_head_text.Text.Replace("↓", "");
                old_head_text = old_head_text.Replace("↑", "");
                // Clicking the column already sorted flips the order, and clicking a different
                // column starts at "D". For example, a click on sorted column "D" gives "A", and a
                // click on another column gives "D".
                _sortOrder = Data.Field.FieldID.ToString().Equals(_sortField.FieldID.ToString()) ? _sortOrder == "D" ? "A" : "D" : "D";
                column_sort_head_text.Text = old_head_text;
                column_sort_head_text = head_txt;
                // The text is rebuilt from the localized column name instead of appending to it,
                // so repeated clicks never stack arrows.
                head_txt.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(e.PropertyName) + (_sortOrder == "D" ? "↓" : "↑");
                _sortField = Data.Field;
                // In paged mode the offset is kept across a sort change and only clamped to at
                // least 0 before the request.
                if (_isSortfalg) { 
                    sort_begin = sort_begin < 0 ? 0 : sort_begin;
                    RequsetDate?.Invoke(_sortField.FieldID, _sortOrder, sort_begin);
                    return;
                }
                AllRequsetDate?.Invoke();
            };
            // Replacing e.Column makes the grid use this hand-built column in place of the default
            // one.
            e.Column = column;
        }

        /// <summary>
        /// Adds one row per key of _widgetDatas, in dictionary enumeration order, and fills its
        /// cells with CellData. Positions come from FieldIndex, and text and colour come from
        /// CellDataStyle.
        /// </summary>
        public void do_security_and_fill_grid()
        {
            int i = 0;
            foreach (object security in _widgetDatas.Keys)
            {
                data_table.Rows.Add(System.Array.Empty<object>());
                DataRow row = data_table.Rows[i];
                _widgetDatas.TryGetValue(security, out Dictionary<Field, object> EntiretyData);
                foreach (KeyValuePair<Field, object> itemData in EntiretyData)
                {
                    Field field = itemData.Key;
                    CellData dd;
                    // A field missing from FieldIndex leaves index at 0, so its value is written
                    // into the first column.
                    FieldIndex.TryGetValue(field, out int index);
                    // The security name skips CellDataStyle and is shown as localized text with
                    // the Gold8 brush.
                    if (field.Equals(QuoteFields.security_name))
                    {
                        dd = new CellData(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(itemData.Value.ToString()), BrushKeys.Gold8);

                    }
                    else
                    {
                        this.CellDataStyle.TryGetValue(field, out CellDataStyle ItemData);
                        // Fields without a CellDataStyle entry are skipped, leaving that cell
                        // empty.
                        if (null == ItemData)
                        {
                            continue;
                        }
                        // The row key is cast to Security here, so this path needs Security keys.
                        // Text and colour come from the field's format and colour settings
                        // together with the row's other values.
                        dd = new CellData(FieldTextConverter.Convert((Security)security, field, EntiretyData, ItemData.FieldValueFormat), FieldColorKeyCoverter.Convert((Security)security, field, EntiretyData, ItemData.FieldValueColor, FieldColorKeyCoverter.ConvertStatus.change));
                    }
                    row[index] = dd;
                }
                i++;
            }
        }

        /// <summary>
        /// Raises DoubleClick with the grid's selected row index, which is -1 when no row is
        /// selected. Clicks where the hit test finds nothing are ignored. Clicks where
        /// get_nearest_parent_with_type finds a ScrollBar for the hit element are also ignored.
        /// </summary>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(dg);
            IInputElement inputElementtest = dg.InputHitTest(pos);
            if (inputElementtest is null)
            {
                return;
            }
            if (inputElementtest is DependencyObject && (inputElementtest as DependencyObject).get_nearest_parent_with_type<ScrollBar>() != null)
            {
                return;
            }
            int selected_index = dg.SelectedIndex;
            DoubleClick?.Invoke(selected_index);
        }


        protected WidgetGroup _cast_group;
        public WidgetGroup CastGroup
        {
            get
            {
                return _cast_group;
            }
            set
            {
                _cast_group = value;
            }
        }
    }
}
