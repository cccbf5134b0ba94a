/*
 * Dialog body for confirming a page delete. The two buttons set DialogResult on the hosting
 * Window, which closes a window shown with ShowDialog, and UpdateTitle replaces the heading text.
 * DataContext is the control itself, so its XAML can bind to the two confirm brushes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls.Windows
{
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    public partial class DeletePageDialog : Border
    {

        public Brush ConfirmNormalColor { get; } = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.DataRise,OpacityKeys.Opacity2);
        public Brush ConfirmHoverColor { get; } = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.DataRise, OpacityKeys.Opacity4);
        public DeletePageDialog()
        {
            InitializeComponent();
            DataContext = this;
            BorderExtension.SetBackgroundKey(this,BrushKeys.Gray2);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(sender as DependencyObject);
            // Throws NullReferenceException if the control is not inside a Window. Setting
            // DialogResult also requires that the window was opened with ShowDialog.
            window!.DialogResult = false;
        }

        public void UpdateTitle(string title)
        {
            _title.Text =   title;
        }
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(sender as DependencyObject);
            window!.DialogResult = true;
        }
    }
}
