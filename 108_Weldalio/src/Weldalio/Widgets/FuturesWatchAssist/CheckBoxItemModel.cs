/*
 * Holds one node of a check-box tree: a name, display content, a selection flag, a three-state
 * check value and an optional list of child nodes. Each assignment to IsChecked raises
 * ItemCheckedEvent after the property notification, even when the value is unchanged, so a handler
 * that sets IsChecked itself has to unsubscribe first or it will re-enter.
 */
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.Widgets.FuturesWatchAssist
{
    /// <summary>
    /// 勾选项数据
    /// </summary>
    public class CheckBoxItemModel : NotifyPropertyChanged
    {
        private string _name;
        private string _content;
        private List<CheckBoxItemModel> _children;
        private bool _isSelected;
        /// <summary>
        /// Starts unchecked rather than indeterminate; null is the third, mixed state.
        /// </summary>
        private bool? _isChecked = false;

        public event Action<CheckBoxItemModel> ItemCheckedEvent;

        public string Name
        {
            get { return _name; }
            set { OnPropertyChanged<string>(value, ref _name, "Name"); }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                OnPropertyChanged<bool?>(value, ref _isChecked, "IsChecked");
                ItemCheckedEvent?.Invoke(this);
            }
        }

        public string Content
        {
            get { return _content; }
            set { OnPropertyChanged<string>(value, ref _content, "Content"); }
        }

        public List<CheckBoxItemModel> Children
        {
            get { return _children; }
            // Replacing the list raises no property notification, so a bound view is not told that
            // the list changed.
            set
            {
                if (_children != value)
                {
                    _children = value;
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { OnPropertyChanged<bool>(value, ref _isSelected, "IsSelected"); }
        }
    }
}
