/*
 * Extends the saveable tab strip with IsClawEntry switched on, so removed tabs return to the
 * unselected list, and adds a right-side DockPanel that AddToRight docks elements into.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages;

public class SetableDragControl : SaveableDragTabControl
{
    public event Action SaveSettingHandle;
    private readonly DockPanel _rightDockPanel = new DockPanel();
    public SetableDragControl(string controlName) : base(controlName)
    {
        IsClawEntry = true;
        RightSettingContent = _rightDockPanel;
    }

    public void AddToRight(FrameworkElement element)
    {
        _rightDockPanel.AddChild(element, Dock.Right);
    }
}
