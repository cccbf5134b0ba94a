/*
 * Model for one named list row; Index, IsSelected and RedPointIsVisible store through backing
 * fields via the base OnPropertyChanged helper, while Name and AttachedText are plain
 * auto-properties that raise no change notification.
 */
using Jalsavan.Sdk;
using Weldalio.Sdk;
using System;
using System.Runtime.CompilerServices;

namespace Weldalio.CompositeControl.OptionControl
{
    public class NameSelectedModel : NotifyPropertyChanged
    {        
        public string Name { get; set; }
        public string AttachedText { get; set; }
        private int _index = 0;
        public int Index { get => _index; set => base.OnPropertyChanged(value, ref _index); }
        private bool _isSeleceted = false;
        public bool IsSelected { get => _isSeleceted; set => base.OnPropertyChanged(value, ref _isSeleceted); }
        private bool _redPointIsVisible = false;
        public bool RedPointIsVisible { get => _redPointIsVisible; set => base.OnPropertyChanged(value, ref _redPointIsVisible); }

        public NameSelectedModel()
        {
        }
    }
}
