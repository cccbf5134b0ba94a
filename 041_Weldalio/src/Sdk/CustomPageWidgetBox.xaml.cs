/*
 * Items control that shows a list of ViewableModule entries, binding the list only while the
 * control is loaded and dropping it again on unload.
 */
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.Sdk
{
    /// <summary>
    /// CustomPageWidgetBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPageWidgetBox : ItemsControl
    {
        public CustomPageWidgetBox()
        {
            this.Loaded += CustomPageWidgetBox_Loaded;
            this.Unloaded += CustomPageWidgetBox_Unloaded;
            InitializeComponent();
        }
        public List<ViewableModule> ModuleItems { get; set; }

        private void CustomPageWidgetBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the source releases the list while the control is out of the visual tree.
            this.ItemsSource = null;
        }

        private void CustomPageWidgetBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is read at each load, so assign ModuleItems before the control loads.
            this.ItemsSource = ModuleItems;
        }
    }
}
