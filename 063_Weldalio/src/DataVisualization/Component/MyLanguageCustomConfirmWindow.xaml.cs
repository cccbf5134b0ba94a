/*
 * Confirmation dialog bound to a MyLanguageCustomConfirmViewModel. Once loaded, it shows the view
 * model's title in the window's title area, and its two buttons end the dialog with true or false.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// MyLanguageCustomConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MyLanguageCustomConfirmWindow
    {
        public MyLanguageCustomConfirmWindow(MyLanguageCustomConfirmViewModel viewModel)
            : base(false)
        {
            // DataContext is set before InitializeComponent so the XAML bindings find the view
            // model as soon as they are created.
            DataContext = viewModel;
            InitializeComponent();
            Loaded += MyLanguageCustomConfirmWindow_Loaded;
        }

        private void MyLanguageCustomConfirmWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This does nothing if DataContext has since been replaced by another type.
            if (DataContext is MyLanguageCustomConfirmViewModel viewModel)
            {
                SetTitleContent(viewModel.Title);
            }
        }

        private void confirmBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // For a window shown as a dialog, setting DialogResult is enough to close it.
            DialogResult = true;
        }

        private void cancelBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
