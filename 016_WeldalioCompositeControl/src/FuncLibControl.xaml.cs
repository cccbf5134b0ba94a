/*
 * Hosts a function-picker dialog where a left list of function groups and a right list of
 * functions are driven by the view models' Selected flags. Typing in the search box marks the
 * first matching function and its group as selected. The confirm button stores the right-hand
 * selection in CurrentSelectedModel before closing the hosting window with a true result, and the
 * cancel button closes it with false.
 */
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.UI.Controls;
using System;
using System.Collections.ObjectModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// FuncLibControl.xaml 的交互逻辑
    /// </summary>
    public partial class FuncLibControl : Border
    {

        /// <summary>
        /// The collection must hold at least one group, and the first group at least one child, or
        /// the initial selection below throws.
        /// </summary>
        public FuncLibControl(ObservableCollection<FuncLibViewModel> folder)
        {
            InitializeComponent();
            LoadExtraResources();
            FuncLibLeftGroupListBox.ItemsSource = folder;
            // Opens with the first group and its first function selected, so the right-hand list
            // is never empty at start.
            folder[0].Selected = true;
            folder[0].ChildItems[0].Selected = true;
        }

        private void LoadExtraResources()
        {
            // Registering the style under typeof(ScrollViewer) makes it the implicit style for
            // every ScrollViewer inside this control.
            Style scrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), scrollViewerStyle);
        }

        private void MainTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            HighlightCurrentSearchItem();
        }
        private void HighlightCurrentSearchItem()
        {
            var source = FuncLibLeftGroupListBox.ItemsSource as ObservableCollection<FuncLibViewModel>;
            if (source != null)
            {
                string textToSearch = MainTextbox.Text;
                // An empty box leaves the current selection as it is rather than clearing it.
                if (string.IsNullOrEmpty(textToSearch))
                    return;
                foreach (var group in source)
                {
                    foreach (var item in group.ChildItems)
                    {
                        // Both branches do the same thing, and any name that starts with the text
                        // also contains it. The result is the first function, in group order and
                        // then child order, whose name contains the text ignoring case. For
                        // example, "ma" picks whichever of "SMA" or "Max" comes first.
                        if (item.FuncName.StartsWith(textToSearch, StringComparison.OrdinalIgnoreCase))
                        {
                            item.Selected = true;
                            group.Selected = true;
                            return;
                        }
                        else if (item.FuncName.Contains(textToSearch, StringComparison.OrdinalIgnoreCase))
                        {
                            item.Selected = true;
                            group.Selected = true;
                            return;
                        }
                    }
                }
            }
        }



        private void ConfirmBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var weldalioWindow = Helpers.GetNearestParentWithType<WeldalioWindow>(sender as Button);
            // The selection is captured before DialogResult is set, so it is already in place when
            // the dialog result is reported.
            CurrentSelectedModel = FuncLibRightFuncListBox.SelectedItem as FuncLibViewModel;
            weldalioWindow.DialogResult = true;
        }

        private void CancelBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var weldalioWindow = Helpers.GetNearestParentWithType<WeldalioWindow>(sender as Button);
            weldalioWindow.DialogResult = false;
        }


        public FuncLibViewModel CurrentSelectedModel { get; set; }

        private void FuncLibLeftGroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            var model = listBox.SelectedItem as FuncLibViewModel;
            // Only folder entries are checked, and the folder is recognised by its literal display
            // name.
            if (model.IsFolder)
            {
                if (model.DisplayName == "交易函数")
                {
                    model.IsShowNewSymbol = false;
                    // Besides hiding the marker on the view model, this saves the tip setting as
                    // "False" through the config manager.
                    FuncGuideConfigManager.instance.SetValue("IsShowTradeFunctionTips", "False");
                }
            }
        }
    }

}
