/*
 * Builds a modal, non-resizable dialog owned by the application's main window, whose content is an
 * outer grid. The outer grid has a star-sized row holding mainGrid and an auto-sized row holding a
 * bottom DockPanel for buttons. Callers define mainGrid's rows and columns, place elements and
 * buttons, set Width and Height, then call ShowDialog; CloseDialog sets the result and closes.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class SettingWeldalioWindow
    {
        private readonly DockPanel buttonPanel;
        private readonly Grid mainGrid;
        private readonly WeldalioWindow dialog;
        private double _height;
        private double _width;
        public SettingWeldalioWindow(string title_key)
        {
            // LastChildFill is off so the last docked button keeps its own size instead of
            // stretching.
            buttonPanel = new DockPanel()
            {
                Margin = new Thickness(0, 0, 0, 12),
                LastChildFill = false
            };
            mainGrid = new Grid();
            dialog = new WeldalioWindow(false, false)
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = true,
                Owner = Application.Current.MainWindow
            };
            dialog.EnableEscapeQuit();
            dialog.HideMaxAndMinBtn();
            dialog.SetTitleContentByKey(title_key);
            // Binding Title to the resource key lets the window title follow resource changes.
            dialog.SetResourceReference(Window.TitleProperty, title_key);
            Grid grid = new();
            // The star row takes all height left after the auto row sized to the button panel.
            grid.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(100, GridUnitType.Star) });

            grid.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(40, GridUnitType.Auto) });
            grid.AddChild(mainGrid, 0, 0);
            grid.AddChild(buttonPanel, 0, 1);
            dialog.Content = grid;
        }
        /// <summary>
        /// The getter returns the stored value, not the dialog's actual size.
        /// </summary>
        public double Height { get { return _height; } set { _height = value; dialog.Height = value; } }
        public double Width { get { return _width; } set { _width = value; dialog.Width = value; } }

        public void AddColumnDefinitions(double value, GridUnitType type)
        {
            ColumnDefinition columnDefinition = new ColumnDefinition
            {
                Width = new GridLength(value, type)
            };
            mainGrid.ColumnDefinitions.Add(columnDefinition);
        }

        public void AddRowDefinitions(double value, GridUnitType type)
        {
            RowDefinition rowDefinition = new RowDefinition
            {
                Height = new GridLength(value, type)
            };
            mainGrid.RowDefinitions.Add(rowDefinition);
        }

        public void AddButton(Button button, Dock dock)
        {
            buttonPanel.AddChild(button, dock);
        }

        /// <summary>
        /// Wraps the element in a framed, padded Border using theme brushes; the span overload adds
        /// a plain Border.
        /// </summary>
        public void AddElement(UIElement element, int column_index, int row_index)
        {
            var border = new Border
            {
                Child = element,
                BorderThickness = new Thickness(1),
                Margin = new Thickness(12),
                Padding = new Thickness(8)
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.SetBackgroundKey(BrushKeys.F1);
            mainGrid.AddChild(border, column_index, row_index);
        }

        public void AddElement(UIElement element, int column_index, int column_span, int row_index, int row_span)
        {
            var border = new Border
            {
                Child = element
            };
            mainGrid.AddChild(border, column_index, column_span, row_index, row_span);
        }

        public bool? ShowDialog()
        {
            return dialog.ShowDialog();
        }

        /// <summary>
        /// WPF allows setting DialogResult only while the window was opened with ShowDialog, and
        /// throws otherwise.
        /// </summary>
        public void CloseDialog(bool result)
        {
            dialog.DialogResult = result;
            dialog.Close();
        }
    }
}
