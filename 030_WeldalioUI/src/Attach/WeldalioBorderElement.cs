/*
 * Declares attached properties for border styling (corner radius, a circular flag, padding, a
 * brush and a padding switch) that templates can read from any DependencyObject. All but Circular
 * use the Inherits option, so a value set on a container flows down to every descendant that has
 * no value of its own. Each property has a static Set/Get pair that writes or reads the dependency
 * property value with a cast to its registered type.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Attach
{
    public class WeldalioBorderElement
    {
        /// <summary>
        /// The default new CornerRadius() is zero on all four corners, so square corners are
        /// reported until a value is set here or on an ancestor.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached(nameof(CornerRadius),
                typeof(CornerRadius),
                typeof(WeldalioBorderElement),
                new FrameworkPropertyMetadata(new CornerRadius(), FrameworkPropertyMetadataOptions.Inherits));
        public static void SetCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }
        public static CornerRadius GetCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        /// <summary>
        /// Unlike the other properties here, this one is not inherited: it defaults to false and
        /// affects only the element it is set on.
        /// </summary>
        public static readonly DependencyProperty CircularProperty =
            DependencyProperty.RegisterAttached("Circular",
                typeof(bool),
                typeof(WeldalioBorderElement),
                new PropertyMetadata(false));
        public static void SetCircular(DependencyObject element, bool value)
        {
            element.SetValue(CircularProperty, value);
        }
        public static bool GetCircular(DependencyObject element)
        {
            return (bool)element.GetValue(CircularProperty);
        }

        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.RegisterAttached("Padding",
                typeof(Thickness),
                typeof(WeldalioBorderElement),
                new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.Inherits));
        public static void SetPadding(DependencyObject element, Thickness value)
        {
            element.SetValue(PaddingProperty, value);
        }
        public static Thickness GetPadding(DependencyObject element)
        {
            return (Thickness)element.GetValue(PaddingProperty);
        }

        /// <summary>
        /// Typed as Brush despite the name and defaulting to null, so a reader sees null when
        /// neither the element nor any ancestor sets it.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.RegisterAttached(nameof(Color),
                typeof(Brush),
                typeof(WeldalioBorderElement),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetColor(DependencyObject element, Brush value)
        {
            element.SetValue(ColorProperty, value);
        }
        public static Brush GetColor(DependencyObject element)
        {
            return (Brush)element.GetValue(ColorProperty);
        }

        public static readonly DependencyProperty UseDefPaddingProperty =
            DependencyProperty.RegisterAttached("UseDefPadding",
                typeof(bool),
                typeof(WeldalioBorderElement),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetUseDefPadding(DependencyObject element, bool value)
        {
            element.SetValue(UseDefPaddingProperty, value);
        }
        /// <summary>
        /// Reads the value that SetUseDefPadding writes; it defaults to false and is inherited from
        /// ancestors.
        /// </summary>
        public static bool GetNoPaddingProperty(DependencyObject element)
        {
            return (bool)element.GetValue(UseDefPaddingProperty);
        }
    }
}
