/*
 * Row model for one security in a marks list. It holds the security, its display name, its check
 * state, its number and color marks, and a note summary with its visibility flag. Each setter
 * raises PropertyChanged with the property's name on every assignment, so bindings refresh even
 * when the value repeats. Note is write-only: it copies a sticky note's title and visibility into
 * the two bindable note properties, and only when the note has content.
 */
using System.ComponentModel;
using System.Linq;
using Weldalio.Core;
using Weldalio.Context;

namespace Weldalio.Sdk
{
    public class SecurityItemModel : INotifyPropertyChanged
    {
        private Security _security;

        /// <summary>
        /// 证券信息
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set { _security = value; OnPropertyChanged("Security"); }
        }

        private string _securityName;

        /// <summary>
        /// 证券名称
        /// </summary>
        public string SecurityName
        {
            get { return _securityName; }
            set { _securityName = value; OnPropertyChanged("SecurityName"); }
        }

        private bool _isChecked;

        /// <summary>
        /// 复选
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private NumberMark _numberMark;

        /// <summary>
        /// 数字标记
        /// </summary>
        public NumberMark NumberMark
        {
            get { return _numberMark; }
            set { _numberMark = value; OnPropertyChanged("NumberMark"); }
        }

        private ColorMark _colorMark;

        /// <summary>
        /// 颜色标记
        /// </summary>
        public ColorMark ColorMark
        {
            get { return _colorMark; }
            set { _colorMark = value; OnPropertyChanged("ColorMark"); }
        }

        private string _noteTitle;
        /// <summary>
        /// 当前证券摘要
        /// </summary>
        public string NoteTitle
        {
            get { return _noteTitle; }
            set { _noteTitle = value; OnPropertyChanged("NoteTitle"); }
        }
       
        private bool _noteTitleVisible;
        /// <summary>
        /// 展示
        /// </summary>
        public bool NoteTitleVisible
        {
            get { return _noteTitleVisible; }
            set { _noteTitleVisible = value; OnPropertyChanged("NoteTitleVisible"); }
        }

        /// <summary>
        /// 设置便签属性
        /// </summary>
        public SecurityStickyNote Note
        {
            // There is no getter, so the note object itself is not kept; only its title and
            // visibility flag are copied.
            set
            { 
                // A note with neither a title nor any sticky notes is ignored, so NoteTitle and
                // NoteTitleVisible keep their earlier values instead of being cleared.
                if (!string.IsNullOrEmpty(value.Title) || value.StickyNotes.Any())
                {
                    // For example, a note with an empty title but two sticky notes still passes.
                    // NoteTitle becomes empty and NoteTitleVisible takes the note's flag.
                    NoteTitle = value.Title;
                    NoteTitleVisible = value.TitleVisible;
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
