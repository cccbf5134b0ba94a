/*
 * A Button that displays a drop-down arrow through the icon attached properties. Its Geometry
 * follows the "Geometry.DropDownArrow" resource, and each change is forwarded with SetGeometry.
 * The constructor sizes the icon to 8 wide by 4 high with uniform stretch.
 */
using System.Windows.Controls;
using System.Windows.Media;
using static Weldalio.UI.Theming.Attach.WeldalioIconElement;

namespace Weldalio.UI.Controls
{
    public class DropDownButton : Button
    {
        public static readonly System.Windows.DependencyProperty GeometryProperty =
            System.Windows.DependencyProperty.Register(
                nameof(Geometry), typeof(Geometry), typeof(DropDownButton),
                new System.Windows.PropertyMetadata(null, (d, e) => SetGeometry((DropDownButton)d, (Geometry)e.NewValue)));
        public DropDownButton()
        {
            SetResourceReference(GeometryProperty, "Geometry.DropDownArrow");
            // Pushes the geometry that is current now. Values that arrive later from the resource
            // reference reach SetGeometry through the property callback.
            SetGeometry(this, Geometry);
            SetHeight(this, 4);
            SetWidth(this, 8);
            SetStretch(this, Stretch.Uniform);
        }
        public Geometry Geometry { get => (Geometry)GetValue(GeometryProperty); set => SetValue(GeometryProperty, value); }
    }
}
