/*
 * A button that shows a drop-down arrow icon through WeldalioIconElement attached properties. The
 * Geometry property feeds the icon through its change callback, and the constructor ties Geometry
 * to a theme resource, so the arrow follows the resource.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class DropDownButton : Button
    {
        public DropDownButton()
        {
            // The explicit SetGeometry copies whatever value Geometry holds now. The callback
            // covers later changes to the resource.
            SetResourceReference(GeometryProperty, "Geometry.DropDownArrow"); WeldalioIconElement.SetGeometry(this, Geometry);
            WeldalioIconElement.SetHeight(this, 4); WeldalioIconElement.SetWidth(this, 8);
            WeldalioIconElement.SetStretch(this, Stretch.Uniform);
        }

        public Geometry Geometry { get => (Geometry)GetValue(GeometryProperty); set => SetValue(GeometryProperty, value); }
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(DropDownButton), new PropertyMetadata(null, (d, e) => WeldalioIconElement.SetGeometry((DropDownButton)d, (Geometry)e.NewValue)));

    }
}
