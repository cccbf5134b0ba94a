using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PrefabComponent.Interfaces;
using PrefabComponent.Model;
using PrefabComponent.ViewModel;
using Weldalio.Plugins;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The title bar of the plug-ins that show a ready-made component: the plug-in title bar, whose
    /// data context can follow a title-bar model of the plug-in's view model, and which reads its
    /// bound texts again when the language changes.
    /// </summary>
    public class PluginTitleCommonBar : PluginTitleBar, IPluginTitleBar
    {
        private PluginTitleBarViewModel barModel;
        private ContextMenu modelMenu;

        public PluginTitleCommonBar()
        {
            DataContextChanged += (sender, e) => ShowBarModel(e.NewValue as PluginTitleBarViewModel);
        }

        /// <summary>
        /// A title-bar model as data context: its plug-in name is the title, and its menu items go
        /// at the top of the plug-in menu when the menu opens.
        /// </summary>
        private void ShowBarModel(PluginTitleBarViewModel model)
        {
            if (barModel != null)
            {
                barModel.BaseBarModel.PropertyChanged -= BaseBarModel_PropertyChanged;
            }
            barModel = model;
            if (model == null)
            {
                return;
            }
            model.BaseBarModel.PropertyChanged += BaseBarModel_PropertyChanged;
            if (!string.IsNullOrEmpty(model.BaseBarModel.PluginName))
            {
                SetTitle(model.BaseBarModel.PluginName);
            }
            if (PluginMenu != null && modelMenu != PluginMenu)
            {
                modelMenu = PluginMenu;
                modelMenu.Opened += ModelMenu_Opened;
            }
        }

        private void BaseBarModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetTitle(barModel.BaseBarModel.PluginName);
        }

        private void ModelMenu_Opened(object sender, RoutedEventArgs e)
        {
            var menu = (ContextMenu)sender;
            if (barModel == null || menu.Items.OfType<MenuItem>().Any(item => item.DataContext is PluginMenuItemModel))
            {
                return;
            }
            var items = barModel.MenuModel.MenuList;
            if (items.Count > 0 && menu.Items.Count > 0)
            {
                menu.Items.Insert(0, new Separator());
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                menu.Items.Insert(0, CreateMenuItem(items[i]));
            }
        }

        private MenuItem CreateMenuItem(PluginMenuItemModel model)
        {
            var item = new MenuItem { Header = model.HeaderName, IsCheckable = model.IsCheckable, IsChecked = model.IsChecked, DataContext = model };
            item.Checked += (sender, e) =>
            {
                model.IsChecked = true;
                if (!string.IsNullOrEmpty(model.GroupName))
                {
                    foreach (var other in barModel.MenuModel.MenuList.Where(m => m != model && m.GroupName == model.GroupName))
                    {
                        other.IsChecked = false;
                    }
                    foreach (var otherItem in ((ContextMenu)item.Parent).Items.OfType<MenuItem>()
                        .Where(m => m != item && (m.DataContext as PluginMenuItemModel)?.GroupName == model.GroupName))
                    {
                        otherItem.IsChecked = false;
                    }
                }
                model.Checked?.Invoke(model, e);
            };
            item.Unchecked += (sender, e) =>
            {
                // A choice of a group stays checked: it is unchecked only by checking another.
                if (!string.IsNullOrEmpty(model.GroupName) && model.IsChecked)
                {
                    item.IsChecked = true;
                    return;
                }
                model.IsChecked = false;
            };
            return item;
        }

        /// <summary>
        /// Takes as data context the property of that name of the data context it inherits (the
        /// plug-in's view model).
        /// </summary>
        public void SetBinding(string path)
        {
            SetBinding(DataContextProperty, new Binding(path));
        }

        public void UpdateTarget()
        {
            GetBindingExpression(DataContextProperty)?.UpdateTarget();
            BindingOperations.GetBindingExpression(TitleLabel, ContentControl.ContentProperty)?.UpdateTarget();
        }
    }
}
