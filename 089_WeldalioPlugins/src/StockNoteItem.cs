/*
 * Holds one stock note as a bindable item: an id, timestamp, title, content, security code and
 * name, display color, visibility and an attached sticky note. Each property raises
 * PropertyChanged when it changes. Every setter except StickyNote's first does its own equality
 * check, then stores the value through SetField, which already raises the event, and then raises
 * it once more itself. A listener therefore sees two notifications for each real change. Content
 * is the only property whose change also sets IsModified, which then sends its own notifications.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public class StockNoteItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Each new item gets a fresh GUID string as its id, so items built without an explicit Id
        /// still differ.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        public string Id
        {
            get { return _id; }
            set
            {
                if (string.Equals(_id, value, StringComparison.Ordinal)) { return; }
                SetField(ref _id, value);

                OnPropertyChanged();
            }
        }

        private string _timeStamp = string.Empty;

        public string TimeStamp
        {
            get { return _timeStamp; }
            set
            {
                if (string.Equals(_timeStamp, value, StringComparison.Ordinal)) { return; }
                SetField(ref _timeStamp, value);

                OnPropertyChanged();
            }
        }

        private string _content = string.Empty;

        /// <summary>
        /// Gray6 is the fallback brush key, both at the start and whenever an empty color is
        /// assigned.
        /// </summary>
        private string _securityColor = BrushKeys.Gray6;

        public string SecurityColor
        {
            get { return _securityColor; }
            set
            {
                if (string.Equals(_securityColor, value, StringComparison.Ordinal)) { return; }
                // The fallback runs after the equality check. Assigning "" while the color is
                // already Gray6 passes that check and becomes Gray6. SetField then finds no change
                // and stays silent, so only the trailing OnPropertyChanged fires.
                if (string.IsNullOrEmpty(value))
                {
                    value=BrushKeys.Gray6;
                }
                SetField(ref _securityColor, value);

                OnPropertyChanged();
            }
        }

        private SecurityStickyNote? _stickyNote;

        public SecurityStickyNote? StickyNote
        {
            get { return _stickyNote; }
            set
            {
                // The value is assigned directly rather than through SetField, so this property
                // raises one notification per change.
                if (Equals (_stickyNote, value)) { return; }
                _stickyNote = value;
                OnPropertyChanged();
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal)) { return; }
                // SetField returns true only when it stored a new value, and the ordinal check
                // above guarantees that here. IsModified therefore turns true on any content edit,
                // and its setter notifies only on the first change from false.
                if (SetField(ref _content, value))
                {
                    IsModified= true;

                }

                OnPropertyChanged();
            }
        }

        private Security _securityCode;

        public Security SecurityCode
        {
            get { return _securityCode; }
            set
            {
                if (Security.Equals(_securityCode, value)) { return; }
                SetField(ref _securityCode, value);

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the other string fields, this one starts as null, so bindings see null until a
        /// name is assigned.
        /// </summary>
        private string _securityName;

        public string SecurityName
        {
            get { return _securityName; }
            set
            {
                if (string.Equals(_securityName, value, StringComparison.Ordinal)) { return; }
                SetField(ref _securityName, value);

                OnPropertyChanged();
            }
        }

        private string _title = string.Empty;

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) { return; }
                SetField(ref _title, value);

                OnPropertyChanged();
            }
        }

        private bool _isModified;

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                if (_isModified == value) { return; }
                SetField(ref _isModified, value);
                OnPropertyChanged();
            }
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) { return; }
                SetField(ref _isVisible, value);
                OnPropertyChanged();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// 带值判断的设置
        /// </summary>
        /// <param name="value">new value</param>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Uses object.Equals, so value types are compared by value after boxing and strings by
            // content. When nothing changed it returns false without raising anything.
            // propertyName defaults to the calling property's name through CallerMemberName.
            if (Equals(field, value)) { return false; }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
