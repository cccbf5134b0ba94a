/*
 * Declares attached properties that describe an icon (its geometry, size, stretch, fill, margin,
 * dock side, a repeat count and a focus visibility flag) so templates can draw an icon on any
 * DependencyObject. Margin, Dock and RepeatBehavior carry the Inherits option and flow down the
 * element tree, while the rest apply only to the element they are set on. Every property has a
 * matching static Set/Get pair that writes the value or reads it back with a cast to the
 * registered type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Attach
{
    public class WeldalioIconElement
    {
        /// <summary>
        /// Defaults to null and is not inherited, so a reader gets null until a geometry is set on
        /// this same element.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.RegisterAttached(nameof(Geometry),
                typeof(Geometry),
                typeof(WeldalioIconElement),
                new PropertyMetadata(null));
        public static void SetGeometry(DependencyObject element, Geometry value)
        {
            element.SetValue(GeometryProperty, value);
        }
        public static Geometry GetGeometry(DependencyObject element)
        {
            return (Geometry)element.GetValue(GeometryProperty);
        }

        /// <summary>
        /// Width and Height both default to 16.0, so an element with neither set reads as 16 by 16.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.RegisterAttached("Width",
                typeof(double),
                typeof(WeldalioIconElement),
                new PropertyMetadata(16.0));
        public static void SetWidth(DependencyObject element, double value)
        {
            element.SetValue(WidthProperty, value);
        }
        public static double GetWidth(DependencyObject element)
        {
            return (double)element.GetValue(WidthProperty);
        }

        /// <summary>
        /// Held separately from Width, so setting one leaves the other at its 16.0 default.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.RegisterAttached("Height",
                typeof(double),
                typeof(WeldalioIconElement),
                new PropertyMetadata(16.0));
        public static void SetHeight(DependencyObject element, double value)
        {
            element.SetValue(HeightProperty, value);
        }
        public static double GetHeight(DependencyObject element)
        {
            return (double)element.GetValue(HeightProperty);
        }

        /// <summary>
        /// Defaults to Stretch.None, and because it does not inherit, any other value must be set
        /// on each element that needs it.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.RegisterAttached(nameof(Stretch),
                typeof(Stretch),
                typeof(WeldalioIconElement),
                new PropertyMetadata(Stretch.None));
        public static void SetStretch(DependencyObject element, Stretch value)
        {
            element.SetValue(StretchProperty, value);
        }
        public static Stretch GetStretch(DependencyObject element)
        {
            return (Stretch)element.GetValue(StretchProperty);
        }

        /// <summary>
        /// A Brush with a null default and no inheritance, so an element reads null unless a fill
        /// is set on it directly.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.RegisterAttached("Fill",
                typeof(Brush),
                typeof(WeldalioIconElement),
                new PropertyMetadata(null));
        public static void SetFill(DependencyObject element, Brush value)
        {
            element.SetValue(FillProperty, value);
        }
        public static Brush GetFill(DependencyObject element)
        {
            return (Brush)element.GetValue(FillProperty);
        }

        /// <summary>
        /// Inherited, with a default Thickness of zero on every side, so setting it on a container
        /// gives that margin to every descendant that sets none of its own.
        /// </summary>
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.RegisterAttached("Margin",
                typeof(Thickness),
                typeof(WeldalioIconElement),
                new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.Inherits));
        public static void SetMargin(DependencyObject element, Thickness value)
        {
            element.SetValue(MarginProperty, value);
        }
        public static Thickness GetMargin(DependencyObject element)
        {
            return (Thickness)element.GetValue(MarginProperty);
        }

        /// <summary>
        /// Inherited with Dock.Left as the default, so readers get Left unless this element or an
        /// ancestor sets another side.
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.RegisterAttached(nameof(Dock),
                typeof(Dock),
                typeof(WeldalioIconElement),
                new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetDock(DependencyObject element, Dock value)
        {
            element.SetValue(DockProperty, value);
        }
        public static Dock GetDock(DependencyObject element)
        {
            return (Dock)element.GetValue(DockProperty);
        }

        /// <summary>
        /// This is a separate int setting, unlike the RepeatBehavior struct in
        /// WeldalioAnimationElement. It is inherited and defaults to 0.
        /// </summary>
        public static readonly DependencyProperty RepeatBehaviorProperty =
            DependencyProperty.RegisterAttached("RepeatBehavior",
                typeof(int),
                typeof(WeldalioIconElement),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Takes an int, so a value given in XAML or in code must be a whole number, not a
        /// RepeatBehavior such as Forever.
        /// </summary>
        public static void SetRepeatBehavior(DependencyObject element, int value)
        {
            element.SetValue(RepeatBehaviorProperty, value);
        }
        public static int GetRepeatBehavior(DependencyObject element)
        {
            return (int)element.GetValue(RepeatBehaviorProperty);
        }

        /// <summary>
        /// A plain bool that defaults to false and is not inherited, so it must be set on each
        /// element that should carry it.
        /// </summary>
        public static readonly DependencyProperty IconVisibleWhenFocusProperty =
            DependencyProperty.RegisterAttached("IconVisibleWhenFocus",
                typeof(bool),
                typeof(WeldalioIconElement),
                new PropertyMetadata(false));
        public static void SetIconVisibleWhenFocus(DependencyObject element, bool value)
        {
            element.SetValue(IconVisibleWhenFocusProperty, value);
        }
        public static bool GetIconVisibleWhenFocus(DependencyObject element)
        {
            return (bool)element.GetValue(IconVisibleWhenFocusProperty);
        }
    }
}
