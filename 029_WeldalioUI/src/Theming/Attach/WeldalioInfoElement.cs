using System.Windows;

namespace Weldalio.UI.Theming.Attach;

/// <summary>
/// Attached text-input helpers: a placeholder string and a trimming mode.
/// </summary>
public class WeldalioInfoElement
{

    #region Placeholder property

    /// <summary>
    /// Determine the placeholder for the text input box
    /// </summary>
    public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
        "Placeholder", typeof(string), typeof(WeldalioInfoElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetPlaceholder(DependencyObject element, string value)
    {
        element.SetValue(PlaceholderProperty, value);
    }

    public static string GetPlaceholder(DependencyObject element)
    {
        return (string)element.GetValue(PlaceholderProperty);
    }
    #endregion

    #region TextTrimming property
    /// <summary>
    /// Get or set the TextTrimming property, Sets whether text is clipped beyond the maximum height.
    /// </summary>
    public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.RegisterAttached(
        "TextTrimming", typeof(TextTrimming), typeof(WeldalioInfoElement), new PropertyMetadata(TextTrimming.None));

    public static void SetTextTrimming(DependencyObject element, TextTrimming value)
    {
        element.SetValue(TextTrimmingProperty, value);
    }

    public static string GetTextTrimming(DependencyObject element)
    {
        return element.GetValue(TextTrimmingProperty).ToString();
    }

    #endregion
}
