/*
 * Shows a list of modules as an items control, binding that list only while the control is loaded:
 * ItemsSource is set from ModuleItems on Loaded and cleared on Unloaded.
 */
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace Weldalio.Widgets
{
    /// <summary>
    /// CustomPageWidgetBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomPageWidgetBox : ItemsControl
    {
        public CustomPageWidgetBox()
        {
            Loaded += CustomPageWidgetBox_Loaded;
            Unloaded += CustomPageWidgetBox_Unloaded;
            InitializeComponent();
        }


        /// <summary>
        /// Assign this before the control loads. Because List&lt;T&gt; raises no change
        /// notifications, the list is only picked up again at the next Loaded.
        /// </summary>
        public List<ViewableModule> ModuleItems { get; set; }

        #region 私有方法

        private void CustomPageWidgetBox_Unloaded(object sender, RoutedEventArgs e)
        {                  
            ItemsSource = null;
        }

        private void CustomPageWidgetBox_Loaded(object sender, RoutedEventArgs e)
        {            
            ItemsSource = ModuleItems;           
        }
        #endregion
    }
}
