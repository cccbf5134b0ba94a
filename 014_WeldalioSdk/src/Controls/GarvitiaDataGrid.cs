/*
 * A DataGrid that passes keyboard-focus-within changes to the base only while visible, builds no
 * automation peer while the helper's flag is off, and measures again only when the available size
 * differs from the last one it saw.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Weldalio.UI.Tools;

namespace Weldalio.Sdk.Controls
{
    public class GarvitiaDataGrid : DataGrid
    {
        private Size PreViewSize;

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                base.OnIsKeyboardFocusWithinChanged(e);
            }
        }
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (!AutomationPeerHelper.IsEnableAutomationPeer)
            {
                return null;
            }

            return base.OnCreateAutomationPeer();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // PreViewSize starts as 0x0, so a first call that is also offered 0x0 skips the base
            // measure and returns the current DesiredSize.
            if (PreViewSize != availableSize)
            {
                PreViewSize = availableSize;
                return base.MeasureOverride(availableSize);
            }
            return DesiredSize;
        }
    }
}
