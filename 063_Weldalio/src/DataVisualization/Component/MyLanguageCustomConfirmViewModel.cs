/*
 * Holds the texts of an indicator confirm dialog: a title, a body sentence, and the two button
 * captions, negative on the left and positive on the right. It also holds whether the confirm
 * button shows. Each property raises PropertyChanged on a real change, so the dialog view can bind
 * to it and later change the texts.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标提示框窗体model
    /// </summary>
    public class MyLanguageCustomConfirmViewModel : INotifyPropertyChanged
    {
        private string _title;
        private string _content;
        private string _leftBtnContent;
        private string _rightBtnContent;
        /// <summary>
        /// The confirm button shows by default. The constructor does not set this flag; it is
        /// changed only through IsShowConfirmButton.
        /// </summary>
        private bool _isShowConfirmButton = true;
        /// <summary>
        /// 指标提示框 
        /// </summary>
        /// <param name="title">提示框标题（主语前缀）</param>
        /// <param name="content">提示框内容（结尾句）</param>
        /// <param name="leftBtnContent">提示框左侧btn的文言（否定）</param>
        /// <param name="rightBtnContent">提示框右侧btn的文言（肯定）</param>
        public MyLanguageCustomConfirmViewModel(string title,string content,string leftBtnContent,string rightBtnContent)
        {
            // The four texts are stored as given, with no notice and no null check, so a null
            // caption stays null.
            _title = title;
            _content = content;
            _leftBtnContent = leftBtnContent;
            _rightBtnContent = rightBtnContent;
        }

        #region 属性
        /// <summary>
        /// 提示框标题（主语前缀）
        /// </summary>
        public string Title
        {
            get { return this._title; }
            set
            {
                this.OnPropertyChanged(value, ref this._title);
            }
        }

        /// <summary>
        /// 提示框内容（结尾句）
        /// </summary>
        public string Content
        {
            get { return this._content; }
            set
            {
                this.OnPropertyChanged(value, ref this._content);
            }
        }
        /// <summary>
        /// 提示框左侧btn的文言（否定）
        /// </summary>
        public string LeftBtnContent
        {
            get { return this._leftBtnContent; }
            set
            {
                this.OnPropertyChanged(value, ref this._leftBtnContent);
            }
        }
        /// <summary>
        /// 提示框右侧btn的文言（肯定）
        /// </summary>
        public string RightBtnContent
        {
            get { return this._rightBtnContent; }
            set
            {
                this.OnPropertyChanged(value, ref this._rightBtnContent);
            }
        }

        /// <summary>
        /// 是否显示确定按钮
        /// </summary>
        public bool IsShowConfirmButton
        {
            get { return this._isShowConfirmButton; }
            set
            {
                this.OnPropertyChanged(value, ref this._isShowConfirmButton);
            }
        }
        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged<T>(T value, ref T result,
            [CallerMemberName] string propertyName = null)
        {
            // Writes and raises the caller's property name only when object.Equals reports a
            // difference, so re-assigning the same text is silent.
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }
        #endregion
    }
}
