/*
 * Holds the state of the rename dialog for a group or an indicator: the name being edited, the
 * dialog title, and whether the target is a group. Every property raises PropertyChanged on a real
 * change. CurrentName is trimmed on each assignment.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标重命名窗体model
    /// </summary>
    public class MyLanguageRenameViewModel : INotifyPropertyChanged
    {
        #region constructor
        private string _currentName;
        private string _titleName;
        private bool _isGroup;
        /// <summary>
        /// 指标重名rename
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <param name="title">标题</param>
        /// <param name="isGroup">是否是组</param>
        public MyLanguageRenameViewModel(string nodeName,string title, bool isGroup)
        {
            // The starting name is stored as given, without the trimming the CurrentName setter
            // applies.
            _currentName = nodeName;
            _titleName = title;
            _isGroup = isGroup;
        }
        #endregion
        #region 属性
        /// <summary>
        /// 当前名称
        /// </summary>
        public string CurrentName
        {
            get { return this._currentName; }
            set
            {
                // Surrounding spaces are removed before comparing, so " abc " is stored as "abc".
                // If the trimmed value equals the current name, nothing is raised. A null value
                // throws NullReferenceException at Trim.
                OnPropertyChanged(value.Trim(), ref this._currentName);
            }
        }
        /// <summary>
        /// 标题名称
        /// </summary>
        public string TitleName
        {
            get { return this._titleName; }
            set
            {
                this.OnPropertyChanged(value, ref this._titleName);
            }
        }
        /// <summary>
        /// 是否是组
        /// </summary>
        public bool IsGroup
        {
            get { return this._isGroup; }
            set
            {
                this.OnPropertyChanged(value, ref this._isGroup);
            }
        }
        #endregion
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged<T>(T value, ref T result,
            [CallerMemberName] string propertyName = null)
        {
            // Writes and raises the caller's property name only when object.Equals sees a change.
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }
        #endregion
    }
}
