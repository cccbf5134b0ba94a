/*
 * Declares attached properties that let any WPF element carry placeholder text, trimming, colour,
 * size, widget-kind, selection-mark and resource-key settings. Most only store a value for styles
 * and templates to read. Four of them (background key, border key, foreground key and text key)
 * have change callbacks that turn the stored string into a dynamic resource reference on the
 * matching dependency property, so the element then follows whatever resource that key resolves
 * to. Placeholder and Visibility are registered as inheriting, so a value set on a container
 * reaches its descendants unless they set their own.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

#endregion

namespace Weldalio.UI.Attach;

/// <summary>
/// All members are static; the class only serves as the owner type passed to each RegisterAttached
/// call.
/// </summary>
public class WeldalioInfoElement {
    #region PlaceholderProperty 水印相关

    /// <summary>
    /// With the Inherits option a placeholder set on a panel or window flows down the element tree
    /// to every descendant that reads it; the null default means no placeholder text.
    /// </summary>
    public static readonly DependencyProperty PlaceholderProperty =
        DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(WeldalioInfoElement),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    public static void SetPlaceholder(DependencyObject element, string value) {
        element.SetValue(PlaceholderProperty, value);
    }

    public static string GetPlaceholder(DependencyObject element) {
        return (string)element.GetValue(PlaceholderProperty);
    }

    #endregion

    #region TextTrimmingProperty

    public static readonly DependencyProperty TextTrimmingProperty =
        DependencyProperty.RegisterAttached("TextTrimming", typeof(TextTrimming), typeof(WeldalioInfoElement),
            new PropertyMetadata(TextTrimming.None));

    public static void SetTextTrimming(DependencyObject element, TextTrimming value) {
        element.SetValue(TextTrimmingProperty, value);
    }

    /// <summary>
    /// Returns the enum value's name as a string (TextTrimming.CharacterEllipsis gives
    /// "CharacterEllipsis"), not the TextTrimming value that the setter takes.
    /// </summary>
    public static string GetTextTrimming(DependencyObject element) {
        return element.GetValue(TextTrimmingProperty).ToString();
    }

    #endregion

    #region ColorTypeProperty  图形颜色类型

    public static readonly DependencyProperty ColorTypeProperty =
        DependencyProperty.RegisterAttached("ColorType", typeof(ColorType), typeof(WeldalioInfoElement),
            new PropertyMetadata(ColorType.Gray));

    public static void SetColorType(DependencyObject element, ColorType value) {
        element.SetValue(ColorTypeProperty, value);
    }

    public static ColorType GetColorType(DependencyObject element) {
        return (ColorType)element.GetValue(ColorTypeProperty);
    }

    #endregion

    #region WidgetSizeProperty  附件尺寸

    public static readonly DependencyProperty WidgetSizeProperty =
        DependencyProperty.RegisterAttached("WidgetSize", typeof(WidgetSize), typeof(WeldalioInfoElement),
            new PropertyMetadata(WidgetSize.Small));

    public static void SetWidgetSize(DependencyObject element, WidgetSize value) {
        element.SetValue(WidgetSizeProperty, value);
    }

    public static WidgetSize GetWidgetSize(DependencyObject element) {
        return (WidgetSize)element.GetValue(WidgetSizeProperty);
    }

    #endregion

    #region TargetColorTypeProperty  目标颜色类型

    /// <summary>
    /// Uses the same ColorType enum and Gray default as ColorTypeProperty but is stored separately,
    /// so one element can carry both values at once.
    /// </summary>
    public static readonly DependencyProperty TargetColorTypeProperty =
        DependencyProperty.RegisterAttached("TargetColorType", typeof(ColorType), typeof(WeldalioInfoElement),
            new PropertyMetadata(ColorType.Gray));

    public static void SetTargetColorType(DependencyObject element, ColorType value) {
        element.SetValue(TargetColorTypeProperty, value);
    }

    #endregion

    #region WidgetTypeProperty  内部元素的类型

    public static readonly DependencyProperty WidgetTypeProperty =
        DependencyProperty.RegisterAttached("WidgetType", typeof(WidgetType), typeof(WeldalioInfoElement),
            new PropertyMetadata(WidgetType.wtNone));

    public static void SetWidgetType(DependencyObject element, WidgetType value) {
        element.SetValue(WidgetTypeProperty, value);
    }

    public static WidgetType GetWidgetType(DependencyObject element) {
        return (WidgetType)element.GetValue(WidgetTypeProperty);
    }

    #endregion

    #region HalfSelectedMarkProperty

    public static readonly DependencyProperty HalfSelectedMarkProperty =
        DependencyProperty.RegisterAttached("HalfSelectedMark", typeof(bool), typeof(WeldalioInfoElement),
            new PropertyMetadata(false));

    public static void SetHalfSelectedMark(DependencyObject element, bool value) {
        element.SetValue(HalfSelectedMarkProperty, value);
    }

    public static bool GetHalfSelectedMark(DependencyObject element) {
        return (bool)element.GetValue(HalfSelectedMarkProperty);
    }

    #endregion

    #region BrushKey 颜色Key

    /// <summary>
    /// Has no change callback: the key string is only stored, and the default key applies wherever
    /// no value is set, for styles to look up.
    /// </summary>
    public static readonly DependencyProperty BrushKeyProperty =
        DependencyProperty.RegisterAttached("BrushKey", typeof(string), typeof(WeldalioInfoElement),
            new PropertyMetadata("Brush.Blue10"));

    public static void SetBrushKey(DependencyObject element, string value) {
        element.SetValue(BrushKeyProperty, value);
    }

    public static string GetBrushKey(DependencyObject element) {
        return (string)element.GetValue(BrushKeyProperty);
    }

    #endregion

    #region VisibilityProperty 可见性

    /// <summary>
    /// Separate from UIElement.Visibility, so setting it hides nothing by itself; because it
    /// inherits, a value on a container is seen by every descendant that reads this attached
    /// property.
    /// </summary>
    public static readonly DependencyProperty VisibilityProperty =
        DependencyProperty.RegisterAttached("Visibility", typeof(Visibility), typeof(WeldalioInfoElement),
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetVisibility(DependencyObject element, Visibility value) {
        element.SetValue(VisibilityProperty, value);
    }

    public static Visibility GetVisibility(DependencyObject element) {
        return (Visibility)element.GetValue(VisibilityProperty);
    }

    #endregion

    #region TargetBackgroundBrushKeyProperty

    /// <summary>
    /// The callback runs only when the effective value changes, so the default key alone never sets
    /// a resource reference, and neither does an explicit value equal to that default.
    /// </summary>
    public static readonly DependencyProperty TargetBackgroundBrushKeyProperty =
        DependencyProperty.RegisterAttached("TargetBackgroundBrushKey", typeof(string), typeof(WeldalioInfoElement),
            new PropertyMetadata("Brush.Gray2", TargetBackgroundBrushKeyChanged));

    public static void SetTargetBackgroundBrushKey(DependencyObject element, string value) {
        element.SetValue(TargetBackgroundBrushKeyProperty, value);
    }

    public static string GetTargetBackgroundBrushKey(DependencyObject element) {
        return (string)element.GetValue(TargetBackgroundBrushKeyProperty);
    }

    /// <summary>
    /// SetResourceReference ties Background to the key dynamically, so replacing the resource that
    /// defines it repaints the control. Non-Control targets are ignored, and a null new value fails
    /// the string test, which leaves the previous reference in place.
    /// </summary>
    public static void TargetBackgroundBrushKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is Control control)
            if (e.NewValue is string skinResourceKey)
                control.SetResourceReference(Control.BackgroundProperty, skinResourceKey);
    }

    #endregion

    #region TargetBorderBrushKeyProperty

    public static readonly DependencyProperty TargetBorderBrushKeyProperty =
        DependencyProperty.RegisterAttached("TargetBorderBrushKey", typeof(string), typeof(WeldalioInfoElement),
            new PropertyMetadata("Brush.Gray2", TargetBorderBrushKeyChanged));

    public static void SetTargetBorderBrushKey(DependencyObject element, string value) {
        element.SetValue(TargetBorderBrushKeyProperty, value);
    }

    public static string GetTargetBorderBrushKey(DependencyObject element) {
        return (string)element.GetValue(TargetBorderBrushKeyProperty);
    }

    /// <summary>
    /// Follows the same pattern as the background callback, but targets BorderBrush, with the same
    /// handling of non-Control targets and null values.
    /// </summary>
    public static void TargetBorderBrushKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is Control control)
            if (e.NewValue is string skinResourceKey)
                control.SetResourceReference(Control.BorderBrushProperty, skinResourceKey);
    }

    #endregion

    #region ControlForegroundKeyProperty

    public static readonly DependencyProperty ControlForegroundKeyProperty =
        DependencyProperty.RegisterAttached("ControlForegroundKey", typeof(string), typeof(WeldalioInfoElement),
            new PropertyMetadata(string.Empty, ForegroundKeyPropertyChanged));

    public static void SetControlForegroundKey(DependencyObject element, string key) {
        element.SetValue(ControlForegroundKeyProperty, key);
    }

    public static string GetControlForegroundKey(DependencyObject element) {
        return (string)element.GetValue(ControlForegroundKeyProperty);
    }

    /// <summary>
    /// TextBlock is tested first because it is not a Control, and TextElement covers content
    /// elements such as Run or Paragraph; any other type is left untouched. Setting a key on a Run,
    /// for example, skips the first two branches and takes the third.
    /// </summary>
    public static void ForegroundKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (e.NewValue is not string skinResourceKey)
            return;
        if (d is TextBlock textBlock)
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, skinResourceKey);
        else if (d is Control control)
            control.SetResourceReference(Control.ForegroundProperty, skinResourceKey);
        else if (d is TextElement textElement)
            textElement.SetResourceReference(TextElement.ForegroundProperty, skinResourceKey);
    }

    #endregion

    #region TextKey 设置元素的文本

    public static readonly DependencyProperty TextKeyProperty =
        DependencyProperty.RegisterAttached("TextKey", typeof(string), typeof(WeldalioInfoElement),
            new PropertyMetadata(null, TextKeyChanged));

    public static void SetTextKey(DependencyObject element, string value) {
        element.SetValue(TextKeyProperty, value);
    }

    public static string GetTextKey(DependencyObject element) {
        return (string)element.GetValue(TextKeyProperty);
    }

    /// <summary>
    /// Only TextBlock is handled; its Text then shows whatever the resource under the key resolves
    /// to and updates when that resource is replaced, while a null value leaves the last reference
    /// as it was.
    /// </summary>
    public static void TextKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is TextBlock textBlock)
            if (e.NewValue is string skinResourceKey)
                textBlock.SetResourceReference(TextBlock.TextProperty, skinResourceKey);
    }

    #endregion
}
