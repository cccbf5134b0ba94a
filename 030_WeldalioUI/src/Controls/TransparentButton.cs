using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A button that draws only its content: no chrome, border or background of its own. It stays
    /// clickable over its whole area through a transparent background.
    /// </summary>
    public class TransparentButton : Button
    {
        private static readonly ControlTemplate PlainTemplate = MakeTemplate();

        public TransparentButton()
        {
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Template = PlainTemplate;
        }

        private static ControlTemplate MakeTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            presenter.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
            border.AppendChild(presenter);
            var template = new ControlTemplate(typeof(TransparentButton)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }
}
