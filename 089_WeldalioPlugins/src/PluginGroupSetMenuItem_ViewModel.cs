/*
 * Supplies the bindable state behind the group menu item: the selected group, its check brush, the
 * list of selectable groups, and the date-link checkbox's visibility and value. Every property
 * setter returns early when the value is unchanged and otherwise raises PropertyChanged through
 * ViewModeBase, so bindings refresh only on real changes. A converter turns a group ID into path
 * geometry for the icon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class PluginGroupSetMenuItemViewMode : ViewModeBase
    {
        private PluginGroupIDs _groupID = PluginGroupIDs.One;
        private Brush _checkBrush;
        private ObservableCollection<GroupItem> _groupItems = new ObservableCollection<GroupItem>();
        private Visibility _linkDateVisible = Visibility.Collapsed;
        /// <summary>
        /// The date link starts on but collapsed; the menu item's LinkDateVisible property lets the
        /// host reveal it.
        /// </summary>
        private bool _isLinkDate = true;

        public ICommand CheckedCommand { get; }

        public PluginGroupSetMenuItemViewMode()
        {
            // The command takes no parameter. It reports the current IsLinkDate value to
            // subscribers, and PluginGroupSetMenuItem forwards that through its own
            // IsDateLinkChanged event.
            CheckedCommand = new RelayCommand(OnChecked);
        }

        private void OnChecked()
        {
            IsDateLinkChanged?.Invoke(IsLinkDate);
        }

        public event Action<bool> IsDateLinkChanged;

        public PluginGroupIDs GroupID
        {
            get { return _groupID; }
            set
            {
                if (_groupID == value)
                {
                    return;
                }

                _groupID = value;
                OnPropertyChanged();
            }
        }

        public Brush CheckBrush
        {
            get => _checkBrush;
            set
            {
                if (Equals(_checkBrush, value))
                {
                    return;
                }

                _checkBrush = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Notifies only when the whole collection is replaced; adding or removing items is
        /// reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<GroupItem> GroupItems
        {
            get => _groupItems;
            set
            {
                if (Equals(_groupItems, value))
                {
                    return;
                }

                _groupItems = value;
                OnPropertyChanged();
            }
        }

        public Visibility LinkDateVisible
        {
            get => _linkDateVisible;
            set
            {
                if (value == _linkDateVisible)
                {
                    return;
                }
                _linkDateVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsLinkDate
        {
            get => _isLinkDate;
            set
            {
                if (value == _isLinkDate)
                {
                    return;
                }
                _isLinkDate = value;
                OnPropertyChanged();
            }
        }
    }
    public class ViewModeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument. GroupItem passes the name explicitly instead.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// One selectable group in the submenu: its ID, whether it is the checked one, and its colour.
    /// </summary>
    public class GroupItem : ViewModeBase
    {
        private PluginGroupIDs _itemgroupID;
        private bool _isChecked;
        private Brush _itemBrush;

        public PluginGroupIDs ItemGroupID
        {
            get => _itemgroupID;
            set
            {
                if (_itemgroupID == value)
                {
                    return;
                }
                _itemgroupID = value;
                OnPropertyChanged(nameof(ItemGroupID));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public Brush ItemBrush
        {
            get => _itemBrush;
            set
            {
                if (Equals(_itemBrush, value))
                {
                    return;
                }

                _itemBrush = value;
                OnPropertyChanged(nameof(ItemBrush));
            }
        }
    }

    public class PluginGroupIDsToPathDataConverter : IValueConverter
    {
        /// <summary>
        /// A null value returns string.Empty. A group missing from the table yields null, because
        /// TryGetValue sets its out argument to the default on failure.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string pathStr = string.Empty;
            if (value != null)
            {
                PluginGroupIDs tag = (PluginGroupIDs)value;
                PluginGroupIDsPathDic.TryGetValue(tag, out pathStr);
            }
            return pathStr;
        }

        /// <summary>
        /// Geometry strings in WPF path mini-language, drawn by the 16×16 icon path. One through
        /// Nine and Disable each have an entry.
        /// </summary>
        private static Dictionary<PluginGroupIDs, string> PluginGroupIDsPathDic = new Dictionary<PluginGroupIDs, string>()
        {
            {PluginGroupIDs.Disable, "M 4,7 h 8 V 9 H 4"},
            {PluginGroupIDs.One, "M 7,4 h 2 v 6 h 1 v 1 H 6 V 10 H 7 V 6 H 6 V 5 h 1 z" },
            {PluginGroupIDs.Two, "M 5,4 h 6 V 8 H 7 v 2 h 4 v 1 H 5 V 7 H 9 V 5 H 5 Z" },
            {PluginGroupIDs.Three, "M 5,4 h 6 v 7 H 5 V 10 H 9 V 8 H 5 V 7 H 9 V 5 H 5 Z" },
            {PluginGroupIDs.Four, "M 5,4 H 7 V 7 H 9 V 4 h 2 v 7 H 9 V 8 H 5 Z" },
            {PluginGroupIDs.Five, "M 5,4 h 6 V 5 H 7 v 2 h 4 v 4 H 5 V 10 H 9 V 8 H 5 Z" },
            {PluginGroupIDs.Six, "M 7,8 v 2 H 9 V 8 Z M 5,4 h 6 V 5 H 7 v 2 h 4 v 4 H 5 Z" },
            {PluginGroupIDs.Seven, "M 5,4 h 6 V 6 H 10 V 8 H 9 v 3 H 7 V 8 H 8 V 6 H 9 V 5 H 5 Z" },
            {PluginGroupIDs.Eight, "M 7,8 v 2 H 9 V 8 Z M 7,5 V 7 H 9 V 5 Z M 5,4 h 6 v 7 H 5 Z" },
            {PluginGroupIDs.Nine, "M 7,5 V 7 H 9 V 5 Z M 5,4 h 6 v 7 H 5 V 10 H 9 V 8 H 5 Z" },
        };

        /// <summary>
        /// The icon binding only reads from the source, so this conversion returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
