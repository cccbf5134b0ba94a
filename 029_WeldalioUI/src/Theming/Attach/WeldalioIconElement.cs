/*
 * Attached properties that store icon settings on any element: a geometry plus its width, height,
 * stretch mode and fill. Each is a registered DependencyProperty with static Set and Get wrappers
 * for style or template code to read back; the class itself keeps no state and draws nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Attach;

public class WeldalioIconElement
{
    /// <summary>
    /// No default geometry, so an element that never sets one reads null.
    /// </summary>
    public static readonly DependencyProperty GeometryProperty = DependencyProperty.RegisterAttached("Geometry", typeof(Geometry), typeof(WeldalioIconElement), new PropertyMetadata(null));

    public static void SetGeometry(DependencyObject element, Geometry value)
    {
        element.SetValue(GeometryProperty, value);
    }

    public static Geometry GetGeometry(DependencyObject element)
    {
        return (Geometry)element.GetValue(GeometryProperty);
    }

    /// <summary>
    /// Width and Height both default to 16.0 device-independent units when unset.
    /// </summary>
    public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width", typeof(double), typeof(WeldalioIconElement), new PropertyMetadata(16.0));

    public static void SetWidth(DependencyObject element, double value)
    {
        element.SetValue(WidthProperty, value);
    }

    public static double GetWidth(DependencyObject element)
    {
        return (double)element.GetValue(WidthProperty);
    }

    public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached("Height", typeof(double), typeof(WeldalioIconElement), new PropertyMetadata(16.0));

    public static void SetHeight(DependencyObject element, double value)
    {
        element.SetValue(HeightProperty, value);
    }

    public static double GetHeight(DependencyObject element)
    {
        return (double)element.GetValue(HeightProperty);
    }

    /// <summary>
    /// Stretch defaults to None, leaving the geometry at its own coordinate size rather than
    /// scaling it into Width and Height.
    /// </summary>
    public static readonly DependencyProperty StretchProperty = DependencyProperty.RegisterAttached("Stretch", typeof(Stretch), typeof(WeldalioIconElement), new PropertyMetadata(Stretch.None));

    public static void SetStretch(DependencyObject element, Stretch value)
    {
        element.SetValue(StretchProperty, value);
    }

    public static Stretch GetStretch(DependencyObject element)
    {
        return (Stretch)element.GetValue(StretchProperty);
    }

    /// <summary>
    /// The default Fill is built once, during static initialization of this class, so every element
    /// without its own Fill shares that same brush instance.
    /// </summary>
    public static readonly DependencyProperty FillProperty = DependencyProperty.RegisterAttached("Fill", typeof(Brush), typeof(WeldalioIconElement), new PropertyMetadata(Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.C2, 1)));

    public static void SetFill(DependencyObject element, Brush value)
    {
        element.SetValue(FillProperty, value);
    }

    public static Brush GetFill(DependencyObject element)
    {
        return (Brush)element.GetValue(FillProperty);
    }
}
