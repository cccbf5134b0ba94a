using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The claw panels' small text button (the rename and create rows' cancel and confirm): a
    /// rounded face in the theme's button colour at <see cref="BackgroundOpacity"/>, its content
    /// inside <see cref="InnerPaddding"/>, the text in the <see cref="ForegroundKey"/> colour, and in
    /// the <see cref="HoverForegroundKey"/> colour while the mouse is over it.
    /// </summary>
    public class ClawButton : Button
    {
        public static readonly DependencyProperty InnerPadddingProperty =
            DependencyProperty.Register(nameof(InnerPaddding), typeof(Thickness), typeof(ClawButton), new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register(nameof(BackgroundOpacity), typeof(double), typeof(ClawButton), new PropertyMetadata(1.0));

        private string _foregroundKey = BrushKeys.C2;
        private string _hoverForegroundKey;

        public ClawButton()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var face = new FrameworkElementFactory(typeof(Border));
            face.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
            face.SetResourceReference(Border.BackgroundProperty, BrushKeys.F4);
            face.SetValue(UIElement.OpacityProperty, new TemplateBindingExtension(BackgroundOpacityProperty));
            var holder = new FrameworkElementFactory(typeof(Border));
            holder.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            holder.SetValue(Border.PaddingProperty, new TemplateBindingExtension(InnerPadddingProperty));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            holder.AppendChild(presenter);
            root.AppendChild(face);
            root.AppendChild(holder);
            Template = new ControlTemplate(typeof(ClawButton)) { VisualTree = root };

            MouseEnter += (s, e) => ApplyForeground();
            MouseLeave += (s, e) => ApplyForeground();
            IsEnabledChanged += (s, e) => Opacity = IsEnabled ? 1 : 0.5;
            ApplyForeground();
        }

        public Thickness InnerPaddding
        {
            get => (Thickness)GetValue(InnerPadddingProperty);
            set => SetValue(InnerPadddingProperty, value);
        }

        public double BackgroundOpacity
        {
            get => (double)GetValue(BackgroundOpacityProperty);
            set => SetValue(BackgroundOpacityProperty, value);
        }

        public string ForegroundKey
        {
            get => _foregroundKey;
            set { _foregroundKey = value; ApplyForeground(); }
        }

        public string HoverForegroundKey
        {
            get => _hoverForegroundKey;
            set { _hoverForegroundKey = value; ApplyForeground(); }
        }

        private void ApplyForeground()
        {
            var key = IsMouseOver && !string.IsNullOrEmpty(_hoverForegroundKey) ? _hoverForegroundKey : _foregroundKey;
            if (!string.IsNullOrEmpty(key))
            {
                SetResourceReference(ForegroundProperty, key);
            }
        }
    }
}
