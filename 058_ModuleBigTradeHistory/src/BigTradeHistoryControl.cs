/*
 * Declares two enums: BigMode with Common and Filter values, and KeyAction naming key, page,
 * filter and subscribe actions, with None last.
 */
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Module.BigTradeHistory
{
  public enum BigMode
  {
    Common = 0,
    Filter = 1
  }

  public enum KeyAction
  {
    KeyDown = 0,
    KeyUp = 1,
    PageDown = 2,
    PageUp = 3,
    Filter = 4,
    Subscribe = 5,
    None = 6
  }
}
