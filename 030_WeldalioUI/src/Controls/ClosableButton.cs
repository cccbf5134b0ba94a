using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    [Serializable]
    public class ClosableButton : RadioButton, IDragMoveAble
    {
        private string _content = string.Empty;

        /// <summary>
        /// 可能没有啥作用
        /// </summary>
        public bool IsCanMove = true;


        public ClosableButton()
        {
        }

        public bool dragable
        {
            // Always reports true; values passed to the setter are dropped.
            get { return true; }
            set { }
        }

        /// <summary>
        /// 拖动时作为提示信息标题显示
        /// </summary>
        public string content
        {
            get { return this._content; }
            set { this._content = value; }
        }

        public FrameworkElement DragControl
        {
            get
            {
                // A new instance is built on every read, so callers should keep the result rather
                // than read the property again.
                ClosableButton temp = new ClosableButton();
                TextBlock textblock = new TextBlock();
                textblock.Text = content;
                temp.Content = textblock;
                temp.Foreground = Foreground;
                temp.Background = Background;

                // Uses ActualWidth and ActualHeight, which are 0 until this button has been laid
                // out.
                temp.Width = ActualWidth;
                temp.Height = ActualHeight;

                return temp;
            }
        }
    }
}
