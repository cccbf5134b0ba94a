/*
 * Exposes the WPF DockPanel at the bottom of a security header.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public interface ISecurityHeaderDockPanel
    {
        DockPanel HeaderBottomPanel { get; }
    }
}
