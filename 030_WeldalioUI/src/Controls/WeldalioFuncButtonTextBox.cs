/*
 * Extends TextBox with two optional buttons taken from the control template: an icon button that
 * appears only when a click handler was supplied, and a clear button that empties the text. Both
 * are looked up in OnApplyTemplate, so LoadIconButtonOnClick has to be called before the template
 * is applied for its handler to be attached. After that, every text change recomputes the clear
 * button's visibility from the current text and the ClearButtonVisible setting. The remaining
 * properties wrap attached properties for placeholder, dock position, corner radius and size.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary> 
    /// 扩展按钮的文本框
    /// </summary>
    public class WeldalioFuncButtonTextBox : TextBox
    {
        /// <summary>
        /// Only records the key last given to PreviewTextKey; the placeholder text itself lives in
        /// the attached placeholder property.
        /// </summary>
        private string _previewTextKey = string.Empty;
        public WeldalioFuncButtonTextBox()
        {
            // Stays subscribed for the control's lifetime; before the template is applied the
            // handler finds no clear button and does nothing.
            TextChanged += TextBoxOnTextChanged;
        }

        /// <summary>
        /// 图标按钮
        /// </summary>
        private const string IconButtonName = "IconButton";

        /// <summary>
        /// 清空文字按钮
        /// </summary>
        private const string ClearButtonName = "ClearButton";

        /// <summary>
        /// 文字框
        /// </summary>
        private const string ScrollViewerName = "PART_ContentHost";

        /// <summary>
        /// 中间按钮
        /// </summary>
        private Button _iconButton;

        /// <summary>
        /// 清空按钮
        /// </summary>
        private Button _clearButton;

        /// <summary>
        /// 文本框
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// 文本框的键值
        /// </summary>
        public string PreviewTextKey
        {
            get => _previewTextKey;
            set
            {
                _previewTextKey = value;

                // Links the placeholder to the resource under this key, so it follows that
                // resource if the resource is replaced; a later PreviewText assignment overwrites
                // the link with a fixed value.
                this.SetResourceReference(WeldalioInfoElement.PlaceholderProperty, value);
            }
        }

        /// <summary>
        /// 展示文本
        /// </summary>
        public string PreviewText
        {
            get => (string)GetValue(WeldalioInfoElement.PlaceholderProperty);
            set => SetValue(WeldalioInfoElement.PlaceholderProperty, value);
        }

        /// <summary>
        /// 清理按钮是否可见
        /// </summary>
        public System.Windows.Visibility ClearButtonVisible
        {
            // The getter is private because only the text-changed handler reads it; outside code
            // can only set it.
            private get => (System.Windows.Visibility)GetValue(WeldalioTextBoxElement.ClearButtonVisibileProperty);
            set => SetValue(WeldalioTextBoxElement.ClearButtonVisibileProperty, value);
        }

        /// <summary>
        /// 位置
        /// </summary>
        public Dock SelfDefineIconPosition
        {
            get => (Dock)GetValue(WeldalioIconElement.DockProperty);
            set => SetValue(WeldalioIconElement.DockProperty, value);
        }

        /// <summary>
        /// 圆角
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(WeldalioBorderElement.CornerRadiusProperty);
            set => SetValue(WeldalioBorderElement.CornerRadiusProperty, value);
        }

        /// <summary>
        /// 大小
        /// </summary>
        public WidgetSize Size
        {
            get => (WidgetSize)GetValue(WeldalioInfoElement.WidgetSizeProperty);
            set => SetValue(WeldalioInfoElement.WidgetSizeProperty, value);
        }

        /// <summary>
        /// 文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_clearButton is not null)
            {
                // Example: Text "abc" with ClearButtonVisible set to Visible shows the button;
                // empty text, or a setting of Hidden or Collapsed, collapses it.
                if (Text != string.Empty&& ClearButtonVisible == System.Windows.Visibility.Visible)
                    _clearButton.Visibility = System.Windows.Visibility.Visible;
                else
                    _clearButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Held until OnApplyTemplate runs; a handler given after the template was applied is not
        /// attached to the button.
        /// </summary>
        private RoutedEventHandler _clickAction;
        public void LoadIconButtonOnClick(RoutedEventHandler clickAction)
        {
            _clickAction = clickAction;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _iconButton = GetTemplateChild(IconButtonName) as Button;
            _clearButton = GetTemplateChild(ClearButtonName) as Button;
            _scrollViewer = GetTemplateChild(ScrollViewerName) as ScrollViewer;

            if (_scrollViewer != null)
            {
                _scrollViewer.Padding = new System.Windows.Thickness(0);
            }

            if (_iconButton is not null && _clickAction != null)
            {
                _iconButton.Click += _clickAction;
                _iconButton.Visibility = System.Windows.Visibility.Visible;
            }
            else if (_iconButton is not null && _clickAction is null)
            {
                _iconButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (_clearButton is not null)
            {
                _clearButton.Click += ClearButtonOnClick;
            }
        }

        /// <summary>
        /// 点击清理按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearButtonOnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The resulting TextChanged collapses the clear button again, since the text is now
            // empty.
            Text= string.Empty;
        }
    }
}
