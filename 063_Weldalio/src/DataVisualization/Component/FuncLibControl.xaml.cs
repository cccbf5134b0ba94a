/*
 * Dialog content for picking a function from a library. The left list shows the folder collection
 * passed in, and typing in the search box selects a matching function and its folder. The confirm
 * and cancel buttons close the nearest WeldalioWindow ancestor by setting its DialogResult. On
 * confirm, the right list's selected item is stored in CurrentSelectedModel for the caller to read
 * after the dialog closes.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace Weldalio.DataVisualization.Component
{
    public partial class FuncLibControl
    {
        public FuncLibControl(ObservableCollection<FuncLibViewModel> folder)
        {
            InitializeComponent();
            LoadExtraResources();
            FuncLibLeftGroupListBox.ItemsSource = folder;
        }

        private void LoadExtraResources()
        {
            // Adding the app-wide DiyScrollViewer style under the ScrollViewer type key makes it
            // the implicit style for every ScrollViewer inside this control.
            var scrollViewerTemplate = Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), scrollViewerTemplate);
        }

        private void MainTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightCurrentSearchItem();
        }

        /// <summary>
        /// 树列表中，查询文本框关键字优先匹配第一个和再匹配包含的字符串
        /// </summary>
        private void HighlightCurrentSearchItem()
        {
            // This works only while ItemsSource is still the ObservableCollection set in the
            // constructor.
            if (FuncLibLeftGroupListBox.ItemsSource is ObservableCollection<FuncLibViewModel> folder)
            {
                var searchText = MainTextbox.Text;
                // An empty box leaves the current selection as it is.
                if (string.IsNullOrEmpty(searchText))
                {
                    return;
                }
                // First pass, prefix match. The first function whose name starts with the text
                // wins, so for "MA" a function named "MAX" is chosen over "EMA" even if "EMA"
                // comes earlier in the list.
                foreach (FuncLibViewModel folderItem in folder)
                {
                    foreach (var funItem in folderItem.ChildItems)
                    {
                        if (funItem.FuncName.StartsWith(searchText))
                        {
                            funItem.Selected = true;
                            // Selecting the folder as well makes the left list show the group that
                            // holds the match.
                            folderItem.Selected = true;
                            return;
                        }
                    }
                }


                // This second pass runs only when no name starts with the text, and it takes the
                // first name that contains the text anywhere. StartsWith above is
                // culture-sensitive and Contains here is ordinal; both are case-sensitive.
                foreach (FuncLibViewModel folderItem in folder)
                {
                    foreach (var funItem in folderItem.ChildItems)
                    {
                        if (funItem.FuncName.Contains(searchText))
                        {
                            funItem.Selected = true;
                            folderItem.Selected = true;
                            return;
                        }
                    }
                }
            }
        }

        private void ConfirmBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var parentWindow = Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender as Button);
            // The cast gives null when nothing is selected in the right list.
            CurrentSelectedModel = FuncLibRightFuncListBox.SelectedItem as FuncLibViewModel;
            // Setting DialogResult closes the hosting window and ends its ShowDialog call.
            parentWindow.DialogResult = true;
        }

        private void CancelBtn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var parentWindow = Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(sender as Button);
            parentWindow.DialogResult = false;
        }

        /// <summary>
        /// Only the confirm handler sets this property.
        /// </summary>
        public FuncLibViewModel CurrentSelectedModel
        {
            get;
            set;
        }
    }
}
