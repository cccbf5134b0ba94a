using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace PrefabComponent.Model
{
    /// <summary>
    /// One of a plug-in's own menu items in its title-bar model. A checkable item with a group
    /// name is one of a choice: checking it unchecks the others of its group (PluginTitleCommonBar).
    /// </summary>
    public class PluginMenuItemModel : ObservableObject
    {
        private string headerName;
        private bool isChecked;

        public string HeaderName
        {
            get => headerName;
            set => SetProperty(ref headerName, value);
        }

        public string GroupName { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        /// <summary>
        /// Called when the user checks the item.
        /// </summary>
        public EventHandler Checked { get; set; }
    }
}
