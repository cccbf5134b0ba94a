using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A combo box whose drop-down, each time it opens, scrolls its selected item into view.
    /// </summary>
    public static class ComboBoxAutoScrollExtension
    {
        public static void SetComboBoxAutoScroll(this ComboBox comboBox)
        {
            comboBox.DropDownOpened += (sender, e) =>
            {
                // The item containers are made when the drop-down is laid out, so the scroll waits for it.
                comboBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (comboBox.SelectedItem != null &&
                        comboBox.ItemContainerGenerator.ContainerFromItem(comboBox.SelectedItem) is FrameworkElement item)
                    {
                        item.BringIntoView();
                    }
                }), DispatcherPriority.Loaded);
            };
        }
    }
}
