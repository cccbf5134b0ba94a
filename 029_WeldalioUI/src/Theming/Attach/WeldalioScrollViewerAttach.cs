/*
 * Attached AutoHide flag for scroll viewers, true by default and registered with Inherits, so a
 * value set on a container flows down to descendants that set none themselves.
 */
using System.Windows;
using Weldalio.UI.Theming.Data;

namespace Weldalio.UI.Theming.Attach;

public class WeldalioScrollViewerAttach
{
	public static readonly DependencyProperty AutoHideProperty = DependencyProperty.RegisterAttached(
		"AutoHide", typeof(bool), typeof(WeldalioScrollViewerAttach), new FrameworkPropertyMetadata(ValueBoxes.TrueBox, FrameworkPropertyMetadataOptions.Inherits));

	public static void SetAutoHide(DependencyObject element, bool value)
	{
		element.SetValue(AutoHideProperty, value);
	}

	public static bool GetAutoHide(DependencyObject element)
	{
		return (bool)element.GetValue(AutoHideProperty);
	}
}
