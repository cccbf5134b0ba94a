/*
 * Automation peer for a framework element that reports a fixed name and the base control type, and
 * lists no children to UI automation clients.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Weldalio.UI.Tools;

public class CustomWindowAutomationPeer : FrameworkElementAutomationPeer
{
  public CustomWindowAutomationPeer(FrameworkElement owner)
      : base(owner) { }

  protected override string GetNameCore()
  {
    return "CustomWindowAutomationPeer";
  }

  protected override AutomationControlType GetAutomationControlTypeCore()
  {
    return base.GetAutomationControlTypeCore();
  }

  /// <summary>
  /// An empty list hides every descendant of the owner from automation clients.
  /// </summary>
  protected override List<AutomationPeer> GetChildrenCore()
  {
    return new List<AutomationPeer>();
  }
}
