using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PrefabComponent.Interfaces;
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
