using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A text box that counts its characters (part "tip": "count/MaxLength", or the count alone
    /// without a limit), shows the language text under PreviewTextKey while it is empty, and can
    /// show a button that clears it.
    /// </summary>
    public class WeldalioStatisticsTextBox : TextBox
    {
        public static readonly DependencyProperty ClearButtonVisibleProperty =
            DependencyProperty.Register(nameof(ClearButtonVisible), typeof(Visibility), typeof(WeldalioStatisticsTextBox), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(WeldalioStatisticsTextBox), new PropertyMetadata(new CornerRadius(0)));

        private TextBlock _tip;
        private TextBlock _preview;
        private string _previewTextKey;
        private string _previewText;

        static WeldalioStatisticsTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeldalioStatisticsTextBox), new FrameworkPropertyMetadata(typeof(WeldalioStatisticsTextBox)));
        }

        public Visibility ClearButtonVisible
        {
            get => (Visibility)GetValue(ClearButtonVisibleProperty);
            set => SetValue(ClearButtonVisibleProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// A literal text shown while the box is empty, when no <see cref="PreviewTextKey"/> is set.
        /// </summary>
        public string PreviewText
        {
            get => _previewText;
            set
            {
                _previewText = value;
                ShowPreview();
            }
        }

        public string PreviewTextKey
        {
            get => _previewTextKey;
            set
            {
                _previewTextKey = value;
                ShowPreview();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _tip = GetTemplateChild("tip") as TextBlock;
            _preview = GetTemplateChild("preview") as TextBlock;
            if (GetTemplateChild("clear") is Button clear)
                clear.Click += (sender, e) => Clear();
            ShowCount();
            ShowPreview();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ShowCount();
            ShowPreview();
        }

        private void ShowCount()
        {
            if (_tip != null)
                _tip.Text = MaxLength > 0 ? Text.Length + "/" + MaxLength : Text.Length.ToString();
        }

        private void ShowPreview()
        {
            if (_preview == null)
                return;
            if (string.IsNullOrEmpty(_previewTextKey))
                _preview.Text = _previewText;
            else
                _preview.SetResourceReference(TextBlock.TextProperty, _previewTextKey);
            _preview.Visibility = Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
