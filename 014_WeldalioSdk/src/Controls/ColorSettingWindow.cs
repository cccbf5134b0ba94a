/*
 * Builds a fixed-size, topmost dialog whose body is a caller-defined grid above a 40-pixel button
 * strip. Callers first add row and column definitions, then place elements by column and row and
 * add buttons to the strip. They then show the window as a dialog and finish with CloseDialog,
 * whose value becomes the dialog result.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Sdk.Controls
{
    public class ColorSettingWindow : WeldalioWindow
    {
        private readonly DockPanel _buttonPanel;
        private readonly Grid _mainGrid;

        public ColorSettingWindow(string title_key)
            : base(false, false)
        {
            _buttonPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 12), LastChildFill = false };
            _mainGrid = new Grid();

            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = true;
            Owner = Application.Current.MainWindow;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            Topmost = true;

            HideMaxAndMinBtn();
            SetTitleContentByKey(title_key);
            // The same key feeds both the custom title area and the window's Title, which the
            // taskbar entry shows because ShowInTaskbar is on.
            SetResourceReference(TitleProperty, title_key);

            Enable_close_window = true;

            PreviewKeyDown += HandleEscape;

            var mainGrid = new Grid();
            // Row 0 takes all the space left over after the 40-pixel row 1 that holds the buttons.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Pixel) });
            // AddChild takes the column first and then the row, so the content grid sits in row 0
            // and the button panel in row 1.
            mainGrid.AddChild(_mainGrid, 0, 0);
            mainGrid.AddChild(_buttonPanel, 0, 1);

            Content = mainGrid;

        }
        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="value">列宽值</param>
        /// <param name="type">类型(GridUnitType.Auto/GridUnitType.Star/GridUnitType.Pixel</param>
        public void AddColumnDefinitions(double value, GridUnitType type)
        {
            _mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(value, type) });
        }

        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="value">行高值</param>
        /// <param name="type">类型(GridUnitType.Auto/GridUnitType.Star/GridUnitType.Pixel</param>
        public void AddRowDefinitions(double value, GridUnitType type)
        {
            _mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(value, type) });
        }

        /// <summary>
        /// 添加按钮
        /// </summary>
        /// <param name="button"></param>
        /// <param name="dock"></param>
        public void AddButton(Button button, Dock dock)
        {
            _buttonPanel.AddChild(button, dock);
        }

        /// <summary>
        /// 添加元素
        /// </summary>
        /// <param name="element"></param>
        /// <param name="column_index"></param>
        /// <param name="row_index"></param>
        public void AddElement(UIElement element, int column_index, int row_index)
        {
            // Each element is framed in a themed bordered box with a 12-pixel margin and 8-pixel
            // padding. The Grid clamps indices past the defined rows or columns to the last one,
            // so definitions should be added first.
            Border border = new Border { Child = element, BorderThickness = new Thickness(1), Margin = new Thickness(12, 12, 12, 12), Padding = new Thickness(8) };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.SetBackgroundKey(BrushKeys.F1);
            _mainGrid.AddChild(border, column_index, row_index);
        }

        /// <summary>
        /// 关闭对话框并设置返回值
        /// </summary>
        /// <param name="result"></param>
        public void CloseDialog(bool result)
        {
            // Setting DialogResult throws unless the window was opened with ShowDialog.
            DialogResult = result;
            Close();
        }
    }

}
