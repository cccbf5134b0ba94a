/*
 * Holds a display name, key and selected flag for one check box option. Calling the constructor
 * without arguments leaves Name and Key null, because it overwrites the empty-string initializers.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.OptionControl
{
    public class CheckBoxModel
    {
        public string Name { get; set; } = string.Empty;

        public string Key { get; set; } = string.Empty;

        public bool IsSelected { get; set; } = true;
        public CheckBoxModel(string name = null, string key = null, bool isSelected = true)
        {
            Name = name;
            Key = key;
            IsSelected = isSelected;
        }
    }
}
