/*
 * Builds a Level2 settings box with two fixed-width columns: a summary panel on the left and a
 * Level2ExampleItems control on the right. The summary panel shows permission text and a line
 * saying how long the permission remains valid. It fills its text from resource keys. Through
 * UpdateLeftDays it asks Level2RightsQuery for the expiry date and caches the answer in a static
 * property shared by every instance.
 */
using Weldalio;
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Product.B2B
{
    public class Level2SettinHomeB2B : UserControl
    {
        public TextBlock PermissionsTbk { get; } = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Padding = ThickNessHelper.zero,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        public TextBlock PermissionsTimeTbk { get; } = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Padding = new Thickness(3,3,3,3),
            HorizontalAlignment = HorizontalAlignment.Center
        };
        public TextBlock TipsTbk { get; } = new TextBlock
        {
            Margin = new Thickness(0, 0, 0, 3),
            HorizontalAlignment = HorizontalAlignment.Center
        };

        /// <summary>
        /// Shared cache of the formatted expiry date; "--" means the date is not yet known, and the
        /// line shows "--" until a query succeeds.
        /// </summary>
        public static string LeftDate { get; set; } = "--";
        public Level2SettinHomeB2B()
        {
            Grid mainPanel = new Grid()
            {
                Width = 158,
            };
            mainPanel.SetResourceReference(Control.BackgroundProperty, "Brush.F3");
            mainPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            DockPanel topPanel = new DockPanel()
            {
                LastChildFill = false,
                Height = 60
            };
            topPanel.AddChild(PermissionsTbk, Dock.Top);
            topPanel.AddChild(PermissionsTimeTbk, Dock.Top);
            mainPanel.AddChild(topPanel, 0, 0);

            DockPanel bottomPanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0,0,0, 54)
            };
            
            mainPanel.AddChild(bottomPanel, 0, 1);

            Separator separator = CreateSeperator();
            bottomPanel.AddChild(TipsTbk, Dock.Top);
            bottomPanel.AddChild(separator, Dock.Bottom);

            PermissionsTimeTbk.SetFontSizeKey("FontSize.Smaller");
            PermissionsTbk.SetFontSizeKey("FontSize.Smaller");
            PermissionsTbk.SetForegroundKey("Brush.C2");
            TipsTbk.SetFontSizeKey("FontSize.Smaller");
            TipsTbk.FontWeight = FontWeights.Bold;

            PermissionsTbk.set_ui_text("Level2SettingBoxB2B.Permissions");
            TipsTbk.set_ui_text("Level2SettingBoxB2B.Tips");
            // The call is not awaited. The method runs synchronously up to the query, and the
            // constructor carries on while the query is pending. When LeftDate is already cached,
            // the whole method finishes before the constructor does.
            UpdateLeftDays();
            this.Content = mainPanel;
        }

        private async System.Threading.Tasks.Task UpdateLeftDays()
        {
            // Only an empty or "--" value triggers a query, so after one success, later instances
            // reuse the cached date without querying again.
            if (string.IsNullOrEmpty(LeftDate) || LeftDate == "--")
            {
                var result = await Level2RightsQuery.QueryL2Rights();
                // A null result or an unparsable date leaves LeftDate unchanged, so the line shows
                // "--" and the next instance queries again; a parsed date is stored as
                // year-month-day.
                if (result != null && DateTime.TryParse(result.LeftDate, out var dt))
                {
                    LeftDate = dt.ToString("yyyy-MM-dd");
                }
            }

            // Inlines are cleared first so a repeat call replaces the line instead of appending to
            // it. The line is rebuilt as three runs: the remaining label, the date in the DataRise
            // brush, and the maturity label.
            PermissionsTimeTbk.Inlines.Clear();
            Run run = new Run();
            run.SetTextKey("Level2SettingBoxB2B.Remaining");
            run.SetForegroundKey("Brush.C2");
            PermissionsTimeTbk.Inlines.Add(run);
            run = new Run(LeftDate);
         
            run.SetForegroundKey("Brush.DataRise");
            PermissionsTimeTbk.Inlines.Add(run);
            run = new Run();
            run.SetTextKey("Level2SettingBoxB2B.Maturity");
            run.SetForegroundKey("Brush.C2");
            PermissionsTimeTbk.Inlines.Add(run);
        }

        private Separator CreateSeperator()
        {
            Separator separactor = new Separator()
            {
                Height = 1,
                Width = 148,
                Margin = new Thickness(0, 5, 0, 5)
            };
            // The background is a resource reference, so the separator picks up a new Brush.F4 if
            // the resource changes.
            separactor.SetResourceReference(Control.BackgroundProperty, "Brush.F4");
            separactor.HorizontalAlignment = HorizontalAlignment.Center;
            return separactor;
        }
    }

    public class Level2SettingBoxB2B : UserControl
    {
        Level2SettinHomeB2B home
        {
            get;
        } = new Level2SettinHomeB2B();

        Level2ExampleItems RightCtrol { get; } = new Level2ExampleItems();

        public Level2SettingBoxB2B()
        {
            Grid mainPanel = new Grid();
            // home gets no column setting, so the Grid places it in column 0, whose 158-pixel
            // width matches the summary panel's own width.
            mainPanel.Children.Add(home);

            mainPanel.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(158, GridUnitType.Pixel) }
                );
            mainPanel.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(323, GridUnitType.Pixel) }
                );
            mainPanel.Children.Add(RightCtrol);
            Grid.SetColumn(RightCtrol, 1);

            this.Content = mainPanel;
        }
    }
}
