/*
 * Declares one attached flag, default true, that says whether scroll bars hide automatically. It
 * inherits, so a value set on a container applies to every descendant scroll viewer that reads it,
 * unless that viewer sets its own.
 */
#region Using Directives

using System.Windows;
using Weldalio.UI.Data;
using Weldalio.UI.Theming.Data;

#endregion

namespace Weldalio.UI.Attach;

public class WeldalioScrollViewerAttach {
    #region AutoHideProperty 是否自动隐藏滚动条

    public static readonly DependencyProperty AutoHideProperty =
        DependencyProperty.RegisterAttached("AutoHide", typeof(bool), typeof(WeldalioScrollViewerAttach),
            new FrameworkPropertyMetadata(ValueBoxes.TrueBox, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetAutoHide(DependencyObject element, bool value) {
        element.SetValue(AutoHideProperty, value);
    }

    public static bool GetAutoHide(DependencyObject element) {
        return (bool)element.GetValue(AutoHideProperty);
    }

    #endregion
}
