/*
 * Builds two WPF widgets. PodHistoryItem is a collapsible section: a title row with a rotating
 * arrow and a date sits above a read-only DataGrid, which is bound to a seven-column DataTable
 * whose cells are OpeationTypeValue objects. updateview appends rows, and each cell's text comes
 * from OpeationTypeValue.ToString. Each cell's foreground comes from operation_color_convert,
 * which turns the cell's brush key into a theme brush. SeriesDataLabel shows a colored dot, a
 * title and a value text that falls back to a placeholder when the value is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    /// <summary>
    /// 购买历史记录项
    /// </summary>
    public class PodHistoryItem : DockPanel
    {
        /// <summary>
        /// title holds the arrow and the date text. item_data_grid is the part that expands and
        /// collapses, and item_data_table is its data source.
        /// </summary>
        private readonly StackPanel title;
        private readonly DataGrid item_data_grid;
        private readonly System.Data.DataTable item_data_table;
        /// <summary>
        /// These names serve as both the DataTable column names and the suffixes of the header text
        /// keys, so Cost becomes "Celebrity.Cost".
        /// </summary>
        private const string DATE = "Date";
        private const string CODE = "Code";
        private const string NAME = "Name";
        private const string OPERATE = "Operate";
        private const string COST = "Cost";
        private const string AMOUNT = "Amount";
        private const string VOLUMN = "Volumn";

        /// <summary>
        /// The visibility argument sets the starting expanded state: Visible shows the grid with
        /// the arrow unrotated, and any other value hides it with the arrow turned -90 degrees.
        /// </summary>
        public PodHistoryItem(System.DateTime date, Visibility visibility)
        {
            title = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Height = 26
            };
            item_data_grid = new DataGrid() { Visibility = Visibility.Collapsed };
            item_data_table = new System.Data.DataTable();

            var expand_bar = new Label()
            {
                Width = 16,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 12, 0),
                Content = new WeldalioIcon("DrawingGroup.DropDown"),
                LayoutTransform = visibility == Visibility.Visible ? new RotateTransform(0) : new RotateTransform(-90),
            };
            item_data_grid.Visibility = visibility;
            expand_bar.MouseLeftButtonDown += (sender, e) =>
            {
                // The new rotation is worked out from the grid's state before it toggles, so a
                // collapsed grid that is about to open gets 0 degrees, matching the constructor's
                // rule.
                expand_bar.LayoutTransform = item_data_grid.Visibility == Visibility.Collapsed ? new RotateTransform(0) : new RotateTransform(-90);
                item_data_grid.Visibility = item_data_grid.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            };
            title.Children.Add(expand_bar);
            var title1 = new Run();
            title1.SetTextKey("Celebrity.Date");
            // The date is shown as two-digit year, month and day, after a full-width colon,
            // following the localized label.
            var title2 = new Run("：" + date.ToString("yy/MM/dd"));
            var title_ = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            title_.Inlines.Add(title1);
            title_.Inlines.Add(title2);
            title_.SetFontSizeKey(FontKeys.Small);
            title.Children.Add(title_);
            // This must run before the grid is added and shown, because it attaches the
            // column-generation handler and then sets ItemsSource.
            init_data_grid();
            this.AddChild(title, Dock.Top);
            this.AddChild(item_data_grid, Dock.Top);
        }

        /// <summary>
        /// This reports whether the section is currently expanded.
        /// </summary>
        public Visibility GetVisibility { get { return item_data_grid.Visibility; } }

        #region DataGrid
        private void init_data_grid()
        {
            //设置数据表格
            item_data_grid.IsReadOnly = true;//设置用户是否可以编辑datagrid中的数据,默认为false(可以编辑);
            item_data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;//禁止用户复制粘贴
            item_data_grid.CanUserResizeColumns = false;// 禁止用户通过拖动来调整列宽  
            item_data_grid.CanUserReorderColumns = false;// 禁止用户通过拖动表头排列顺序  
            item_data_grid.CanUserSortColumns = false;// 禁止用户通过点击表头在列上进行无意的排序//
            item_data_grid.AutoGenerateColumns = true;//自动生成DataGrid中的列用于显示ItemsSource中的内容
            item_data_grid.HeadersVisibility = DataGridHeadersVisibility.Column;//显示顶部标题列
            item_data_grid.SelectionMode = DataGridSelectionMode.Single;//设置你只能选择一行，不能选择列和单元格
            item_data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None; //不显示中间表格竖条
            item_data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;//长度超长不显示滚轮
            item_data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            item_data_grid.CanUserAddRows = false;//设置用户是否可以增加行数据
            item_data_grid.RowHeight = 26;//row height
            item_data_grid.SetFontSizeKey(FontKeys.Small);
            item_data_grid.SizeChanged += (sender, e) =>
            {
                // Widths are split evenly across the seven table columns, so a width of 700 gives
                // 100 per column. This depends on the seven columns added below having been
                // generated.
                for (int i = 0; i < 7; i++)
                {
                    item_data_grid.Columns[i].Width = (e.NewSize.Width / 7);
                }
            };
            item_data_grid.SelectionChanged += (sender, e) =>
            {
                // Clearing the selection as soon as it changes means a clicked row never stays
                // highlighted.
                item_data_grid.SelectedIndex = -1;
            };

            item_data_grid.PreviewMouseWheel += (sender, e) =>
            {
                // The wheel input is copied into a MouseWheel event raised on the grid with the
                // same delta, so it bubbles up to the grid's ancestors.
                var mouseWheelArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                item_data_grid.RaiseEvent(mouseWheelArg);
            };
            item_data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                var column = new DataGridTextColumn();
                var fore = new DataGridColumnHeader();
                fore.set_ui_text("Celebrity." + e.PropertyName);
                fore.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                fore.SetValue(DataGridColumnHeader.FontSizeProperty, Theme.Fonts.Small);
                fore.SetValue(DataGridColumnHeader.BorderThicknessProperty, new Thickness(0, 0, 1, 0));

                var styleTextBlock = new System.Windows.Style(typeof(TextBlock));

                styleTextBlock.Setters.Add(new Setter(DataGridColumnHeader.VerticalAlignmentProperty, VerticalAlignment.Center));
                styleTextBlock.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                styleTextBlock.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Small));

                var cell_style = Theme.MakeCellStyleCopy();
                var binding = new Binding(e.PropertyName);


                var binding1 = new Binding(e.PropertyName);
                var convert = new operation_color_convert { type_id = 0 };
                binding1.Converter = convert;

                // Cells are disabled so they take no input, while the foreground setter still
                // colors them per cell.
                cell_style.Setters.Add(new Setter(IsEnabledProperty, false));
                cell_style.Setters.Add(new Setter(Control.ForegroundProperty, binding1));
                column.Binding = binding;
                column.Header = fore;
                column.ElementStyle = styleTextBlock;
                column.CellStyle = cell_style;
                e.Column = column;
            };

            // Every column holds OpeationTypeValue objects, so each cell carries both its text and
            // its brush key, which the converter reads.
            item_data_table.Columns.Add(new System.Data.DataColumn(DATE, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(CODE, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(NAME, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(OPERATE, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(COST, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(AMOUNT, typeof(OpeationTypeValue)));
            item_data_table.Columns.Add(new System.Data.DataColumn(VOLUMN, typeof(OpeationTypeValue)));
            // ItemsSource is set only after the handler above is attached, so every generated
            // column goes through it.
            item_data_grid.ItemsSource = item_data_table.DefaultView;
        }

        /// <summary>
        /// Appends one row, and the grid refreshes through the bound DefaultView. The date here is
        /// free text, separate from the section date given to the constructor.
        /// </summary>
        internal void updateview(string date, string code, string name, bool buyorsell, double cost, int amount)
        {
            var row = item_data_table.Rows.Add();
            row[DATE] = new OpeationTypeValue(date);
            row[CODE] = new OpeationTypeValue(code);
            // The name is passed through the language table, so a translated text is shown when
            // one exists.
            row[NAME] = new OpeationTypeValue(Theme.Languages.GetCurrentLanguageText(name, false, false));
            // When buyorsell is true the row shows the buy text in the DataRise brush; when false
            // it shows the sell text in DataFall. The other cells use the default brush.
            row[OPERATE] = buyorsell ? new OpeationTypeValue(Theme.Languages.GetCurrentLanguageText("买入", false, false), BrushKeys.DataRise) : new OpeationTypeValue(Theme.Languages.GetCurrentLanguageText("卖出", false, false), BrushKeys.DataFall);
            row[COST] = new OpeationTypeValue(cost.ToString("F2"));
            row[AMOUNT] = new OpeationTypeValue(amount.ToString());
            // The volume is cost times amount, cut toward zero by the int cast. For example, cost
            // 10.56 and amount 3 give 31.68, which is shown as "31", while Cost shows "10.56".
            row[VOLUMN] = new OpeationTypeValue(((int)(cost * amount)).ToString());
        }
        #endregion
    }

    /// <summary>
    /// Pairs a display string with a theme brush key. The one-argument constructor uses
    /// BrushKeys.C2.
    /// </summary>
    internal class OpeationTypeValue
    {
        public string m_value;
        public string foreground_key;
        public OpeationTypeValue(string value)
        {
            m_value = value;
            foreground_key = BrushKeys.C2;
        }

        public OpeationTypeValue(string value, string brushkey)
        {
            m_value = value;
            foreground_key = brushkey;
        }

        public override string ToString()
        {
            // The grid's text column displays this value. A null m_value makes this call throw
            // NullReferenceException.
            return m_value.ToString();
        }
    }
    /// <summary>
    /// Maps a cell value to the brush that Theme.Brushes holds under its key. Any value that is not
    /// an OpeationTypeValue, null included, yields a transparent brush.
    /// </summary>
    internal class operation_color_convert : IValueConverter
    {
        public int type_id = 0;
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Cells are read-only, so the value is returned unchanged.
            return value;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is OpeationTypeValue)
            {
                return Theme.Brushes[(value as OpeationTypeValue).foreground_key];
            }
            else
            {
                return Brushes.Transparent;
            }
        }
    }

    public class SeriesDataLabel : UserControl
    {
        /// <summary>
        /// tb_value shows the data and text shows the title. _defaultData is the fallback shown
        /// when the data is empty.
        /// </summary>
        private TextBlock tb_value = new TextBlock();
        private TextBlock text = new TextBlock();
        private string _defaultData = _default;
        public const string _default = "--";

        /// <summary>
        /// The dot's fill and the value's foreground both follow the same resource key, so they
        /// keep the same color when the theme resources change.
        /// </summary>
        public SeriesDataLabel(string title, string foreKey)
        {
            var dp = new DockPanel();
            var ellipse = new Ellipse()
            {
                Width = 7,
                Height = 7,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            ellipse.SetResourceReference(Ellipse.FillProperty, foreKey);
            dp.AddChild(ellipse, Dock.Left);

            text.Text = title + ": ";
            text.Margin = new Thickness(2, 0, 0, 0);
            text.SetForegroundKey(BrushKeys.C2);
            dp.AddChild(text, Dock.Left);
            tb_value.SetForegroundKey(foreKey);

            dp.AddChild(tb_value, Dock.Left);
            Content = dp;
            this.SetFontSizeKey(FontKeys.Smaller);

        }

        /// <summary>
        /// A null or empty assignment is stored as "--", so the fallback is never empty. Setting it
        /// does not change the shown text until SetDefaultData or SetData runs.
        /// </summary>
        public string DefaultData
        {
            get { return _defaultData; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = _default;
                _defaultData = value;
            }
        }

        public void SetDefaultData()
        {
            tb_value.Text = _defaultData;
        }

        public void SetData(string value)
        {
            // A null or empty value shows the current default, either "--" or a custom text.
            tb_value.Text = !string.IsNullOrEmpty(value) ? value : _defaultData;
        }

        /// <summary>
        /// Passing true also resets any custom default back to "--", so later fallbacks show "--".
        /// Passing false keeps the custom default and shows it.
        /// </summary>
        public void ToNullOrDefault(bool isForceToNull)
        {
            if (isForceToNull)
            {
                _defaultData = _default;
                tb_value.Text = _default;
            }
            else
                SetDefaultData();
        }

        public void SetLabelTitle(string title)
        {
            // The same ": " suffix is used here as in the constructor, so a retitled label keeps
            // its layout.
            text.Text = title + ": ";
        }
    }
}
