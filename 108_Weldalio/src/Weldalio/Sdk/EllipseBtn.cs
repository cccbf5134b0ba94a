using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A text button drawn as a pill: a thin border in the "ToggleButton.Down" brush on the
    /// "BaseBrush.Background" brush (as the SDK's NomalBtn), whose ends are rounded by half its
    /// height whenever its size changes. The widgets use it for their small command buttons
    /// ("委托明细", "更新", "板块管理").
    /// </summary>
    public class EllipseBtn : Button
    {
        private const string BorderPartName = "PART_Border";

        public EllipseBtn()
        {
            var border = new FrameworkElementFactory(typeof(Border), BorderPartName);
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);
            this.Template = new ControlTemplate(typeof(EllipseBtn)) { VisualTree = border };

            this.BorderThickness = new Thickness(1);
            this.Padding = new Thickness(6, 1, 6, 1);
            this.Cursor = Cursors.Hand;
            this.SetResourceReference(BorderBrushProperty, "ToggleButton.Down");
            this.SetResourceReference(BackgroundProperty, "BaseBrush.Background");
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (this.GetTemplateChild(BorderPartName) is Border border)
            {
                border.CornerRadius = new CornerRadius(sizeInfo.NewSize.Height / 2);
            }
        }
    }
}
