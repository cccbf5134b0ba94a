/*
 * Builds a fixed explanation panel for the option that overlays a main-chart indicator onto the
 * intraday chart, with a single confirm button that closes the window hosting the panel. The
 * constructor lays out a two-row grid. The top row is a bordered, wrapping, disabled text block
 * whose font and colours come from theme keys. The bottom row is the panel returned by
 * InitConfirmPanel. The control holds no data and makes no requests; its only behaviour is the
 * button click.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using FontKeys = Weldalio.UI.FontKeys;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    public class OverIndicatorGroup : UserControl, ILogicSealMember
    {
        /// <summary>
        /// The getter always returns true and the setter discards its value, so callers can never
        /// turn this membership off.
        /// </summary>
        public bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        DockPanel MainConfirmPanel;
        /// <summary>
        /// Public so callers can replace the explanation text. It is placed inside a Border, so its
        /// own padding sits inside the one-pixel theme-coloured frame.
        /// </summary>
        public TextBlock TipContent = new TextBlock()
        {
            Padding = new Thickness(8),
            TextWrapping = TextWrapping.Wrap

        };
        public OverIndicatorGroup()
        {
            var tipContentBorder = new Border()
            {
                BorderThickness = new Thickness(1),
                Margin=new Thickness(12),
            };
            BorderExtension.SetBorderBrushKey(tipContentBorder, BrushKeys.L2);
            tipContentBorder.Child = TipContent;
            TextBlockExtension.SetFontSizeKey(TipContent, FontKeys.Smaller);
            TextBlockExtension.SetBackgroundKey(TipContent, BrushKeys.F1);
            TextBlockExtension.SetForegroundKey(TipContent, BrushKeys.Gray8);

            // Disabled so the text is display-only and takes no focus or input.
            TipContent.IsEnabled = false;
            TipContent.Text = "启用“自动叠加K线主图指标”后，分时图会在显示范围内叠加K线中首个被选中的主图指标。例：\r\n"+
                              "1、在日线中开启了“均线”：在分时图中，会根据均线的数值进行画线标注，如出现MA5数值对应的水平线；\r\n"+
                              "2、在日线中按顺序开启了“BOLL”、“均线”：在分时图中，会对BOLL指标进行展示，如出现MID数值对应的水平线；\r\n"+
                              "3、若线的数值超出了分时图的显示范围（即最高价与最低价），则不会显示；\r\n"+
                              "4、当前仅支持“均线”、“BOLL”，后续会逐步覆盖所有指标。";
            var contentGrid = new Grid();
            GridExtension.SetBackgroundKey(contentGrid, BrushKeys.F2);
            // The star row takes all height left after the fixed 50-pixel second row, which leaves
            // room for the 40-pixel button panel.
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });

            // Builds the button row and also stores it in MainConfirmPanel.
            var confirmPanel = InitConfirmPanel();
            DockPanel.SetDock(TipContent, Dock.Top);
            DockPanel.SetDock(confirmPanel, Dock.Bottom);
            Grid.SetColumn(TipContent, 0);
            Grid.SetColumn(confirmPanel, 0);
            Grid.SetRow(TipContent, 0);
            Grid.SetRow(confirmPanel, 1);
            contentGrid.Children.Add(tipContentBorder);
            contentGrid.Children.Add(confirmPanel);
            Content = contentGrid;
        }
        /// <summary>
        /// LastChildFill is false so the single button docked Right keeps its 80-pixel width
        /// instead of stretching across the row.
        /// </summary>
        DockPanel InitConfirmPanel()
        {
            MainConfirmPanel = new DockPanel()
            {
                Height = 40,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false
            };
            var confirmButton = new WeldalioPrimaryButton()
            {
                ContentKey = "CheckVersion.Konw",
                Margin = new Thickness(0, 0, 12, 12),
                Width = 80
            };
            confirmButton.Click += ConfirmButton_Click;
            DockPanel.SetDock(confirmButton, Dock.Right);

            MainConfirmPanel.Children.Add(confirmButton);
            return MainConfirmPanel;
        }
        /// <summary>
        /// Window.GetWindow finds the window that contains the button. If the control is not hosted
        /// in a window the lookup gives null and the click does nothing.
        /// </summary>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(sender as DependencyObject);
            if (parentWindow != null) parentWindow.Close();
        }

    }
   
}
