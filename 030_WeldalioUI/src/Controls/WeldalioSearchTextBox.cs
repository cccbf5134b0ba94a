/*
 * A search text box with three optional template buttons: an icon button shown only when a handler
 * was supplied before the template was applied, a clear button that empties the text, and a search
 * button. Pressing Enter and clicking the search button both raise the same Click event, so one
 * subscriber covers both ways of starting a search. The clear button's visibility is recomputed on
 * each text change, and the remaining properties wrap attached properties for placeholder, dock
 * position, corner radius, size and button visibility.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 搜索框
    /// </summary>
    public class WeldalioSearchTextBox : TextBox
    {
        /// <summary>
        /// Records the last key given to PreviewTextKey; the text shown comes from the resource it
        /// references.
        /// </summary>
        private string _previewTextKey = string.Empty;
        public WeldalioSearchTextBox()
        {
            TextChanged += TextBoxOnTextChanged;

            KeyDown += TextBoxOnKeyDown;
        }

        private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter raises Click with this box as sender and the key event's arguments.
            if (e.Key == Key.Enter)
            {
                Click?.Invoke(this, e);
            }
        }

        /// <summary>
        /// 图标按钮
        /// </summary>
        private const string _iconButtonName="IconButton";

        /// <summary>
        /// 清空文字按钮
        /// </summary>
        private const string _clearButtonName = "ClearButton";

        /// <summary>
        /// 搜索按钮
        /// </summary>
        private const string _searchButtonName = "SearchButton";

        /// <summary>
        /// 文字框
        /// </summary>
        private const string _scrollViewerName= "PART_ContentHost";

        /// <summary>
        /// 文本框
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// 中间按钮
        /// </summary>
        private Button _iconButton;

        /// <summary>
        /// 清空按钮
        /// </summary>
        private Button _clearButton ;

        /// <summary>
        /// 搜索按钮
        /// </summary>
        private Button _searchButton;

        /// <summary>
        /// 文本框的键值
        /// </summary>
        public string PreviewTextKey
        {
            get => _previewTextKey;
            set
            {
                _previewTextKey = value;

                // Binds the placeholder to the resource under this key; setting PreviewText
                // afterwards replaces that link with a fixed string.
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
            // Only the text-changed handler reads this, hence the private getter.
            private get => (Visibility)GetValue(WeldalioTextBoxElement.ClearButtonVisibileProperty);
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
            if(_clearButton is not null)
            {
                // Example: "abc" with ClearButtonVisible set to Visible shows the clear button;
                // empty text or any other setting collapses it. Before the template is applied
                // there is no button and nothing happens.
                if(Text!=string.Empty && ClearButtonVisible== System.Windows.Visibility.Visible)
                    _clearButton.Visibility = Visibility.Visible;
                else
                    _clearButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 按钮跟着鼠标进入
        /// </summary>
        public bool IconVisibleWhenFocus
        {
            get => (bool)GetValue(WeldalioIconElement.IconVisibleWhenFocusProperty);
            set => SetValue(WeldalioIconElement.IconVisibleWhenFocusProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _iconButton = GetTemplateChild(_iconButtonName) as Button;
            _clearButton = GetTemplateChild(_clearButtonName) as Button;
            _scrollViewer= GetTemplateChild(_scrollViewerName) as ScrollViewer;
            _searchButton=GetTemplateChild(_searchButtonName) as Button;

            // The handler from LoadIconButtonOnClick is attached only here, so it must be supplied
            // before the template is applied; without one the icon button is collapsed.
            if(_iconButton is not null&&_clickAction!=null)
            {
                _iconButton.Click += _clickAction;
                _iconButton.Visibility = System.Windows.Visibility.Visible;
            }
            else if(_iconButton is not null && _clickAction == null)
            {
                _iconButton.Visibility=System.Windows.Visibility.Collapsed;
            }

            if(_clearButton is not null)
            {
                _clearButton.Click += ClearButtonOnClick;
            }

            if (_scrollViewer != null)
            {
                _scrollViewer.Padding = new System.Windows.Thickness(0);
            }

            if (_searchButton is not null)
            {
                // Forwards the button click to Click with this box as sender, so subscribers can
                // tell Enter from a click only by the argument type.
                _searchButton.Click += (s, e) =>
                {
                    Click?.Invoke(this, e);
                };
            }
        }

        /// <summary>
        /// 点击清理按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The resulting TextChanged collapses the clear button, as the text is now empty.
            Text = string.Empty;
        }

        /// <summary>
        /// 搜索按钮是否可见
        /// </summary>
        public Visibility SearchButtonVisibile
        {
            // This class never reads the value; it is only stored on the attached property.
            get => (Visibility)GetValue(WeldalioTextBoxElement.SearchButtonVisibilityProperty);
            set => SetValue(WeldalioTextBoxElement.SearchButtonVisibilityProperty, value);
        }

        /// <summary>
        /// 按钮的点击事件
        /// </summary>
        private RoutedEventHandler _clickAction;
        public void LoadIconButtonOnClick(RoutedEventHandler clickAction)
        {
            _clickAction = clickAction;
        }

        /// <summary>
        /// A plain CLR event, not a routed one, so it does not bubble to parent elements.
        /// </summary>
        public event RoutedEventHandler? Click;
    }
}
