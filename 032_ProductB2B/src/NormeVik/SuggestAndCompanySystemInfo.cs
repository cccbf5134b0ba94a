/*
 * Builds two modal information windows that are opened from the title bar menu. One is a numbered
 * table of company system names; the other is a complaint-and-suggestion page of text, links and
 * an optional image. Both take their texts from app string resources by key and share the private
 * helpers for text blocks, the read-only grid and clickable links. Each call builds a fresh
 * WeldalioWindow and blocks in ShowDialog until the user closes it.
 */
namespace Product.B2B.NormeVik;

using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

internal class SuggestAndCompanySystemInfo {
    /// <summary>
    /// Resource keys in display order. The shown numbers come from list position, not from the key,
    /// so CompanySystemName6 appears as row 4.
    /// </summary>
    private static List<string> systemNameList = new() {
        "Product.CompanySystemName1",
        "Product.CompanySystemName2",
        "Product.CompanySystemName3",
        "Product.CompanySystemName6",
        "Product.CompanySystemName7",
        "Product.CompanySystemName8",
        "Product.CompanySystemName9",
        "Product.CompanySystemName10",
    };

    public static void ShowComplainAndSuggest() {
        var panel = new System.Windows.Controls.StackPanel();
        panel.Margin = new Thickness(16);

        var tb = GetTextBlock("Product.CompanySystemInfoTip");
        tb.TextAlignment = TextAlignment.Center;
        var dataGrid = GetInitiatedDataGrid();

        // The two column names are the localized header texts, and the grid later uses each column
        // name both as its binding path and as its header text.
        DataTable dt = new DataTable();
        string numberTag = Helpers.TryFindAppStringResource("Product.CompanySystemInfoTitleNumber");
        string nameTag = Helpers.TryFindAppStringResource("Product.CompanySystemInfoTitle");
        dt.Columns.Add(numberTag);
        dt.Columns.Add(nameTag);

        // Rows are added empty and then filled by index, which lines up because the table starts
        // with no rows; with eight keys the numbers run 1 to 8.
        for (int i = 0; i < systemNameList.Count; ++i) {
            dt.Rows.Add();
            dt.Rows[i][numberTag] = i + 1;
            dt.Rows[i][nameTag] = Helpers.TryFindAppStringResource(systemNameList[i]);
        }

        // Binding to DefaultView makes the grid generate one column per table column, which fires
        // the column handlers set up in GetInitiatedDataGrid.
        dataGrid.ItemsSource = dt.DefaultView;
        panel.Children.Add(tb);
        panel.Children.Add(dataGrid);

        var win = new WeldalioWindow();
        win.SetTitleContentByKey("Setting.CompanySystemListInfo");
        win.HideMaxAndMinBtn();
        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        win.Height = 420;
        win.Width = 500;
        win.Content = panel;
        win.ShowDialog();
    }

    /// <summary>
    /// Stacks parts 1 to 9 top to bottom. The branch-list link follows part 2, and one row holds
    /// part 4, the site link and part 4.5.
    /// </summary>
    public static void ShowComplainInfo() {
        var panel = new System.Windows.Controls.StackPanel() {
            Margin = new Thickness(16, 16, 16, 0),
        };

        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart1"));
        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart2"));

        string url = "http://www.broker.example/newsite/online/allBranches.html";

        panel.Children.Add(MakeLinkLabel(url));

        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart3"));

        // Horizontal, so the text, link and trailing text sit on one row; MaxWidth 490 keeps that
        // row inside the 520-wide window.
        var linePanel = new System.Windows.Controls.StackPanel() {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            MaxWidth = 490,
        };

        linePanel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart4"));

        string url2 = "http://www.broker.example/";

        linePanel.Children.Add(MakeLinkLabel(url2));

        linePanel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart4.5"));

        panel.Children.Add(linePanel);

        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart5"));
        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart6"));
        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart7"));
        panel.Children.Add(GetTextBlock("Product.ComplainAndSuggestPart8"));

        var part9TextBlock = GetTextBlock("Product.ComplainAndSuggestPart9");
        part9TextBlock.Margin = new Thickness(0, 16, 0, 0);
        panel.Children.Add(part9TextBlock);

        var image = new System.Windows.Controls.Image() {
            Margin = new Thickness(0, 16, 0, 0),
            Height = 550,
        };

        string suggestImagePath = Utility.Instance.GetPath("ProductRes/Suggest/SuggestProcess.jpg");

        // The image is added only when the file exists, so a missing file leaves the window
        // without it instead of leaving an empty 550-high gap.
        if (File.Exists(suggestImagePath)) {
            image.Source = new BitmapImage(new System.Uri(suggestImagePath));

            panel.Children.Add(image);
        }

        var win = new WeldalioWindow();
        win.SetTitleContentByKey("Setting.ComplainAndSuggest");
        win.HideMaxAndMinBtn();
        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        win.Height = 860;
        win.Width = 520;
        win.Content = panel;
        win.ShowDialog();
    }

