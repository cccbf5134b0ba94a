/*
 * Tree node for a tri-state checkbox list, holding a key Name, display Content, a nullable
 * IsChecked, a selection flag and an optional child list. Each IsChecked set raises property
 * notification and then ItemCheckedEvent carrying the node itself.
 */
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Weldalio.Sdk;

namespace Weldalio.CompositeControl.WatchAssist;

public class CheckBoxItemModel : NotifyPropertyChanged
{
    public event Action<CheckBoxItemModel> ItemCheckedEvent;

    private string _name;

    public string Name
    {
        get => _name;
        set => OnPropertyChanged(value, ref _name);
    }

    private bool? _isChecked = false;

    public bool? IsChecked
    {
        get => _isChecked;
        set
        {
            OnPropertyChanged(value, ref _isChecked);
            // Invoked on every set, with no check that the value changed, so handlers may see
            // repeats.
            ItemCheckedEvent?.Invoke(this);
        }
    }

    private string _content;

    public string Content
    {
        get => _content;
        set => OnPropertyChanged(value, ref _content);
    }

    private List<CheckBoxItemModel> _children;

    public List<CheckBoxItemModel> Children
    {
        get => _children;
        set
        {
            if (_children != value)
            {
                _children = value;
            }
        } 
    }

    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => OnPropertyChanged(value, ref _isSelected);
    }
}
