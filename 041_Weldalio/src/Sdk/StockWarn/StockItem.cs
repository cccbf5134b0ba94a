/*
 * Renders one security as a rounded chip showing its code name, with a close icon that appears
 * only while the mouse is over the chip. Clicking that icon raises the static RemoveStocksItem
 * event with the chip's Security, so one subscriber hears removals from every StockItem instance;
 * the chip does not remove itself. The text comes only from CodeName, so it stays blank until that
 * property is set.
 */
using Weldalio.Core;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk.StockWarn
{
    public class StockItem : Border
    {
        public Security ItemSecurity { get; private set; }
        private readonly TextBlock textBlock;
        private readonly WeldalioIcon close;

        public delegate void StockWarnRemoveStocksItemHandler(Security security);
        public static event StockWarnRemoveStocksItemHandler RemoveStocksItem;
        public StockItem(Security security)
        {
            textBlock = new TextBlock
            {
                Margin = new Thickness(4, 2, 0, 2),
                VerticalAlignment = VerticalAlignment.Center
            };

            // Hidden rather than Collapsed keeps the icon's layout space, so showing it on hover
            // does not shift the text.
            close = new WeldalioIcon("DrawingGroup.statistic.close.geometry")
            {
                Margin = new Thickness(0, 2, 0, 2),
                SizePattern = IconSizePattern.Code,
                Visibility = Visibility.Hidden,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };

            ItemSecurity = security;
            BorderThickness = new Thickness(0);
            Margin = new Thickness(6, 8, 6, 8);

            BorderExtension.SetBorderBrushKey(this, BrushKeys.L2);
            BorderExtension.SetBackgroundKey(this, BrushKeys.F2);
            CornerRadius = new CornerRadius(2);

            // Hover toggles the border between 0 and 1 pixel thick, so the L2 border brush is
            // visible only while the pointer is over the chip.
            MouseEnter += MainGridMouseEnter;
            MouseLeave += MainGridMouseLeave;
            close.MouseLeftButtonDown += CloseMouseLeftButtonDown;

            TextBlockExtension.SetForegroundKey(textBlock, BrushKeys.C2);

            // LastChildFill is off, so the close icon keeps its own width at the right edge
            // instead of stretching over the free space.
            DockPanel MainGrid = new DockPanel
            {
                LastChildFill = false
            };

            MainGrid.AddChild(textBlock, Dock.Left);
            MainGrid.AddChild(close, Dock.Right);
            Child = MainGrid;
        }

        private void MainGridMouseLeave(object sender, MouseEventArgs e)
        {
            close.Visibility = Visibility.Hidden;
            BorderThickness = new Thickness(0);
        }
        private void MainGridMouseEnter(object sender, MouseEventArgs e)
        {
            close.Visibility = Visibility.Visible;
            BorderThickness = new Thickness(1);
        }
        private void CloseMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RemoveStocksItem?.Invoke(ItemSecurity);
        }

        public string CodeName
        {
            get => codeName;
            set
            {
                codeName = value;
                textBlock.Text = codeName;
            }
        }
        private string codeName;
    }
}
