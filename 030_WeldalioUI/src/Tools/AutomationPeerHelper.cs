/*
 * Holds one static on/off flag for automation peers, settable from anywhere.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Weldalio.UI.Tools;

public static class AutomationPeerHelper
{
  public static bool IsEnableAutomationPeer { get; set; }
}
