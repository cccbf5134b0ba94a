/*
 * A radio button that acts as a drag source through IDragMoveAble. It always reports itself
 * draggable and ignores writes to that flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    [Serializable]
    public class ClosableButton : RadioButton, IDragMoveAble
    {
        private string _content;
        public bool IsCanMove = true;
        public ClosableButton()
        {
            _content = string.Empty;
        }

        public bool dragable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Builds a new button on each read. The copy shows the lowercase content string, not the
        /// inherited Content, at the current colours and rendered size.
        /// </summary>
        public FrameworkElement DragControl => new ClosableButton() { Content = new TextBlock() { Text = content }, Foreground = Foreground, Background = Background, Width = ActualWidth, Height = ActualHeight };
    }
}