    /// <summary>
    /// Configures a read-only grid with no sorting, resizing, new-row line or clipboard copy, then
    /// hooks column generation to restyle each column.
    /// </summary>
    private static System.Windows.Controls.DataGrid GetInitiatedDataGrid() {
        var dataGrid = new System.Windows.Controls.DataGrid {
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 8, 0, 0),
            BorderThickness = new Thickness(1, 1, 1, 0),
            CanUserSortColumns = false,
            IsReadOnly = true,
            ClipboardCopyMode = System.Windows.Controls.DataGridClipboardCopyMode.None,
            CanUserResizeRows = false,
            CanUserResizeColumns = false,
            CanUserAddRows = false,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            RowHeight = 30,
        };

        // Runs once all columns exist. The widths 50 + 390 = 440 fit inside the 500-wide window
        // less its 16-pixel margins on each side (468); any other column count keeps the default
        // widths.
        dataGrid.AutoGeneratedColumns += (object sender, System.EventArgs e) => {
            if (dataGrid.Columns.Count == 2) {
                dataGrid.Columns[0].Width = 50;
                dataGrid.Columns[1].Width = 390;
            }
        };

        dataGrid.AutoGeneratingColumn += (object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e) => {
            var textboxStyle = new Style(typeof(System.Windows.Controls.TextBlock));
            textboxStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            textboxStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.FontSizeProperty, Theme.Fonts.Small));
            textboxStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2, 0, 0, 0)));
            textboxStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.ForegroundProperty, Theme.Brushes["Brush.C2"]));

            var columnHeader = new System.Windows.Controls.Primitives.DataGridColumnHeader();
            columnHeader.Content = new System.Windows.Controls.TextBlock() { Text = e.PropertyName };
            columnHeader.SetValue(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            // Marks header double-clicks as handled, so they go no further.
            columnHeader.PreviewMouseDoubleClick += (object sender1, System.Windows.Input.MouseButtonEventArgs e1) => {
                e1.Handled = true;
            };

            var t = new System.Windows.Controls.DataGridTextColumn {
                Binding = new System.Windows.Data.Binding(e.PropertyName),
                Header = columnHeader,
                CellStyle = Theme.MakeCellStyleCopy(),
                ElementStyle = textboxStyle,
            };

            e.Column = t;
        };

        return dataGrid;
    }

    /// <summary>
    /// Every text block wraps, is left-aligned in the small theme font, and gets its text by
    /// passing the resource key to set_ui_text.
    /// </summary>
    private static System.Windows.Controls.TextBlock GetTextBlock(string Key) {
        var textblock = new System.Windows.Controls.TextBlock() {
            Margin = new Thickness(0),
            TextWrapping = TextWrapping.Wrap,
        };

        textblock.set_ui_text(Key);
        textblock.FontSize = Theme.Fonts.Small;
        textblock.TextAlignment = System.Windows.TextAlignment.Left;
        return textblock;
    }

    /// <summary>
    /// Shows the URL itself as the link text; new Uri(url) throws UriFormatException if the string
    /// is not an absolute URI.
    /// </summary>
    private static System.Windows.Controls.Label MakeLinkLabel(string url) {
        var label = new System.Windows.Controls.Label();
        var hyperlink = new Hyperlink(new Run(url) {
            FontSize = Theme.Fonts.Small,
        }) {
            NavigateUri = new System.Uri(url),
        };

        hyperlink.RequestNavigate += Link_RequestNavigate;

        label.Content = hyperlink;

        return label;
    }

    /// <summary>
    /// A Hyperlink outside a navigation host does not open pages by itself, so the address is
    /// started through the shell's default handler. On .NET Core and later, UseShellExecute must be
    /// true for that. Handled stops the event from routing further.
    /// </summary>
    private static void Link_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) {
            UseShellExecute = true,
        });
        e.Handled = true;
    }
}
